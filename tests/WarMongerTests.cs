/*
 * Drives the example's console conversation from code: each test builds a three-kingdom world
 * through Program.Start, goes from the main options into the incite list, picks lines by their
 * shown text, then checks the lord's reply and the kingdoms' Enemies lists. Kingdom.All and
 * Hero.MainHero are static and reassigned by every Start, so each test builds its own world before
 * it asserts.
 */
using System.Linq;
using System.Reflection;
using InciteWar;
using InciteWar.Example;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using Xunit;

public class WarMongerTests
{
    private const string List = "player_ask_incite_war_listoptions";

    private class BattleStarter : IGameStarter { }

    /// <summary>
    /// Asserts that the opening offers exactly one line and checks the lord's reply to it; later
    /// steps query the List token directly rather than following the reply's OutputToken.
    /// </summary>
    private static CampaignGameStarter StartInciting(params string[] world)
    {
        CampaignGameStarter starter = Program.Start(world);
        ConversationLine incite = Program.Options(starter, "hero_main_options").Single();
        Assert.Equal("I'm bored, let's incite war!", incite.Text.ToString());
        Assert.Equal("Who should we incite?", Program.Choose(starter, incite).Text.ToString());
        return starter;
    }

    /// <summary>
    /// Single throws unless exactly one offered line renders to this text, so a missing or
    /// duplicated option fails the test here.
    /// </summary>
    private static string Say(CampaignGameStarter starter, string text)
    {
        return Program.Choose(starter, Program.Options(starter, List).Single(line => line.Text.ToString() == text)).Text.ToString();
    }

    [Fact]
    public void WarOnOneKingdom()
    {
        CampaignGameStarter starter = StartInciting("North=Aldric=5", "East=Boris=-10", "West=Cara=0");
        Assert.Equal("We declared war on East!", Say(starter, "East led by Boris (-10)"));
        // Each side records the war, because DeclareWarAction.Apply adds each kingdom to the
        // other's list, while West stays out of it.
        Assert.Equal(new IFaction[] { Kingdom.All[1] }, Kingdom.All[0].Enemies);
        Assert.Equal(new IFaction[] { Kingdom.All[0] }, Kingdom.All[1].Enemies);
        Assert.Empty(Kingdom.All[2].Enemies);
    }

    [Fact]
    public void WarOnAllOfThem()
    {
        CampaignGameStarter starter = StartInciting("North=Aldric=5", "East=Boris=-10", "West=Cara=0");
        Assert.Equal("We declared war on ... Everyone?  Really!? Madness!!", Say(starter, "All of them.  ALL. OF. THEM."));
        Assert.Equal(Kingdom.All.Skip(1), Kingdom.All[0].Enemies);
    }

    [Fact]
    public void OnlyValidTargetsAreOffered()
    {
        // A custom battle's starter is not a campaign's: the module adds nothing and the game starts.
        typeof(WarMonger).GetMethod("OnGameStart", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(new WarMonger(), new object[] { new Game(), new BattleStarter() });
        // A first argument of - leaves the player's clan without a kingdom, and the test expects
        // no opening line to be offered then.
        Assert.Empty(Program.Options(Program.Start(new[] { "-", "North=Aldric=5" }), "hero_main_options"));

        CampaignGameStarter starter = StartInciting("North=Aldric=5", "East=Boris=-10", "West=Cara=0");
        Say(starter, "Nevermind...");
        Assert.Empty(Kingdom.All[0].Enemies);
        Say(starter, "East led by Boris (-10)");
        // East, now at war with North, is expected to drop out of the list, while West and the two
        // fixed lines remain in this order.
        Assert.Equal(new[] { "West led by Cara (0)", "All of them.  ALL. OF. THEM.", "Nevermind..." },
            Program.Options(starter, List).Select(line => line.Text.ToString()));

        ((warworker)starter.Behaviors.Single()).conversation_player_is_asking_to_incitewar_on_faction("East");
        // After the direct request for East, which is already North's enemy, the test expects the
        // failure reply and still only one entry in North's list.
        Assert.Equal("We declared war on ... hrm, I wasn't able to declare war on East!", Say(starter, "Nevermind..."));
        Assert.Single(Kingdom.All[0].Enemies);

        Say(starter, "All of them.  ALL. OF. THEM.");
        // With war declared on every other kingdom, no kingdom is left to offer and only Nevermind
        // is expected.
        Assert.Equal(new[] { "Nevermind..." }, Program.Options(starter, List).Select(line => line.Text.ToString()));
    }
}

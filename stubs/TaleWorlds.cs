// Stand-in for the game's TaleWorlds assemblies, which can't be had here: only the members that the
// module calls, plus what the game's part (the example) needs to build a world and walk a conversation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.Core
{
    /// <summary>
    /// Keeps the campaign state in static fields and public lists: kingdoms and the main hero are
    /// assigned directly, conversation lines collect in the starter's Lines list in the order they
    /// are added, and TextObject renders text by dropping a leading {=key} and filling each {NAME}
    /// from the variables set through MBTextManager.
    /// </summary>
    public class Game { }

    public interface IGameStarter { }
}

namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase
    {
        protected internal virtual void OnGameStart(Game game, IGameStarter gameStarter) { }

        protected void BeginGameStart(Game game) { }
    }
}

namespace TaleWorlds.Localization
{
    public class TextObject
    {
        private readonly string text;

        public TextObject(string text) { this.text = text; }

        // As the game shows it: the leading {=key} is dropped and each {NAME} is filled from the variables set.
        public override string ToString()
        {
            return Regex.Replace(Regex.Replace(text, @"^\{=[^}]*\}", ""), @"\{(\w+)\}",
                m => MBTextManager.Variables.TryGetValue(m.Groups[1].Value, out string value) ? value : m.Value);
        }
    }

    public static class MBTextManager
    {
        internal static readonly Dictionary<string, string> Variables = new Dictionary<string, string>();

        public static void SetTextVariable(string name, string value, bool sendClients)
        {
            Variables[name] = value;
        }
    }
}

namespace TaleWorlds.CampaignSystem
{
    public interface IDataStore { }

    public abstract class CampaignBehaviorBase
    {
        public abstract void RegisterEvents();

        public abstract void SyncData(IDataStore dataStore);
    }

    public class CampaignEvent<T>
    {
        private readonly List<Action<T>> listeners = new List<Action<T>>();

        public void AddNonSerializedListener(object owner, Action<T> action) { listeners.Add(action); }

        public void Invoke(T argument) { listeners.ForEach(listener => listener(argument)); }
    }

    public static class CampaignEvents
    {
        public static CampaignEvent<CampaignGameStarter> OnSessionLaunchedEvent = new CampaignEvent<CampaignGameStarter>();
    }

    public class ConversationLine
    {
        public bool IsPlayer;
        public string InputToken, OutputToken;
        public TextObject Text;
        public Func<bool> Condition;
        public Action Consequence;
    }

    public class CampaignGameStarter : IGameStarter
    {
        public readonly List<CampaignBehaviorBase> Behaviors = new List<CampaignBehaviorBase>();
        public readonly List<ConversationLine> Lines = new List<ConversationLine>();

        public void AddBehavior(CampaignBehaviorBase behavior) { Behaviors.Add(behavior); }

        /// <summary>
        /// The id, priority, clickableCondition and persuasionOption arguments are ignored, so
        /// lines stay in insertion order, unlike the game, which orders candidate lines by
        /// priority.
        /// </summary>
        public void AddPlayerLine(string id, string inputToken, string outputToken, string text, Func<bool> condition,
            Action consequence, int priority, Delegate clickableCondition, Delegate persuasionOption)
        {
            Lines.Add(new ConversationLine { IsPlayer = true, InputToken = inputToken, OutputToken = outputToken, Text = new TextObject(text), Condition = condition, Consequence = consequence });
        }

        public void AddDialogLine(string id, string inputToken, string outputToken, string text, Func<bool> condition,
            Action consequence, int priority, Delegate clickableCondition)
        {
            Lines.Add(new ConversationLine { InputToken = inputToken, OutputToken = outputToken, Text = new TextObject(text), Condition = condition, Consequence = consequence });
        }
    }

    public interface IFaction
    {
        List<IFaction> Enemies { get; }
    }

    public class Kingdom : IFaction
    {
        public static List<Kingdom> All = new List<Kingdom>();
        public TextObject Name;
        public Hero Leader;

        public List<IFaction> Enemies { get; } = new List<IFaction>();
    }

    public class Clan
    {
        public Kingdom Kingdom;
    }

    public class Hero
    {
        public static Hero MainHero;
        public TextObject Name;
        public Clan Clan;
        public int Relation;

        public IFaction MapFaction => Clan.Kingdom;

        public int GetRelationWithPlayer() { return Relation; }
    }
}

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class DeclareWarAction
    {
        public static void Apply(IFaction faction1, IFaction faction2)
        {
            faction1.Enemies.Add(faction2);
            faction2.Enemies.Add(faction1);
        }
    }
}

namespace Helpers
{
    public static class FactionHelper
    {
        public static List<Kingdom> GetPossibleKingdomsToDeclareWar(Kingdom kingdom)
        {
            return Kingdom.All.Where(other => other != kingdom && !kingdom.Enemies.Contains(other)).ToList();
        }
    }
}

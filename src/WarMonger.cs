/*
 * Adds a branch to the main hero conversation that lets the player, while in a kingdom, declare
 * war on one kingdom or on every possible target at once. The submodule adds the behavior at
 * campaign start, and the behavior builds its dialog lines on session launch. Each kingdom option
 * appears only when FactionHelper lists that kingdom as a possible war target. Choosing an option
 * declares war and sets the FACTION text variable that the closing NPC line shows. Two private
 * helpers read appSettings values from the config file next to this assembly.
 */
using System;
using System.Configuration;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace InciteWar
{
    public class WarMonger : MBSubModuleBase
    {
        protected override void OnGameStart(Game game, IGameStarter gameStarter)
        {
            base.BeginGameStart(game);
            // The cast gives null outside a campaign game, so the null-conditional call then adds
            // no behavior.
            CampaignGameStarter campaignGameStarter = gameStarter as CampaignGameStarter;
            campaignGameStarter?.AddBehavior(new warworker());

        }

    }
    public class  warworker : CampaignBehaviorBase
    {
        /// <summary>
        /// Nothing is saved, because the dialog lines are rebuilt on every session launch instead
        /// of being stored.
        /// </summary>
        public override void SyncData(IDataStore dataStore)
        {

        }

        public override void RegisterEvents()
        {
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, addGoToWarLines);
        }

        public void addGoToWarLines(CampaignGameStarter starter)
        {
            // The branch starts from this token and the closing line returns to it, so the
            // conversation goes back to the hero's main options.
            string startAgainId = "hero_main_options";

            starter.AddPlayerLine("player_is_inciting_war", startAgainId, "player_ask_incite_war_optionpicked", "{=5a0NhbOA}I'm bored, let's incite war!",
                delegate {
                    // your own clan is not part of a kingdom, don't show the value
                    if (Hero.MainHero.Clan.Kingdom is null) return false;
                    return true; 
                }, 
                null,
                100, null, null);

            starter.AddDialogLine("player_is_inciting_war2", "player_ask_incite_war_optionpicked", "player_ask_incite_war_listoptions", "{=lantarel1}Who should we incite?",
                delegate {
                    return true;
                },
                null,
                100, null);

            // The counter keeps player line ids unique: with three kingdoms they get ids 0 to 2,
            // and the "all" line gets 3.
            int fi = 0;
            foreach (Kingdom kingdom in Kingdom.All)
            {
                // One line is built for each kingdom that exists at session launch. Its label
                // shows the leader's relation with the player. Each delegate captures its own
                // foreach variable.
                starter.AddPlayerLine("player_is_inciting_war_" + fi++, "player_ask_incite_war_listoptions", "player_is_inciting_war3", "{=5a0NhbOA}" + kingdom.Name + " led by " + kingdom.Leader.Name + " (" + kingdom.Leader.GetRelationWithPlayer() + ")",
                delegate {
                    // Kingdoms are matched by display name string, not by object.
                    return conversation_player_is_asking_to_incitewar_check(kingdom.Name.ToString());
                },
                delegate {
                    conversation_player_is_asking_to_incitewar_on_faction(kingdom.Name.ToString());
                },
                100, null, null);
            }
            starter.AddPlayerLine("player_is_inciting_war_" + fi++, "player_ask_incite_war_listoptions", "player_is_inciting_war3", "{=5a0NhbOA}All of them.  ALL. OF. THEM.",
               delegate {
                   // The "all" option is shown only when at least one kingdom can be targeted.
                   if (Helpers.FactionHelper.GetPossibleKingdomsToDeclareWar(Hero.MainHero.Clan.Kingdom).Count > 0)
                           return true;
                   return false;
               },
               delegate {
                   conversation_player_is_asking_to_incitewar_on_everyone();
               },
               100, null, null);

            starter.AddPlayerLine("player_is_inciting_war_nevermind", "player_ask_incite_war_listoptions", "player_is_inciting_war3", "Nevermind...",
                            delegate {
                                return true;
                            },
                            null,
                            100, null, null);
            // The {FACTION} text comes from whichever consequence delegate ran just before this
            // line.
            starter.AddDialogLine("player_is_inciting_war3", "player_is_inciting_war3", startAgainId, "{=lantarel1}We declared war on {FACTION}!",
                null,
                null,
                100, null);

        }

        public void conversation_player_is_asking_to_incitewar_on_faction(string kingdom)
        {
            var possibleTargets = Helpers.FactionHelper.GetPossibleKingdomsToDeclareWar(Hero.MainHero.Clan.Kingdom);
            // The failure text is set first and stays in place unless a possible target's name
            // matches.
            MBTextManager.SetTextVariable("FACTION", "... hrm, I wasn't able to declare war on " + kingdom, false);
            foreach (var target in possibleTargets)
            {
                if (target.Name.ToString() == kingdom)
                {
                    DeclareWarAction.Apply(Hero.MainHero.MapFaction, target); //this line is the one which declares war
                    MBTextManager.SetTextVariable("FACTION", kingdom, false);
                    // Only the first target with a matching name gets war declared.
                    break;
                }
            }

        }

        public void conversation_player_is_asking_to_incitewar_on_everyone()
        {
            var possibleTargets = Helpers.FactionHelper.GetPossibleKingdomsToDeclareWar(Hero.MainHero.Clan.Kingdom);
            foreach (var target in possibleTargets)
            {
                DeclareWarAction.Apply(Hero.MainHero.MapFaction, target); //this line is the one which declares war
            }
            // This message is set whether the loop declared zero or many wars.
            MBTextManager.SetTextVariable("FACTION", "... Everyone?  Really!? Madness!", false);
        }

        /// <summary>
        /// Returns true only if the name matches a kingdom in the current list of possible targets.
        /// </summary>
        public bool conversation_player_is_asking_to_incitewar_check(string kingdom)
        {
            var possibleTargets = Helpers.FactionHelper.GetPossibleKingdomsToDeclareWar(Hero.MainHero.Clan.Kingdom);
            foreach (var target in possibleTargets)
            {
                if (target.Name.ToString() == kingdom)
                {
                    return true;
                }
            }
            return false;

        }

        /// <summary>
        /// Returns an empty string when the key is missing or its value is empty.
        /// </summary>
        private string GetAppSetting(Configuration config, string key)
        {
            KeyValueConfigurationElement element = config.AppSettings.Settings[key];
            if (!object.ReferenceEquals(element, null))
            {
                string value = element.Value;
                if (!string.IsNullOrEmpty(value))
                    return value;
            }
            return string.Empty;
        }
        /// <summary>
        /// The default is returned only when the config cannot be opened. If it opens but the key
        /// is absent, the result is an empty string.
        /// </summary>
        private string ReadConfigValue(string key, string defaultvalue)
        {
            Configuration config = null;
            string retVal = defaultvalue;
            string path = this.GetType().Assembly.Location;
            try
            {
                // Any exception is swallowed, which leaves config null.
                config = ConfigurationManager.OpenExeConfiguration(path);
            }
            catch (Exception)
            {

            }
            if (!object.ReferenceEquals(config, null))
            {
                retVal = GetAppSetting(config, key);
            }
            return retVal;
        }


    }
}

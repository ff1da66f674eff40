// Does the game's part: builds a campaign world from the arguments (Kingdom=Leader=relation, the player's
// clan in the first kingdom, or in none when the first argument is -), loads the module through its
// SubModule.xml, launches the session and holds the conversation with a lord on the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace InciteWar.Example
{
    public static class Program
    {
        public static CampaignGameStarter Start(string[] args)
        {
            Kingdom.All = args.Where(arg => arg != "-").Select(arg => arg.Split('=')).Select(part => new Kingdom
            {
                Name = new TextObject(part[0]),
                Leader = new Hero { Name = new TextObject(part[1]), Relation = int.Parse(part[2]) }
            }).ToList();
            Hero.MainHero = new Hero { Clan = new Clan { Kingdom = args.FirstOrDefault() == "-" ? null : Kingdom.All.FirstOrDefault() } };
            CampaignEvents.OnSessionLaunchedEvent = new CampaignEvent<CampaignGameStarter>();
            var starter = new CampaignGameStarter();
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            foreach (XElement subModule in XDocument.Load(Path.Combine(folder, "SubModule.xml")).Descendants("SubModule"))
            {
                Type type = Assembly.LoadFrom(Path.Combine(folder, (string)subModule.Element("DLLName").Attribute("value")))
                    .GetType((string)subModule.Element("SubModuleClassType").Attribute("value"));
                type.GetMethod("OnGameStart", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(Activator.CreateInstance(type), new object[] { new Game(), starter });
            }
            starter.Behaviors.ForEach(behavior => behavior.RegisterEvents());
            CampaignEvents.OnSessionLaunchedEvent.Invoke(starter);
            return starter;
        }

        // The player's or the lord's lines at the token whose condition holds.
        private static IEnumerable<ConversationLine> Holding(CampaignGameStarter starter, string token, bool isPlayer)
        {
            return starter.Lines.Where(line => line.IsPlayer == isPlayer && line.InputToken == token && (line.Condition?.Invoke() ?? true));
        }

        public static List<ConversationLine> Options(CampaignGameStarter starter, string token)
        {
            return Holding(starter, token, true).ToList();
        }

        // Runs the chosen player line's consequence and gives the lord's reply.
        public static ConversationLine Choose(CampaignGameStarter starter, ConversationLine chosen)
        {
            chosen.Consequence?.Invoke();
            return Holding(starter, chosen.OutputToken, false).First();
        }

        public static void Main(string[] args)
        {
            CampaignGameStarter starter = Start(args);
            string token = "hero_main_options";
            while (true)
            {
                List<ConversationLine> options = Options(starter, token);
                for (int i = 0; i < options.Count; i++)
                    Console.WriteLine((i + 1) + ". " + options[i].Text);
                if (!int.TryParse(Console.ReadLine(), out int number) || number < 1 || number > options.Count)
                    return;
                ConversationLine reply = Choose(starter, options[number - 1]);
                Console.WriteLine("Lord: " + reply.Text);
                token = reply.OutputToken;
            }
        }
    }
}

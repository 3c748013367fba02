using System.Collections.Generic;
using System.Linq;
using GameServer;
using TorlaNex.MightAndMayhem.Client.Data;
using Xunit;

namespace Norvelia.Tests
{
    public class AllianceRaidTests
    {
        /// <summary>
        /// Taps through a first-visit dialogue of the given lines; it closes some frames after the
        /// last.
        /// </summary>
        private static string[] TapDialogue(int lines)
        {
            return Enumerable.Repeat(new[] { "click ModalCharacterDialogue/Modal", "wait 5" }, lines - 1).SelectMany(c => c)
                .Concat(new[] { "click ModalCharacterDialogue/Modal", "wait 40" }).ToArray();
        }

        /// <summary>
        /// The account leads an alliance whose vault holds the raid's gold cost (founding and
        /// depositing are other tests' jobs).
        /// </summary>
        private static AllianceData LeadAlliance(StandInAccount leader, int gold)
        {
            AllianceData alliance = AllianceTests.Alliance("Iron Wolves", leader.AccountID, leader.DisplayName);
            alliance.StoredGold = gold;
            leader.Data.account.AllianceGuid = alliance.AllianceGuid;
            return alliance;
        }

        /// <summary>
        /// The leader begins the raid from the vault, joins its first encounter (a horde of two
        /// orcs) from the raid map, fights with a level 20 team, fells one orc and forfeits: the
        /// horde's results show the knockout, their type and the fallen troops, and back on the
        /// raid map the encounter has one orc left.
        /// </summary>
        [Fact]
        public void HordeEncounter_OneOrcFelled_ResultsAndTheHordeLeft()
        {
            using (PlayerRun run = new PlayerRun())
            {
                run.Server.Handlers.NewAccountSettings.PlayerLevel = 20;
                run.Server.Handlers.NewAccountSettings.StartingCharacters = new[] { 1, 2, 3 }.Select(id => new CharacterData(id, 20, 1)).ToList();
                run.Play(PlayerRun.ToMainMenu);
                // The raid's normal difficulty costs 1000 gold.
                AllianceData alliance = LeadAlliance(run.Server.Handlers.Accounts.All.Single(), 1000);
                run.Server.Handlers.Alliances.Add(alliance);

                List<string> screens = run.Play(new[] { "wait 500" }.Concat(TapDialogue(2)).Concat(new[]
                {
                    "click BattleMenu/DragPanel/AllianceButton",
                    "wait 200",
                }).Concat(TapDialogue(3)).Concat(new[]
                {
                    "click AllianceMenu/BottomBarContainer/BattleButton",
                    "wait 60",
                    "click AllianceMenu/Content/Panel_Base_Battle/Panel_Base_Battle_RaidSelection/RaidGrid/RaidTemplate(Clone)",
                    "wait 60",
                }).Concat(TapDialogue(4)).Concat(new[]
                {
                    "click AllianceMenu/Content/Panel_Base_Battle/Panel_Base_Battle_RaidDetails/BeginRaidButton",
                    "wait 120",
                }).Concat(TapDialogue(3)).Concat(new[]
                {
                    "click e0_2/NodeContainer/RaidEncounterNode(Clone)",
                    "wait 60",
                    "click MapObjectContextMenu/Container/Bottom/ButtonGrid/ButtonTemplate(Clone)",
                    "wait 100",
                }).Concat(TapDialogue(2)).Concat(new[] { "(Clone)", "(Clone)#2", "(Clone)#3" }.SelectMany(slot => new[]
                {
                    "click AllianceEncounterBattleMenu/Content/FighterSelectionGrid/FighterSelectionTemplate" + slot,
                    "wait 60",
                    "click ModalSelectCharacter/Content/SelectButton",
                    "wait 90",
                })).Concat(new[]
                {
                    "click AllianceEncounterBattleMenu/Content/StartBattleButton",
                    "wait 600",
                }).Concat(BattleTests.Strike("c1e1s1")).Concat(new[] { "wait 300" }).Concat(BattleTests.Strike("c2e1s1")).Concat(BattleTests.Strike("c3e1s1")).Concat(new[]
                {
                    "wait 60",
                    "screens",
                    "click BattleHUD/Content/PlayerButtonsContainer/ForfeitButton",
                    "wait 60",
                    "click ModalForfeitMatch/Content/ForfeitButton",
                    "wait 900 BattleResults_HordeEncounter/Main_Panel/ContinueButton",
                    "screens",
                }).Concat(TapDialogue(2)).Concat(new[]
                {
                    "click BattleResults_HordeEncounter/Main_Panel/ContinueButton",
                    "wait 200",
                    "screens",
                }).ToArray());

                // Level 20 strikes (195 each) fell the first orc (500) in the team's second round.
                Assert.Contains("BattleHUD/Content/OpponentHorde  [Text] \"Enemies left: 1\"", screens[0]);
                Assert.Contains("BattleResults_HordeEncounter/Main_Panel/TotalKOs  [Text] \"1\"", screens[1]);
                Assert.Contains("BattleResults_HordeEncounter/Main_Panel/Defeat  [Text] \"Defeat\"", screens[1]);
                Assert.Contains("BattleResults_HordeEncounter/Main_Panel/BattleType  [Text] \"Horde\"", screens[1]);
                Assert.Contains("BattleResults_HordeEncounter/Main_Panel/TroopDetails  [Text] \"Some of your troops fell in battle.\"", screens[1]);
                Assert.Contains("AllianceMenu/Content/Panel_Base_Battle/Panel_Base_Battle_RaidMap/RaidName  [Text] \"Orc Warcamp\"", screens[2]);
                Assert.Contains("AllianceEncounterBattleMenu/Content/Objective  [Text] \"Horde left: 1/2\"", screens[2]);
                Assert.Equal(0, alliance.StoredGold);
                Assert.Equal(1, alliance.ActiveRaid.ActiveEncounter.HordeCounter);
            }
        }
    }
}

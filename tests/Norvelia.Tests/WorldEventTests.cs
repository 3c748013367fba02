using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using Xunit;

namespace Norvelia.Tests
{
    public class WorldEventTests
    {
        /// <summary>Picks a hero, then an enemy it strikes with its first ability.</summary>
        private static string[] Strike(string hero, string enemy)
        {
            return new[]
            {
                "click Characters/" + hero + "(Clone)", "wait 15",
                "click BattleHUD/Content/AbilityContainer/AbilityGrid/AbilityTemplate(Clone)", "wait 15",
                "click Characters/" + enemy, "wait 150",
            };
        }

        /// <summary>
        /// World events open past campaign difficulty 1, where the event's first wave stands at
        /// level 36 (3275 health); level 700 heroes (power 3595) fell one with each strike.
        /// The first wave falls in rounds 1 and 3, the second (level 37) comes in, the player
        /// forfeits: one wave cleared pays the first reward chest, 36 × 10 gold and a token.
        /// The event is reached through the world map, after the main menu's World Event menu was
        /// opened and closed; after the results its node opens it again, done until the next event.
        /// </summary>
        [Fact]
        public void WorldEvent_ClearingAWave_PaysItsChestOnTheResults()
        {
            using (PlayerRun run = new PlayerRun())
            {
                run.Server.Handlers.NewAccountSettings.CampaignDifficulty = 2;
                run.Server.Handlers.NewAccountSettings.StartingCharacters = new List<CharacterData>
                {
                    new CharacterData(1, 700, 1), new CharacterData(2, 700, 1), new CharacterData(3, 700, 1),
                };
                string[] pickThree = new[] { "", "#2", "#3" }.SelectMany(n => new[]
                {
                    "click WorldEventMenu/BattleContainer/FighterSelectionGrid/FighterSelectionTemplate(Clone)" + n, "wait 40",
                    "click ModalSelectCharacter/Content/SelectButton", "wait 40",
                }).ToArray();
                // A third of the results open with a taunt of two lines.
                string[] tapTaunt = { "wait 120 ModalCharacterDialogue/Modal", "wait 50", "click ModalCharacterDialogue/Modal", "wait 40", "click ModalCharacterDialogue/Modal", "wait 40" };

                List<string> screens = run.Play(PlayerRun.ToMainMenu.Concat(new[]
                {
                    "click BattleMenu/DragPanel/WorldEventButton", "wait 100 WorldEventMenu/CloseButton", "wait 60",
                    "click WorldEventMenu/CloseButton", "wait 60",
                    "click BattleMenu/DragPanel/CampaignButton",
                }).Concat(EliteTournamentTests.Dialogue(6)).Concat(EliteTournamentTests.Dialogue(3)).Concat(new[]
                {
                    "click WorldMapMenu/Nodes/EventNodeTemplate(Clone)", "wait 100 WorldEventMenu/BeginButton",
                    "click WorldEventMenu/BeginButton", "wait 100 ModalCharacterDialogue/Modal", "wait 50", "screens",
                    "click ModalCharacterDialogue/Modal", "wait 40", "click ModalCharacterDialogue/Modal", "wait 40", "click ModalCharacterDialogue/Modal", "wait 100",
                    "click ModalCharacterDialogue/Modal", "wait 40", "click ModalCharacterDialogue/Modal", "wait 40",
                }).Concat(pickThree).Concat(new[] { "click WorldEventMenu/BattleButton", "wait 900 BattleHUD/Content/EndTurnButton" })
                    .Concat(Strike("c1e1s1", "c4e1s1(Clone)")).Concat(new[] { "wait 1200 BattleHUD/Content/EndTurnButton" })
                    .Concat(Strike("c1e1s1", "c4e1s1(Clone)#2")).Concat(Strike("c2e1s1", "c4e1s1(Clone)#3")).Concat(new[]
                {
                    "click BattleHUD/Content/EndTurnButton", "wait 100", "wait 1200 BattleHUD/Content/EndTurnButton", "screens",
                    "click BattleHUD/Content/PlayerButtonsContainer/ForfeitButton", "wait 300 ModalForfeitMatch/Content/ForfeitButton", "wait 30",
                    "click ModalForfeitMatch/Content/ForfeitButton", "wait 1500 BattleResults_WorldEvent/Main_Panel",
                }).Concat(tapTaunt).Concat(new[]
                {
                    "wait 600 BattleResults_WorldEvent/Main_Panel/Rewards/Reward1/TapToOpen", "screens",
                    "click BattleResults_WorldEvent/Main_Panel/Rewards/Reward1", "wait 300 ModalChest/TapToOpen",
                    "click ModalChest/Modal", "wait 900 BattleResults_WorldEvent/Main_Panel/ContinueButton", "screens",
                    "click BattleResults_WorldEvent/Main_Panel/ContinueButton", "wait 300 WorldMapMenu/Nodes/EventNodeTemplate(Clone)", "wait 60",
                    "click WorldMapMenu/Nodes/EventNodeTemplate(Clone)", "wait 100 WorldEventMenu/InfoContainer/OnCooldownText", "screens",
                }).ToArray());

                Assert.Contains("ModalCharacterDialogue/Anchor/Textbox/Title  [Text] \"Lorcan\"", screens[0]);
                Assert.Contains("ModalCharacterDialogue/Anchor/Textbox/Dialogue  [Text] \"So the castle sends its little heroes.\"", screens[0]);
                Assert.Contains("OpponentCharacterTemplate(Clone)#3/LevelText  [Text] \"37\"", screens[1]);
                Assert.Contains("BattleResults_WorldEvent/Main_Panel/WavesCompleted  [Text] \"Waves completed: 1\"", screens[2]);
                Assert.Contains("Gold/GoldText  [Text] \"1360\"", screens[3]);
                Assert.Contains("WorldEventMenu/InfoContainer/EventCompletedText  [Text] \"Coming soon\"", screens[4]);
                AccountData account = run.Server.Handlers.Accounts.All.Single().Data.account;
                Assert.Equal(1360, account.Gold);
                Assert.Equal(1, account.Tokens);
            }
        }
    }
}

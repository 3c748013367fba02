using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Norvelia.Tests
{
    public class BattleTests
    {
        /// <summary>
        /// Main menu → campaign map → the first mission → a full team of three → start.
        /// </summary>
        private static readonly string[] ToFirstMissionBattle =
        {
            "click BattleMenu/DragPanel/CampaignButton",
            "wait 200",
            "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
            "wait 100",
            "click ModalCampaignDifficultySelect/Content/ContinueButton",
            "wait 100",
            "click BattleMapMenu/Content/MapContainer/MapTemplate(Clone)/Nodes/MissionNodeTemplate(Clone)",
            "wait 100",
            "click CampaignMenu/Content/FighterSelectionGrid/FighterSelectionTemplate(Clone)",
            "wait 60",
            "click ModalSelectCharacter/Content/SelectButton",
            "wait 90",
            "click CampaignMenu/Content/FighterSelectionGrid/FighterSelectionTemplate(Clone)#2",
            "wait 60",
            "click ModalSelectCharacter/Content/SelectButton",
            "wait 90",
            "click CampaignMenu/Content/FighterSelectionGrid/FighterSelectionTemplate(Clone)#3",
            "wait 60",
            "click ModalSelectCharacter/Content/SelectButton",
            "wait 90",
            "click CampaignMenu/Content/StartBattleButton",
            "wait 600",
        };

        [Fact]
        public void FirstMission_KnightsStrikeTakesItsPowerFromTheOrc()
        {
            using (PlayerRun run = new PlayerRun())
            {
                List<string> screens = run.Play(PlayerRun.ToMainMenu.Concat(ToFirstMissionBattle).Concat(new[]
                {
                    "screens",
                    "click Characters/c1e1s1(Clone)",
                    "wait 15",
                    "click BattleHUD/Content/AbilityContainer/AbilityGrid/AbilityTemplate(Clone)",
                    "wait 15",
                    "click Characters/c4e1s1(Clone)",
                    "wait 90",
                    "screens",
                }).ToArray());

                Assert.Contains("BattleHUD/Content/OpponentName  [Text] \"The Road In\"", screens[0]);
                Assert.Contains("BattleHUD/Content/EndTurnButton", screens[0]);
                // Strike: one enemy takes the level 1 knight's power (50) off its 500 health.
                Assert.Contains("OpponentCharacterTemplate(Clone)/HealthText  [Text] \"450/500\"", screens[1]);
            }
        }

        [Fact]
        public void Forfeit_EndsInDefeatWithoutLoot()
        {
            using (PlayerRun run = new PlayerRun())
            {
                List<string> screens = run.Play(PlayerRun.ToMainMenu.Concat(ToFirstMissionBattle).Concat(new[]
                {
                    "click BattleHUD/Content/PlayerButtonsContainer/ForfeitButton",
                    "wait 60",
                    "click ModalForfeitMatch/Content/ForfeitButton",
                    "wait 900",
                    "click ModalCharacterDialogue/Modal",
                    "wait 30",
                    "click ModalCharacterDialogue/Modal",
                    "wait 30",
                    "click ModalCharacterDialogue/Modal",
                    "wait 200",
                    "screens",
                }).ToArray());

                Assert.Contains("BattleResults_Campaign/Main_Panel/MissionStatus  [Text] \"Defeated\"", screens[0]);
                Assert.Contains("BattleResults_Campaign/Main_Panel/LootGold  [Text] \"0\"", screens[0]);
                Assert.Contains("BattleResults_Campaign/Main_Panel/RetryButton", screens[0]);
            }
        }
    }
}

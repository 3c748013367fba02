using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using Xunit;

namespace Norvelia.Tests
{
    public class BattleTests
    {
        /// <summary>
        /// Main menu → campaign map → the first mission (through the map's tutorial overlay, which
        /// points at its node) → the knight in the team's first slot.
        /// </summary>
        internal static readonly string[] ToFirstMissionWithTheKnight =
        {
            "click BattleMenu/DragPanel/CampaignButton",
            "wait 200",
            "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
            "wait 100",
            "click ModalCampaignDifficultySelect/Content/ContinueButton",
            "wait 100",
            "click ModalTutorialOverlay/HitboxTemplate(Clone)/Container/Hitbox",
            "wait 100",
            "click CampaignMenu/Content/FighterSelectionGrid/FighterSelectionTemplate(Clone)",
            "wait 60",
            "click ModalSelectCharacter/Content/SelectButton",
            "wait 90",
        };

        /// <summary>... and the archer and the cleric in the other two slots → start.</summary>
        internal static readonly string[] ToFirstMissionBattle = ToFirstMissionWithTheKnight.Concat(new[]
        {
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
        }).ToArray();

        /// <summary>
        /// An account with the Bandit as a fourth fighter (as the first-start tutorial leaves it)
        /// opens its first team screen on normal: the Priestess's team tutorial puts the Knight in
        /// the third slot beside the Bandit; the Archer fills the first.
        /// </summary>
        [Fact]
        public void FirstMission_KnightsStrikeTakesItsPowerFromTheOrc()
        {
            using (PlayerRun run = new PlayerRun())
            {
                run.Server.Handlers.NewAccountSettings.StartingCharacters = new[] { 1, 2, 3, 27 }.Select(id => new CharacterData(id, 1, 1)).ToList();
                List<string> screens = run.Play(PlayerRun.ToMainMenu.Concat(ToFirstMissionWithTheKnight.Take(8)).Concat(new[]
                {
                    "wait 100 ModalCharacterDialogue/Modal",
                    "wait 60",
                    "screens",
                    "click ModalCharacterDialogue/Modal",
                    "wait 30",
                    "click ModalCharacterDialogue/Modal",
                    "wait 100 ModalTutorialOverlay/HitboxTemplate(Clone)/Container/Hitbox",
                    "wait 30",
                    "click ModalTutorialOverlay/HitboxTemplate(Clone)/Container/Hitbox",
                    "wait 60 ModalSelectCharacter/Content/SelectButton",
                    "wait 30",
                    "click ModalSelectCharacter/Content/SelectButton",
                    "wait 100 ModalCharacterDialogue/Modal",
                    "wait 60",
                    "click ModalCharacterDialogue/Modal",
                    "wait 60",
                    "click CampaignMenu/Content/FighterSelectionGrid/FighterSelectionTemplate(Clone)#2",
                    "wait 60 ModalSelectCharacter/Content/SelectButton",
                    "wait 30",
                    "click ModalSelectCharacter/Content/SelectButton",
                    "wait 90",
                    "click CampaignMenu/Content/StartBattleButton",
                    "wait 600",
                    "screens",
                    "click Characters/c1e1s1(Clone)",
                    "wait 15",
                    "click BattleHUD/Content/AbilityContainer/AbilityGrid/AbilityTemplate(Clone)",
                    "wait 15",
                    "click Characters/c4e1s1(Clone)",
                    "wait 90",
                    "screens",
                }).ToArray());

                Assert.Contains("ModalCharacterDialogue/Anchor/Textbox/Dialogue  [Text] \"You have more fighters than a team can take, commander.\"", screens[0]);
                Assert.Contains("BattleHUD/Content/OpponentName  [Text] \"The Road In\"", screens[1]);
                Assert.Contains("BattleHUD/Content/EndTurnButton", screens[1]);
                // Strike: one enemy takes the level 1 knight's power (50) off its 500 health.
                Assert.Contains("OpponentCharacterTemplate(Clone)/HealthText  [Text] \"450/500\"", screens[2]);
            }
        }

        /// <summary>A hero strikes the orc with its first ability.</summary>
        internal static string[] Strike(string hero)
        {
            return new[]
            {
                "click Characters/" + hero + "(Clone)",
                "wait 15",
                "click BattleHUD/Content/AbilityContainer/AbilityGrid/AbilityTemplate(Clone)",
                "wait 15",
                "click Characters/c4e1s1(Clone)",
                "wait 120",
            };
        }

        /// <summary>Each hero of the team strikes the orc once.</summary>
        private static readonly string[] EachHeroStrikes = new[] { "c1e1s1", "c2e1s1", "c3e1s1" }.SelectMany(Strike).ToArray();

        [Fact]
        public void FirstMission_KillingTheOrcWinsTheServersGold()
        {
            using (PlayerRun run = new PlayerRun())
            {
                // Rounds 1 and 3 (1 and 3 AP) take 200 of the orc's 500, round 5 another 150 and
                // ends by hand, round 7 kills it.
                List<string> screens = run.Play(PlayerRun.ToMainMenu.Concat(ToFirstMissionBattle)
                    .Concat(EachHeroStrikes.Take(6)).Concat(new[] { "wait 300" })
                    .Concat(EachHeroStrikes).Concat(new[] { "wait 300" })
                    .Concat(EachHeroStrikes).Concat(new[] { "click BattleHUD/Content/EndTurnButton", "wait 400" })
                    .Concat(EachHeroStrikes).Concat(new[]
                    {
                        "wait 900 ModalChest/TapToOpen",
                        "wait 10",
                        "click ModalChest/Modal",
                        "wait 900 ModalCharacterDialogue/Modal",
                        "wait 60",
                        "click ModalCharacterDialogue/Modal",
                        "wait 30",
                        "click ModalCharacterDialogue/Modal",
                        "wait 30",
                        "click ModalCharacterDialogue/Modal",
                        "wait 300 BattleResults_Campaign/Main_Panel/NextButton",
                        "screens",
                    }).ToArray());

                Assert.Contains("BattleResults_Campaign/Main_Panel/MissionStatus  [Text] \"Victory\"", screens[0]);
                // The first mission pays what the team screen promised: 60 gold, on top of the new
                // account's 1000, and 7 orbs in the chest.
                Assert.Contains("BattleResults_Campaign/Main_Panel/LootGold  [Text] \"60\"", screens[0]);
                Assert.Contains("BattleResults_Campaign/Main_Panel/LootOrbs  [Text] \"7\"", screens[0]);
                Assert.Contains("Currencies/Gold/GoldText  [Text] \"1060\"", screens[0]);
                Assert.Contains("BattleResults_Campaign/Main_Panel/NextButton", screens[0]);
                Assert.Contains(1, run.Server.Handlers.Accounts.All.Single().Data.account.CampaignMissions);
            }
        }

        /// <summary>
        /// A new account whose campaign difficulty opens Legendary goes to the campaign through the
        /// world map (the world event's dialogues, then the first zone); the first mission opens on
        /// Legendary, its orc evolved twice, and the battle is forfeited.
        /// </summary>
        [Fact]
        public void Forfeit_OnLegendary_EndsInDefeatWithoutLoot()
        {
            using (PlayerRun run = new PlayerRun())
            {
                run.Server.Handlers.NewAccountSettings.CampaignDifficulty = 3;
                List<string> screens = run.Play(PlayerRun.ToMainMenu
                    .Concat(new[] { "click BattleMenu/DragPanel/CampaignButton" }).Concat(EliteTournamentTests.Dialogue(6)).Concat(EliteTournamentTests.Dialogue(3))
                    .Concat(new[] { "click WorldMapMenu/Nodes/ZoneNodeTemplate(Clone)/Hitbox", "wait 200" })
                    .Concat(ToFirstMissionBattle.Skip(2)).Concat(new[]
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

                Assert.Contains("BattleResults_Campaign/Main_Panel/MissionName  [Text] \"The Road In - Legendary\"", screens[0]);
                Assert.Contains("BattleResults_Campaign/Main_Panel/MissionStatus  [Text] \"Defeated\"", screens[0]);
                Assert.Contains("BattleResults_Campaign/Main_Panel/LootGold  [Text] \"0\"", screens[0]);
                Assert.Contains("BattleResults_Campaign/Main_Panel/RetryButton", screens[0]);
            }
        }
    }
}

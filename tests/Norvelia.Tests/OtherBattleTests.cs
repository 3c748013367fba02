/*
 * Arena tests: being paired with an opponent, losing trophies on a forfeit, the lock below level
 * 5, and the prompt for a partial team. `ArenaRun` makes a run whose new account starts at level
 * 5. The shared command blocks go from the main menu into the arena with one fighter selected, and
 * then step past the taunt dialogue that only sometimes appears. Each test adds its own steps
 * after these blocks and checks the screens it dumped, plus the stored trophies in one case.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Norvelia.Tests
{
    public class OtherBattleTests
    {
        /// <summary>
        /// The arena opens at player level 5 (Account.ArenaAccessible); reaching it by play takes
        /// many campaign battles, so the account starts at that level.
        /// </summary>
        private static PlayerRun ArenaRun()
        {
            PlayerRun run = new PlayerRun();
            // Set before `Play`, because the account is created with this level when the run
            // starts.
            run.Server.Handlers.NewAccountSettings.PlayerLevel = 5;
            return run;
        }

        /// <summary>
        /// Ends on Start with one fighter selected, which raises the partial-team alert the callers
        /// answer.
        /// </summary>
        private static readonly string[] ToArenaWithOneFighter =
        {
            "click BattleMenu/DragPanel/ArenaButton",
            "wait 100",
            "click MultiplayerMenu/FighterSelectionGrid/FighterSelectionTemplate(Clone)",
            "wait 100",
            "click ModalSelectCharacter/Content/SelectButton",
            "wait 100",
            "click MultiplayerMenu/StartBattleButton",
            "wait 30",
        };

        /// <summary>
        /// After the new enemies, an arena battle shows the world event's battle-start taunt one
        /// time in three (two lines): tapped through when it shows.
        /// </summary>
        private static readonly string[] TauntIfShown =
        {
            "wait 180 ModalCharacterDialogue/Modal",
            "wait 60",
            "click ModalCharacterDialogue/Modal",
            "wait 60",
            "click ModalCharacterDialogue/Modal",
            "wait 60",
        };

        /// <summary>
        /// The server pairs the queued team with an AI team of the same size.
        /// </summary>
        [Fact]
        public void Arena_QueuedFighterMeetsAnOpponentTeamOfTheSameSize()
        {
            using (PlayerRun run = ArenaRun())
            {
                List<string> screens = run.Play(PlayerRun.ToMainMenu.Concat(ToArenaWithOneFighter).Concat(new[]
                {
                    "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
                    "wait 1500 ModalNewEnemy/Content/ContinueButton",
                    "screens",
                }).ToArray());

                Assert.Contains("BattleHUD/Content/OpponentName  [Text] \"Challenger\"", screens[0]);
                Assert.Contains("PlayerTeamGrid/PlayerCharacterTemplate(Clone)  [Button]", screens[0]);
                // One player card and no "#2", and the same for the opponent grid, so both teams
                // have exactly one fighter.
                Assert.DoesNotContain("PlayerTeamGrid/PlayerCharacterTemplate(Clone)#2", screens[0]);
                Assert.Contains("OpponentTeamGrid/OpponentCharacterTemplate(Clone)  [Button]", screens[0]);
                Assert.DoesNotContain("OpponentTeamGrid/OpponentCharacterTemplate(Clone)#2", screens[0]);
            }
        }

        /// <summary>
        /// A lost arena battle costs 10 trophies: the results show the server's count, and the
        /// menu the player returns to shows the account's new total.
        /// </summary>
        [Fact]
        public void Arena_ForfeitShowsTheTrophiesLostAndTheNewTotal()
        {
            using (PlayerRun run = ArenaRun())
            {
                // 15 trophies less the 10 lost leaves the 5 asserted on the menu bar and in the
                // account.
                run.Server.Handlers.NewAccountSettings.Trophies = 15;
                List<string> screens = run.Play(PlayerRun.ToMainMenu.Concat(ToArenaWithOneFighter).Concat(new[]
                {
                    "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
                    "wait 1500 ModalNewEnemy/Content/ContinueButton",
                    "wait 30",
                    "click ModalNewEnemy/Content/ContinueButton",
                }).Concat(TauntIfShown).Concat(new[]
                {
                    "wait 900 BattleHUD/Content/PlayerButtonsContainer/ForfeitButton",
                    "wait 30",
                    "click BattleHUD/Content/PlayerButtonsContainer/ForfeitButton",
                    "wait 300 ModalForfeitMatch/Content/ForfeitButton",
                    "wait 30",
                    "click ModalForfeitMatch/Content/ForfeitButton",
                    "wait 2500 BattleResults_Arena/Main_Panel/ContinueButton",
                    "wait 300",
                    "screens",
                    "click BattleResults_Arena/Main_Panel/ContinueButton",
                    "wait 200",
                    "screens",
                }).ToArray());

                Assert.Contains("BattleResults_Arena/Main_Panel/WinnerName  [Text] \"Challenger\"", screens[0]);
                Assert.Contains("BattleResults_Arena/Main_Panel/Trophies  [Text] \"-10\"", screens[0]);
                Assert.Contains("MultiplayerMenu/StartBattleButton", screens[1]);
                Assert.Contains("MenuBarTopMain/Container/Stats/Trophies  [Text] \"5\"", screens[1]);
                Assert.Equal(5, run.Server.Handlers.Accounts.All.Single().Data.account.Trophies);
            }
        }

        [Fact]
        public void Arena_IsLockedBelowLevelFive()
        {
            using (PlayerRun run = new PlayerRun())
            {
                // The default new account is below level 5, so only the locked button is shown.
                List<string> screens = run.Play(PlayerRun.ToMainMenu.Concat(new[] { "screens" }).ToArray());

                Assert.Contains("BattleMenu/DragPanel/ArenaLockedButton", screens[0]);
                Assert.DoesNotContain("BattleMenu/DragPanel/ArenaButton", screens[0]);
            }
        }

        [Fact]
        public void Arena_PartialTeamAsksFirstAndNoStaysInTheMenu()
        {
            using (PlayerRun run = ArenaRun())
            {
                List<string> screens = run.Play(PlayerRun.ToMainMenu.Concat(ToArenaWithOneFighter).Concat(new[]
                {
                    "screens",
                    "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)#2",
                    "wait 60",
                    "screens",
                }).ToArray());

                Assert.Contains("ModalAlert/Content/Body  [Text] \"Your team is not full.\"", screens[0]);
                Assert.DoesNotContain("ModalAlert", screens[1]);
                Assert.DoesNotContain("MultiplayerQueue", screens[1]);
                Assert.Contains("MultiplayerMenu/StartBattleButton", screens[1]);
            }
        }
    }
}

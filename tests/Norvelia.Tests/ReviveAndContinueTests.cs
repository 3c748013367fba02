using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Norvelia.Tests
{
    public class ReviveAndContinueTests
    {
        /// <summary>
        /// The first mission with the knight alone (yes to starting with a team that is not full),
        /// the battle at 50 times speed (the HUD's timescale button, tapped three times).
        /// </summary>
        private static readonly string[] ToFirstMissionAlone = BattleTests.ToFirstMissionWithTheKnight.Concat(new[]
        {
            "click CampaignMenu/Content/StartBattleButton",
            "wait 60",
            "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
            "wait 900 BattleHUD/Content/EndTurnButton",
            "wait 30",
            "click BattleHUD/Content/TimescaleButton",
            "click BattleHUD/Content/TimescaleButton",
            "click BattleHUD/Content/TimescaleButton",
            "wait 10",
        }).ToArray();

        /// <summary>
        /// Waits for the player's turn and ends it without acting, through the prompt (the end
        /// turn button stays until the server has ended the round).
        /// </summary>
        private static readonly string[] EndTurnUnused =
        {
            "wait 600 BattleHUD/Content/EndTurnButton",
            "wait 10",
            "click BattleHUD/Content/EndTurnButton",
            "wait 100 ModalEndTurn/Content/EndTurnButton",
            "wait 10",
            "click ModalEndTurn/Content/EndTurnButton",
            "wait 90",
        };

        /// <summary>
        /// The orc's strikes (50 each, one a round) fell the knight's 500 in its tenth round. The
        /// new account's 50 gems pay the 25 the offer asks; accepting revives the knight and the
        /// player's next turn begins.
        /// </summary>
        [Fact]
        public void FirstMission_LostAloneRevivesForGemsAndFightsOn()
        {
            using (PlayerRun run = new PlayerRun())
            {
                List<string> screens = run.Play(PlayerRun.ToMainMenu.Concat(ToFirstMissionAlone)
                    .Concat(Enumerable.Repeat(EndTurnUnused, 10).SelectMany(turn => turn)).Concat(new[]
                    {
                        "wait 900 ModalReviveAndContinue/Content/ReviveButton",
                        "wait 30",
                        "screens",
                        "click ModalReviveAndContinue/Content/ReviveButton",
                        "wait 30 ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
                        "wait 60",
                        "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
                        "wait 300",
                        "screens",
                    }).ToArray());

                Assert.Contains("PlayerCharacterTemplate(Clone)/HealthText  [Text] \"0/500\"", screens[0]);
                Assert.Contains("ModalReviveAndContinue/Content/ReviveButton/Cost  [Text] \"25\"", screens[0]);
                Assert.DoesNotContain("ModalReviveAndContinue", screens[1]);
                Assert.DoesNotContain("BattleResults_Campaign", screens[1]);
                Assert.Contains("PlayerCharacterTemplate(Clone)/HealthText  [Text] \"500/500\"", screens[1]);
                Assert.Contains("BattleHUD/Content/EndTurnButton  [Button]", screens[1]);
                Assert.Contains("Currencies/Gems/GemsText  [Text] \"25\"", screens[1]);
                Assert.Equal(25, run.Server.Handlers.Accounts.All.Single().Data.account.Gems);
            }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Norvelia.Tests
{
    public class BattleScreensTests
    {
        /// <summary>
        /// Ending the first turn with its action point unspent asks first; in round 3 the archer's
        /// second ability, Volley, hits the orc and poisons it for two rounds.
        /// </summary>
        [Fact]
        public void FirstMission_EndTurnPromptThenVolleyPoisonsTheOrcUntilItWearsOff()
        {
            using (PlayerRun run = new PlayerRun())
            {
                List<string> screens = run.Play(PlayerRun.ToMainMenu.Concat(BattleTests.ToFirstMissionBattle).Concat(new[]
                {
                    "click BattleHUD/Content/EndTurnButton",
                    "wait 60 ModalEndTurn/Content/EndTurnButton",
                    "wait 45",
                    "screens",
                    "click ModalEndTurn/Content/EndTurnButton",
                    "wait 120",
                    "wait 1200 BattleHUD/Content/EndTurnButton",
                    "wait 30",
                    "click Characters/c2e1s1(Clone)",
                    "wait 15",
                    "click BattleHUD/Content/AbilityContainer/AbilityGrid/AbilityTemplate(Clone)#2",
                    "wait 15",
                    "click Characters/c4e1s1(Clone)",
                    "wait 30",
                    "screens",
                    "wait 200",
                    "wait 1200 BattleHUD/Content/EndTurnButton",
                    "wait 30",
                    "screens",
                }).ToArray());

                Assert.Contains("ModalEndTurn/Content/EndTurnButton  [Button]", screens[0]);
                Assert.Contains("BattleHUD/Content/RoundText  [Text] \"Round 1\"", screens[0]);
                // Volley: 0.6 of the archer's power (50) off the orc's 500, and poison with 2 stacks.
                Assert.Contains("BattleHUD/Content/RoundText  [Text] \"Round 3\"", screens[1]);
                Assert.Contains("OpponentCharacterTemplate(Clone)/HealthText  [Text] \"470/500\"", screens[1]);
                Assert.Contains("OpponentCharacterTemplate(Clone)/StatusEffectGrid/StatusEffectTemplate(Clone)/Text  [Text] \"2\"", screens[1]);
                // The poison takes 0.2 of the power (10) at the end of rounds 3 and 4, then wears off.
                Assert.Contains("BattleHUD/Content/RoundText  [Text] \"Round 5\"", screens[2]);
                Assert.Contains("OpponentCharacterTemplate(Clone)/HealthText  [Text] \"450/500\"", screens[2]);
                Assert.DoesNotContain("StatusEffectTemplate(Clone)", screens[2]);
            }
        }
    }
}

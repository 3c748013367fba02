using System.Collections.Generic;
using System.Linq;
using GameServer;
using TorlaNex.MightAndMayhem.Client.Models;
using Xunit;

namespace Norvelia.Tests
{
    public class AccountRewardTests
    {
        /// <summary>
        /// The new account's welcome reward (a Phoenix Plume) is claimed from the main menu and
        /// reaches the account's items; its one daily quest slot holds "First blood" (win a
        /// campaign battle, 10 gems), which the first mission's win (on the next start) completes,
        /// and on the start after its reward is collected. The knight starts at level 90, whose
        /// strike (power 545) fells the mission's orc (500 health) in the first round. The account
        /// is 5 XP short of levels 2 and 3, which the win's 5 XP reach: the start after keeps their
        /// rewards, the Battle Cry boost and 25 gems.
        /// </summary>
        [Fact]
        public void WelcomeReward_IsClaimed_AndACampaignWinCompletesTheDailyQuestWhoseRewardIsPaid()
        {
            using (PlayerRun run = new PlayerRun())
            {
                NewAccountSettings settings = run.Server.Handlers.NewAccountSettings;
                settings.WelcomeReward = new RedeemedAccountReward
                {
                    Reward = new AccountReward { SenderName = "Norvelia", RewardCondition = AccountRewardConditions.Immediate },
                    RewardType = AccountRewardTypes.Item,
                    ObjectId = 7,
                };
                settings.StartingCharacters[0].Level = 90;

                List<string> screens = run.Play(PlayerRun.ToMainMenu.Concat(new[]
                {
                    "wait 300 ModalClaimAccountReward/Content/ClaimButton",
                    "wait 40",
                    "click ModalClaimAccountReward/Content/ClaimButton",
                    "wait 300 ModalCrateBundle/Content/CrateGridTop/CrateTemplate(Clone)",
                    "wait 60",
                    "click ModalCrateBundle/Content/CrateGridTop/CrateTemplate(Clone)",
                    "wait 120",
                    "screens",
                }).ToArray());

                // The account is registered (as SignInTests does it), so the main menu's registration
                // reminder stays away, and 5 XP short of levels 2 and 3.
                StandInAccount account = run.Server.Handlers.Accounts.All.Single();
                account.IsRegistered = true;
                account.Data.account.PlayerXP = 40;
                screens.AddRange(run.Play(new[] { "wait 400 BattleMenu/DragPanel/CampaignButton", "wait 30" }.Concat(BattleTests.ToFirstMissionBattle).Concat(new[]
                {
                    "click Characters/c1e1s1(Clone)",
                    "wait 15",
                    "click BattleHUD/Content/AbilityContainer/AbilityGrid/AbilityTemplate(Clone)",
                    "wait 15",
                    "click Characters/c4e1s1(Clone)",
                    "wait 900 DailyQuestProgressAlert/Container/Title",
                    "screens",
                }).ToArray()));

                // The next start collects the quest's reward from the achievements, and shows the
                // boosts in the shop.
                List<string> next = run.Play("wait 400 BattleMenu/DragPanel/CampaignButton", "wait 30",
                    "click MenuBarBottomMain/Container/AchievementsButton", "wait 100",
                    "click AchievementsMenu/Content/DailyTabButton", "wait 60",
                    "click AchievementsMenu/Content/DragPanel/Grid/QuestTemplate(Clone)/CollectContainer/CollectButton", "wait 120",
                    "screens",
                    "click MenuBarBottomMain/Container/ShopButton", "wait 60",
                    "click ShopMenu/BoostsButton", "wait 60",
                    "screens");
                string collected = next[0];

                Assert.Contains("ModalCrateBundle/Content/ItemName  [Text] \"Phoenix Plume\"", screens[0]);
                Assert.Contains(run.Server.Handlers.Accounts.All.Single().Data.account.ITems, i => i.ItemId == 7);
                Assert.Contains("DailyQuestProgressAlert/Container/Title  [Text] \"First blood\"", screens[1]);
                Assert.Contains("DailyQuestProgressAlert/Container/Description  [Text] \"Quest complete!\"", screens[1]);
                Assert.Contains("Gems/GemsText  [Text] \"85\"", collected);
                Assert.Contains("CooldownTemplate(Clone)/Description  [Text] \"Next quest in 23h", collected);
                Assert.Contains("PlayerXP  [Text] \"Level 3 (XP 0 / 30)\"", collected);
                Assert.Matches(@"(BoostTemplate\(Clone\)(#\d)?)/Name  \[Text\] ""Battle Cry""[\s\S]*\1/Owned  \[Text\] ""Owned: 1""", next[1]);
            }
        }
    }
}

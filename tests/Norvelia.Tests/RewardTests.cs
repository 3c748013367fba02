/*
 * Plays the client against the run's server to check daily rewards, achievement ranks, the
 * leaderboard and the tester console by their screen dumps and the stored account. Some tests set
 * NewAccountSettings before the first Play, so the account made on that start carries them. Others
 * edit the stored account after a first run and then play on, so the next start sees the change.
 * The gem figures all start from 50: collecting +5 gives 55, and addgems 20 gives 70.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using Xunit;

namespace Norvelia.Tests
{
    public class RewardTests
    {
        /// <summary>
        /// Path of the collect button on an achievement row whose rank is ready to collect; both
        /// achievement tests press it.
        /// </summary>
        const string CollectAchievement = "click AchievementsMenu/Content/DragPanel/Grid/AchievementTemplate(Clone)/Status_Collect/CollectButton";

        /// <summary>
        /// The device's account on the server, once a first run has made it: past the intro tutorial,
        /// its daily reward last claimed yesterday, so the next sign-in offers one.
        /// </summary>
        static AccountData DailyRewardDue(PlayerRun run)
        {
            // Single throws unless the server holds exactly one account, so this may only run
            // after a Play has made the device's account.
            AccountData data = run.Server.Handlers.Accounts.All.Single().Data.account;
            data.TutorialProgress = 5;
            data.LastDailyReward = DateTime.UtcNow.AddDays(-1);
            return data;
        }

        [Fact]
        public void DailyReward_PickingARevealedSlot_PaysItsChest()
        {
            using (PlayerRun run = new PlayerRun())
            {
                run.Play(PlayerRun.ToMainMenu);
                AccountData data = DailyRewardDue(run);
                // The chest's mix of gold, gems and orbs is not fixed by the test, so the check
                // after the claim compares the sum of all three against these values.
                int gold = data.Gold, gems = data.Gems, orbs = data.Orbs;

                // screens[0] shows the reward modal with its reroll button; screens[1] is taken
                // after picking the first slot.
                List<string> screens = run.Play("wait 700", "screens",
                    "click DailyRewardModal/Content/SlotContainer/SlotTemplate(Clone)", "wait 100", "screens");

                Assert.Contains("DailyRewardModal/Content/RerollButton", screens[0]);
                Assert.DoesNotContain("DailyRewardModal", screens[1]);
                Assert.Contains("ModalTextPopup", screens[1]);
                Assert.True(data.Gold + data.Gems + data.Orbs > gold + gems + orbs);
                // The pick also empties the offered options held on the account.
                Assert.Empty(data.DailyRewardOptions);
            }
        }

        [Fact]
        public void DailyReward_ClaimedToday_IsNotOfferedAgain()
        {
            using (PlayerRun run = new PlayerRun())
            {
                run.Play(PlayerRun.ToMainMenu);
                DailyRewardDue(run);
                // Claims the due reward, so the next Play finds it claimed today and goes straight
                // to the battle menu.
                run.Play("wait 700", "click DailyRewardModal/Content/SlotContainer/SlotTemplate(Clone)", "wait 100");

                List<string> screens = run.Play("wait 700", "screens");

                Assert.Contains("BattleMenu", screens[0]);
                Assert.DoesNotContain("DailyRewardModal", screens[0]);
            }
        }

        [Fact]
        public void Achievement_Collect_AddsItsGems()
        {
            using (PlayerRun run = new PlayerRun())
            {
                List<string> screens = run.Play(PlayerRun.ToMainMenu.Concat(new[]
                {
                    "click MenuBarBottomMain/Container/AchievementsButton", "wait 100", "screens",
                    CollectAchievement, "wait 100", "screens",
                }).ToArray());

                // The ready rank offers +5, and gems read 55 after collecting (50 + 5); the
                // progress line then reads 3/10.
                Assert.Contains("Status_Collect/Reward_Collect  [Text] \"+5\"", screens[0]);
                Assert.Contains("GemsText  [Text] \"55\"", screens[1]);
                Assert.Contains("ProgressInfo  [Text] \"3/10\"", screens[1]);
            }
        }

        [Fact]
        public void Achievement_CollectedRank_IsNotPaidTwice()
        {
            using (PlayerRun run = new PlayerRun())
            {
                // The first run collects the ready rank once.
                run.Play(PlayerRun.ToMainMenu.Concat(new[] { "click MenuBarBottomMain/Container/AchievementsButton", "wait 100", CollectAchievement, "wait 100" }).ToArray());

                // A later run reopens achievements and presses the same collect path; with no row
                // left in the collect state, the click pays nothing.
                List<string> screens = run.Play("wait 700", "click MenuBarBottomMain/Container/AchievementsButton", "wait 100", "screens", CollectAchievement, "wait 100", "screens");

                Assert.DoesNotContain("Status_Collect", screens[0]);
                Assert.Contains("GemsText  [Text] \"55\"", screens[1]);
                // The server's stored gems agree with the screen: 50 plus a single 5.
                Assert.Equal(55, run.Server.Handlers.Accounts.All.Single().Data.account.Gems);
            }
        }

        [Fact]
        public void Leaderboard_ListsAccountsByTrophies()
        {
            using (PlayerRun run = new PlayerRun())
            {
                // Set before the first Play, so the only account, the device's, is made with 30
                // trophies and is the whole leaderboard.
                run.Server.Handlers.NewAccountSettings.Trophies = 30;
                List<string> screens = run.Play(PlayerRun.ToMainMenu.Concat(new[]
                {
                    "click MenuBarBottomMain/Container/LeaderboardsButton", "wait 100", "screens",
                }).ToArray());

                Assert.Contains("PlayerTemplate(Clone)/Rank  [Text] \"1.\"", screens[0]);
                Assert.Contains("PlayerTemplate(Clone)/Name  [Text] \"Player1\"", screens[0]);
                Assert.Contains("PlayerTemplate(Clone)/Trophies  [Text] \"30\"", screens[0]);
            }
        }

        [Fact]
        public void Console_BackQuoteOpensIt_AndACommandReachesTheServer()
        {
            using (PlayerRun run = new PlayerRun())
            {
                // The server takes console hacks from tester accounts only.
                run.Server.Handlers.NewAccountSettings.Flags = AccountFlags.Tester;
                List<string> screens = run.Play(PlayerRun.ToMainMenu.Concat(new[]
                {
                    "key BackQuote", "wait 10", "screens",
                    "type ModalCommandConsole/Content/CommandLine addgems 20", "key Return", "wait 100", "screens",
                }).ToArray());

                // BackQuote opens the console. After Return it has closed, and gems read 70: the
                // starting 50 plus the 20 the command added.
                Assert.Contains("ModalCommandConsole/Content/CommandLine", screens[0]);
                Assert.DoesNotContain("ModalCommandConsole", screens[1]);
                Assert.Contains("GemsText  [Text] \"70\"", screens[1]);
            }
        }
    }
}

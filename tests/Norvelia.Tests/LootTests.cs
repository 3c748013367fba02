using System;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using Xunit;

namespace Norvelia.Tests
{
    public class LootTests
    {
        /// <summary>
        /// An account that won the zone's first three missions (past the map's first-mission
        /// guide) and has had three chests comes back the next day to the daily reward of a War
        /// Horn and two item crates: the loot popup names the boost, then the crate notice lists
        /// the crates. On the map, the chest by the third mission is its fourth chest, a loot
        /// crate: the crate opens to the first chest item, the Iron Sword.
        /// </summary>
        [Fact]
        public void DailyRewardAndCampaignChest_ShowWhatTheServerGave()
        {
            using (PlayerRun run = new PlayerRun())
            {
                run.Play(PlayerRun.ToMainMenu);
                AccountData data = run.Server.Handlers.Accounts.All.Single().Data.account;
                data.LastDailyReward = DateTime.UtcNow.AddDays(-1);
                data.DailyRewardOptions = new List<int> { 5 };
                data.CampaignMissions.AddRange(new[] { 1, 2, 3 });
                data.ContextualTutorials.Add((ContextualTutorials)2050);
                data.AccountStats[AccountStatistics.ChestsReceived] = 3;
                int crates = data.StandardItemCrates;

                List<string> screens = run.Play(
                    "wait 900 DailyRewardModal/Content/SlotContainer/SlotTemplate(Clone)", "wait 120",
                    "click DailyRewardModal/Content/SlotContainer/SlotTemplate(Clone)", "wait 100 ModalLootPopup/Dimmer", "wait 30",
                    "screens",
                    "click ModalLootPopup/Dimmer", "wait 100 ModalReceivedCrates/Content/CloseButton", "wait 60",
                    "screens",
                    "click ModalReceivedCrates/Content/CloseButton", "wait 60",
                    "click BattleMenu/DragPanel/CampaignButton", "wait 200 ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)", "wait 30",
                    "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)", "wait 100 ModalCampaignDifficultySelect/Content/ContinueButton", "wait 30",
                    "click ModalCampaignDifficultySelect/Content/ContinueButton", "wait 100",
                    "click BattleMapMenu/Content/MapContainer/MapTemplate(Clone)/Nodes/CampaignChestTemplate(Clone)", "wait 200 ModalCrateBundle/Content/CrateGridTop/CrateTemplate(Clone)", "wait 60",
                    "click ModalCrateBundle/Content/CrateGridTop/CrateTemplate(Clone)", "wait 120",
                    "screens");

                Assert.Contains("ModalLootPopup/Container/Name  [Text] \"War Horn\"", screens[0]);
                Assert.Contains("RewardTemplate(Clone)/Amount  [Text] \"^2\"", screens[1]);
                Assert.Contains("ModalCrateBundle/Content/ItemName  [Text] \"Iron Sword\"", screens[2]);
                Assert.Equal(1, data.BattleBoosts[1]);
                Assert.Equal(crates + 2, data.StandardItemCrates);
                Assert.Contains(3, data.CampaignChests);
                Assert.Contains(data.ITems, i => i.ItemId == 1);
            }
        }
    }
}

// Part of the game's server stand-in (stubs/GameServer): rewards — the daily reward, daily quests, achievement rewards, the leaderboards — and the console's hack ops.
using System;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Network.Models;

namespace GameServer
{
    public partial class OpHandlers
    {
        /// <summary>
        /// How many daily rewards the picker offers.
        /// </summary>
        private const int DailyRewardOptionCount = 3;

        /// <summary>
        /// The achievements whose progress the stand-in counts, by id in gamedata.json, each from
        /// the account itself: 1 the characters held, 2 the player level.
        /// </summary>
        private static readonly Dictionary<int, Func<AccountData, int>> AchievementCounters = new Dictionary<int, Func<AccountData, int>>
        {
            { 1, a => a.CHaracters.Count },
            { 2, a => a.PlayerLevel },
        };

        private readonly Random _random = new Random();

        /// <summary>
        /// The accounts, for tests that look at the server's state.
        /// </summary>
        public AccountStore Accounts
        {
            get { return _accounts; }
        }

        partial void AddRewardHandlers()
        {
            _handlers.Add(GameClientOps.RequestDailyReward, RequestDailyReward);
            _handlers.Add(GameClientOps.RequestDailyRewardReroll, RequestDailyRewardReroll);
            _handlers.Add(GameClientOps.RequestStartDailyQuest, RequestStartDailyQuest);
            _handlers.Add(GameClientOps.RequestCycleDailyQuest, RequestCycleDailyQuest);
            _handlers.Add(GameClientOps.RequestUnlockDailyQuestSlot, RequestUnlockDailyQuestSlot);
            _handlers.Add(GameClientOps.RequestDailyQuestReward, RequestDailyQuestReward);
            _handlers.Add(GameClientOps.GetAchievementReward, GetAchievementReward);
            _handlers.Add(GameClientOps.GetLeaderboardData, GetLeaderboardData);
            _handlers.Add(GameClientOps.HackAddGold, HackAddGold);
            _handlers.Add(GameClientOps.HackAddGems, HackAddGems);
            _handlers.Add(GameClientOps.HackAddOrbs, HackAddOrbs);
            _handlers.Add(GameClientOps.HackAddDust, HackAddDust);
            _handlers.Add(GameClientOps.HackSetTrophies, HackSetTrophies);
            _handlers.Add(GameClientOps.HackResetDailyReward, HackResetDailyReward);
        }

        /// <summary>
        /// Brings the account's rewards up to date as it loads: the achievements the stand-in counts
        /// get their progress and ranks, a daily reward is on offer once the last one was
        /// claimed on an earlier (UTC) day, and the daily quest slots are filled.
        /// </summary>
        private void UpdateRewards(AccountData data)
        {
            foreach (KeyValuePair<int, Func<AccountData, int>> counter in AchievementCounters)
            {
                Achievement achievement;
                if (!_gameData.Metadata._Achievements.TryGetValue(counter.Key, out achievement))
                    continue;
                AchievementData progress;
                if (!data.Achievements.TryGetValue(counter.Key, out progress))
                {
                    progress = new AchievementData { AcheivementID = counter.Key };
                    data.Achievements[counter.Key] = progress;
                }
                progress.Progress = counter.Value(data);
                progress.Rank = achievement.Ranks.Count(r => progress.Progress >= r);
            }

            if (data.DailyRewardOptions == null)
                data.DailyRewardOptions = new List<int>();
            if (data.DailyRewardOptions.Count == 0 && data.LastDailyReward.Date < DateTime.UtcNow.Date)
                data.DailyRewardOptions = PickDailyRewards();

            UpdateDailyQuests(data);
        }

        private List<int> PickDailyRewards()
        {
            return _gameData.Metadata._DailyRewards.Keys.OrderBy(k => _random.Next()).Take(DailyRewardOptionCount).ToList();
        }

        #region Daily reward
        /// <summary>
        /// Only an offered reward is paid, once: the offer is then cleared. The chest's currencies
        /// are added to the account; the answer is the chest as DailyRewardReceivedServerOp shows it.
        /// </summary>
        private void RequestDailyReward(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            AccountData data = connection.Account.Data.account;
            int rewardId = Read<int>(op);
            DailyReward reward;
            if (data.DailyRewardOptions == null || !data.DailyRewardOptions.Contains(rewardId)
                || !_gameData.Metadata._DailyRewards.TryGetValue(rewardId, out reward))
                return;

            TreasureChest chest = reward.TreasureChest;
            PayChest(data, chest);
            data.DailyRewardOptions.Clear();
            data.LastDailyReward = DateTime.UtcNow;
            Answer(answers, op, GameServerOps.DailyRewardsReceived, new RewardDataModel { Chest = chest, Crates = new CrateRewardModel() });
        }

        /// <summary>
        /// A reroll costs 25 gems, as DailyRewardModal charges; a new set of options is offered.
        /// </summary>
        private void RequestDailyRewardReroll(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            AccountData data = connection.Account.Data.account;
            if (data.DailyRewardOptions == null || data.DailyRewardOptions.Count == 0 || data.Gems < 25)
                return;
            data.Gems -= 25;
            data.DailyRewardOptions = PickDailyRewards();
            Answer(answers, op, GameServerOps.DailyRewardOptionsReceived, data.DailyRewardOptions);
        }
        #endregion

        #region Daily quests
        /// <summary>
        /// A quest whose reward was claimed waits until its activation time and then starts
        /// over; every free slot (up to the account's quest limit) gets a quest.
        /// </summary>
        private void UpdateDailyQuests(AccountData data)
        {
            foreach (DailyQuestData quest in data.DailyQuests.Where(q => !q.IsActive && q.ActivationTime <= DateTime.UtcNow))
            {
                quest.IsActive = true;
                quest.Progress = 0;
            }
            while (data.DailyQuests.Count < data.DailyQuestLimit)
            {
                DailyQuestData quest = NextDailyQuest(data);
                if (quest == null)
                    break;
                data.DailyQuests.Add(quest);
            }
        }

        /// <summary>
        /// The first quest of the data that the account does not hold, started now; null when it
        /// holds them all.
        /// </summary>
        private DailyQuestData NextDailyQuest(AccountData data)
        {
            int id = _gameData.Metadata._DailyQuests.Keys.OrderBy(k => k).FirstOrDefault(k => !data.DailyQuests.Any(q => q.ID == k));
            return id == 0 ? null : new DailyQuestData { ID = id, IsActive = true, ActivationTime = DateTime.UtcNow };
        }

        /// <summary>
        /// Every daily quest counts campaign victories (the one kind of battle whose outcome the
        /// stand-in reads): each active quest short of its target moves on by one and is sent.
        /// </summary>
        private void CountCampaignWin(StandInAccount account, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            foreach (DailyQuestData quest in account.Data.account.DailyQuests)
            {
                DailyQuest meta;
                if (!quest.IsActive || !_gameData.Metadata._DailyQuests.TryGetValue(quest.ID, out meta) || quest.Progress >= meta.TargetValue)
                    continue;
                quest.Progress++;
                Answer(answers, op, GameServerOps.DailyQuestProgressModified, quest);
            }
        }

        /// <summary>
        /// An active quest at its target pays its reward; it then rests a day, as the client
        /// shows it (progress back to 0, activation a day later).
        /// </summary>
        private void RequestDailyQuestReward(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            AccountData data = connection.Account.Data.account;
            int id = Read<int>(op);
            DailyQuestData quest = data.DailyQuests.FirstOrDefault(q => q.ID == id && q.IsActive);
            DailyQuest meta;
            if (quest == null || !_gameData.Metadata._DailyQuests.TryGetValue(id, out meta) || quest.Progress < meta.TargetValue)
                return;

            switch (meta.RewardCurrencyType)
            {
                case CurrencyTypes.Gold:
                    data.Gold += meta.RewardValue;
                    break;
                case CurrencyTypes.Gems:
                    data.Gems += meta.RewardValue;
                    break;
                case CurrencyTypes.Orbs:
                    data.Orbs += meta.RewardValue;
                    break;
                case CurrencyTypes.Dust:
                    data.Dust += meta.RewardValue;
                    break;
                case CurrencyTypes.Tokens:
                    data.Tokens += meta.RewardValue;
                    break;
            }
            quest.Progress = 0;
            quest.IsActive = false;
            quest.ActivationTime = DateTime.UtcNow.AddDays(1);
            Answer(answers, op, GameServerOps.DailyQuestRewardReceived, id);
            Answer(answers, op, GameServerOps.DailyQuestsReceived, data.DailyQuests);
        }

        /// <summary>
        /// A resting quest starts at once for the early activation's gems.
        /// </summary>
        private void RequestStartDailyQuest(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            AccountData data = connection.Account.Data.account;
            int id = Read<int>(op);
            DailyQuestData quest = data.DailyQuests.FirstOrDefault(q => q.ID == id && !q.IsActive);
            if (quest == null || data.Gems < DailyQuest.EarlyActivationCost)
                return;
            data.Gems -= DailyQuest.EarlyActivationCost;
            quest.IsActive = true;
            quest.Progress = 0;
            quest.ActivationTime = DateTime.UtcNow;
            Answer(answers, op, GameServerOps.DailyQuestsReceived, data.DailyQuests);
        }

        /// <summary>
        /// An active quest, once past the recycle cooldown, is swapped for the next quest the
        /// account does not hold.
        /// </summary>
        private void RequestCycleDailyQuest(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            AccountData data = connection.Account.Data.account;
            int id = Read<int>(op);
            int index = data.DailyQuests.FindIndex(q => q.ID == id && q.IsActive);
            DailyQuestData next = NextDailyQuest(data);
            if (index < 0 || next == null || DateTime.UtcNow - data.DailyQuests[index].ActivationTime <= DailyQuest.RecycleCooldown)
                return;
            data.DailyQuests[index] = next;
            Answer(answers, op, GameServerOps.DailyQuestsReceived, data.DailyQuests);
        }

        /// <summary>
        /// Another slot for the early unlock's gems, up to the most an account may have; it gets
        /// a quest at once.
        /// </summary>
        private void RequestUnlockDailyQuestSlot(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            AccountData data = connection.Account.Data.account;
            if (data.DailyQuestLimit >= DailyQuest.MaximumDailyQuests || data.Gems < DailyQuest.EarlyUnlockSlotCost)
                return;
            data.Gems -= DailyQuest.EarlyUnlockSlotCost;
            data.DailyQuestLimit++;
            UpdateDailyQuests(data);
            Answer(answers, op, GameServerOps.DailyQuestsReceived, data.DailyQuests);
        }
        #endregion

        #region Achievements
        /// <summary>
        /// Pays the gems of the next unclaimed rank, if one is reached; the answer is the new gem
        /// balance (the client has already added them).
        /// </summary>
        private void GetAchievementReward(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            AccountData data = connection.Account.Data.account;
            int id = Read<int>(op);
            Achievement achievement;
            AchievementData progress;
            if (!_gameData.Metadata._Achievements.TryGetValue(id, out achievement) || !data.Achievements.TryGetValue(id, out progress)
                || progress.Rank <= progress.Rewarded || progress.Rewarded >= achievement.Rewards.Length)
                return;

            data.Gems += achievement.Rewards[progress.Rewarded];
            progress.Rewarded++;
            Answer(answers, op, GameServerOps.GemsModified, data.Gems);
        }
        #endregion

        #region Leaderboards
        /// <summary>
        /// Every account by trophies, most first; tied accounts share a dense rank. No alliance
        /// ladder is kept, so that list is empty.
        /// </summary>
        private void GetLeaderboardData(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var type = Read<LeaderboardTypes>(op);
            var entries = new List<LeaderboardAccountDataModel>();
            int denseRank = 0;
            foreach (StandInAccount account in _accounts.All.OrderByDescending(a => a.Data.account.Trophies))
            {
                AccountData data = account.Data.account;
                if (entries.Count == 0 || entries[entries.Count - 1].Trophies != data.Trophies)
                    denseRank++;
                entries.Add(new LeaderboardAccountDataModel
                {
                    AccountID = account.AccountID,
                    DisplayName = data.DisplayName,
                    DisplayNameLanguageId = data.DisplayNameLanguageId,
                    Trophies = data.Trophies,
                    ActiveBattleFlag = data.ActiveBattleFlagID,
                    Rank = entries.Count + 1,
                    DenseRank = denseRank,
                });
            }
            Answer(answers, op, GameServerOps.LeaderBoardDataReceived, new LeaderboardDataModel
            {
                LeaderboardType = type,
                LeaderboardAccounts = entries,
                LeaderboardAlliances = new List<AllianceListData>(),
            });
        }
        #endregion

        #region Console hacks
        /// <summary>
        /// Console hacks are taken only from tester or developer accounts (AccountFlags); from any
        /// other account they change nothing.
        /// </summary>
        private static bool MayHack(Connection connection)
        {
            return connection.Account != null
                && (connection.Account.Data.account.Flags & (AccountFlags.Tester | AccountFlags.Developer)) != 0;
        }

        private void HackAddGold(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (!MayHack(connection))
                return;
            connection.Account.Data.account.Gold += Read<int>(op);
            Answer(answers, op, GameServerOps.GoldModified, connection.Account.Data.account.Gold);
        }

        private void HackAddGems(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (!MayHack(connection))
                return;
            connection.Account.Data.account.Gems += Read<int>(op);
            Answer(answers, op, GameServerOps.GemsModified, connection.Account.Data.account.Gems);
        }

        private void HackAddOrbs(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (!MayHack(connection))
                return;
            connection.Account.Data.account.Orbs += Read<int>(op);
            Answer(answers, op, GameServerOps.OrbsModified, connection.Account.Data.account.Orbs);
        }

        private void HackAddDust(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (!MayHack(connection))
                return;
            connection.Account.Data.account.Dust += Read<int>(op);
            Answer(answers, op, GameServerOps.DustModified, connection.Account.Data.account.Dust);
        }

        private void HackSetTrophies(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (!MayHack(connection))
                return;
            connection.Account.Data.account.Trophies = Read<int>(op);
            Answer(answers, op, GameServerOps.TrophyDataClosed, connection.Account.Data.account.Trophies);
        }

        /// <summary>
        /// The last claim goes back a day, so the next sign-in offers a daily reward.
        /// </summary>
        private void HackResetDailyReward(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (MayHack(connection))
                connection.Account.Data.account.LastDailyReward = DateTime.UtcNow.AddDays(-1);
        }
        #endregion
    }
}

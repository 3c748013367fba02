// Part of the game's server stand-in (stubs/GameServer): rewards — the daily reward, daily quests, campaign and map chests, achievement rewards, the leaderboards — and the console's hack ops.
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

        /// <summary>
        /// How many sets of daily rewards each account has been offered; the sets go round the
        /// reward table in turn.
        /// </summary>
        private readonly Dictionary<AccountData, int> _dailyRewardOffers = new Dictionary<AccountData, int>();

        /// <summary>
        /// What a locked map chest costs in orbs, as Account.ConfirmOpeningLockedChest charges.
        /// </summary>
        private const int LockedMapChestOrbs = 100;

        /// <summary>
        /// The names the chests show (strings.json).
        /// </summary>
        private const int CampaignChestNameId = 100811;
        private const int MapChestNameId = 100812;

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
            _handlers.Add(GameClientOps.CampaignChestOpened, CampaignChestOpened);
            _handlers.Add(GameClientOps.MapChestOpened, MapChestOpened);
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
                data.DailyRewardOptions = PickDailyRewards(data);

            UpdateDailyQuests(data);
        }

        /// <summary>
        /// The next rewards of the table, in id order, going round.
        /// </summary>
        private List<int> PickDailyRewards(AccountData data)
        {
            List<int> ids = _gameData.Metadata._DailyRewards.Keys.OrderBy(k => k).ToList();
            int offer;
            _dailyRewardOffers.TryGetValue(data, out offer);
            _dailyRewardOffers[data] = offer + 1;
            return Enumerable.Range(offer * DailyRewardOptionCount, DailyRewardOptionCount).Select(i => ids[i % ids.Count]).ToList();
        }

        #region Daily reward
        /// <summary>
        /// Only an offered reward is paid, once: the offer is then cleared. What the chest holds is
        /// added to the account; the answer is the chest as DailyRewardReceivedServerOp shows it,
        /// its crates apart (the reward's Crates, which the client lists once the chest is shown).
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
            GrantChest(data, chest, op, answers);
            data.DailyRewardOptions.Clear();
            data.LastDailyReward = DateTime.UtcNow;
            Answer(answers, op, GameServerOps.DailyRewardsReceived, new RewardDataModel
            {
                Chest = new TreasureChest(chest.ID, chest.ChestType)
                {
                    NameId = chest.NameId, Gold = chest.Gold, Gems = chest.Gems, Orbs = chest.Orbs, Tokens = chest.Tokens,
                    BattleBoost = chest.BattleBoost, Item = chest.Item, EliteCharacterCrates = chest.EliteCharacterCrates,
                },
                Crates = new CrateRewardModel
                {
                    StandardItemCrates = chest.ItemCrates, PremiumItemCrates = chest.PremiumItemCrates,
                    StandardCharacterCrates = chest.CharacterCrates, PremiumCharacterCrates = chest.PremiumCharacterCrates,
                },
            });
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
            data.DailyRewardOptions = PickDailyRewards(data);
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
        /// Every daily quest counts campaign victories: each active quest short of its target moves
        /// on by one and is sent.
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

        #region Chests
        /// <summary>
        /// A mission's chest, once its mission is won (or on a harder campaign, as
        /// AccountData.CampaignChestUnlocked has it); gold by the mission's level.
        /// </summary>
        private void CampaignChestOpened(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            AccountData data = connection.Account.Data.account;
            Mission mission;
            if (!_gameData.Metadata._Missions.TryGetValue(Read<int>(op), out mission) || !mission.HasCampaignChest
                || !data.CampaignChestUnlocked(mission.ID) || !data.CampaignChestAvailable(mission.ID))
                return;
            data.CampaignChests.Add(mission.ID);
            Answer(answers, op, GameServerOps.TreasureChestReceived, RewardChest(data, ChestTypes.NORMAL, CampaignChestNameId, mission.MissionLevel * 50, op, answers));
        }

        /// <summary>
        /// A chest from the map, once NextMapChest has come; the next one comes four hours later
        /// (as Account.OpenMapChest sets it). The locked one costs orbs and holds a large chest.
        /// </summary>
        private void MapChestOpened(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            AccountData data = connection.Account.Data.account;
            bool wasLocked = Read<bool>(op);
            if (data.NextMapChest > DateTime.UtcNow || (wasLocked && data.Orbs < LockedMapChestOrbs))
                return;
            data.NextMapChest = DateTime.UtcNow.AddHours(4);
            if (wasLocked)
            {
                data.Orbs -= LockedMapChestOrbs;
                Answer(answers, op, GameServerOps.OrbsModified, data.Orbs);
            }
            Answer(answers, op, GameServerOps.TreasureChestReceived, RewardChest(data, wasLocked ? ChestTypes.LARGE : ChestTypes.NORMAL, MapChestNameId, wasLocked ? 300 : 100, op, answers));
        }

        /// <summary>
        /// A chest of the type with its gold and, in turn by the chests the account has had, an
        /// item, a battle boost or an item crate; every fourth is a loot crate holding an item
        /// instead. Its contents go into the account.
        /// </summary>
        private TreasureChest RewardChest(AccountData data, ChestTypes type, int nameId, int gold, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            int received;
            data.AccountStats.TryGetValue(AccountStatistics.ChestsReceived, out received);
            data.AccountStats[AccountStatistics.ChestsReceived] = received + 1;

            var chest = new TreasureChest(0, type) { NameId = nameId, Gold = gold };
            switch (received % 4)
            {
                case 0:
                    chest.Item = ChestItemId(data);
                    break;
                case 1:
                    chest.BattleBoost = _gameData.Metadata._BattleBoosts.Values.First(b => b.IsAvailableInChests).ID;
                    break;
                case 2:
                    chest.ItemCrates = 1;
                    break;
                default:
                    chest = new TreasureChest(0, ChestTypes.Loot) { NameId = nameId, Item = ChestItemId(data) };
                    break;
            }
            GrantChest(data, chest, op, answers);
            return chest;
        }

        /// <summary>
        /// Adds what a chest holds to the account; an item is reported (ItemAdded), since the
        /// client's chest screens show it without adding it.
        /// </summary>
        private static void GrantChest(AccountData data, TreasureChest chest, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            data.Gold += chest.Gold;
            data.Gems += chest.Gems;
            data.Orbs += chest.Orbs;
            data.Tokens += chest.Tokens;
            data.StandardItemCrates += chest.ItemCrates;
            data.PremiumItemCrates += chest.PremiumItemCrates;
            data.StandardCharacterCrates += chest.CharacterCrates;
            data.PremiumCharacterCrates += chest.PremiumCharacterCrates;
            data.EliteCharacterCrates += chest.EliteCharacterCrates;
            if (chest.BattleBoost > 0)
            {
                int owned;
                data.BattleBoosts.TryGetValue(chest.BattleBoost, out owned);
                data.BattleBoosts[chest.BattleBoost] = owned + 1;
            }
            if (chest.Item > 0)
            {
                var item = new ItemData(chest.Item);
                data.ITems.Add(item);
                Answer(answers, op, GameServerOps.ItemAdded, item);
            }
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

// Part of the game's server stand-in (stubs/GameServer): the account's own ops — promo codes, pending account rewards, dialogues seen and profile items.
using System;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Network.Models;

namespace GameServer
{
    public partial class OpHandlers
    {
        /// <summary>The promo code numbers each account (by id) has redeemed.</summary>
        private readonly Dictionary<int, HashSet<long>> _redeemedPromoCodes = new Dictionary<int, HashSet<long>>();

        /// <summary>Each account's rewards not yet claimed.</summary>
        private readonly Dictionary<StandInAccount, List<RedeemedAccountReward>> _accountRewards = new Dictionary<StandInAccount, List<RedeemedAccountReward>>();
        private long _lastAccountRewardId;

        partial void AddAccountHandlers()
        {
            _handlers.Add(GameClientOps.RequestRedeemPromoCode, RequestRedeemPromoCode);
            _handlers.Add(GameClientOps.RequestPendingAccountRewards, RequestPendingAccountRewards);
            _handlers.Add(GameClientOps.RedeemAccountReward, RedeemAccountReward);
            _handlers.Add(GameClientOps.RegisterDialogueCompleted, RegisterDialogueCompleted);
            _handlers.Add(GameClientOps.AddOrUpdateProfileItem, AddOrUpdateProfileItem);
        }

        #region Promo codes
        /// <summary>
        /// The code decodes (PromoCodes) to the number of a promo in gamedata.json, whose chest is
        /// paid once per account and sent as a received treasure chest. A code that does not
        /// decode, stands for no promo or was used before gets a notice saying so.
        /// </summary>
        private void RequestRedeemPromoCode(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            long number;
            try
            {
                number = PromoCodes.Decode(Read<string>(op) ?? string.Empty);
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                number = 0;
            }

            TreasureChest chest;
            if (_gameData.PromoCodes == null || !_gameData.PromoCodes.TryGetValue(number, out chest))
            {
                Answer(answers, op, GameServerOps.SystemNoticeAdded, PromoNotice("This code is not valid."));
                return;
            }
            HashSet<long> redeemed;
            if (!_redeemedPromoCodes.TryGetValue(connection.Account.AccountID, out redeemed))
            {
                redeemed = new HashSet<long>();
                _redeemedPromoCodes[connection.Account.AccountID] = redeemed;
            }
            if (!redeemed.Add(number))
            {
                Answer(answers, op, GameServerOps.SystemNoticeAdded, PromoNotice("This code was already used."));
                return;
            }

            GrantChest(connection.Account.Data.account, chest, op, answers);
            Answer(answers, op, GameServerOps.TreasureChestReceived, chest);
        }

        private static SystemNotice PromoNotice(string message)
        {
            return new SystemNotice { Title = "Promo code", Message = message, Timestamp = DateTime.UtcNow };
        }
        #endregion

        #region Account rewards
        /// <summary>
        /// The account's unclaimed rewards; a new account gets the welcome reward of gamedata.json's
        /// NewAccount section once it is past the battle menu's intro (whose menu asks for rewards
        /// while the intro runs).
        /// </summary>
        private List<RedeemedAccountReward> PendingRewards(StandInAccount account)
        {
            List<RedeemedAccountReward> rewards;
            if (!_accountRewards.TryGetValue(account, out rewards))
            {
                rewards = new List<RedeemedAccountReward>();
                if (account.Data.account.TutorialProgress <= BattleMenuTutorialModule)
                    return rewards;
                RedeemedAccountReward welcome = _gameData.NewAccount.WelcomeReward;
                if (welcome != null)
                {
                    rewards.Add(new RedeemedAccountReward
                    {
                        Reward = new AccountReward
                        {
                            RewardID = ++_lastAccountRewardId,
                            SenderName = welcome.Reward.SenderName,
                            RecipientID = account.AccountID,
                            RewardCondition = welcome.Reward.RewardCondition,
                        },
                        ObjectId = welcome.ObjectId,
                        RewardType = welcome.RewardType,
                    });
                }
                _accountRewards[account] = rewards;
            }
            return rewards;
        }

        private void RequestPendingAccountRewards(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            Answer(answers, op, GameServerOps.AccountRewardsReceived, PendingRewards(connection.Account).Select(r => r.Reward).ToList());
        }

        /// <summary>
        /// A pending reward is claimed once: what the client's claim window shows goes to the
        /// account (a fighter or an item reported as the crates report theirs, CharacterAdded and
        /// ItemAdded), and the answer tells the client what was granted.
        /// </summary>
        private void RedeemAccountReward(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            long rewardId = Read<long>(op);
            List<RedeemedAccountReward> pending = PendingRewards(connection.Account);
            RedeemedAccountReward reward = pending.FirstOrDefault(r => r.Reward.RewardID == rewardId);
            if (reward == null)
                return;
            pending.Remove(reward);

            AccountData data = connection.Account.Data.account;
            switch (reward.RewardType)
            {
                case AccountRewardTypes.Character:
                    var character = new CharacterData(reward.ObjectId, data.CHaracters.Count < 3 ? 5 : Math.Min(data.PlayerLevel, 20), 1);
                    data.CHaracters.Add(character);
                    Answer(answers, op, GameServerOps.CharacterAdded, character);
                    break;
                case AccountRewardTypes.Item:
                    GrantChest(data, new TreasureChest { Item = reward.ObjectId }, op, answers);
                    break;
                case AccountRewardTypes.BattleBoost:
                    GrantChest(data, new TreasureChest { BattleBoost = reward.ObjectId }, op, answers);
                    break;
                case AccountRewardTypes.Gems:
                    data.Gems += reward.ObjectId;
                    break;
                case AccountRewardTypes.StandardCharacterCrates:
                    data.StandardCharacterCrates += reward.ObjectId;
                    break;
                case AccountRewardTypes.PremiumCharacterCrates:
                    data.PremiumCharacterCrates += reward.ObjectId;
                    break;
                case AccountRewardTypes.StandardItemCrates:
                    data.StandardItemCrates += reward.ObjectId;
                    break;
                case AccountRewardTypes.PremiumItemCrates:
                    data.PremiumItemCrates += reward.ObjectId;
                    break;
            }
            Answer(answers, op, GameServerOps.AccountRewardRedeemed, reward);
        }
        #endregion

        #region Dialogues and profile items
        /// <summary>
        /// Kept with the account, so a dialogue seen once is not shown again on a later sign-in.
        /// </summary>
        private void RegisterDialogueCompleted(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            int id = Read<int>(op);
            if (connection.Account != null && !connection.Account.Data.account.CompletedDialogues.Contains(id))
                connection.Account.Data.account.CompletedDialogues.Add(id);
        }

        /// <summary>
        /// One key and value of the account's profile, kept for its next sign-in.
        /// </summary>
        private void AddOrUpdateProfileItem(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var item = Read<KeyValuePair<string, string>>(op);
            if (connection.Account != null && item.Key != null)
                connection.Account.Data.account.ProfileData[item.Key] = item.Value;
        }
        #endregion
    }
}

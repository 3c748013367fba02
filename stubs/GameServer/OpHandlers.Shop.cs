// Part of the game's server stand-in (stubs/GameServer): the shop's ops — gold bought with gems, real-money orders (closed unpaid), the rewarded ad, item crates, battle boosts and battle flags.
using System;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.Network.Models;

namespace GameServer
{
    public partial class OpHandlers
    {
        /// <summary>
        /// Gems a finished rewarded ad gives, as ShopMenu_Treasure's reward label reads.
        /// </summary>
        private const int AdRewardGems = 3;

        /// <summary>
        /// Each ad moves the account's next free ad this far on (GameOperations.RequestAdReward).
        /// </summary>
        private static readonly TimeSpan AdCooldown = TimeSpan.FromHours(2);

        private int _lastOrderId;

        partial void AddShopHandlers()
        {
            _handlers.Add(GameClientOps.PurchaseGold, PurchaseGold);
            _handlers.Add(GameClientOps.BeginPurchase, BeginPurchase);
            _handlers.Add(GameClientOps.RequestAdReward, RequestAdReward);
            _handlers.Add(GameClientOps.PurchaseItemCrate, PurchaseItemCrate);
            _handlers.Add(GameClientOps.PurchaseBattleBoost, PurchaseBattleBoost);
            _handlers.Add(GameClientOps.PurchaseBattleFlag, PurchaseBattleFlag);
            _handlers.Add(GameClientOps.ActivateBattleFlag, ActivateBattleFlag);
        }

        /// <summary>
        /// The payload is the storage ratio; the gold and its gem price follow from the account's
        /// gold cap as the client works them out. Without the gems nothing changes. The answer is
        /// the account's new balances.
        /// </summary>
        private void PurchaseGold(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            AccountData data = connection.Account.Data.account;
            float ratio = Read<float>(op);
            int gold = data.GetGoldStorageAmount(ratio);
            int cost = DataUtils.ConvertGoldToGems(gold, false);
            if (data.Gems >= cost)
            {
                data.Gems -= cost;
                data.Gold += gold;
            }
            Answer(answers, op, GameServerOps.GemsModified, data.Gems);
            Answer(answers, op, GameServerOps.GoldModified, data.Gold);
        }

        /// <summary>
        /// A real-money order. No store pays the stand-in, so the order it opens is closed at
        /// once unpaid: the client takes its own not-completed path and nothing is granted.
        /// </summary>
        private void BeginPurchase(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            int productId = Read<int>(op);
            Answer(answers, op, GameServerOps.PurchaseStarted, new OrderStatus
            {
                OrderID = ++_lastOrderId,
                ProductID = productId,
                StatusCode = OrderStatusCodes.Closed,
                Token = Guid.NewGuid().ToString("N"),
            });
        }

        /// <summary>
        /// LastAdWatched is the time the next ad is free, as the client reads it: an ad before then
        /// pays nothing. A paid ad moves it on by the cooldown from where it stood, taken no further
        /// back than a day (as Account.LoadAccountData clamps it), so the client's own reckoning
        /// and the stand-in's agree. The answer is the gem balance.
        /// </summary>
        private void RequestAdReward(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            AccountData data = connection.Account.Data.account;
            DateTime now = DateTime.UtcNow;
            DateTime nextFree = data.LastAdWatched < now.AddDays(-1) ? now.AddDays(-1) : data.LastAdWatched;
            if (nextFree < now)
            {
                data.Gems += AdRewardGems;
                data.LastAdWatched = nextFree + AdCooldown;
            }
            Answer(answers, op, GameServerOps.GemsModified, data.Gems);
        }

        /// <summary>
        /// An owned crate of the type is used first, gems otherwise (the client's own order). The
        /// crate holds one of the chest items of its type's qualities (as the workshop's crate
        /// panel lists them: 1 to 4 standard, 3 to 6 premium); it goes into the account
        /// (ItemAdded) and the opening is reported (ItemCrateOpened).
        /// </summary>
        private void PurchaseItemCrate(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            AccountData data = connection.Account.Data.account;
            var type = (ItemCrateTypes)Read<int>(op);
            if (type == ItemCrateTypes.Standard && data.StandardItemCrates > 0)
            {
                data.StandardItemCrates--;
            }
            else if (type == ItemCrateTypes.Premium && data.PremiumItemCrates > 0)
            {
                data.PremiumItemCrates--;
            }
            else
            {
                int cost = DataUtils.GetItemCrateCost(type);
                if (data.Gems < cost)
                {
                    Answer(answers, op, GameServerOps.GemsModified, data.Gems);
                    return;
                }
                data.Gems -= cost;
            }

            bool premium = type == ItemCrateTypes.Premium;
            var item = new ItemData(ChestItemId(data, premium ? 3 : 1, premium ? 6 : 4));
            data.ITems.Add(item);
            Answer(answers, op, GameServerOps.ItemAdded, item);
            Answer(answers, op, GameServerOps.ItemCrateOpened, new ItemCrateDataModel { Type = type, Item = item });
        }
    

        /// <summary>
        /// The chest items (of the qualities given) are handed out in turn, by how many items the
        /// account holds.
        /// </summary>
        private int ChestItemId(AccountData data, int minQuality = 1, int maxQuality = 6)
        {
            List<Item> items = _gameData.Metadata._Items.Values.Where(i => i.IsAvailableInChests && i.Quality >= minQuality && i.Quality <= maxQuality).ToList();
            return items[data.ITems.Count % items.Count].ID;
        }

        /// <summary>
        /// The payload is { boost id, quantity }; five are priced as four (the client's pack
        /// price). Without the currency nothing changes. The answer is the balance of the boost's
        /// currency.
        /// </summary>
        private void PurchaseBattleBoost(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            AccountData data = connection.Account.Data.account;
            int[] request = Read<int[]>(op);
            BattleBoost boost;
            if (request == null || request.Length < 2 || request[1] < 1 || !_gameData.Metadata._BattleBoosts.TryGetValue(request[0], out boost))
                return;
            int cost = boost.PurchaseCost * (request[1] == 5 ? 4 : request[1]);
            if (Spend(data, boost.PurchaseCurrencyType, cost))
            {
                int owned;
                data.BattleBoosts.TryGetValue(boost.ID, out owned);
                data.BattleBoosts[boost.ID] = owned + request[1];
            }
            AnswerCurrency(answers, op, data, boost.PurchaseCurrencyType);
        }

        /// <summary>
        /// A flag not yet owned, for its price; the client activates it next (ActivateBattleFlag).
        /// The answer is the balance of the flag's currency.
        /// </summary>
        private void PurchaseBattleFlag(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            AccountData data = connection.Account.Data.account;
            BattleFlag flag;
            if (!_gameData.Metadata._BattleFlags.TryGetValue(Read<int>(op), out flag) || data.BattleFlags.Contains(flag.BattleFlagID))
                return;
            if (Spend(data, flag.CurrencyTypeID, flag.PurchaseCost))
                data.BattleFlags.Add(flag.BattleFlagID);
            AnswerCurrency(answers, op, data, flag.CurrencyTypeID);
        }

        /// <summary>
        /// Only an owned flag becomes the active one. Nothing answers (the client has already shown it).
        /// </summary>
        private void ActivateBattleFlag(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            AccountData data = connection.Account.Data.account;
            int id = Read<int>(op);
            if (data.BattleFlags.Contains(id))
                data.ActiveBattleFlagID = id;
        }

        /// <summary>
        /// The boosts the player used in a battle (the battle data the client sends with its
        /// results) leave the account, as BattleAbility.Activate takes them: not in sparring or
        /// raid boss battles, and elite and draft battles use their drafted boosts instead.
        /// </summary>
        private static void ConsumeBattleBoosts(AccountData data, BattleDataModel battle)
        {
            BattleAccountModel player = battle.GetAccountModel(data.AccountID);
            if (player == null || player.BattleBoostsConsumed == null || battle.BattleType == BattleTypes.Spar
                || battle.BattleType == BattleTypes.RaidBoss || battle.BattleType == BattleTypes.Elite || battle.BattleType == BattleTypes.Draft)
                return;
            foreach (int id in player.BattleBoostsConsumed)
            {
                int owned;
                if (!data.BattleBoosts.TryGetValue(id, out owned))
                    continue;
                if (owned > 1)
                    data.BattleBoosts[id] = owned - 1;
                else
                    data.BattleBoosts.Remove(id);
            }
        }

        /// <summary>
        /// Takes the cost from the account's balance of the currency, if it holds enough.
        /// </summary>
        private static bool Spend(AccountData data, CurrencyTypes currency, int cost)
        {
            switch (currency)
            {
                case CurrencyTypes.Gold:
                    if (data.Gold < cost)
                        return false;
                    data.Gold -= cost;
                    return true;
                case CurrencyTypes.Gems:
                    if (data.Gems < cost)
                        return false;
                    data.Gems -= cost;
                    return true;
                case CurrencyTypes.Orbs:
                    if (data.Orbs < cost)
                        return false;
                    data.Orbs -= cost;
                    return true;
                default:
                    return false;
            }
        }

        private static void AnswerCurrency(List<ServerOperationItemModel> answers, ClientOperationItemModel op, AccountData data, CurrencyTypes currency)
        {
            switch (currency)
            {
                case CurrencyTypes.Gold:
                    Answer(answers, op, GameServerOps.GoldModified, data.Gold);
                    break;
                case CurrencyTypes.Gems:
                    Answer(answers, op, GameServerOps.GemsModified, data.Gems);
                    break;
                case CurrencyTypes.Orbs:
                    Answer(answers, op, GameServerOps.OrbsModified, data.Orbs);
                    break;
            }
        }
    }
}

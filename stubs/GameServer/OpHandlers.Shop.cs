// Part of the game's server stand-in (stubs/GameServer): the shop's ops — gold bought with gems, real-money orders (closed unpaid), the rewarded ad, item crates.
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
        /// crate holds one of the items the game data marks as found in chests; it goes into the
        /// account (ItemAdded) and the opening is reported (ItemCrateOpened).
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

            // The chest items are handed out in turn, by how many items the account holds.
            List<Item> items = _gameData.Metadata._Items.Values.Where(i => i.IsAvailableInChests).ToList();
            var item = new ItemData(items[data.ITems.Count % items.Count].ID);
            data.ITems.Add(item);
            Answer(answers, op, GameServerOps.ItemAdded, item);
            Answer(answers, op, GameServerOps.ItemCrateOpened, new ItemCrateDataModel { Type = type, Item = item });
        }
    }
}

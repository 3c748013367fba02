// Part of the game's server stand-in (stubs/GameServer): the barracks and workshop ops (boost, train, evolve, dismiss a character; fighter crates; skins; equip, unequip, upgrade and sell items).
using System;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Network.Models;

namespace GameServer
{
    /// <summary>
    /// The client changes its own copy first and then sends the op; each answer carries the
    /// server's copy of what changed (the character, the currencies) so the two agree again. A
    /// request the account can't pay for changes nothing and answers the unchanged state.
    /// </summary>
    public partial class OpHandlers
    {
        partial void AddBarracksHandlers()
        {
            _handlers.Add(GameClientOps.BoostFighter, BoostFighter);
            _handlers.Add(GameClientOps.TrainFighter, TrainFighter);
            _handlers.Add(GameClientOps.FinishTraining, FinishTraining);
            _handlers.Add(GameClientOps.UpgradeCharacter, UpgradeCharacter);
            _handlers.Add(GameClientOps.DestroyCharacter, DestroyCharacter);
            _handlers.Add(GameClientOps.EquipItem, EquipItem);
            _handlers.Add(GameClientOps.UnequipItem, UnequipItem);
            _handlers.Add(GameClientOps.UpgradeItem, UpgradeItem);
            _handlers.Add(GameClientOps.SellItem, SellItem);
            _handlers.Add(GameClientOps.MassSellItem, MassSellItem);
            _handlers.Add(GameClientOps.SetActiveSkinPackage, SetActiveSkinPackage);
            _handlers.Add(GameClientOps.PurchaseSkinPackage, PurchaseSkinPackage);
            _handlers.Add(GameClientOps.PurchaseCharacterCrate, PurchaseCharacterCrate);
        }

        #region Characters
        /// <summary>
        /// Spends the orbs (no more than the account holds) on the character's boost, levelling it
        /// up as far as they reach, up to the level cap.
        /// </summary>
        private void BoostFighter(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<BoostCharacterRequestModel>(op);
            AccountData account = connection.Account?.Data.account;
            CharacterData character = FindCharacter(account, request.CharacterGuid);
            if (character == null)
                return;

            int amount = Math.Min(request.BoostAmount, account.Orbs);
            if (amount > 0 && character.Level < DataUtils.MaximumCharacterLevel)
            {
                account.Orbs -= amount;
                character.Boost += amount;
                while (character.Level < DataUtils.MaximumCharacterLevel && character.Boost >= CharacterData.GetBoostRequirementForLevel(character.Level))
                {
                    character.Boost -= CharacterData.GetBoostRequirementForLevel(character.Level);
                    character.Level++;
                }
                if (character.Level >= DataUtils.MaximumCharacterLevel)
                    character.Boost = 0;
            }
            AnswerCharacter(answers, op, account, character);
        }

        /// <summary>
        /// Training pays gold for the level and runs for the level's training time.
        /// </summary>
        private void TrainFighter(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            AccountData account = connection.Account?.Data.account;
            CharacterData character = FindCharacter(account, Read<Guid>(op));
            if (character == null)
                return;

            if (account.Gold >= character.TrainingCurrencyCost)
            {
                account.Gold -= character.TrainingCurrencyCost;
                character.CompletionTime = DateTime.UtcNow.AddSeconds(character.TrainingTimeCost);
                character.TrainedCount++;
            }
            AnswerCharacter(answers, op, account, character);
        }

        /// <summary>
        /// Ends a running training at once for the gems its remaining time costs.
        /// </summary>
        private void FinishTraining(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<FinishTrainingCharacterRequestModel>(op);
            AccountData account = connection.Account?.Data.account;
            CharacterData character = FindCharacter(account, request.CharacterGuid);
            if (character == null)
                return;

            int cost = character.FinishTrainingCost;
            if (account.Gems >= cost)
            {
                account.Gems -= cost;
                character.CompletionTime = DateTime.UtcNow;
            }
            AnswerCharacter(answers, op, account, character);
        }

        /// <summary>
        /// Evolves the character when its level allows, for the evolution's gold cost. Each evolution
        /// past the first raises health and power by a quarter (EvolutionBonus is a percentage).
        /// </summary>
        private void UpgradeCharacter(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            AccountData account = connection.Account?.Data.account;
            CharacterData character = FindCharacter(account, Read<Guid>(op));
            if (character == null)
                return;

            Character metadata = _gameData.Metadata._Characters[character.CharacterId];
            int cost = metadata.GetEvolutionCost(character.Evolution);
            if (metadata.CanEvolve(character.Evolution, character.Level) && account.Gold >= cost)
            {
                account.Gold -= cost;
                character.Evolution++;
                character.EvolutionBonus = 25 * (character.Evolution - 1);
                Answer(answers, op, GameServerOps.CharacterUpgraded, new CharacterUpgradeResponseModel { RemovedItems = new List<Guid>() });
            }
            AnswerCharacter(answers, op, account, character);
        }

        /// <summary>
        /// Dismisses the character for the orbs its level is worth.
        /// </summary>
        private void DestroyCharacter(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            AccountData account = connection.Account?.Data.account;
            CharacterData character = FindCharacter(account, Read<Guid>(op));
            if (character == null)
                return;

            account.Orbs += _gameData.Metadata._Characters[character.CharacterId].GetDestroyValue(character.Level);
            account.CHaracters.Remove(character);
            AnswerCurrencies(answers, op, account);
        }

        /// <summary>
        /// An owned crate of the type is used first, orbs otherwise (the client's own order). The
        /// crate holds the first fighter, by id, of its rarity (standard 1, premium 2, elite 3) that
        /// crates give and the account lacks, at the level a new fighter starts at; when the account
        /// has them all, the first comes again and the copy it has gains a level.
        /// </summary>
        private void PurchaseCharacterCrate(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            AccountData account = connection.Account?.Data.account;
            if (account == null)
                return;

            var type = (CharacterCrateTypes)Read<int>(op);
            int cost = DataUtils.GetCharacterCrateCost(type);
            if (type == CharacterCrateTypes.Standard && account.StandardCharacterCrates > 0)
                account.StandardCharacterCrates--;
            else if (type == CharacterCrateTypes.Premium && account.PremiumCharacterCrates > 0)
                account.PremiumCharacterCrates--;
            else if (type == CharacterCrateTypes.Elite && account.EliteCharacterCrates > 0)
                account.EliteCharacterCrates--;
            else if (cost > 0 && account.Orbs >= cost)
                account.Orbs -= cost;
            else
            {
                AnswerCurrencies(answers, op, account);
                return;
            }

            List<Character> pool = _gameData.Metadata._Characters.Values
                .Where(c => c.IsAvailableInCrates && c.StartingLevel > 0 && c.Rarity == (int)type)
                .OrderBy(c => c.CharacterID).ToList();
            Character unowned = pool.FirstOrDefault(c => !account.CHaracters.Any(owned => owned.CharacterId == c.CharacterID));
            CharacterData character;
            if (unowned != null)
            {
                int level = account.CHaracters.Count < 3 ? 5 : Math.Min(account.PlayerLevel, 20);
                character = new CharacterData(unowned.CharacterID, level, 1);
                account.CHaracters.Add(character);
            }
            else
            {
                character = account.CHaracters.First(owned => owned.CharacterId == pool[0].CharacterID);
                character.Level = Math.Min(character.Level + 1, DataUtils.MaximumCharacterLevel);
            }
            Answer(answers, op, GameServerOps.CharacterCrateOpened, new CharacterCrateDataModel(character, type));
            AnswerCurrencies(answers, op, account);
        }
        #endregion

        #region Skins
        /// <summary>
        /// Wears a skin the character owns.
        /// </summary>
        private void SetActiveSkinPackage(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<SetActiveSkinRequestModel>(op);
            AccountData account = connection.Account?.Data.account;
            CharacterData character = FindCharacter(account, request.CharacterGuid);
            if (character == null)
                return;

            if (character.OwnedSkinPackages.Contains(request.SkinId) && FindSkin(character, request.SkinId) != null)
                character.ActiveSkinPackage = request.SkinId;
            AnswerCharacter(answers, op, account, character);
        }

        /// <summary>
        /// Buys a skin for its price in gold or gems and wears it.
        /// </summary>
        private void PurchaseSkinPackage(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<PurchaseSkinRequestModel>(op);
            AccountData account = connection.Account?.Data.account;
            CharacterData character = FindCharacter(account, request.CharacterGuid);
            if (character == null)
                return;

            CharacterSkin skin = FindSkin(character, request.SkinId);
            if (skin != null && !character.OwnedSkinPackages.Contains(skin.SkinId))
            {
                bool paid = false;
                if (skin.CurrencyType == CurrencyTypes.Gold && account.Gold >= skin.Cost)
                {
                    account.Gold -= skin.Cost;
                    paid = true;
                }
                else if (skin.CurrencyType == CurrencyTypes.Gems && account.Gems >= skin.Cost)
                {
                    account.Gems -= skin.Cost;
                    paid = true;
                }
                if (paid)
                {
                    character.OwnedSkinPackages.Add(skin.SkinId);
                    character.ActiveSkinPackage = skin.SkinId;
                }
            }
            AnswerCharacter(answers, op, account, character);
        }

        private CharacterSkin FindSkin(CharacterData character, int skinId)
        {
            CharacterSkin skin = null;
            Dictionary<int, CharacterSkin> skins = _gameData.Metadata._Characters[character.CharacterId].Skins;
            if (skins != null)
                skins.TryGetValue(skinId, out skin);
            return skin;
        }
        #endregion

        #region Items
        /// <summary>
        /// Moves an item from the inventory into one of the character's open slots. A character
        /// wears one item of a kind.
        /// </summary>
        private void EquipItem(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<EquipItemRequestModel>(op);
            AccountData account = connection.Account?.Data.account;
            CharacterData character = FindCharacter(account, request.CharacterGuid);
            ItemData item = account?.ITems.FirstOrDefault(i => i.ItemGuid == request.ItemGuid);
            if (character == null)
                return;

            int slots = _gameData.Metadata._Characters[character.CharacterId].GetItemSlots(character.Evolution);
            if (item != null && request.ItemSlot >= 0 && request.ItemSlot < Math.Min(3, slots)
                && !character.EQuippedItems.Any(e => e != null && e.ItemGuid != Guid.Empty && e.ItemId == item.ItemId))
            {
                while (character.EQuippedItems.Count < 3)
                    character.EQuippedItems.Add(new ItemData());
                ItemData replaced = character.EQuippedItems[request.ItemSlot];
                if (replaced != null && replaced.ItemGuid != Guid.Empty)
                    account.ITems.Add(replaced);
                account.ITems.Remove(item);
                character.EQuippedItems[request.ItemSlot] = item;
            }
            AnswerCharacter(answers, op, account, character);
        }

        /// <summary>
        /// Takes the item in the slot back into the inventory for its gem cost.
        /// </summary>
        private void UnequipItem(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<UnequipItemRequestModel>(op);
            AccountData account = connection.Account?.Data.account;
            CharacterData character = FindCharacter(account, request.CharacterGuid);
            if (character == null)
                return;

            ItemData item = request.ItemSlot >= 0 && request.ItemSlot < character.EQuippedItems.Count ? character.EQuippedItems[request.ItemSlot] : null;
            Item metadata;
            if (item != null && _gameData.Metadata._Items.TryGetValue(item.ItemId, out metadata) && account.Gems >= metadata.UnequipCost)
            {
                account.Gems -= metadata.UnequipCost;
                character.EQuippedItems[request.ItemSlot] = new ItemData();
                account.ITems.Add(item);
                Answer(answers, op, GameServerOps.ItemAdded, item);
            }
            AnswerCharacter(answers, op, account, character);
        }

        /// <summary>
        /// Raises an item (in the inventory or worn) one level for the level's gold cost; an item at
        /// the top level or an account short of gold gets a zero adjustment.
        /// </summary>
        private void UpgradeItem(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            Guid itemGuid = Read<Guid>(op);
            AccountData account = connection.Account?.Data.account;
            ItemData item = FindItem(account, itemGuid);
            if (item == null)
                return;

            Item metadata = _gameData.Metadata._Items[item.ItemId];
            int cost = metadata.GetUpgradeCost(item.ItemLevel);
            int adjustment = 0;
            if (item.ItemLevel < Item.MaxItemLevel && account.Gold >= cost)
            {
                account.Gold -= cost;
                item.ItemLevel++;
                adjustment = 1;
            }
            Answer(answers, op, GameServerOps.ItemUpgradeResponse, new ItemUpgradeResponseModel { ItemGuid = itemGuid, LevelAdjustment = adjustment });
            AnswerCurrencies(answers, op, account);
        }

        private void SellItem(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            AccountData account = connection.Account?.Data.account;
            if (account == null)
                return;
            Sell(account, Read<Guid>(op));
            AnswerCurrencies(answers, op, account);
        }

        private void MassSellItem(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            AccountData account = connection.Account?.Data.account;
            if (account == null)
                return;
            foreach (Guid itemGuid in Read<List<Guid>>(op))
                Sell(account, itemGuid);
            AnswerCurrencies(answers, op, account);
        }

        /// <summary>
        /// Only an item in the inventory (not one a character wears) can be sold.
        /// </summary>
        private void Sell(AccountData account, Guid itemGuid)
        {
            ItemData item = account.ITems.FirstOrDefault(i => i.ItemGuid == itemGuid);
            if (item == null)
                return;
            account.Gold += _gameData.Metadata._Items[item.ItemId].GetSellValue(item.ItemLevel);
            account.ITems.Remove(item);
        }

        /// <summary>
        /// The first item of the lowest quality that crates hold.
        /// </summary>
        private void GiveFirstWorkshopItem(AccountData account, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            Item kind = _gameData.Metadata._Items.Values.Where(i => i.IsAvailableInChests).OrderBy(i => i.Quality).ThenBy(i => i.ID).FirstOrDefault();
            if (kind == null)
                return;
            var item = new ItemData(kind.ID);
            account.ITems.Add(item);
            Answer(answers, op, GameServerOps.ItemAdded, item);
        }
        #endregion

        private static CharacterData FindCharacter(AccountData account, Guid characterGuid)
        {
            return account?.CHaracters.FirstOrDefault(c => c.CharacterGuid == characterGuid);
        }

        private static ItemData FindItem(AccountData account, Guid itemGuid)
        {
            if (account == null)
                return null;
            return account.ITems.FirstOrDefault(i => i.ItemGuid == itemGuid)
                ?? account.CHaracters.Where(c => c.EQuippedItems != null).SelectMany(c => c.EQuippedItems).FirstOrDefault(i => i != null && i.ItemGuid == itemGuid);
        }

        private static void AnswerCharacter(List<ServerOperationItemModel> answers, ClientOperationItemModel op, AccountData account, CharacterData character)
        {
            Answer(answers, op, GameServerOps.CharacterModified, character);
            AnswerCurrencies(answers, op, account);
        }

        /// <summary>
        /// CurrencyCountsModified carries orbs, gold and gems, in that order.
        /// </summary>
        private static void AnswerCurrencies(List<ServerOperationItemModel> answers, ClientOperationItemModel op, AccountData account)
        {
            Answer(answers, op, GameServerOps.CurrencyCountsModified, new[] { account.Orbs, account.Gold, account.Gems });
        }
    }
}

/*
 * Keeps the client-side copy of the player's account in step with game actions: campaign flags,
 * loose and equipped items, four currencies, daily quests and one-time dialogues. Most public
 * static methods follow one pattern: validate against GameMetadata and the static account data,
 * change the local copy at once, raise a static event for listeners, then send the matching
 * GameOperations request. Equipping and unequipping run in two steps, parking the choice in
 * confirm fields until the modal's confirm button calls the matching Confirm method. The Init_ and
 * Reset_ pairs attach and detach the handlers for server pushes, so each Init call needs its
 * Reset.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


// Store all data relevant to the current player's account.

public partial class Account
{
	/// <summary>
	/// Builds one flag per metadata mission, true when the account's CampaignMissions holds its ID,
	/// and one per zone taken from IsUnlocked. Fresh dictionaries are made on each call, but
	/// Dictionary.Add throws if two metadata entries share an ID.
	/// </summary>
	private void Init_Campaign()
  {
    MissionStates = new Dictionary<int, bool>();
    ZoneStates = new Dictionary<int, bool>();

    foreach (Mission m in GameMetadata.Missions.Values)
    {
      MissionStates.Add(m.ID, account.CampaignMissions.Contains(m.ID));
    }

    foreach (Zone z in GameMetadata.Zones.Values)
    {
      ZoneStates.Add(z.ID, z.IsUnlocked());
    }
  }

  /// <summary>
  /// Empties both lookups in place, so any code already holding these dictionaries sees them
  /// cleared rather than replaced.
  /// </summary>
  private void Reset_Campaign()
  {
    MissionStates.Clear();
    ZoneStates.Clear();
  }
}

public partial class Account
{
  /// <summary>
  /// Raised after the local inventory list has changed, so handlers can read the new state; they
  /// receive the stored instance or the removed item's Guid.
  /// </summary>
  public static event Action<ItemData> ItemAdded;
  public static event Action<System.Guid> ItemRemoved;

  /// <summary>
  /// Appends a new ItemData built from the argument, not the argument itself, and passes that new
  /// instance to ItemAdded. No check for an existing Guid is made, and the result is always true.
  /// </summary>
  public static bool AddItem(ItemData clone)
  {
    ItemData i = new ItemData(clone);
    account.ITems.Add(i);

    if (ItemAdded != null)
    {
      ItemAdded(i);
    }

    return true;
  }

  public static bool RemoveItem(System.Guid itemGuid)
  {
    // Linear search for the position of the first entry with this Guid; only that one entry is
    // removed even if more match. Equipped items are not searched, so for them the method returns
    // false and raises nothing.
    int index = -1;
    int currentIndex = 0;

    foreach (ItemData i in account.ITems)
    {
      if (i.ItemGuid == itemGuid)
      {
        index = currentIndex;
        break;
      }
      currentIndex++;
    }

    if (index < 0)
    {
      return false;
    }

    account.ITems.RemoveAt(index);

    if (ItemRemoved != null)
    {
      ItemRemoved(itemGuid);
    }

    return true;
  }

  /// <summary>
  /// Matches by metadata ItemId, so any loose copy of that item type counts; the Guid overload
  /// below matches one exact instance. Both look only at the loose inventory, unlike GetItem.
  /// </summary>
  public static bool HasItem(int itemId)
  {
    if (account.ITems == null)
      return false;

    foreach (ItemData i in account.ITems)
    {
      if (i.ItemId == itemId)
        return true;
    }

    return false;
  }

  public static bool HasItem(Guid itemGuid)
  {
    if (account.ITems == null)
      return false;

    foreach (ItemData i in account.ITems)
    {
      if (i.ItemGuid == itemGuid)
        return true;
    }

    return false;
  }

  /// <summary>
  /// Looks in the loose inventory first and then in every character's equipped list, so a non-null
  /// result does not mean the item can be sold or removed. A null loose list returns null without
  /// searching equipped items.
  /// </summary>
  public static ItemData GetItem(Guid itemGuid)
  {
    if (account.ITems == null)
      return null;

    foreach (ItemData i in account.ITems)
    {
      if (i.ItemGuid == itemGuid)
      {
        return i;
      }
    }

    // Check Equipped Items.
    foreach (CharacterData c in account.CHaracters)
    {
      if (c.EQuippedItems == null)
        continue;

      foreach (ItemData i in c.EQuippedItems)
      {
        if (i.ItemGuid == itemGuid)
        {
          return i;
        }
      }
    }

    return null;
  }

  /// <summary>
  /// The gold price is the item's upgrade cost at its current level, passed through the
  /// ITEM_UPGRADE adjustment. Gold is taken locally before the server request, and GoldModified
  /// fires through the Gold setter; ItemLevel itself is not changed here.
  /// </summary>
  public static bool UpgradeItem(Guid itemGuid)
  {
    ItemData itemData = GetItem(itemGuid);

    if (itemData == null)
    {
      Debug.LogErrorFormat("Account.UpgradeItem : Account does not own Item [{0}].", itemGuid);
      return false;
    }

    if (!GameMetadata.Items.ContainsKey(itemData.ItemId))
    {
      Debug.LogErrorFormat("Account.UpgradeItem : Invalid Item ID [{0}] - No Item exists with this ID.", itemData.ItemId);
      return false;
    }

    Item item = GameMetadata.Items[itemData.ItemId];
    int cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.ITEM_UPGRADE, item.GetUpgradeCost(itemData.ItemLevel));

    if (Gold < cost)
    {
      ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.INSUFFICIENT_FUNDS, DisplayUtils.GetCurrencyIcon(CurrencyTypes.Gold)));
      return false;
    }

    Gold -= cost;

    GameOperations.RequestUpgradeItem(itemGuid);

    return true;
  }

  /// <summary>
  /// Credits the sale value for the item's current level, removes it (raising ItemRemoved) and then
  /// sends the request. GetItem alone would also accept an equipped item, which is why HasItem is
  /// checked below.
  /// </summary>
  public static bool SellItem(Guid itemGuid)
  {
    ItemData itemData = GetItem(itemGuid);

    if (itemData == null)
    {
      Debug.LogErrorFormat("Account.SellItem : Account does not own Item [{0}].", itemGuid);
      return false;
    }

    if (!GameMetadata.Items.ContainsKey(itemData.ItemId))
    {
      Debug.LogErrorFormat("Account.SellItem : Invalid Item ID [{0}] - No Item exists with this ID.", itemData.ItemId);
      return false;
    }

    // Only an item in the loose inventory can be sold, not one a character wears.
    if (!HasItem(itemGuid))
      return false;

    Item item = GameMetadata.Items[itemData.ItemId];
    Gold += item.GetSellValue(itemData.ItemLevel);
    RemoveItem(itemGuid);
    GameOperations.RequestSellItem(itemGuid);

    return true;
  }

  /// <summary>
  /// Validates every Guid before changing anything, so one unknown Guid or item ID leaves gold and
  /// inventory untouched and returns false.
  /// </summary>
  public static bool MassSellItem(List<Guid> itemGuids)
  {
    // Verify Player Owns items.
    foreach (Guid itemGuid in itemGuids)
    {
      ItemData itemData = GetItem(itemGuid);

      if (itemData == null)
      {
        Debug.LogErrorFormat("Account.SellItem : Account does not own Item [{0}].", itemGuid);
        return false;
      }

      if (!GameMetadata.Items.ContainsKey(itemData.ItemId))
      {
        Debug.LogErrorFormat("Account.SellItem : Invalid Item ID [{0}] - No Item exists with this ID.", itemData.ItemId);
        return false;
      }
    }

    // Second pass: only items still in the loose inventory earn gold; for an equipped item
    // RemoveItem finds nothing and returns false. The whole list, equipped Guids included, is then
    // sent in one request.
    foreach (Guid itemGuid in itemGuids)
    {
      ItemData itemData = GetItem(itemGuid);
      Item item = GameMetadata.Items[itemData.ItemId];

      if (HasItem(itemGuid))
        Gold += item.GetSellValue(itemData.ItemLevel);
      RemoveItem(itemGuid);
    }

    GameOperations.RequestMassSellItems(itemGuids);

    return true;
  }

  /// <summary>
  /// First half of equipping: checks item, character and slot, then stores the choice in the
  /// confirmEquip_ fields and shows a modal whose select button calls ConfirmEquipItem. A second
  /// call before confirming overwrites the pending choice.
  /// </summary>
  public static void EquipItem(Guid itemGuid, Guid characterGuid, int itemSlot)
  {
    ItemData itemData = GetItem(itemGuid);

    if (itemData == null)
    {
      Debug.LogErrorFormat("Account.EquipItem : Account does not own Item [{0}].", itemGuid);
      return;
    }

    if (!GameMetadata.Items.ContainsKey(itemData.ItemId))
    {
      Debug.LogErrorFormat("Account.EquipItem : Invalid Item ID [{0}] - No Item exists with this ID.", itemData.ItemId);
      return;
    }

    CharacterData characterData = GetCharacterByGuid(characterGuid);

    if (characterData == null)
    {
      Debug.LogErrorFormat("Account.EquipItem : Invalid Character ID [{0}] - Account does not own a Character with this ID.", characterGuid);
      return;
    }

    if (characterData.EQuippedItems == null)
      characterData.EQuippedItems = new List<ItemData>();

    // Pads the list to three entries with blank ItemData so that indexing any slot from 0 to 2
    // cannot go out of range.
    while (characterData.EQuippedItems.Count < 3)
    {
      characterData.EQuippedItems.Add(new ItemData());
    }

    // A slot must be below both the fixed three and the character's own ItemSlots count; for
    // example with ItemSlots returning 2, slots 0 and 1 pass and slot 2 is rejected.
    if (itemSlot > 2 || itemSlot >= characterData.ItemSlots())
    {
      Debug.LogError("Account.EquipItem : Invalid Item Slot [" + itemSlot + "].");
      return;
    }

    // Verify that no slot contains this item already
    bool itemExists = false;
    // Compares by ItemId, not Guid: any occupied slot (non-empty Guid) holding the same item type
    // blocks the equip, so a character cannot wear two copies of one item.
    foreach (ItemData item in characterData.EQuippedItems)
    {
      if (item == null || item.ItemGuid == Guid.Empty)
        continue;

      if (item.ItemId != itemData.ItemId)
        continue;

      itemExists = true;
    }

    if (itemExists)
    {
      ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.EQUIPMENT_ERROR), Localization.GetString(LocalizationKeys.CHARACTER_ALREADY_HAS_ITEM));
      return;
    }

    confirmEquip_CharacterId = characterGuid;
    confirmEquip_ItemId = itemGuid;
    confirmEquip_ItemSlot = itemSlot;

    // A slot counts as occupied when its entry's ItemId is a key in GameMetadata.Items; that
    // decides between the compare-and-replace prompt and the plain equip prompt. In both, Cancel
    // maps to a null action.
    if (characterData.EQuippedItems[itemSlot] != null && GameMetadata.Items.ContainsKey(characterData.EQuippedItems[itemSlot].ItemId))
    {
      Dictionary<string, Action> options = new Dictionary<string, Action>();
      options.Add(Localization.GetString(LocalizationKeys.SELECT), ConfirmEquipItem);
      options.Add(Localization.GetString(Localization.CommonStrings.Cancel), null);

      ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.CHANGE_EQUIPPED_ITEM), Localization.GetString(LocalizationKeys.COMPARE_EQUIPMENT, characterData.EQuippedItems[itemSlot].GetLocalizedName(), itemData.GetLocalizedName()), options);
    }
    else
    {
      Dictionary<string, Action> options = new Dictionary<string, Action>();
      options.Add(Localization.GetString(LocalizationKeys.SELECT), ConfirmEquipItem);
      options.Add(Localization.GetString(Localization.CommonStrings.Cancel), null);

      ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.EQUIP), Localization.GetString(LocalizationKeys.EQUIP_ITEM_QUERY, itemData.GetLocalizedName()), options);
    }
  }

  /// <summary>
  /// Runs from the modal's select button using the pending confirmEquip_ fields. HasItem is checked
  /// again because the item may have left the loose inventory while the modal was open; whatever
  /// was in the slot is overwritten.
  /// </summary>
  public static void ConfirmEquipItem()
  {
    CharacterData characterData = GetCharacterByGuid(confirmEquip_CharacterId);

    if (characterData == null || !HasItem(confirmEquip_ItemId))
    {
      return;
    }

    // The copy is taken before RemoveItem because GetItem would no longer find the item once it
    // has been removed from the loose list.
    ItemData clone = new ItemData(GetItem(confirmEquip_ItemId));
    characterData.EQuippedItems[confirmEquip_ItemSlot] = clone;

    // RemoveItem looks only in the loose inventory list, which holds the item as checked above.
    RemoveItem(confirmEquip_ItemId);

    if (CharacterEquipmentModified != null)
    {
      CharacterEquipmentModified(confirmEquip_CharacterId);
    }

    Analytics.LogEvent("Item", "Equipped", GameMetadata.Items[clone.ItemId].Name);

    GameOperations.RequestEquipItem(confirmEquip_ItemId, confirmEquip_CharacterId, confirmEquip_ItemSlot);
  }

  /// <summary>
  /// First half of unequipping: checks the slot and that the character can afford the gem cost, but
  /// charges nothing yet; the slot is parked in the confirmUnequip_ fields and the modal's unequip
  /// button calls ConfirmUnequipItem.
  /// </summary>
  public static void UnequipItem(Guid characterGuid, int itemSlot)
  {
    CharacterData characterData = GetCharacterByGuid(characterGuid);

    if (characterData == null)
    {
      Debug.LogErrorFormat("Account.UnequipItem : Invalid Character ID [{0}] - Account does not own a Character with this ID.", characterGuid);
      return;
    }

    if (characterData.EQuippedItems == null)
      characterData.EQuippedItems = new List<ItemData>();

    while (characterData.EQuippedItems.Count < 3)
    {
      characterData.EQuippedItems.Add(new ItemData());
    }

    if (itemSlot > 2 || itemSlot >= characterData.ItemSlots())
    {
      Debug.LogError("Account.UnequipItem : Invalid Item Slot [" + itemSlot + "].");
      return;
    }

    if (characterData.EQuippedItems[itemSlot] == null || !GameMetadata.Items.ContainsKey(characterData.EQuippedItems[itemSlot].ItemId))
    {
      Debug.LogError("Account.UnequipItem : No item equipped in Item Slot [" + itemSlot + "].");
      return;
    }

    Item removedItem = GameMetadata.Items[characterData.EQuippedItems[itemSlot].ItemId];
    // Cost is the item's UnequipCost through the ITEM_UNEQUIP adjustment, paid in gems rather than
    // gold.
    int cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.ITEM_UNEQUIP, removedItem.UnequipCost);

    if (Gems < cost)
    {
      Debug.LogError(string.Format("Account.UnequipItem : Not enough gems to unequip item [{0}]", Localization.GetString(removedItem.NameId)));
      return;
    }

    confirmUnequip_CharacterId = characterGuid;
    confirmUnequip_ItemSlot = itemSlot;

    Dictionary<string, Action> options = new Dictionary<string, Action>();
    options.Add(Localization.GetString(LocalizationKeys.UNEQUIP), ConfirmUnequipItem);
    options.Add(Localization.GetString(Localization.CommonStrings.Cancel), null);

    ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.UNEQUIP_ITEM), Localization.GetString(LocalizationKeys.UNEQUIP_ITEM_CONFIRM, characterData.EQuippedItems[itemSlot].GetLocalizedName(), LogCharacters.Gem, cost), options);
  }

  /// <summary>
  /// Repeats every check from UnequipItem, since the character, the slot contents or the gem
  /// balance can change while the modal is open, and only then takes the gems.
  /// </summary>
  public static void ConfirmUnequipItem()
  {
    CharacterData characterData = GetCharacterByGuid(confirmUnequip_CharacterId);

    if (characterData == null)
    {
      Debug.LogErrorFormat("Account.UnequipItem : Invalid Character ID [{0}] - Account does not own a Character with this ID.", confirmUnequip_CharacterId);
      return;
    }

    if (characterData.EQuippedItems == null)
      characterData.EQuippedItems = new List<ItemData>();

    while (characterData.EQuippedItems.Count < 3)
    {
      characterData.EQuippedItems.Add(new ItemData());
    }

    if (confirmUnequip_ItemSlot > 2 || confirmUnequip_ItemSlot >= characterData.ItemSlots())
    {
      Debug.LogErrorFormat("Account.UnequipItem : Invalid Item Slot [{0}].", confirmUnequip_ItemSlot);
      return;
    }

    if (characterData.EQuippedItems[confirmUnequip_ItemSlot] == null || !GameMetadata.Items.ContainsKey(characterData.EQuippedItems[confirmUnequip_ItemSlot].ItemId))
    {
      Debug.LogErrorFormat("Account.UnequipItem : No item equipped in Item Slot [{0}].", confirmUnequip_ItemSlot);
      return;
    }

    Item removedItem = GameMetadata.Items[characterData.EQuippedItems[confirmUnequip_ItemSlot].ItemId];
    int cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.ITEM_UNEQUIP, removedItem.UnequipCost);

    if (Gems < cost)
    {
      Debug.LogError(string.Format("Account.UnequipItem : Not enough gems to unequip item [{0}]", Localization.GetString(removedItem.NameId)));
      return;
    }

    Gems -= cost;

    // The slot is reset to a blank ItemData rather than null, keeping the list at three entries;
    // the removed item is not put into the loose inventory here.
    characterData.EQuippedItems[confirmUnequip_ItemSlot] = new ItemData();

    if (CharacterEquipmentModified != null)
    {
      CharacterEquipmentModified(confirmUnequip_CharacterId);
    }

    GameOperations.RequestUnequipItem(confirmUnequip_CharacterId, confirmUnequip_ItemSlot);
  }

  /// <summary>
  /// A crate the account already holds is spent first and costs nothing; only when none is held is
  /// the adjusted gem price charged. For example with one Standard crate held, the count drops to 0
  /// and no gems move; the next call pays gems.
  /// </summary>
  public static bool PurchaseItemCrate(ItemCrateTypes type)
  {
    int crateCost = DataUtils.GetItemCrateCost(type);
    bool usedCrate = false;

    switch (type)
    {
      case ItemCrateTypes.Standard:
        if (account.StandardItemCrates > 0)
        {
          account.StandardItemCrates--;
          usedCrate = true;
        }
        break;
      case ItemCrateTypes.Premium:
        if (account.PremiumItemCrates > 0)
        {
          account.PremiumItemCrates--;
          usedCrate = true;
        }
        break;
    }

    // A type outside Standard and Premium never uses a held crate and keeps the unadjusted cost
    // from DataUtils.GetItemCrateCost.
    if (!usedCrate)
    {
      switch (type)
      {
        case ItemCrateTypes.Standard:
          crateCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.STANDARD_CRATE, crateCost);
          break;
        case ItemCrateTypes.Premium:
          crateCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.PREMIUM_CRATE, crateCost);
          break;
      }

      if (Gems < crateCost)
      {
        // When short of gems, the gem offer is shown for the full crate cost and no request is
        // sent.
        ModalGemOffer.Show(crateCost);
        return false;
      }

      Gems -= crateCost;
    }

    GameOperations.RequestPurchaseItemCrate(type);

    return true;
  }

}


public partial class Account
{
  private void Init_Crafting()
  {

  }

  private void Reset_Crafting()
  {

  }
}

public partial class Account
{
  public static event Action GoldModified;
  public static event Action OrbsModified;
  public static event Action GemsModified;
  public static event Action DustModified;

  /// <summary>
  /// Each currency property writes through to the backing account data and raises its event, so any
  /// code that sets Gold, Orbs, Gems or Dust also notifies listeners.
  /// </summary>
  public static int Gold
  {
    get { return account.Gold; }
    set
    {
      account.Gold = value;

      if (GoldModified != null)
      {
        GoldModified();
      }
    }
  }

  public static int Orbs
  {
    get { return account.Orbs; }
    set
    {
      account.Orbs = value;

      if (OrbsModified != null)
      {
        OrbsModified();
      }
    }
  }

  public static int Gems
  {
    get { return account.Gems; }
    set
    {
      account.Gems = value;

      if (GemsModified != null)
      {
        GemsModified();
      }
    }
  }

  public static int Dust
  {
    get { return account.Dust; }
    set
    {
      account.Dust = value;

      if (DustModified != null)
      {
        DustModified();
      }
    }
  }

  /// <summary>
  /// Handles a server-pushed gem total. A rise is shown to the player as the difference, e.g. 100
  /// held and 150 pushed shows 50; a fall or equal value updates without an alert. The new value is
  /// then set through the Gems property.
  /// </summary>
  private void OnGemsModified(int newValue)
  {
    if (Gems < newValue)
    {
      ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.GIVE_CURRENCY, newValue - Gems, DisplayUtils.GetCurrencyIcon(CurrencyTypes.Gems)));
    }

    Gems = newValue;

    if (GemsModified != null)
    {
      GemsModified();
    }
  }

  /// <summary>
  /// Same pattern for gold: alert on a gain, computed before the property is overwritten, then set
  /// through Gold.
  /// </summary>
  private void OnGoldModified(int newValue)
  {
    if (Gold < newValue)
    {
      ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.GIVE_CURRENCY, newValue - Gold, DisplayUtils.GetCurrencyIcon(CurrencyTypes.Gold)));
    }
    Gold = newValue;

    if (GoldModified != null)
    {
      GoldModified();
    }
  }

  private void OnOrbsModified(int newValue)
  {
    if (Orbs < newValue)
    {
      ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.GIVE_CURRENCY, newValue - Orbs, DisplayUtils.GetCurrencyIcon(CurrencyTypes.Orbs)));
    }
    Orbs = newValue;

    if (OrbsModified != null)
    {
      OrbsModified();
    }
  }

  /// <summary>
  /// This dust handler is subscribed to GameOperations.OnDustModified under a different name, so
  /// Init and Reset must both use this name.
  /// </summary>
  private void OnCraftingDustModified(int newValue)
  {
    if (Dust < newValue)
    {
      ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.GIVE_CURRENCY, newValue - Dust, DisplayUtils.GetCurrencyIcon(CurrencyTypes.Dust)));
    }
    Dust = newValue;

    if (DustModified != null)
    {
      DustModified();
    }
  }
}

public partial class Account
{
  /// <summary>
  /// Subscribes this instance's handlers to the server push events. Reset must run on the same
  /// Account instance, because -= only removes a delegate bound to the same object and method;
  /// otherwise the handlers stay attached.
  /// </summary>
  private void Init_CurrencyTransactions()
  {
    GameOperations.OnGemsModified += this.OnGemsModified;
    GameOperations.OnGoldModified += this.OnGoldModified;
    GameOperations.OnOrbsModified += this.OnOrbsModified;
    GameOperations.OnDustModified += this.OnCraftingDustModified;
  }

  private void Reset_CurrencyTransactions()
  {
    GameOperations.OnGemsModified -= this.OnGemsModified;
    GameOperations.OnGoldModified -= this.OnGoldModified;
    GameOperations.OnOrbsModified -= this.OnOrbsModified;
    GameOperations.OnDustModified -= this.OnCraftingDustModified;
  }
}

public partial class Account
{
  public static event Action<int> OnDailyQuestCompleted;
  public static event Action<int> OnDailyQuestUpdated;
  public static event Action<int> OnDailyQuestRewarded;
  public static event Action OnDailyQuestsUpdated;

  /// <summary>
  /// Reached from GameOperations pushes via Init_DailyQuests; shows the progress alert before
  /// telling listeners.
  /// </summary>
  public static void DailyQuestProgressModified(int id)
  {
    DailyQuestProgressAlert.Show(id);

    if (OnDailyQuestUpdated != null)
    {
      OnDailyQuestUpdated(id);
    }
  }

  public static void DailyQuestCompleted(int id)
  {
    if (OnDailyQuestCompleted != null)
    {
      OnDailyQuestCompleted(id);
    }
  }

  /// <summary>
  /// GameMetadata.DailyQuests is indexed directly, so an ID missing from metadata throws rather
  /// than being skipped. The alert names the reward currency, the amount and the quest title.
  /// </summary>
  public static void DailyQuestRewardReceived(int id)
  {
    TorlaNex.MightAndMayhem.Client.Data.DailyQuest quest = GameMetadata.DailyQuests[id];
    ModalPushAlert.ShowAlert(Localization.GetString(
        LocalizationKeys.DAILY_QUEST_REWARDED
      , DisplayUtils.GetCurrencyIcon(quest.RewardCurrencyType)
      , quest.RewardValue
      , Localization.GetString(quest.TitleId)));

    if (OnDailyQuestRewarded != null)
    {
      OnDailyQuestRewarded(id);
    }
  }

  public static void DailyQuestsReceived()
  {
    if (OnDailyQuestsUpdated != null)
    {
      OnDailyQuestsUpdated();
    }
  }

  public static List<DailyQuestData> DailyQuests
  {
    get { return account.DailyQuests; }
  }

  /// <summary>
  /// Two checks: the ID must exist in metadata and in the account's own quest list. Entries that
  /// are active and at or past the target have progress zeroed and activation pushed one day past
  /// server time; e.g. target 5 with progress 7 resets to 0. The request is sent even when no entry
  /// qualified.
  /// </summary>
  public static bool RequestDailyQuestReward(int id)
  {
    if (!GameMetadata.DailyQuests.ContainsKey(id))
    {
      Debug.LogError("Account.RequestDailyQuestReward : Invalid DailyQuest ID[" + id + "] - Account contains no DailyQuest with this ID.");
      return false;
    }

    if (!DailyQuests.Cast<DailyQuestData>().Any(q => q.ID == id))
    {
      Debug.LogError("Account.RequestDailyQuestReward : Invalid DailyQuest ID[" + id + "] - Account contains no DailyQuest with this ID.");
      return false;
    }

    TorlaNex.MightAndMayhem.Client.Data.DailyQuest quest = GameMetadata.DailyQuests[id];

    foreach (DailyQuestData data in DailyQuests.Cast<DailyQuestData>().Where(d => d.ID == id && d.IsActive && d.Progress >= quest.TargetValue))
    {
      data.Progress = 0;
      data.ActivationTime = ServerTime.Now.AddDays(1);
    }

    GameOperations.RequestDailyQuestReward(id);

    return true;
  }

  /// <summary>
  /// Starting an inactive quest early costs EarlyActivationCost gems per inactive entry with this
  /// ID and activates it at the current server time. An already active quest matches nothing in the
  /// loop, so no gems are taken but the request still goes out.
  /// </summary>
  public static bool RequestStartDailyQuest(int id)
  {
    if (!account.DailyQuests.Any(q => q.ID == id))
    {
      Debug.LogError("Account.RequestStartDailyQuest : Invalid DailyQuest ID[" + id + "] - Account contains no DailyQuest with this ID.");
      return false;
    }

    foreach (DailyQuestData data in DailyQuests.Cast<DailyQuestData>().Where(d => d.ID == id && !d.IsActive))
    {
      // An unaffordable entry ends the method with false; an entry already paid for earlier in the
      // loop keeps its charge and activation time.
      if (!ins.CanPurchase(CurrencyTypes.Gems, TorlaNex.MightAndMayhem.Client.Data.DailyQuest.EarlyActivationCost))
      {
        ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.INSUFFICIENT_FUNDS, DisplayUtils.GetCurrencyIcon(CurrencyTypes.Gems)));
        ModalGemOffer.Show(TorlaNex.MightAndMayhem.Client.Data.DailyQuest.EarlyActivationCost);
        return false;
      }

      ins.Purchase(CurrencyTypes.Gems, TorlaNex.MightAndMayhem.Client.Data.DailyQuest.EarlyActivationCost);
      data.ActivationTime = ServerTime.Now;
    }

    GameOperations.RequestStartDailyQuest(id);

    return true;
  }

  /// <summary>
  /// Only an active quest with this ID passes; nothing changes locally before the request.
  /// </summary>
  public static bool RequestCycleDailyQuest(int id)
  {
    if (!account.DailyQuests.Any(q => q.ID == id && q.IsActive))
    {
      Debug.LogError("Account.RequestCycleDailyQuest : Invalid DailyQuest ID[" + id + "] - Account contains no DailyQuest with this ID.");
      return false;
    }

    GameOperations.RequestCycleDailyQuest(id);

    return true;
  }

  /// <summary>
  /// Refuses once the limit has reached MaximumDailyQuests, then charges EarlyUnlockSlotCost gems
  /// through ins and raises the local limit by one before the server request.
  /// </summary>
  public static bool RequestUnlockDailyQuestSlot()
  {
    if (account.DailyQuestLimit >= TorlaNex.MightAndMayhem.Client.Data.DailyQuest.MaximumDailyQuests)
    {
      Debug.LogErrorFormat("Account [{0}] cannot unlock another quest slot because it has already reached the maximum number of allowed Daily Quests [{1}].", DisplayName, TorlaNex.MightAndMayhem.Client.Data.DailyQuest.MaximumDailyQuests);
      return false;
    }

    int cost = TorlaNex.MightAndMayhem.Client.Data.DailyQuest.EarlyUnlockSlotCost;

    if (!ins.CanPurchase(CurrencyTypes.Gems, cost))
    {
      ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.INSUFFICIENT_FUNDS, DisplayUtils.GetCurrencyIcon(CurrencyTypes.Gems)));
      ModalGemOffer.Show(cost);
      return false;
    }

    ins.Purchase(CurrencyTypes.Gems, cost);

    ++account.DailyQuestLimit;
    GameOperations.RequestUnlockDailyQuestSlot();

    return true;
  }
}

public partial class Account
{
  /// <summary>
  /// The handlers are static methods, so Reset removes them whichever instance calls it, but
  /// calling Init twice adds each handler twice and one Reset removes only one of each.
  /// </summary>
  private void Init_DailyQuests()
  {
    GameOperations.OnDailyQuestProgressModified += DailyQuestProgressModified;
    GameOperations.OnDailyQuestCompleted += DailyQuestCompleted;
    GameOperations.OnDailyQuestRewardReceived += DailyQuestRewardReceived;
    GameOperations.OnDailyQuestsReceived += DailyQuestsReceived;
    Debug.LogFormat("*** DAILY QUEST INIT ***");
  }

  private void Reset_DailyQuests()
  {
    GameOperations.OnDailyQuestProgressModified -= DailyQuestProgressModified;
    GameOperations.OnDailyQuestCompleted -= DailyQuestCompleted;
    GameOperations.OnDailyQuestRewardReceived -= DailyQuestRewardReceived;
    GameOperations.OnDailyQuestsReceived -= DailyQuestsReceived;
    Debug.LogFormat("*** DAILY QUEST RESET ***");
  }
}

public partial class Account
{
  /// <summary>
  /// Shows a dialogue at most once per account. One already in CompletedDialogues, or one with no
  /// DialogueIndex entry, runs the callback straight away and returns false. Otherwise the callback
  /// is kept in CachedCallback instead of being run, and the dialogue is recorded locally and on
  /// the server before its method runs, so it counts as seen even if display is cut short.
  /// </summary>
  public static bool ShowDialogue(Account.Dialogues id, Action callbackFunction)
  {
    // Convert.ToInt32 on the enum yields its underlying value, the form stored in
    // CompletedDialogues.
    int intId = Convert.ToInt32(id);

    if (account.CompletedDialogues.Contains(intId))
    {
      if (callbackFunction != null)
      { 
        callbackFunction();
      }
      return false;
    }

    if (!DialogueIndex.ContainsKey(id))
    {
      Debug.LogError("Account_Dialogues.ShowDialogue: Unable to display dialogue[" + id + "]. No method exists for the given value.");
      if (callbackFunction != null)
      {
        callbackFunction();
      }
      return false;
    }

    CachedCallback = callbackFunction;

    account.CompletedDialogues.Add(intId);
    GameOperations.RegisterDialogueCompleted(intId);
    DialogueIndex[id]();
		return true;
  }

  /// <summary>
  /// Force variants skip the completed check and record nothing. This overload casts the int
  /// straight to the enum; a value with no DialogueIndex entry is logged and returns false. It and
  /// the next overload clear CachedCallback, dropping any callback left from an earlier call.
  /// </summary>
  public static bool ForceShowDialogue(int id)
  {
    CachedCallback = null;

    Account.Dialogues _id = (Dialogues)id;

    if (!DialogueIndex.ContainsKey(_id))
    {
      Debug.LogError("Account_Dialogues.ShowDialogue: Unable to display dialogue[" + _id + "]. No method exists for the given value.");
      return false;
    }

    DialogueIndex[_id]();
    return true;
  }

  public static bool ForceShowDialogue(Account.Dialogues id)
  {
    CachedCallback = null;

    if (!DialogueIndex.ContainsKey(id))
    {
      Debug.LogError("Account_Dialogues.ShowDialogue: Unable to display dialogue[" + id + "]. No method exists for the given value.");
      return false;
    }
    
    DialogueIndex[id]();
    return true;
  }

  /// <summary>
  /// Unlike ShowDialogue, the callback is cached even when the ID is unknown and false is returned,
  /// and it is never run here.
  /// </summary>
  public static bool ForceShowDialogue(Account.Dialogues id, Action callbackFunction)
  {
    CachedCallback = callbackFunction;

    if (!DialogueIndex.ContainsKey(id))
    {
      Debug.LogError("Account_Dialogues.ShowDialogue: Unable to display dialogue[" + id + "]. No method exists for the given value.");
      return false;
    }
    
    DialogueIndex[id]();
    return true;
  }
}

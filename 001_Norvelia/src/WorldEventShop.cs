/*
 * Builds the world event shop. Awake hides the templates, shows a sale tag for each crate that has
 * a sale, loads the event's background prefab and sets the event tip. It then calls RebuildShop
 * and starts a coroutine that refreshes the tip each second. RebuildShop clears the grid except
 * ShopAd and refills it with the event's battle boosts (only while the event is active), its
 * battle flags the account does not own, and the two crates. Purchase handlers open confirmation
 * modals with OnItemPurchased, which rebuilds the grid, as the callback.
 */
using TorlaNex.MightAndMayhem.Client.Data;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class WorldEventShop : UI_Menu
{
    public GameObject BoostTemplate;
    public GameObject FlagTemplate;
    public GameObject CharacterTemplate;
    public GameObject NormalCrate;
    public GameObject PremiumCrate;
    public GameObject Grid;
    public GameObject NormalCrateSaleTag;
    public GameObject PremiumCrateSaleTag;
    public Transform ShopAd;
    public Transform BackgroundContainer;
    public LocalizedText EventTip;
    public LocalizedText StandardCrateCost;
    public LocalizedText PremiumCrateCost;

    /// <summary>
    /// Background prefab instance placed under BackgroundContainer; an existing one is destroyed
    /// before a new one is made.
    /// </summary>
    RectTransform ActiveBackground;

    /// <summary>
    /// Character id from the last PurchaseCharacter tap, read back when the unlock modal is
    /// accepted.
    /// </summary>
    Int32 cachedPurchaseId = 0;

    #region UI Singleton
    public static WorldEventShop ActiveInstance;

    public static void Show()
    {
        if (ActiveInstance != null)
        {
            return;
        }

        Display("WorldEventShop", true);
    }
    public static void Hide()
    {
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();

        ModalQuickTab.Create();

        ActiveInstance = this;

        // These objects act as templates: they stay hidden, and AddNode clones and activates them.
        BoostTemplate.SetActive(false);
        FlagTemplate.SetActive(false);
        CharacterTemplate.SetActive(false);
        NormalCrate.SetActive(false);
        PremiumCrate.SetActive(false);

        // A sale tag shows only when GameMetadata reports a sale of that crate's type.
        NormalCrateSaleTag.SetActive(GameMetadata.GetSaleForSaleType(SaleTypes.WORLDEVENT_STANDARD_CRATE, 0) != null);
        PremiumCrateSaleTag.SetActive(GameMetadata.GetSaleForSaleType(SaleTypes.WORLDEVENT_PREMIUM_CRATE, 0) != null);

        WorldEvent worldEvent = Account.CurrentWorldEvent;

        // Handle the background.
        if (BackgroundContainer != null)
        {
            if (ActiveBackground != null)
            {
                Destroy(ActiveBackground.gameObject);
            }

            // The prefab path is built from the event's background id, e.g. id 7 loads
            // UI/EventBGs/E7. It is then stretched to its container with zero size delta at the
            // anchor.
            GameObject background = Instantiate(Resources.Load(string.Format("UI/EventBGs/E{0}", worldEvent.EventBackgroundId)) as GameObject);
            ActiveBackground = background.GetComponent<RectTransform>();
            ActiveBackground.SetParent(BackgroundContainer);
            ActiveBackground.localScale = Vector3.one;
            ActiveBackground.anchoredPosition = Vector2.zero;
            ActiveBackground.sizeDelta = Vector2.zero;
        }

        // Handle the event status
        if (GameMetadata.CurrentWorldEventActive)
        {
            EventTip.SetText(LocalizationKeys.World_Event_Shop_Announcement_Available);
        }
        else
        {
            EventTip.SetText(LocalizationKeys.World_Event_Shop_Announcement_Unavailable, 0, DisplayUtils.TimespanToLocalizedString(GameMetadata.CurrentWorldEventDowntimeRemaining));
        }

        // The tip is set again every second by UpdateEventStatus.
        RebuildShop();

        StartCoroutine(UpdateEventStatus());
    }
    #endregion UI Singleton

    #region UI Utilities
    void RebuildShop()
    {
        // Shown prices are the base costs 25 and 250, passed through the sale adjustment for each
        // crate type.
        StandardCrateCost.SetText(GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.WORLDEVENT_STANDARD_CRATE, 25).ToString());
        PremiumCrateCost.SetText(GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.WORLDEVENT_PREMIUM_CRATE, 250).ToString());

        // ShopAd is spared so it stays in the grid across rebuilds.
        DestroyImmediateChildren(Grid, new List<GameObject> { ShopAd.gameObject });

        if (GameMetadata.CurrentWorldEventActive)
        {
            // Each node's id is set to the boost ID so PurchaseBattleBoost can read it back from
            // the tapped node.
            foreach (BattleBoost boost in GameMetadata.BattleBoosts.Values.Where(bb => bb.EventId == GameMetadata.CurrentWorldEventId))
            {
                GameObject instance = AddNode(BoostTemplate).gameObject;
                instance.GetComponent<BattleBoostShopNode>().Set(boost.ID);
                instance.SetId(boost.ID);
            }
        }

        // Only show battle flags for the active world event.
        foreach (BattleFlag flag in GameMetadata.BattleFlags.Values.Where(bf => bf.EventId == GameMetadata.CurrentWorldEventId))
        {
            // Flags already owned are left out, so a rebuild after buying one removes it; flags
            // are listed whether or not the event is active.
            if (Account.HasBattleFlag(flag.BattleFlagID))
            {
                continue;
            }

            GameObject instance = AddNode(FlagTemplate).gameObject;
            instance.GetComponent<BattleFlagShopNode>().Set(flag.BattleFlagID);
            instance.SetId(flag.BattleFlagID);
        }

        AddNode(NormalCrate);
        AddNode(PremiumCrate);

        // AddNode appends each clone at the end, so ShopAd is moved back behind them.
        ShopAd.SetAsLastSibling();
    }

    /// <summary>
    /// Clones a template under the template's parent with the same local position and scale and
    /// activates the clone; callers set its id.
    /// </summary>
    GameObject AddNode(GameObject template)
    {
        GameObject clone = Instantiate(template);
        clone.SetActive(true);

        Transform t = clone.transform;
        Transform tt = template.transform;
        t.SetParent(tt.parent);
        t.localPosition = tt.localPosition;
        t.localScale = tt.localScale;

        return clone;
    }

    void OnItemPurchased()
    {
        RebuildShop();
    }
    /// <summary>
    /// Stops if cachedPurchaseId is not a known character or the purchase fails. On success, the
    /// unlock modal is given RebuildShop as its callback.
    /// </summary>
    void OnCharacterPurchaseAccepted()
    {
        if (!GameMetadata.Characters.ContainsKey(cachedPurchaseId))
        {
            return;
        }

        Boolean purchaseSuccessful = Account.PurchaseCharacter(cachedPurchaseId);
        if (!purchaseSuccessful)
        {
            return;
        }

        // Successful. Inform the player they received the character.
        SoundManager.ExecuteSoundEvent("OnPurchase");

        List<Int32> unlockedCharacters = new List<Int32> { cachedPurchaseId };
        ModalUnlockedCharacters.Show(unlockedCharacters, RebuildShop);
    }

    /// <summary>
    /// Loops for the life of the component, so the downtime countdown in the tip keeps ticking.
    /// </summary>
    IEnumerator UpdateEventStatus()
    {
        while (true)
        {
            if (GameMetadata.CurrentWorldEventActive)
            {
                EventTip.SetText(LocalizationKeys.World_Event_Shop_Announcement_Available);
            }
            else
            {
                EventTip.SetText(LocalizationKeys.World_Event_Shop_Announcement_Unavailable, 0, DisplayUtils.TimespanToLocalizedString(GameMetadata.CurrentWorldEventDowntimeRemaining));
            }

            yield return new WaitForSeconds(1f);
        }
    }
    #endregion UI Utilities

    #region Input Handlers
    public void PurchaseBattleBoost(GameObject source)
    {
        ShopConfirmation_BattleBoost.Show(source.GetId(), 5, OnItemPurchased, null);
    }
    public void PurchaseBattleFlag(GameObject source)
    {
        ShopConfirmation_BattleFlag.Show(source.GetId(), OnItemPurchased, null);
    }
    /// <summary>
    /// Stores the id before opening the modal so OnCharacterPurchaseAccepted can use it.
    /// </summary>
    public void PurchaseCharacter(GameObject source)
    {
        cachedPurchaseId = source.GetId();

        ModalUnlockCharacter.ShowWorldEventCharacterPurchaseModal(cachedPurchaseId, OnCharacterPurchaseAccepted, null);
    }
    public void PurchaseNormalCrate()
    {
        WorldEventShop_Purchase_StandardCrate.Show(OnItemPurchased, null);
    }
    public void PurchasePremiumCrate()
    {
        WorldEventShop_Purchase_PremiumCrate.Show(OnItemPurchased, null);
    }

    public void OnShopAdTapped()
    {
        SoundManager.ExecuteSoundEvent("MenuClick");

        ShopMenu_Bundles.Show();
    }
    public void OnChatMenuButtonTapped()
    {
        SoundManager.ExecuteSoundEvent("MenuClick");

        ChatMenu.Show();
    }
    public void OnMainMenuButtonTapped()
    {
        SoundManager.ExecuteSoundEvent("MenuClick");

        MainMenu.Show();
    }
    public void OnBackButtonTapped()
    {
        SoundManager.ExecuteSoundEvent("MenuClick");

        // Back returns to the world event menu, which refuses to open if world events are locked
        // or a menu instance already exists.
        WorldEventMenu.Show();
    }
    #endregion Input Handlers
}

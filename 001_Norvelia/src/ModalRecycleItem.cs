/*
 * Asks whether to recycle one item and shows what it is worth. Show stores the item and callback
 * in statics and loads the prefab once; Awake checks the item against game metadata and the
 * account, fills name, level, value and icon, and slides the content in. Recycling sells the item
 * through Account and, only on success, plays a sound, runs the callback and closes; the close
 * button closes with a sound.
 */
using System.Collections;

using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;

using UnityEngine;

using UnityEngine.UI;

public class ModalRecycleItem : UI_Menu
{
    #region Unity UI Objects
    public GameObject Background;
    public GameObject Content;
    public GameObject RecycleAllButton;
    public LocalizedText ItemName;
    public LocalizedText ItemLevel;
    public LocalizedText RecycleValue;
    public LocalizedText RecycleButtonValue;
    public LocalizedText RecycleAllValue;
    public RawImage ItemIcon;
    #endregion

    #region Information

    /// <summary>
    /// False during the open and close sequences; both buttons ignore taps until OpenSequence sets
    /// it.
    /// </summary>
    bool isReady = false;

    #endregion

    #region Singleton
    public static ModalRecycleItem ActiveInstance;
    private static System.Action cachedCompletionCallback;

    /// <summary>
    /// Static so Show can hand the item to the new instance's Awake; each accepted Show overwrites
    /// it.
    /// </summary>
    private static ItemData CurrentItem;
    #endregion

    #region Constructor/Destructor
    public static void Show(ItemData itemData, System.Action completionHandler)
    {
        if (ActiveInstance != null)
        {
            return;
        }

        CurrentItem = itemData;
        cachedCompletionCallback = completionHandler;
        Display("ModalRecycleItem");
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

        ActiveInstance = this;

        // The three checks only log and do not stop Awake; the metadata lookup below runs
        // regardless.
        if (CurrentItem == null)
        {
            Debug.LogError("ModalUpgradeItem.Init: Item is null.");
        }

        if (!GameMetadata.Items.ContainsKey(CurrentItem.ItemId))
        {
            Debug.LogError("ModalUpgradeItem.Init: Invalid Item");
        }

        if (!Account.HasItem(CurrentItem.ItemGuid))
        {
            Debug.LogError("ModalUpgradeItem.Init: Account does not contain Item");
        }

        DisplayUtils.SetUIObjectOpacity(Background, 0.0f);
        Content.transform.localPosition = Vector3.up * (Screen.height * 2.0f);

        TorlaNex.MightAndMayhem.Client.Data.Item meta = GameMetadata.Items[CurrentItem.ItemId];

        // The recycle-all option is always hidden here and its value blanked with a single space.
        RecycleAllButton.SetActive(false);

        ItemName.SetText(CurrentItem.GetLocalizedName() + "?");
        ItemLevel.SetText(CurrentItem.GetIconDisplayItemLevel());
        // Both labels show the same sell value for the item's current level, prefixed with a plus.
        RecycleValue.SetText("+" + meta.GetSellValue(CurrentItem.ItemLevel));
        RecycleButtonValue.SetText("+" + meta.GetSellValue(CurrentItem.ItemLevel));
        RecycleAllValue.SetText(" ");

        DisplayUtils.SetItemIcon(CurrentItem.ItemId, ItemIcon);

        StartCoroutine(OpenSequence());
    }

    IEnumerator OpenSequence()
    {
        isReady = false;

        LeanTween.alpha(Background.gameObject, 0.5f, 0.25f);

        yield return new WaitForSeconds(0.2f);

        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);

        yield return new WaitForSeconds(0.3f);

        isReady = true;
    }

    IEnumerator CloseSequence()
    {
        isReady = false;

        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2.0f), 0.3f).setEase(LeanTweenType.easeInQuad);

        yield return new WaitForSeconds(0.2f);

        LeanTween.alpha(Background.gameObject, 0.0f, 0.25f);

        yield return new WaitForSeconds(0.3f);

        Close();
    }
    #endregion

    #region Actions
    public void OnRecycleTapped()
    {
        if (!isReady)
        {
            return;
        }

        // When SellItem returns false the dialog stays open and ready, with no callback and no
        // sound.
        bool itemSold = Account.SellItem(CurrentItem.ItemGuid);

        if (!itemSold)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // The callback runs before the close animation starts, while the dialog is still on
        // screen.
        if (cachedCompletionCallback != null)
        {
            cachedCompletionCallback.Invoke();
        }

        StartCoroutine(CloseSequence());
    }

    public void OnCloseTapped()
    {
        if (!isReady)
        {
            return;
        }
        StartCoroutine(CloseSequence());
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
    }
    #endregion
}

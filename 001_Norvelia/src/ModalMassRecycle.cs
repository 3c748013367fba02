/*
 * Lets the player pick owned items from a grid and sell them together in one request. Show stores
 * a completion callback in a static field and asks the menu system to display the modal; Awake
 * then registers the instance, fills the grid from the account's items and starts the slide-in
 * animation. Taps toggle item Guids in SelectedItems, and each change recomputes the total sell
 * value shown beside the recycle button. Confirming goes through an alert: after a successful mass
 * sell the callback runs and the modal slides out, otherwise the selection is cleared and the grid
 * rebuilt. Taps are ignored while isReady is false during either animation.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ModalMassRecycle : UI_Menu {
    /// <summary>
    /// Set in Awake; Show returns early while it is non-null, so a second Show is dropped, and Hide
    /// does nothing while it is null.
    /// </summary>
    public static ModalMassRecycle ActiveInstance = null;
    public GameObject Background;
    public GameObject Content;
    public GameObject Grid;
    public GameObject Template;
    public GameObject NoItemsOwned;
    public GameObject RecycleButton;
    public LocalizedText RecycleValue;
    /// <summary>
    /// Static so the callback handed to Show is still there when the new instance runs; it is
    /// invoked only after Account.MassSellItem reports success.
    /// </summary>
    private static Action CompletionHandler;
    /// <summary>
    /// Guids of the chosen items in tap order; ItemSelected toggles them, so each Guid appears at
    /// most once.
    /// </summary>
    private List<Guid> SelectedItems;
    /// <summary>
    /// False while OpenSequence or CloseSequence runs; every tap handler returns early until it is
    /// true.
    /// </summary>
    private bool isReady;
    #region Public Methods
    public static void Show(Action completionHandler) {
        if (ActiveInstance != null) { return; }

        CompletionHandler = completionHandler;
        UI_Menu.Display("ModalMassRecycle");
    }
    public static void Hide() {
        if (ActiveInstance == null) { return; }

        ActiveInstance.Close();
    }
    #endregion
    protected override void Awake() {
        base.Awake();

        ActiveInstance = this;

        SelectedItems = new List<Guid>();

        // The template stays hidden as a prototype; each clone is activated on its own in
        // CreateItemNode.
        Template.SetActive(false);

        RebuildSelections();
        UpdateRecycleButton();

        DisplayUtils.SetUIObjectOpacity(Background, 0f);
        // Parks the content two screen heights above its resting spot, e.g. 2160 units up on a
        // 1080-pixel-high screen, so OpenSequence can slide it down to zero.
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);

        StartCoroutine(OpenSequence());
    }

    private IEnumerator OpenSequence() {
        isReady = false;
        // The background fade (0.25 s) and the slide (starting at 0.2 s, lasting 0.3 s) overlap,
        // so taps are accepted from about 0.5 s after opening.
        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);

        yield return new WaitForSeconds(0.2f);

        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);

        yield return new WaitForSeconds(0.3f);

        isReady = true;
    }
    private IEnumerator CloseSequence() {
        isReady = false;
        // Mirrors the opening: the content slides two screen heights down, then the background
        // fades, and Close runs after about 0.5 s.
        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInQuad);

        yield return new WaitForSeconds(0.2f);

        LeanTween.alpha(Background.gameObject, 0f, 0.25f);

        yield return new WaitForSeconds(0.3f);

        Close();
    }
    public void RebuildSelections() {
        // Removes the grid's existing children first, so a rebuild after a failed sale doesn't
        // stack new nodes on old ones.
        DestroyImmediateChildren(Grid);

        bool hasItems = false;
        // Keeps only items with an entry in GameMetadata.Items, which the comparer below needs
        // because it indexes that dictionary directly.
        List<ItemData> itemList = Account.account.ITems.Where(i => GameMetadata.Items.ContainsKey(i.ItemId)).ToList();

        // Sorts ascending by quality; items whose ItemId is missing from GameMetadata.Items were
        // already left out above.
        itemList.Sort((ItemData x, ItemData y) => {
            return GameMetadata.Items[x.ItemId].Quality.CompareTo(GameMetadata.Items[y.ItemId].Quality);
        });

        foreach (ItemData item in itemList) {
            // Besides having metadata, an item is shown only when its Item entry is non-null and
            // Account.HasItem confirms the account still owns it.
            if (!GameMetadata.Items.ContainsKey(item.ItemId)) { continue; }

            Item baseItem = GameMetadata.Items[item.ItemId];
            if (baseItem == null) { continue; }

            if (!Account.HasItem(item.ItemId)) { continue; }

            hasItems = true;

            CreateItemNode(item);
        }

        // The placeholder shows when no item passed all the checks, including when the account
        // holds no items at all.
        NoItemsOwned.SetActive(!hasItems);
    }

    private GameObject CreateItemNode(ItemData itemData, bool equipped = false) {
        GameObject node = GameObject.Instantiate(Template);
        node.SetActive(true);

        Transform t = node.transform;
        Transform templateTransform = Template.transform;
        t.SetParent(templateTransform.parent);
        t.localPosition = templateTransform.localPosition;
        t.localScale = templateTransform.localScale;

        ModalMassRecycle_ItemNode nodeInfo = node.GetComponent<ModalMassRecycle_ItemNode>();
        nodeInfo.Set(itemData);

        // The Guid tagged here is what ItemSelected reads back with GetGuid when this node is
        // tapped.
        node.SetGuid(itemData.ItemGuid);

        return node;
    }

    private void ItemSelected(GameObject node) {
        Guid itemGuid = node.GetGuid();

        // Taps on items the account no longer holds change neither the selection nor the button.
        if (!Account.HasItem(itemGuid)) { return; }

        ModalMassRecycle_ItemNode nodeInfo = node.GetComponent<ModalMassRecycle_ItemNode>();

        if (SelectedItems.Contains(itemGuid)) {
            SelectedItems.Remove(itemGuid);
            nodeInfo.SetSelected(false);
        } else {
            SelectedItems.Add(itemGuid);
            nodeInfo.SetSelected(true);
        }

        UpdateRecycleButton();
    }

    private void UpdateRecycleButton() {
        // The button shows only with at least one selection; the label is the sum of each selected
        // item's sell value at its own level, e.g. values 10 and 25 give "+35".
        RecycleButton.SetActive(SelectedItems.Count > 0);
        float recycleValue = 0f;

        foreach (Guid item in SelectedItems) {
            var itemData = Account.GetItem(item);
            var itemModel = GameMetadata.Items[itemData.ItemId];

            recycleValue += itemModel.GetSellValue(itemData.ItemLevel);
        }

        RecycleValue.SetText(String.Format("+{0}", recycleValue));
    }
    /// <summary>
    /// Called from the alert's confirm button.
    /// </summary>
    private void MassRecycleConfirmed() {
        if (SelectedItems.Count == 0) { return; }

        // The callback runs before the close animation starts; on failure the view is rebuilt from
        // the account's current items so stale selections disappear.
        if (Account.MassSellItem(SelectedItems)) {
            if(CompletionHandler != null) { CompletionHandler(); }
            StartCoroutine(CloseSequence());
        } else {
            SelectedItems.Clear();
            RebuildSelections();
            UpdateRecycleButton();
        }
    }

    #region Button Callbacks
    public void OnCloseTapped() {
        if (!isReady) { return; }

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        StartCoroutine(CloseSequence());
    }

    public void OnItemTapped(GameObject source) {
        if (!isReady) { return; }

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        ItemSelected(source);
    }

    public void OnRecycleSelectedTapped() {
        if (!isReady) { return; }

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // The click sound plays before this check, so an empty selection still clicks but opens no
        // alert.
        if (SelectedItems.Count == 0) { return; }

        // Same total as UpdateRecycleButton, passed with the selected count into the confirmation
        // message.
        float recycleValue = 0f;

        foreach (Guid item in SelectedItems) {
            var itemData = Account.GetItem(item);
            var itemModel = GameMetadata.Items[itemData.ItemId];

            recycleValue += itemModel.GetSellValue(itemData.ItemLevel);
        }

        // Keys are the alert's button labels and values their handlers; the cancel entry carries a
        // null handler.
        Dictionary<string, Action> props = new Dictionary<string, Action>();

        props.Add(Localization.GetString(2763), MassRecycleConfirmed);
        props.Add(Localization.GetString(Localization.CommonStrings.Cancel), null);

        ModalAlert.ShowAlert(
            Localization.GetString(Localization.CommonStrings.Are_you_sure),
            Localization.GetString(5384, SelectedItems.Count, recycleValue.ToString()),
            props);
    }
    #endregion
}

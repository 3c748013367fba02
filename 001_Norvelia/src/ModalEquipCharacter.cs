/*
 * Lets the player choose an owned item for one equipment slot of one character, or remove or
 * upgrade the item already in that slot. Show stores the character and slot in static fields and
 * then calls UI_Menu.Display, and Awake reads those fields when the menu is created, so Show must
 * run first. Awake builds the item grid through RebuildSelections and starts OpenSequence, which
 * sets isReady; every tap handler checks isReady first. Each node carries a Sid of "equipped" or
 * "unequipped", and taps are routed by it to EquippedItemSelected or ItemSelected, which set the
 * action buttons and move the SelectedItem highlight. Equipping, removing and upgrading call out
 * to Account or ModalUpgradeItem and then run CloseSequence, which ends in Close.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;
using UnityEngine.UI;

public class ModalEquipCharacter : UI_Menu
{
    public GameObject Background = null;
    public GameObject Content = null;
    public GameObject Grid = null;
    public GameObject Template = null;
    public GameObject WorkshopButton = null;
    public GameObject NoItemsOwned = null;
    public GameObject EquipButton = null;
    public GameObject RemoveButton = null;
    public GameObject UpgradeButton = null;
    public GameObject SaleTag = null;
    public LocalizedText SelectedCharacterName = null;
    public LocalizedText UnequipCost = null;

    /// <summary>
    /// Awake sets this, and Show and Hide check it; Show does nothing while it is non-null.
    /// </summary>
    public static ModalEquipCharacter ActiveInstance = null;
    private ItemSelectionNode SelectedItem = null;
    /// <summary>
    /// Static so that Show can pass the target to the instance that UI_Menu.Display creates; Awake
    /// dereferences it without a null check.
    /// </summary>
    private static CharacterData TargetCharacter = null;
    /// <summary>
    /// Not range-checked by Show; RebuildSelections compares it against the EQuippedItems count
    /// before it builds an equipped node.
    /// </summary>
    private static int TargetItemSlot = 0;
    /// <summary>
    /// False until OpenSequence finishes and again from the start of CloseSequence, so taps made
    /// during either animation are ignored.
    /// </summary>
    private bool isReady = false;

    public static void Show(CharacterData characterRef, int itemSlot)
    {
        if (ActiveInstance != null)
            return;

        if (characterRef == null)
        {
            Debug.LogError("ModalEquipCharacter.Show : CharacterRef is null.");
            return;
        }

        TargetCharacter = characterRef;
        TargetItemSlot = itemSlot;
        UI_Menu.Display("ModalEquipCharacter");
    }

    public static void Hide()
    {
        if (ActiveInstance == null)
            return;

        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;

        // Uses the static target set by Show, so opening this menu without Show would dereference
        // null here.
        SelectedCharacterName.SetText(TargetCharacter.GetName());
        Template.SetActive(false);
        
        RebuildSelections();
        
        // Starts transparent and two screen heights above centre, so OpenSequence can fade and
        // slide in from off screen; on a 1080-pixel-high screen the content starts at y = 2160.
        DisplayUtils.SetUIObjectOpacity(Background, 0f);
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);

        StartCoroutine(OpenSequence());
    }

    private IEnumerator OpenSequence()
    {
        isReady = false;

        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);

        // The slide starts 0.2 s into the 0.25 s background fade, and isReady turns true about 0.5
        // s after opening.
        yield return new WaitForSeconds(0.2f);

        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutExpo);

        yield return new WaitForSeconds(0.3f);

        isReady = true;
    }

    private IEnumerator CloseSequence()
    {
        isReady = false;

        // Leaves downward, to minus two screen heights, and starts the background fade 0.2 s
        // later; Close runs about 0.5 s after this.
        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInExpo);

        yield return new WaitForSeconds(0.2f);

        LeanTween.alpha(Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);
        Close();
    }

    public void RebuildSelections()
    {
        // Clears the nodes of any earlier build but keeps WorkshopButton, which is re-placed at
        // the end below.
        DestroyImmediateChildren(Grid, new List<GameObject> { WorkshopButton });

        GameObject firstNode = null;
        // An equipped node is built only when the slot index exists in the list, holds an item and
        // that item has metadata. Because it is created first, it becomes firstNode and the first
        // card.
        if (TargetCharacter.EQuippedItems != null && TargetCharacter.EQuippedItems.Count > TargetItemSlot && TargetCharacter.EQuippedItems[TargetItemSlot] != null)
        {
            if (GameMetadata.Items.ContainsKey(TargetCharacter.EQuippedItems[TargetItemSlot].ItemId))
            {
                firstNode = CreateItemNode(TargetCharacter.EQuippedItems[TargetItemSlot], true);
                firstNode.SetGuid(TargetCharacter.EQuippedItems[TargetItemSlot].ItemGuid);
                firstNode.SetId(TargetCharacter.EQuippedItems[TargetItemSlot].ItemId);
                firstNode.SetSid("equipped");
            }
        }

        var itemList = Account.account.ITems.Where(i => GameMetadata.Items.ContainsKey(i.ItemId)).ToList();
        // Sorts highest quality first; this indexes GameMetadata.Items directly, so owned item
        // ids missing from metadata are left out of the list before sorting.
        itemList.Sort((x, y) => (GameMetadata.Items[y.ItemId].Quality.CompareTo(GameMetadata.Items[x.ItemId].Quality)));

        foreach (var itemData in itemList)
        {
            if (!GameMetadata.Items.ContainsKey(itemData.ItemId))
                continue;
            Item item = GameMetadata.Items[itemData.ItemId];
            // Besides the metadata check, an item is skipped if its record is null, if
            // Account.HasItem rejects its id, or if its AbilityId has no entry in
            // GameMetadata.Abilities.
            if (item == null)
                continue;
            if (!Account.HasItem(itemData.ItemId))
                continue;
            if (!GameMetadata.Abilities.ContainsKey(item.AbilityId))
                continue;

            var node = CreateItemNode(itemData, false);
            node.SetGuid(itemData.ItemGuid);
            node.SetId(itemData.ItemId);
            node.SetSid("unequipped");
            // firstNode stays the equipped node when there is one; otherwise it becomes the
            // highest-quality owned item.
            if (firstNode == null)
                firstNode = node;
        }

        // Pre-selects the first node through the same handler a tap would use, so the buttons
        // match the highlighted card.
        if (firstNode != null)
        {
            if (firstNode.GetSid() == "unequipped")
                ItemSelected(firstNode);
            else if (firstNode.GetSid() == "equipped")
                EquippedItemSelected(firstNode);

            NoItemsOwned.SetActive(false);
        }
        else
        {
            NoItemsOwned.SetActive(true);
            EquipButton.SetActive(false);
            RemoveButton.SetActive(false);
        }

        // New nodes are appended after the button, so it has to be moved back to the end of the
        // grid.
        WorkshopButton.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Clones the hidden Template under the template's own parent with the template's position and
    /// scale, then passes the item and equipped flag to its ItemSelectionNode.
    /// </summary>
    private GameObject CreateItemNode(ItemData itemData, bool equipped = false)
    {
        var node = Instantiate(Template);
        node.SetActive(true);
        node.transform.SetParent(Template.transform.parent);
        node.transform.localPosition = Template.transform.localPosition;
        node.transform.localScale = Template.transform.localScale;
        var comp = node.GetComponent<ItemSelectionNode>();
        comp.Set(itemData, equipped);
        return node;
    }

    private void ItemSelected(GameObject node)
    {
        // This check uses the node's guid. If the account does not report the item, the buttons
        // and the highlight stay as they were.
        if (!Account.HasItem(node.GetGuid()))
            return;

        EquipButton.SetActive(true);
        RemoveButton.SetActive(false);
        UpgradeButton.SetActive(false);

        if (SelectedItem != null)
            SelectedItem.SetSelected(false);

        SelectedItem = node.GetComponent<ItemSelectionNode>();
        SelectedItem.SetSelected(true);
    }

    private void EquippedItemSelected(GameObject node)
    {
        ItemData data = TargetCharacter.EQuippedItems[TargetItemSlot];
        Item item = GameMetadata.Items[data.ItemId];

        EquipButton.SetActive(false);
        RemoveButton.SetActive(true);
        // Upgrade is offered only below level 10 and when Quality is not 6; for example, level 9
        // at quality 4 shows it, while level 10 hides it.
        UpgradeButton.SetActive(data.ItemLevel < 10 && (item.Quality != 6));

        // The sale tag is shown only when GameMetadata returns a sale for ITEM_UNEQUIP.
        SaleTag.SetActive(GameMetadata.GetSaleForSaleType(SaleTypes.ITEM_UNEQUIP) != null);
        // The shown unequip cost is the item's cost after any active ITEM_UNEQUIP sale adjustment.
        UnequipCost.SetText(GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.ITEM_UNEQUIP, item.UnequipCost).ToString());

        if (SelectedItem != null)
            SelectedItem.SetSelected(false);

        SelectedItem = node.GetComponent<ItemSelectionNode>();
        SelectedItem.SetSelected(true);
    }

    /// <summary>
    /// The modal closes right after the request to Account, without waiting for any reply.
    /// </summary>
    private void EquipItem(Guid uid)
    {
        Account.EquipItem(uid, TargetCharacter.CharacterGuid, TargetItemSlot);
        StartCoroutine(CloseSequence());
    }

    private void RemoveItem() 
    {
        Account.UnequipItem(TargetCharacter.CharacterGuid, TargetItemSlot);
        StartCoroutine(CloseSequence());
    }

    // Event Handlers
    public void OnCloseTapped()
    {
        if (!isReady)
            return;
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        StartCoroutine(CloseSequence());
    }

    /// <summary>
    /// Shows the tooltip for every tapped node, then routes the tap by its Sid to update the
    /// buttons and the selection.
    /// </summary>
    public void OnItemTapped(GameObject source)
    {
        if (!isReady)
            return;
        
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        var item = Account.GetItem(source.GetGuid());
        Tooltip.ShowItemTooltip(item, source.transform.position, true, true);

        if (source.GetSid() == "equipped")
            EquippedItemSelected(source);
        else if (source.GetSid() == "unequipped")
            ItemSelected(source);
    }

    public void OnEquipTapped()
    {
        if (!isReady)
            return;
        
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        if (SelectedItem == null)
            return;
        // Equip is visible only after an unequipped node is selected, so the guid here is an owned
        // item that is not in the slot.
        EquipItem(SelectedItem.gameObject.GetGuid());
    }

    public void OnUnequipTapped()
    {
        if (!isReady)
            return;
        
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        if (SelectedItem == null)
            return;
        RemoveItem();
    }

    public void OnUpgradeTapped()
    {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        // Hands the slot's current item to ModalUpgradeItem and closes this modal behind it.
        ModalUpgradeItem.Show(TargetCharacter.EQuippedItems[TargetItemSlot], null);
        StartCoroutine(CloseSequence());
    }

    public void OnGotoShopTapped()
    {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        // Opens the workshop without closing this modal.
        WorkshopMenu.Show();
    }
}

/*
 * Shows a modal that lists one character's skins and lets the player select, preview, buy or equip
 * one. Show checks the character's metadata for skins, stores the character in a static field and
 * asks UI_Menu to display the menu by name. Awake then reads that field, builds the grid of skin
 * nodes and runs the open tween. The isReady flag blocks every tap callback while a tween
 * coroutine runs. The previewingModel flag marks preview mode, in which a tap on the modal returns
 * to the list.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ModalSkinSelector : UI_Menu
{
    /// <summary>
    /// Set in Awake and read by Show, which opens nothing while it is non-null, and by Hide.
    /// </summary>
    public static ModalSkinSelector ActiveInstance = null;

    public GameObject Background;
    public GameObject Background_Preview;
    public GameObject Content;
    public GameObject PreviewButton;
    public GameObject PurchaseButton;
    public GameObject EquipButton;
    public GameObject TapToReturn;
    public GameObject SaleTag;
    public GameObject Grid;
    public GameObject Template;
    public GameObject ShopButton;
    public GameObject SelectedSkinPackageCurrencyGoldIcon;
    public GameObject SelectedSkinPackageCurrencyGemsIcon;
    public LocalizedText SelectedSkinPackageName;
    public LocalizedText SelectedSkinPackageDescription;
    public LocalizedText SelectedSkinPackageCost;
    public LocalizedText Header;

    /// <summary>
    /// True only from the end of PreviewSkinPackage_Routine to the end of
    /// PreviewSkinPackage_ReturnRoutine; OnModalTapped acts only while it is true.
    /// </summary>
    private bool previewingModel = false;
    /// <summary>
    /// The node currently highlighted in the grid. Its id is used as a key into the character's
    /// Skins dictionary.
    /// </summary>
    private GameObject SelectedSkinPackage;
    /// <summary>
    /// Static because Show runs before any instance exists; Awake reads it after Display creates
    /// the menu.
    /// </summary>
    private static CharacterData cachedCharacter;
    /// <summary>
    /// Stays false until OpenSequence finishes, and is false again while any later transition
    /// coroutine runs.
    /// </summary>
    private bool isReady;

    #region Interface
    // Call this method to open the skin selector modal.
    public static void Show(CharacterData character)
    {
        // Don't show more than one alert at a time.
        if (ActiveInstance != null)
        {
            return;
        }

        // Get character data
        bool showPopup = true;
        // The popup opens only when the character id is in the metadata and its definition has at
        // least one skin; otherwise an alert is shown instead.
        if (GameMetadata.Characters.ContainsKey(character.CharacterId))
        {
            var characterDef = GameMetadata.Characters[character.CharacterId];
            if (characterDef.Skins == null || characterDef.Skins.Count == 0)
            {
                showPopup = false;
            }
        }
        else
        {
            showPopup = false;
        }

        // Show popup
        if (showPopup)
        {
            // Must be stored before Display so that the new instance's Awake can read it.
            cachedCharacter = character;
            UI_Menu.Display("ModalSkinSelector", false);
        }
        else
        {
            ModalAlert.ShowAlert(title: "No Skins", message: "There are no skins currently available for this fighter. Please check back another time.");
        }
    }

    // Call this method to close the modal if it is open.
    public static void Hide()
    {
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }
    #endregion

    #region Behaviours
    // Menu is being displayed. Run introduction routine.
    protected override void Awake()
    {
        base.Awake();

        // With no character cached by Show there is nothing to list, so the menu closes itself
        // before setting ActiveInstance.
        if (cachedCharacter == null)
        {
            Close();
            return;
        }

        ActiveInstance = this;

        // The template stays hidden; CreateSkinNode clones it and activates each clone.
        Template.SetActive(false);
        TapToReturn.SetActive(false);
        Background_Preview.SetActive(false);
        PurchaseButton.SetActive(false);
        // Default button state; RebuildSelections overrides it through SkinPackageSelected once a
        // node is chosen.
        EquipButton.SetActive(true);

        Header.SetText(cachedCharacter.GetName());

        RebuildSelections();

        // Set hidden state.
        DisplayUtils.SetUIObjectOpacity(Background, 0.0f);
        // Content starts two screen heights above its resting place, e.g. y = 2160 on a 1080-pixel
        // screen, so OpenSequence can slide it down to zero.
        Content.transform.localPosition = (Vector3.up * (Screen.height * 2));

        // Run open transition.
        StartCoroutine(OpenSequence());
    }

    /// <summary>
    /// The background fades to 0.75 alpha while, 0.2 s in, the content slides into place over 0.3
    /// s; taps are accepted again after 0.5 s.
    /// </summary>
    private IEnumerator OpenSequence()
    {
        isReady = false;

        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.3f);

        isReady = true;
    }

    /// <summary>
    /// Reverses OpenSequence: content slides two screen heights down, the background fades out, and
    /// the menu closes after 0.5 s.
    /// </summary>
    private IEnumerator CloseSequence()
    {
        isReady = false;

        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);

        Close();
    }

    public void RebuildSelections()
    {
        // Removes earlier nodes but keeps ShopButton, so the grid can be rebuilt again.
        DestroyImmediateChildren(Grid, new List<GameObject>() { ShopButton });

        GameObject selected = null;
        var characterDef = GameMetadata.Characters[cachedCharacter.CharacterId];

        if (characterDef.Skins != null && characterDef.Skins.Count > 0)
        {
            foreach (var skin in characterDef.Skins.Values)
            {
                // A skin is listed only if it is sold in the shop or the character already owns
                // it.
                if (!skin.AvailableInShop && cachedCharacter.OwnedSkinPackages.Contains(skin.SkinId) == false)
                    continue;

                var skinGO = CreateSkinNode(skin, cachedCharacter.ActiveSkinPackage == skin.SkinId);
                skinGO.SetId(skin.SkinId);

                // The active skin wins the selection; otherwise the first listed node does. E.g.
                // skins A, B (active), C: A is picked first, B replaces it, and C leaves B in
                // place.
                if (skinGO.GetId() == cachedCharacter.ActiveSkinPackage)
                {
                    selected = skinGO;
                }
                else if (selected == null)
                {
                    selected = skinGO;
                }
            }
        }

        // New nodes are appended after the shop button, so it is moved back to the end.
        ShopButton.transform.SetAsLastSibling();
        if (selected != null)
            SkinPackageSelected(selected);
    }

    /// <summary>
    /// The clone is placed under the template's parent with the template's local position and
    /// scale; its SkinSelectionNode shows the skin and the equipped flag.
    /// </summary>
    private GameObject CreateSkinNode(CharacterSkin skin, bool equipped = false)
    {
        var node = UnityEngine.Object.Instantiate(Template);
        node.SetActive(true);
        node.transform.SetParent(Template.transform.parent);
        node.transform.localPosition = Template.transform.localPosition;
        node.transform.localScale = Template.transform.localScale;
        node.GetComponent<SkinSelectionNode>().Set(skin, equipped);
        return node;
    }

    private void SkinPackageSelected(GameObject node)
    {
        // The node's id must be a key in the character's Skins dictionary, or this lookup throws.
        var nodeData = GameMetadata.Characters[cachedCharacter.CharacterId].Skins[node.GetId()];

        // Tapping the node that is already selected does nothing, not even the click sound.
        if (SelectedSkinPackage == node)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        if (SelectedSkinPackage != null)
        {
            SelectedSkinPackage.GetComponentInChildren<SkinSelectionNode>().SetSelected(false);
        }

        // An owned skin shows only Equip. An unowned one shows Preview and Purchase, and the sale
        // tag appears when either a shop-wide sale or a sale for this skin exists.
        if (Account.HasCharacterSkin(cachedCharacter.CharacterGuid, node.GetId()))
        {
            PreviewButton.SetActive(false);
            PurchaseButton.SetActive(false);
            EquipButton.SetActive(true);
        }
        else
        {
            PreviewButton.SetActive(true);
            PurchaseButton.SetActive(true);
            EquipButton.SetActive(false);
            SaleTag.SetActive(GameMetadata.GetSaleForSaleType(SaleTypes.ShopSalePercent) != null || GameMetadata.GetSaleForSaleType(SaleTypes.SKIN_ID, nodeData.SkinId) != null);
        }

        // The shop-wide adjustment is applied first and the skin-specific one is applied to its
        // result.
        int cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.ShopSalePercent, nodeData.Cost);
        cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.SKIN_ID, cost, nodeData.SkinId);

        SelectedSkinPackage = node;
        SelectedSkinPackageName.SetText(nodeData.NameId);
        SelectedSkinPackageDescription.SetText(nodeData.DescriptionId);
        SelectedSkinPackageCost.SetText(cost.ToString());
        // Gold and gems each have an icon; for any other currency type both icons stay hidden.
        SelectedSkinPackageCurrencyGoldIcon.SetActive(nodeData.CurrencyType == TorlaNex.MightAndMayhem.Client.Models.CurrencyTypes.Gold);
        SelectedSkinPackageCurrencyGemsIcon.SetActive(nodeData.CurrencyType == TorlaNex.MightAndMayhem.Client.Models.CurrencyTypes.Gems);

        SelectedSkinPackage.GetComponentInChildren<SkinSelectionNode>().SetSelected(true);
    }

    private void PurchaseSkinPackage(GameObject node)
    {
        // The modal closes only on a true result; on false it stays open as it was.
        bool result = Account.PurchaseCharacterSkin(cachedCharacter.CharacterGuid, node.GetId());

        if (result == true)
        {
            SoundManager.ExecuteSoundEvent("EquipSkinPackage");
            StartCoroutine(CloseSequence());
        }
    }

    private void PreviewSkinPackage(GameObject node)
    {
        // The barracks menu shows the skin on the model, while the routine moves the list out of
        // the way.
        BarracksMenu.ActiveInstance.RemotePreviewSkin(node.GetId());
        StartCoroutine(PreviewSkinPackage_Routine());
    }
    #endregion

    #region Ui Behavior
    /// <summary>
    /// Content slides one screen height down, the preview background replaces the normal one and
    /// the tap-to-return prompt rises to y = 300; preview mode starts once the tweens finish.
    /// </summary>
    private IEnumerator PreviewSkinPackage_Routine()
    {
        isReady = false;
        LeanTween.moveLocal(Content, Vector3.up * (-Screen.height), 0.3f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.2f);
        Background_Preview.SetActive(true);
        Background.SetActive(false);
        TapToReturn.SetActive(true);
        LeanTween.moveLocal(TapToReturn, Vector3.up * 300, 0.3f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.3f);

        isReady = true;
        previewingModel = true;
    }

    private IEnumerator PreviewSkinPackage_ReturnRoutine()
    {
        isReady = false;
        // Passing 0 asks the barracks menu to end the skin preview.
        BarracksMenu.ActiveInstance.RemotePreviewSkin(0);
        LeanTween.moveLocal(TapToReturn, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.2f);
        Background.SetActive(true);
        Background_Preview.SetActive(false);
        // setFrom starts the slide one screen height below, the spot where the preview routine
        // left the content.
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setFrom(Vector3.up * (-Screen.height));
        yield return new WaitForSeconds(0.3f);
        TapToReturn.SetActive(false);

        isReady = true;
        previewingModel = false;
    }
    #endregion

    #region Callbacks
    /// <summary>
    /// Every callback below returns early while isReady is false, so taps during a transition are
    /// ignored.
    /// </summary>
    public void OnCloseTapped()
    {
        if (isReady == false)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        StartCoroutine(CloseSequence());
    }

    public void OnSkinTapped(GameObject source)
    {
        if (isReady == false)
        {
            return;
        }

        SkinPackageSelected(source);
    }

    /// <summary>
    /// Equipping needs a selected, owned skin; the account is updated only when the choice differs
    /// from the active skin, but the modal closes in either case.
    /// </summary>
    public void OnEquipTapped()
    {
        if (isReady == false)
        {
            return;
        }

        if (SelectedSkinPackage == null)
        {
            return;
        }

        int selectedSkinId = SelectedSkinPackage.GetId();
        if (Account.HasCharacterSkin(cachedCharacter.CharacterGuid, selectedSkinId) == false)
        {
            return;
        }
        SoundManager.ExecuteSoundEvent("EquipSkinPackage");
        var nodeData = GameMetadata.Characters[cachedCharacter.CharacterId].Skins[selectedSkinId];

        if (cachedCharacter.ActiveSkinPackage != nodeData.SkinId)
        {
            Account.SetActiveSkinPackage(cachedCharacter.CharacterGuid, selectedSkinId);
        }

        StartCoroutine(CloseSequence());
    }

    public void OnPurchaseTapped()
    {
        if (isReady == false)
        {
            return;
        }

        if (SelectedSkinPackage == null)
        {
            return;
        }

        PurchaseSkinPackage(SelectedSkinPackage);
    }

    public void OnPreviewTapped()
    {
        if (isReady == false)
        {
            return;
        }

        if (SelectedSkinPackage == null)
        {
            return;
        }

        PreviewSkinPackage(SelectedSkinPackage);
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
    }

    /// <summary>
    /// Taps on the modal count only in preview mode, after the preview routine has finished.
    /// </summary>
    public void OnModalTapped()
    {
        if (isReady == false)
        {
            return;
        }

        if (previewingModel == false)
        {
            return;
        }

        StartCoroutine(PreviewSkinPackage_ReturnRoutine());
    }
    #endregion
}

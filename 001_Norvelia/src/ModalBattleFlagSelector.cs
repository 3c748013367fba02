/*
 * Shows a grid of the player's owned battle flags and shows the chosen flag's name and
 * description. Picking the highlighted flag a second time equips it and animates the modal closed.
 * Awake hides the node template and builds the grid before the open animation. RebuildSelections
 * clones the template once per owned flag that has metadata, then preselects a node.
 * BattleFlagSelected handles both the highlight path and the equip path, and every tap callback is
 * ignored until the open animation sets isReady.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;

public class ModalBattleFlagSelector : UI_Menu
{
    #region Properties
    public GameObject Background;
    public GameObject Content;
    public LocalizedText SelectedFlagName;
    public LocalizedText SelectedFlagDescription;
    public GameObject FlagGrid;
    public GameObject FlagTemplate;
    public GameObject ShopButton;
    #endregion

    #region Fields
    /// <summary>
    /// Set in Awake; Show returns early while it is non-null, so only one selector is opened at a
    /// time.
    /// </summary>
    public static ModalBattleFlagSelector ActiveInstance;
    /// <summary>
    /// The node currently highlighted; selecting this same node again is what equips its flag.
    /// </summary>
    GameObject SelectedBattleFlag;

    bool isReady;
    #endregion

    #region Methods
    /// <summary>
    /// Shows this modal
    /// </summary>
    public static void Show()
    {
        if (ActiveInstance != null) { return; }
        Display("ModalBattleFlagSelector");
    }

    /// <summary>
    /// Hides this modal
    /// </summary>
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
        // The template stays hidden as a source for clones; AddBattleFlagNode activates each copy.
        FlagTemplate.SetActive(false);
        RebuildSelections();
        Background.SetUIObjectOpacity(0f);
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);
        StartCoroutine(OpenSequence());
    }

    IEnumerator OpenSequence()
    {
        isReady = false;
        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutSine);
        yield return new WaitForSeconds(0.3f);
        isReady = true;
    }

    IEnumerator CloseSequence()
    {
        isReady = false;
        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInSine);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);
        Close();
    }

    public void RebuildSelections()
    {
        // ShopButton and FlagTemplate are passed as children to keep, so only previously built
        // flag nodes are removed.
        DestroyImmediateChildren(FlagGrid, new List<GameObject>() { ShopButton, FlagTemplate });

        GameObject initialSelection = null;
        foreach (Int32 battleFlag in Account.BattleFlags)
        {
            var node = AddBattleFlagNode(battleFlag);
            if (node == null) { continue; }
            // Keeps the active flag's node, otherwise the first node built. With owned flags 3, 7,
            // 9 and 7 active, node 3 is taken because nothing is chosen yet, then node 7 replaces
            // it, and node 9 is skipped. With no match, node 3 stays.
            if ((Account.ActiveBattleFlag != null && Account.ActiveBattleFlag.BattleFlagID == battleFlag) || initialSelection == null)
            {
                initialSelection = node;
            }
        }
        //enable shop only for non-shop battle flag selection
        if (ShopButton != null)
        {
            // While the battle-flag shop instance exists the shop button is hidden; otherwise it
            // is moved after the flag nodes added above.
            if (ShopMenu_BattleFlags.ActiveInstance != null)
            {
                ShopButton.SetActive(false);
            }
            else
            {
                ShopButton.transform.SetAsLastSibling();
            }
        }
        if (initialSelection != null)
        {
            // initialSelection is always a node created in this pass, so it differs from
            // SelectedBattleFlag and takes the highlight branch, not the equip branch.
            BattleFlagSelected(initialSelection);
        }
    }

    #region Misc
    GameObject AddBattleFlagNode(Int32 id)
    {
        // IDs missing from metadata, or mapped to null, get no node; the null return is skipped by
        // RebuildSelections.
        if (GameMetadata.BattleFlags.ContainsKey(id) == false) { return null; }

        BattleFlag battleFlag = GameMetadata.BattleFlags[id];
        if (battleFlag == null) { return null; }

        GameObject node = Instantiate(FlagTemplate);

        node.SetActive(true);
        // Each clone goes under the template's parent with the template's local position and
        // scale.
        node.transform.SetParent(FlagTemplate.transform.parent);
        node.transform.localPosition = FlagTemplate.transform.localPosition;
        node.transform.localScale = FlagTemplate.transform.localScale;
        // The flag ID is stored on the node so BattleFlagSelected can read it back with GetId.
        node.SetId(battleFlag.BattleFlagID);

        RawImage rawImage = node.GetComponentInChildren<RawImage>();
        if (rawImage != null)
        {
            DisplayUtils.SetBattleFlagIcon(id, rawImage);
            // The active flag's icon starts at 1.1 scale and full alpha; every other icon starts
            // at 0.5 alpha.
            rawImage.rectTransform.localScale = (Account.ActiveBattleFlag == battleFlag) ? new Vector3(1.1f, 1.1f, 1.1f) : Vector3.one;
            rawImage.SetAlpha((Account.ActiveBattleFlag == battleFlag) ? 1f : 0.5f);
        }
        return node;
    }

    void BattleFlagSelected(GameObject node)
    {
        Int32 battleFlagID = node.GetId();
        // Flags the account does not own are ignored without any change.
        if (Account.HasBattleFlag(battleFlagID) == false) { return; }

        BattleFlag battleFlag = Account.GetBattleFlag(battleFlagID);
        if (battleFlag == null) { return; }

        // A second selection of the highlighted node equips. It activates the flag only if it
        // differs from the active one, then closes either way.
        if (SelectedBattleFlag == node)
        {
            SoundManager.ExecuteSoundEvent("EquipFlag");
            if (Account.ActiveBattleFlag != battleFlag)
            {
                Account.ActivateBattleFlag(battleFlagID);
            }
            StartCoroutine(CloseSequence());
        }
        else
        {
            SoundManager.ExecuteSoundEvent("ModalMenuClick");
            // The previous highlight is reset to normal scale and half alpha before the new node
            // gets 1.1 scale and full alpha.
            if (SelectedBattleFlag != null)
            {
                SelectedBattleFlag.transform.localScale = new Vector3(1f, 1f, 1f);
                SelectedBattleFlag.GetComponentInChildren<RawImage>().SetAlpha(0.5f);
            }
            SelectedBattleFlag = node;
            SelectedFlagName.SetText(battleFlag.NameId);
            SelectedFlagDescription.SetText(battleFlag.DescriptionId);
            SelectedBattleFlag.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            SelectedBattleFlag.GetComponentInChildren<RawImage>().SetAlpha(1f);

            LeanTween.punchScale(SelectedBattleFlag.gameObject, 0.05f, 1f);
        }
    }
    #endregion
    #endregion

    #region Callbacks
    public void OnCloseTapped()
    {
        if (isReady == false) { return; }
        SoundManager.ExecuteSoundEvent("CloseClick");
        StartCoroutine(CloseSequence());
    }

    public void OnFlagTapped(GameObject source)
    {
        if (isReady == false) { return; }
        BattleFlagSelected(source);
    }

    public void OnEquipTapped()
    {
        if (isReady == false) { return; }
        // Passes the highlighted node itself, so BattleFlagSelected takes its equip branch and
        // closes the modal.
        if (SelectedBattleFlag != null)
        {
            BattleFlagSelected(SelectedBattleFlag);
        }
    }

    public void OnGotoShopTapped()
    {
        if (isReady == false) { return; }
        ShopMenu_BattleFlags.Show();
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
    }
    #endregion
}

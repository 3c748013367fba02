/*
 * Asks the player to confirm equipping a draft item on a character, showing the item, the
 * character and the items already on it. Show stores its arguments in static fields before calling
 * Display, and Awake reads them to draw the icons and up to three equipped-item nodes. Tapping
 * Confirm or Cancel runs the matching stored callback, if there is one, and then plays
 * CloseSequence, which slides the content away and closes the menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using TorlaNex.MightAndMayhem.Client.Data;

/*!
    \brief Controls the draft item equip confirmation panel
*/
public class EquipDraftItemConfirmation : UI_Menu
{
    /// <summary>
    /// The singleton instance of the confirmation panel
    /// </summary>
    public static EquipDraftItemConfirmation ActiveInstance;

    /// <summary>
    /// Filled by Show and read by Awake and the tap handlers; being static, they stay set until a
    /// later Show replaces them.
    /// </summary>
    private static int cachedItemId = -1;
    private static int cachedCharacterId = -1;
    private static Action cachedConfirmedCallback;
    private static Action cachedCanceledCallback;

    /// <summary>
    /// True only between the end of OpenSequence and the start of CloseSequence; the buttons do
    /// nothing outside that window.
    /// </summary>
    private bool isReady;
    
    public GameObject Background;
    public GameObject Content;
    public GameObject EquippedItemIconTemplate;
    public GameObject Valid;
    public GameObject Invalid;
    public RawImage ItemIcon;
    public RawImage CharacterIcon;

    #region Public Methods
    
    /// <summary>
    /// <para>Shows the pane</para>
    /// </summary>
    public static void Show(int itemId, int characterId, Action confirmedCallback = null, Action canceledCallback = null)
    {
        if (ActiveInstance != null)
        {
            return;
        }

        cachedItemId = itemId;
        cachedCharacterId = characterId;
        cachedConfirmedCallback = confirmedCallback;
        cachedCanceledCallback = canceledCallback;

        Display("EquipDraftItemConfirmation", isTransitionalMenu: false);
    }

    public static void Hide()
    {
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }
    
    #endregion
    
    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        // hide the item icon template
        EquippedItemIconTemplate.SetActive(false);

        DisplayUtils.SetItemIcon(cachedItemId, ItemIcon);
        // The character icon uses Elite evolution when the metadata marks the character as elite,
        // and Base otherwise.
        DisplayUtils.SetCharacterIcon(cachedCharacterId, GameMetadata.Characters[cachedCharacterId].IsElite ? CharacterData.EvolutionLevel.Elite : CharacterData.EvolutionLevel.Base, CharacterIcon);
        
        // Only the first three equipped items get a node, added in list order.
        var equippedItems = Account.EquippedDraftCharacters[cachedCharacterId];

        if (equippedItems.Count > 0)
        {
            // Fill in first spot
            AddItemNode(equippedItems[0]);
        }

        if (equippedItems.Count > 1)
        {
            // Fill in second spot
            AddItemNode(equippedItems[1]);
        }

        if (equippedItems.Count > 2)
        {
            // Fill in third spot
            AddItemNode(equippedItems[2]);
        }

        // Valid shows with up to two items equipped and Invalid with three or more; two items give
        // two nodes and the Valid panel.
        Valid.SetActive(equippedItems.Count <= 2);
        Invalid.SetActive(equippedItems.Count > 2);

        DisplayUtils.SetUIObjectOpacity(Background, 0);
        // Content starts two screen heights above, slides to the center on open and leaves to two
        // screen heights below on close.
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);

        StartCoroutine(OpenSequence());
    }

    private void AddItemNode(int itemId)
    {
        GameObject itemNode = Instantiate(EquippedItemIconTemplate);

        itemNode.SetActive(true);
        RectTransform nodeTransform = itemNode.GetComponent<RectTransform>();
        RectTransform templateTransform = EquippedItemIconTemplate.GetComponent<RectTransform>();

        nodeTransform.SetParent(templateTransform.parent);
        nodeTransform.localPosition = templateTransform.localPosition;
        nodeTransform.localScale = templateTransform.localScale;

        // Ids of 0 or less get no icon, so the clone keeps whatever image the template has.
        if (itemId > 0)
        {
            DisplayUtils.SetItemIcon(itemId, itemNode.GetComponent<RawImage>());
        }
    }

    /// <summary>
    /// Opens the menu, sliding the content into view
    /// </summary>
    /// <returns></returns>
    IEnumerator OpenSequence()
    {
        isReady = false;

        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);

        yield return new WaitForSeconds(0.2f);

        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);

        yield return new WaitForSeconds(0.3f);

        isReady = true;
    }

    /// <summary>
    /// Closes the menu
    /// </summary>
    /// <returns></returns>
    IEnumerator CloseSequence()
    {
        isReady = false;

        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInQuad);

        yield return new WaitForSeconds(0.2f);

        LeanTween.alpha(Background.gameObject, 0, 0.25f);

        yield return new WaitForSeconds(0.3f);

        Close();
    }

    #region Event Handlers

    public void OnCancelTapped()
    {
        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // The callback runs before the close animation, and StartCoroutine clears isReady right
        // away, so a second tap does nothing.
        if (cachedCanceledCallback != null)
        {
            cachedCanceledCallback();
        }

        StartCoroutine(CloseSequence());
    }

    public void OnConfirmTapped()
    {
        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        if (cachedConfirmedCallback != null)
        {
            cachedConfirmedCallback();
        }

        StartCoroutine(CloseSequence());
    }

    #endregion
}

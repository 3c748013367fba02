/*
 * Draws one card per id in Account.CharacterDraftOptions, each cloned from a hidden template, and
 * tags it with its character id. Update compares the offer with the ids last drawn on every frame
 * and redraws when they differ. A tap opens a confirmation, and confirming sends the pick and
 * blocks taps until the next redraw. ActiveInstance lets Show and Hide reach the open menu; only
 * the instance it points at clears it.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Character step of the draft: one pick from the offered characters at a time, confirmed on the
/// character's card, until EliteTournament.DraftCharacterLimit characters are drafted; then the
/// item draft opens. The server sends the next offer after each pick, so the list is rebuilt
/// whenever the offer changes.
/// </summary>
public class CharacterDraftMenu : UI_Menu
{
    public GameObject OptionGrid;
    public GameObject OptionTemplate;
    public LocalizedText PicksText;

    public static CharacterDraftMenu ActiveInstance;

    List<int> shownOptions = new List<int>();
    bool isReady;

    public static void Show()
    {
        // A second Show while the menu is open does nothing.
        if (ActiveInstance != null) return;

        Display("CharacterDraftMenu", true);
    }

    public static void Hide()
    {
        if (ActiveInstance == null) return;
        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;

        // Only clones of the template are ever shown.
        OptionTemplate.SetActive(false);
        RebuildOptions();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (ActiveInstance == this)
        {
            ActiveInstance = null;
        }
    }

    protected override void Update()
    {
        base.Update();

        List<int> options = Account.CharacterDraftOptions;

        // For example, shown [4,7] and offered [7,4] match, so nothing is redrawn; offered [4,9]
        // has 9 missing from the shown ids, so the menu redraws.
        if (options.Count != shownOptions.Count || !options.TrueForAll(shownOptions.Contains))
        {
            RebuildOptions();
        }
    }

    void RebuildOptions()
    {
        DestroyImmediateChildren(OptionGrid, new List<GameObject> { OptionTemplate }, true);

        // A copy, so later changes to the account's list show up as a difference in Update.
        shownOptions = new List<int>(Account.CharacterDraftOptions);

        PicksText.SetText(string.Format("{0}/{1}", Account.EquippedDraftCharacters.Count, EliteTournament.DraftCharacterLimit));

        foreach (int characterId in shownOptions)
        {
            GameObject node = Instantiate(OptionTemplate);
            node.SetActive(true);

            Transform t = node.transform;
            Transform templateTransform = OptionTemplate.transform;
            t.SetParent(templateTransform.parent);
            t.localPosition = templateTransform.localPosition;
            t.localScale = templateTransform.localScale;

            // OnCharacterTapped reads this id back from the card.
            node.SetId(characterId);

            // Elite characters show their evolution 1 icon, the others their evolution 3 icon.
            DisplayUtils.SetCharacterIcon(characterId, GameMetadata.Characters[characterId].IsElite ? 1 : 3, node.GetComponentInChildren<RawImage>(), false, false);
        }

        // Picks are open only while an offer is on screen.
        isReady = shownOptions.Count > 0;
    }

    public void OnCharacterTapped(GameObject obj)
    {
        if (!isReady) return;
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        int characterId = obj.GetId();
        ModalConfirmDraftCharacter.Show(characterId, () => OnCharacterConfirmed(characterId));
    }

    void OnCharacterConfirmed(int characterId)
    {
        // Stays false until an offer change triggers RebuildOptions.
        isReady = false;
        Account.SubmitDraftCharacterSelection(characterId);

        // Below the limit the menu stays open and waits for the next offer.
        if (Account.EquippedDraftCharacters.Count >= EliteTournament.DraftCharacterLimit)
        {
            Close();
            ItemDraftMenu.Show();
        }
    }
}

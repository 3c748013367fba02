/*
 * A pop-up menu that slides its content in from above over a fading background and lists unlocks
 * as cloned template nodes. Awake registers the single ActiveInstance, parks the content off
 * screen, hides the templates and starts OpenSequence. The Add/Create methods clone a template
 * next to itself and tag the clone with an id via SetId. The tap handlers read that id back with
 * GetId to look up metadata or pick a case and show a tooltip. Every handler is ignored while
 * isReady is false, which is only true between the end of OpenSequence and the start of
 * CloseSequence.
 */
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class ModalUpgradeCastle : UI_Menu
{
    public GameObject Background;
    public GameObject Content;

    public RawImage CastleContainer;

    public LocalizedText LevelCapIncrease;
    public LocalizedText GoldCapIncrease;

    public LocalizedText Title;
    public LocalizedText PurchaseCost;

    public ModalCastleUpgrade_UpgradeBar UpgradeBar_Level;
    public ModalCastleUpgrade_UpgradeBar UpgradeBar_Gold;

    public GameObject PurchaseButton;

    public GameObject Grid;
    /// <summary>
    /// These templates are hidden in Awake and only serve as sources for clones, so each clone
    /// lands in the same parent layout as its template.
    /// </summary>
    public GameObject CharacterUnlockTemplate;
    public GameObject BattleBoostUnlockTemplate;

    public GameObject BattleModeUnlockTemplate;

    #region Private Fields

    /// <summary>
    /// Set in Awake and read by Show and Hide; Show uses it to refuse opening a second copy.
    /// </summary>
    [NonSerialized]
    public static ModalUpgradeCastle ActiveInstance;

    /// <summary>
    /// Blocks taps while the content is still sliding in or already sliding out, so a tooltip or a
    /// second close cannot start mid-animation.
    /// </summary>
    private bool isReady;

    #endregion
    #region Static Methods

    public static void Show()
    {
        // Dont show if we're already active
        if (ActiveInstance != null)
            return;

        Display("ModalUpgradeCastle");
    }
    public static void Hide()
    {
        // Hide the result modal if we currently have it active
        if (ActiveInstance == null)
            return;

        ActiveInstance.Close();
    }

    #endregion
    #region Lifecycle Methods

    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        // Clones are re-activated one by one, so the inactive templates themselves never show up
        // as entries.
        CharacterUnlockTemplate.SetActive(false);
        BattleBoostUnlockTemplate.SetActive(false);
        BattleModeUnlockTemplate.SetActive(false);

        // Prepare background
        DisplayUtils.SetUIObjectOpacity(Background, 0f);

        // Prepare content
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);

        // The content was placed twice the screen height above centre (for a 1080 px screen, y =
        // 2160), and OpenSequence slides it from there to zero.
        StartCoroutine(OpenSequence());
    }

    private void AddBattleModeUnlocks(int newLevel)
    {
        // Only levels up to 5 produce a node, which matches the ids 1 to 5 that
        // OnBattleModeUnlockTapped handles.
        if (newLevel > 5)
            return;

        GameObject unlock = Instantiate(BattleModeUnlockTemplate);
        unlock.SetActive(true);

        Transform from = unlock.transform;
        Transform to = BattleModeUnlockTemplate.transform;

        // The clone takes the template's parent first and then copies its local position and
        // scale, so it sits where the template would in the layout.
        from.SetParent(to.parent);
        from.localPosition = to.localPosition;
        from.localScale = to.localScale;

        // The template must contain a child Image named "Icon". The sprite name is built from the
        // level, e.g. level 3 gives "iBM3".
        Image BattleModeIcon = unlock.GetComponentsInChildren<Image>().ToList().Find(i => i.name == "Icon");
        BattleModeIcon.sprite = SpriteMap.GetSprite(string.Format("iBM{0}", newLevel));

        // The level is stored on the node so OnBattleModeUnlockTapped can pick the matching
        // tooltip.
        unlock.SetId(newLevel);
    }
    private void AddCharacterUnlocks(int newLevel)
    {
        List<Character> unlockedCharacters = new List<Character>();

        foreach (Character character in GameMetadata.Characters.Values)
        {
            if (character == null) continue;
            if (character.IsNPC) continue;
            if (character.StartingLevel != newLevel) continue;

            unlockedCharacters.Add(character);
        }

        // Ascending by Rarity, so lower rarities come first. List.Sort is not stable, so
        // characters of equal rarity have no guaranteed order.
        unlockedCharacters.Sort((x, y) => x.Rarity.CompareTo(y.Rarity));

        foreach (Character character in unlockedCharacters)
        {
            CreateCharacterUnlockNode(character);
        }
    }
    private void CreateCharacterUnlockNode(Character character)
    {
        GameObject unlock = Instantiate(CharacterUnlockTemplate);
        unlock.SetActive(true);

        Transform from = unlock.transform;
        Transform to = CharacterUnlockTemplate.transform;

        from.SetParent(to.parent);
        from.localPosition = to.localPosition;
        from.localScale = to.localScale;

        // Legendary characters get 2 as the second argument and every other rarity gets 1.
        DisplayUtils.SetCharacterIcon(character.CharacterID, character.Rarity == CharacterRarity.Legendary ? 2 : 1, unlock.GetComponentInChildren<RawImage>());

        unlock.SetId(character.CharacterID);
    }
    private void AddBattleBoostUnlocks(int newLevel)
    {
        foreach (BattleBoost battleboost in GameMetadata.BattleBoosts.Values)
        {
            if (battleboost == null) continue;
            if (battleboost.LevelRequirement != newLevel) continue;
            // Event boosts and boosts already in the account's collection are left out, so only
            // new, regular boosts for this level appear.
            if (battleboost.EventId > 0) continue;
            if (Account.BattleBoosts.ContainsKey(battleboost.ID)) continue;

            CreateBattleBoostUnlockNode(battleboost);
        }
    }
    private void CreateBattleBoostUnlockNode(BattleBoost battleboost)
    {
        GameObject unlock = Instantiate(BattleBoostUnlockTemplate);
        unlock.SetActive(true);

        Transform from = unlock.transform;
        Transform to = BattleBoostUnlockTemplate.transform;

        from.SetParent(to.parent);
        from.localPosition = to.localPosition;
        from.localScale = to.localScale;

        DisplayUtils.SetBattleBoostIcon(battleboost, unlock.GetComponentInChildren<RawImage>());

        // The boost ID becomes the node id that OnBattleBoostUnlockTapped looks up in GetId.
        unlock.SetId(battleboost.ID);
    }

    #endregion

    #region Button Events

    private IEnumerator OpenSequence()
    {
        isReady = false;

        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);
        // The background fade (0.25 s) overlaps the start of the 0.3 s slide. Taps unlock after
        // about 0.5 s in total.
        yield return new WaitForSeconds(0.2f);

        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuart);
        yield return new WaitForSeconds(0.3f);

        isReady = true;
    }

    private IEnumerator CloseSequence()
    {
        isReady = false;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // The content slides down to twice the screen height below centre. The background starts
        // fading after 0.2 s and finishes at 0.45 s, just before Close runs at 0.5 s.
        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInQuart);
        yield return new WaitForSeconds(0.2f);

        LeanTween.alpha(Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);

        Close();

    }

    public void OnPurchaseTapped()
    {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("OnPurchase");

        // CloseSequence also plays the menu click sound, so a purchase tap plays both sounds.
        StartCoroutine(CloseSequence());
    }
    public void OnCharacterUnlockTapped(GameObject source)
    {
        if (!isReady)
            return;

        // The node id may not exist in the metadata, so the lookup is guarded instead of throwing.
        if (!GameMetadata.Characters.ContainsKey(source.GetId()))
            return;

        Character character = GameMetadata.Characters[source.GetId()];
        Tooltip.Show(source.transform.position, Localization.GetString(character.GetFlavor(1)), Localization.GetString(character.GetName(1)), Localization.GetString(2587));
    }
    public void OnBattleBoostUnlockTapped(GameObject source)
    {
        if (!isReady)
            return;

        if (!GameMetadata.BattleBoosts.ContainsKey(source.GetId()))
            return;

        BattleBoost battleboost = GameMetadata.BattleBoosts[source.GetId()];
        Tooltip.Show(source.transform.position, Localization.GetString(battleboost.DescriptionId), Localization.GetString(battleboost.NameId), Localization.GetString(2588));
    }
    public void OnBattleModeUnlockTapped(GameObject source)
    {
        if (!isReady)
            return;

        // Ids outside 1 to 5 fall through without a tooltip.
        switch (source.GetId())
        {
            case 1:
                Tooltip.Show(source.transform.position, Localization.GetString(2589), Localization.GetString(281), Localization.GetString(2562));
                break;
            case 2:
                Tooltip.Show(source.transform.position, Localization.GetString(2564), Localization.GetString(286), Localization.GetString(2562));
                break;
            case 3:
                Tooltip.Show(source.transform.position, Localization.GetString(2568), Localization.GetString(288), Localization.GetString(2562));
                break;
            case 4:
                Tooltip.Show(source.transform.position, Localization.GetString(2570), Localization.GetString(2569), Localization.GetString(2562));
                break;
            case 5:
                Tooltip.Show(source.transform.position, Localization.GetString(2572), Localization.GetString(2571), Localization.GetString(2562));
                break;
        }
    }

    public void OnItemUpgradeUnlockTapped(GameObject source)
    {
        if (!isReady)
            return;

        // Only ids 3 to 5 show a tooltip, passing the matching quality value into the first two
        // strings. Any other id does nothing.
        switch (source.GetId())
        {
            case 3:
                Tooltip.Show(source.transform.position, Localization.GetString(2573, LogCharacters.Quality3), Localization.GetString(2574, LogCharacters.Quality3), Localization.GetString(2575));
                break;
            case 4:
                Tooltip.Show(source.transform.position, Localization.GetString(2573, LogCharacters.Quality4), Localization.GetString(2574, LogCharacters.Quality4), Localization.GetString(2575));
                break;
            case 5:
                Tooltip.Show(source.transform.position, Localization.GetString(2573, LogCharacters.Quality5), Localization.GetString(2574, LogCharacters.Quality5), Localization.GetString(2575));
                break;
        }
        
    }
    public void OnFighterCrateTapped(GameObject source)
    {
        if (!isReady)
            return;

        // The tooltip text is fixed and does not depend on the tapped node's id.
        Tooltip.Show(source.transform.position, Localization.GetString(5202), Localization.GetString(2759), Localization.GetString(5209));
    }
    public void OnCloseTapped()
    {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        StartCoroutine(CloseSequence());
    }

    #endregion
}

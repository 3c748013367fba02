/*
 * Presents a modal offering the player a character, with its abilities and a rendered model, and
 * reports whether they accepted or dismissed it. The Show helpers check the character id, build a
 * CharacterData and pass localized texts to Show, which stores everything in static fields and
 * displays the menu. Awake reads those statics to fill the UI, and OpenSequence then fades the
 * background in and slides the content into place. Accept and close taps call the matching cached
 * handler and run CloseSequence, which slides the content away, fades the background and closes
 * the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Menu offering the player a character to unlock
/// </summary>
public class ModalUnlockCharacter : UI_Menu {
    public GameObject Background;
    public GameObject Content;
    public GameObject AbilityGrid;
    public GameObject AbilityTemplate;
    public LocalizedText Title;
    public LocalizedText CharacterName;
    public LocalizedText Header;
    public LocalizedText HeaderInfo;
    public LocalizedText BaseInfo;
    public LocalizedText ButtonName;
    public LocalizedText PurchaseCost;
    public Image CurrencyType;
    public RawImage CharacterContainer;
    public GameObject SaleTag;
    
    /// <summary>
    /// These fields are static because Show runs before any instance exists. Awake reads them to
    /// fill the new instance, so each accepted Show overwrites the previous values.
    /// </summary>
    private static CharacterData CurrentCharacter;
    private static string cachedTitle;
    private static string cachedHeader;
    private static string cachedHeaderInfo;
    private static string cachedBaseInfo;
    private static string cachedButtonName;
    private static string cachedPurchaseCost;
    private static CurrencyTypes cachedCurrencyType;
    private static bool cachedSaleTag;
    private static System.Action cachedAcceptanceHandler;
    private static System.Action cachedDismissHandler;
    
    /// <summary>
    /// Set in Awake; while it is non-null, Show refuses new requests.
    /// </summary>
    public static ModalUnlockCharacter ActiveInstance;

    /// <summary>
    /// Accept and close taps are ignored until OpenSequence ends, and again once CloseSequence
    /// starts.
    /// </summary>
    private bool isReady;
    /// <summary>
    /// Model loaded into CharacterContainer; LoadCharacter replaces it when run again.
    /// </summary>
    private Transform ActiveCharacterModel;

    #region Static Methods
    public static void ShowEliteSpecialOffer(int characterId, System.Action acceptanceHandler = null, System.Action dismissHandler = null)
    {
        // An unknown id logs an error and still invokes the dismiss handler, so the caller gets a
        // dismissal instead of silence.
        if (!GameMetadata.Characters.ContainsKey(characterId))
        {
            Debug.LogErrorFormat("ModalUnlockCharacter.ShowEliteSpecialOffer : Invalid Character Id [{0}]", characterId);

            if (dismissHandler != null) { dismissHandler(); }

            return;
        }

        // The offer is built at the account's starting character level, with fixed text ids plus
        // the character's flavor text.
        var character = new CharacterData(characterId, Account.CharacterStartingLevel, 1);
        var metaData = GameMetadata.Characters[characterId];

        Show(
            character,
            title: Localization.GetString(2552),
            header: Localization.GetString(2538),
            headerInfo: Localization.GetString(metaData.GetFlavor(1)),
            baseInfo: Localization.GetString(2540),
            buttonName: Localization.GetString(4),
            purchaseCost: "0",
            currencyType: CurrencyTypes.Coins,
            onSale: true,
            acceptanceHandler: acceptanceHandler,
            dismissHandler: dismissHandler);
    }

    public static void ShowEarlyPurchaseModal(int characterId, System.Action acceptanceHandler = null, System.Action dismissHandler = null)
    {
        if (!GameMetadata.Characters.ContainsKey(characterId))
        {
            Debug.LogErrorFormat("ModalUnlockCharacter.ShowEarlyPurchaseModal : Invalid Character Id [{0}]", characterId);

            if (dismissHandler != null) { dismissHandler(); }

            return;
        }

        var character = new CharacterData(characterId, Account.CharacterStartingLevel, 1);
        var metaData = GameMetadata.Characters[characterId];

        // Same as the other helpers, except that the header is formatted with the metadata
        // StartingLevel.
        Show(
            character,
            title: Localization.GetString(3977),
            header: Localization.GetString(5, metaData.StartingLevel),
            headerInfo: Localization.GetString(metaData.GetFlavor(1)),
            baseInfo: Localization.GetString(3978),
            buttonName: Localization.GetString(4),
            purchaseCost: "0",
            currencyType: CurrencyTypes.Coins,
            onSale: true,
            acceptanceHandler: acceptanceHandler,
            dismissHandler: dismissHandler);
    }

    public static void ShowElitePurchaseModal(int characterId, System.Action acceptanceHandler = null, System.Action dismissHandler = null)
    {
        if (!GameMetadata.Characters.ContainsKey(characterId))
        {
            Debug.LogErrorFormat("ModalUnlockCharacter.ShowEarlyPurchaseModal : Invalid Character Id [{0}]", characterId);

            if (dismissHandler != null) { dismissHandler(); }

            return;
        }

        var character = new CharacterData(characterId, Account.CharacterStartingLevel, 1);
        var metaData = GameMetadata.Characters[characterId];

        // Differs from the special offer only in its title and base text ids.
        Show(
            character,
            title: Localization.GetString(2539),
            header: Localization.GetString(2538),
            headerInfo: Localization.GetString(metaData.GetFlavor(1)),
            baseInfo: Localization.GetString(2554),
            buttonName: Localization.GetString(4),
            purchaseCost: "0",
            currencyType: CurrencyTypes.Coins,
            onSale: true,
            acceptanceHandler: acceptanceHandler,
            dismissHandler: dismissHandler);
    }

    public static void ShowWorldEventCharacterPurchaseModal(int characterId, System.Action acceptanceHandler = null, System.Action dismissHandler = null)
    {
        if (!GameMetadata.Characters.ContainsKey(characterId))
        {
            Debug.LogErrorFormat("ModalUnlockCharacter.ShowEarlyPurchaseModal : Invalid Character Id [{0}]", characterId);

            if (dismissHandler != null) { dismissHandler(); }

            return;
        }

        var character = new CharacterData(characterId, Account.CharacterStartingLevel, 1);
        var metaData = GameMetadata.Characters[characterId];

        // Same shape as the other helpers, but priced in Essence rather than Coins.
        Show(
            character,
            title: Localization.GetString(3382),
            header: Localization.GetString(4975),
            headerInfo: Localization.GetString(metaData.GetFlavor(1)),
            baseInfo: Localization.GetString(3978),
            buttonName: Localization.GetString(4),
            purchaseCost: "0",
            currencyType: CurrencyTypes.Essence,
            onSale: true,
            acceptanceHandler: acceptanceHandler,
            dismissHandler: dismissHandler);
    }

    public static void Show(
    CharacterData character,
    string title,
    string header,
    string headerInfo,
    string baseInfo,
    string buttonName,
    string purchaseCost,
    CurrencyTypes currencyType,    
    bool onSale,
    System.Action acceptanceHandler = null,
    System.Action dismissHandler = null)
    {
        // Refuses when a modal is already open, the character is null, or the account already owns
        // it. Each refusal calls the dismiss handler so the caller can continue.
        if(ActiveInstance != null 
        || character == null
        || Account.HasCharacter(character.CharacterGuid))
        {
            if (dismissHandler != null) { dismissHandler(); }

            return;
        }

        cachedTitle = title;
        cachedHeader = header;
        cachedHeaderInfo = headerInfo;
        cachedBaseInfo = baseInfo;
        cachedButtonName = buttonName;
        cachedPurchaseCost = purchaseCost;
        cachedCurrencyType = currencyType;
        cachedSaleTag = onSale;
        cachedAcceptanceHandler = acceptanceHandler;
        cachedDismissHandler = dismissHandler;
        CurrentCharacter = character;
        // Display must come after the caching, because the new instance's Awake reads the statics.
        Display("ModalUnlockCharacter");
    }

    public static void Hide()
    {
        if (ActiveInstance == null) { return; }

        ActiveInstance.Close();
    }
    #endregion

    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        // A null character dismisses and closes at once, without building the UI.
        if(CurrentCharacter == null)
        {
            Debug.LogError("ModalEarlyAccess.Init : Character is null.");
            if (cachedDismissHandler != null) { cachedDismissHandler(); }
            Close();
            return;
        }

        AbilityTemplate.SetActive(false);
        Title.SetText(cachedTitle);
        Header.SetText(cachedHeader);
        HeaderInfo.SetText(cachedHeaderInfo);
        BaseInfo.SetText(cachedBaseInfo);
        ButtonName.SetText(cachedButtonName);
        PurchaseCost.SetText(cachedPurchaseCost);
        CurrencyType.SetCurrencyIcon(cachedCurrencyType);
        CharacterName.SetText(3972, CurrentCharacter.GetName());
        SaleTag.SetActive(cachedSaleTag);
        
        BuildAbilities();
        LoadCharacter();

        // The background starts transparent and the content sits twice the screen height above
        // (2160 units on a 1080-pixel screen), ready for OpenSequence to bring both in.
        Background.SetUIObjectOpacity(0f);
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);

        StartCoroutine(OpenSequence());
    }

    private void LoadCharacter()
    {
        // Destroys any earlier model so that reloading does not stack models.
        if(ActiveCharacterModel != null) { Destroy(ActiveCharacterModel.gameObject); }
        ActiveCharacterModel = DisplayUtils.LoadUICharacter(CharacterContainer, CurrentCharacter.CharacterId, CurrentCharacter.Evolution, 1, 1f, false, "unlock");
    }

    private void BuildAbilities()
    {
        // Clears the grid before adding one node per ability.
        DestroyImmediateChildren(AbilityGrid, false);

        foreach (var ability in CurrentCharacter.GetAbilities())
        {
            AddBattleAbilityNode(ability);
        }
    }

    protected void AddBattleAbilityNode(Ability ability)
    {
        GameObject obj = Instantiate(AbilityTemplate);
        obj.SetActive(true);
        Transform t = obj.transform;
        Transform template = AbilityTemplate.transform;

        t.SetParent(template.parent);
        t.localPosition = template.localPosition;
        t.localScale = template.localScale;

        // The ability ID is stored on the node so OnAbilityTapped can look it up for the tooltip.
        obj.SetId(ability.ID);
        DisplayUtils.SetAbilityIcon(ability, obj.GetComponentInChildren<RawImage>());
    }

    private IEnumerator OpenSequence()
    {
        isReady = false;

        // Timeline: the background alpha goes to 0.75 over 0.25 s, the content slides in from 0.2
        // s for 0.3 s, and taps are accepted after about 0.5 s.
        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);
        yield return new WaitForSeconds(0.2f);

        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.3f);

        isReady = true;
    }

    private IEnumerator CloseSequence()
    {
        isReady = false;
        // Mirrors OpenSequence: the content leaves downward to twice the screen height below, the
        // background fades from 0.2 s, and Close runs after about 0.5 s.
        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.2f);

        LeanTween.alpha(Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);

        Close();
    }

    /// <summary>
    /// Not gated by isReady, so tooltips also work during the animations; the tooltip uses the
    /// node's ID and the character's power.
    /// </summary>
    public void OnAbilityTapped(GameObject obj)
    {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        Tooltip.ShowAbilityTooltip(obj.GetId(), CurrentCharacter.GetPower(), obj.transform.position);
    }

    public void OnAcceptTapped()
    {
        if(!isReady) { return; }
        SoundManager.ExecuteSoundEvent("OnPurchase");

        // The handler runs before the close animation, while ActiveInstance is still set, so a
        // Show made from it is refused and has its own dismiss handler called.
        if (cachedAcceptanceHandler != null) { cachedAcceptanceHandler(); }
        
        StartCoroutine(CloseSequence());
    }

    public void OnCloseTapped()
    {
        if (!isReady) { return; }
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // The dismiss handler is called at once, and the menu closes only after CloseSequence
        // finishes.
        if (cachedDismissHandler != null) { cachedDismissHandler(); }

        StartCoroutine(CloseSequence());
    }
}

/*
 * A tutorial version of the castle upgrade pop-up that renders a castle model and slides its
 * content in over a fading background. Show stores a static completion callback, and CloseSequence
 * runs it once the closing animation ends. Taps are accepted only between the end of OpenSequence
 * and the start of CloseSequence. ActiveInstance is cleared by Hide and by CloseSequence, so Show
 * can open the modal again afterwards.
 */
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class ModalUpgradeCastle_Tutorial : UI_Menu
{
    public GameObject Background;
    public GameObject Content;

    public GameObject PurchaseButton;

    public RawImage CastleContainer;

    #region Private Fields

    [NonSerialized]
    public static ModalUpgradeCastle_Tutorial ActiveInstance;

    private bool isReady;
    /// <summary>
    /// This is static and overwritten on every successful Show. It is not cleared after it runs.
    /// </summary>
    private static Action CompletionHandler;

    #endregion
    #region Static Methods

    public static void Show(Action completionCallback)
    {
        // Dont show if we're already active
        if (ActiveInstance != null)
            return;

        CompletionHandler = completionCallback;

        // If an instance is already active, Show returns before this point, so the earlier
        // callback stays in place.
        Display("ModalUpgradeCastle_Tutorial", false);
    }
    public static void Hide()
    {
        // Hide the result modal if we currently have it active
        if (ActiveInstance == null)
            return;

        ActiveInstance.Close();
        // Clearing the instance here lets the next Show open a fresh modal.
        ActiveInstance = null;
    }

    #endregion
    #region Lifecycle Methods

    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        // Spawn in the castle
        GameObject model = Instantiate((GameObject)Resources.Load("UI/CastleUpgrades/castle_1", typeof(GameObject)));
        // The castle prefab is loaded from Resources, instantiated and handed to the RawImage to
        // be rendered.
        CastleContainer.Render3D(model);

        // Prepare background
        DisplayUtils.SetUIObjectOpacity(Background, 0f);

        // Prepare content
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);

        // Uses the same timing as the non-tutorial modal: the content starts twice the screen
        // height above centre and taps unlock after about 0.5 s.
        StartCoroutine(OpenSequence());
    }

    #endregion

    #region Button Events

    private IEnumerator OpenSequence()
    {
        isReady = false;

        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);
        yield return new WaitForSeconds(0.2f);

        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuart);
        yield return new WaitForSeconds(0.3f);

        isReady = true;
    }

    private IEnumerator CloseSequence()
    {
        isReady = false;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInQuart);
        yield return new WaitForSeconds(0.2f);

        LeanTween.alpha(Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);

        // The callback runs after the slide and fade have finished but before Close.
        if (CompletionHandler != null)
            CompletionHandler();

        // The instance is only cleared if it still refers to this modal, so a newer modal's
        // registration is left untouched.
        if (ActiveInstance == this)
            ActiveInstance = null;

        Close();
    }

    public void OnModalTapped()
    {
        if (!isReady)
            return;

        // Taps on the modal body only shake the purchase button, pointing the player at the one
        // action that closes the tutorial.
        LeanTween.shakePosition(PurchaseButton, 15f, 0.2f, false);
    }
    public void OnPurchaseTapped()
    {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("OnPurchase");

        StartCoroutine(CloseSequence());
    }
    public void OnCharacterUnlockTapped(GameObject source)
    {
        if (!isReady)
            return;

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

        // Only ids 1 and 2 are handled here. Any other id shows nothing.
        switch (source.GetId())
        {
            case 1:
                Tooltip.Show(source.transform.position, Localization.GetString(2589), Localization.GetString(281), Localization.GetString(2562));
                break;
            case 2:
                Tooltip.Show(source.transform.position, Localization.GetString(2564), Localization.GetString(286), Localization.GetString(2562));
                break;
        }
    } 

    #endregion
}

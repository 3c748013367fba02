using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the Duel Request Modal Box
/// </summary>
public class ModalDuelRequest : UI_Menu
{
    // ----- Members -----------------------------------------------------------------------
    // object references
    public GameObject Background;       // Background Object
    public GameObject Content;          // Content Object
    public LocalizedText Challenger;         // Challenger Name

    // static instance
    public static ModalDuelRequest ActiveInstance = null;

    // local data
    static DuelRequestModel duelData;

    // state    
    bool isReady = false;

    // ----- Utility/Management Methods ----------------------------------------------------
    /// <summary>
    /// Show a Duel Request
    /// </summary>
    static public void Show(DuelRequestModel data)
    {
        // Stored before the check so a deferred show still has the request; a later request before
        // it fires replaces this one.
        duelData = data;
        if (!DisplayUtils.CanDisplayModal())
        {
            // When a modal can't be shown now, the display is deferred until
            // DisplayUtils.CanDisplayModal allows it.
            AlertManager.RegisterConditionalEvent(condition: DisplayUtils.CanDisplayModal, callbackFunction: ShowDelayed, args: new object[0]);
            return;
        }

        Display("ModalDuelRequest", guarded: false);
    }
    /// <summary>
    /// Deferred entry point; only shows if request data is present and no request is open, so
    /// several deferred shows open one modal.
    /// </summary>
    static public void ShowDelayed(object obj)
    {
        if (duelData == null || ActiveInstance != null)
            return;

        Display("ModalDuelRequest", guarded: false);
    }

    /// <summary>
    /// Manually Hide the Modal
    /// </summary>
    static public void Hide()
    {
        if (ActiveInstance == null)
            return;

        ActiveInstance.Close();
    }

    // ----- Setup and Initialization ------------------------------------------------------

    /// <summary>
    /// Awake event
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        // With no request data the modal closes itself before any setup.
        if (duelData == null)
        {
            Close();
            return;
        }

        // initialize state
        Challenger.SetText(duelData.SourceName, duelData.SourceLanguageId);
        Background.SetUIObjectOpacity(0.0f);
        Content.transform.localPosition = (Vector3.up * Screen.height * 2);

        // start animating
        StartCoroutine(OpenSequence());
    }

    // ----- Animation Methods - Opening and Closing ---------------------------------------
    /// <summary>
    /// Open modal sequence
    /// </summary>
    IEnumerator OpenSequence()
    {
        isReady = false;

        // fade in
        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);
        yield return new WaitForSeconds(0.2f);

        // open
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.3f);

        isReady = true;
    }

    /// <summary>
    /// Close the modal sequence
    /// </summary>
    IEnumerator CloseSequence()
    {
        isReady = false;

        // move down
        LeanTween.moveLocal(Content, Vector3.up * Screen.height * -2, 0.3f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.2f);

        // fade
        LeanTween.alpha(Background.gameObject, 0.0f, 0.25f);
        yield return new WaitForSeconds(0.3f);

        // remove
        Close();
    }

    // ----- Button Events -----------------------------------------------------------------
    /// <summary>
    /// Accept the Duel
    /// </summary>
    public void OnAcceptTapped()
    {
        if (!isReady)
            return;

        // play standard click sfx
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // accept the duel
        GameOperations.AcceptDuel(duelData);

        // The close starts right after the accept call, without waiting for a result.
        StartCoroutine(CloseSequence());
    }

    /// <summary>
    /// Reject the Duel
    /// </summary>
    public void OnYieldTapped()
    {
        if (!isReady)
            return;

        // play standard click sfx
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        GameOperations.RejectDuel(duelData);

        StartCoroutine(CloseSequence());
    }
}

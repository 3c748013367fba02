/*
 * Offers a paid revive during a battle and reports the player's choice through static accepted and
 * canceled callbacks. Show refuses to open without battle data and cancels at once when the player
 * has too few gems. Otherwise it stores the cost and callbacks for Awake and CloseSequence.
 * Tapping revive sends a purchase request and locks input until a success or failure result
 * arrives through GameOperations. Success closes the modal and calls the accepted callback, while
 * failure unlocks input for another try.
 */
using UnityEngine;
using System.Collections;

using TorlaNex.MightAndMayhem.Client.Data;

public class ModalReviveAndContinue : UI_Menu
{
    public LocalizedText Info;
    public LocalizedText Cost;
    public GameObject Gem;
    public GameObject AllianceGem;
    public GameObject Background;
    public GameObject Content;

    static int ReviveCost;
    static System.Action AcceptedHandler;
    static System.Action CanceledHandler;

    static ModalReviveAndContinue ActiveInstance;
    bool isReady;
    bool accepted;

    public static void Show(int cost, System.Action acceptedHandler, System.Action canceledHandler)
    {
        if (ActiveInstance != null)
            return;

        if (BattleSystem.CurrentBattle.BattleData == null)
            return;

        // Too few gems: e.g. a cost of 50 with 30 gems calls canceledHandler immediately, and the
        // modal never opens.
        if (Account.Gems < cost)
        {
            if (canceledHandler != null)
                canceledHandler.Invoke();
            return;
        }

        ReviveCost = cost;
        AcceptedHandler = acceptedHandler;
        CanceledHandler = canceledHandler;

        Display("ModalReviveAndContinue");
    }

    /// <summary>
    /// Closes without the slide-out animation, calling CanceledHandler first.
    /// </summary>
    public static void Hide()
    {
        if (ActiveInstance != null)
        {
            if (CanceledHandler != null)
                CanceledHandler.Invoke();

            ActiveInstance.Close();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        GameOperations.OnPurchaseReviveAndContinueSuccess += OnPurchaseReviveAndContinueSuccess;
        GameOperations.OnPurchaseReviveAndContinueFailed += OnPurchaseReviveAndContinueFailed;

        ActiveInstance = this;

        // Alliance and AllianceRaid battles show the alliance gem icon and use the alliance
        // description text; all other battle types show the normal gem.
        if (BattleSystem.CurrentBattle.BattleData.BattleType == TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleTypes.Alliance || BattleSystem.CurrentBattle.BattleData.BattleType == TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleTypes.AllianceRaid)
        {
            Gem.SetActive(false);
            AllianceGem.SetActive(true);
            Info.SetText(LocalizationKeys.REVIVE_DESC_ALLIANCE_GEMS, 0, new object[]{ LogCharacters.Gem, ReviveCost });
        }
        else
        {
            Gem.SetActive(true);
            AllianceGem.SetActive(false);
            Info.SetText(LocalizationKeys.REVIVE_DESC_GEMS, 0, new object[]{ LogCharacters.Gem, ReviveCost });
        }

        Cost.SetText(ReviveCost.ToString());
        DisplayUtils.SetUIObjectOpacity(Background, 0);
        // Starts two screen heights above rest so OpenSequence can drop it to zero while the
        // backdrop fades to 50%.
        Content.transform.localPosition = (Vector3.up * Screen.height * 2);
        StartCoroutine(OpenSequence());
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameOperations.OnPurchaseReviveAndContinueSuccess -= OnPurchaseReviveAndContinueSuccess;
        GameOperations.OnPurchaseReviveAndContinueFailed -= OnPurchaseReviveAndContinueFailed;
    }

    IEnumerator OpenSequence()
    {
        isReady = false;
        LeanTween.alpha(Background.gameObject, 0.5f, 0.25f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.3f);
        isReady = true;
    }

    IEnumerator CloseSequence()
    {
        isReady = false;
        LeanTween.moveLocal(Content, Vector3.up * Screen.height * -2, 0.3f).setEase(LeanTweenType.easeInBack);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0, 0.25f);
        yield return new WaitForSeconds(0.3f);

        // accepted is set only by the success handler, so a cancel tap or Hide-free close both
        // reach CanceledHandler.
        if (accepted)
        {
            if (AcceptedHandler != null)
                AcceptedHandler.Invoke();
        }
        else
        {
            if (CanceledHandler != null)
                CanceledHandler.Invoke();
        }

        Close();
    }

    void OnPurchaseReviveAndContinueSuccess()
    {
        // Makes CloseSequence call AcceptedHandler.
        accepted = true;

        SoundManager.ExecuteSoundEvent("Submit");
        StartCoroutine(CloseSequence());
    }

    void OnPurchaseReviveAndContinueFailed()
    {
        // Leaves the modal open and lets the player tap revive again or cancel.
        isReady = true;
        accepted = false;

        SoundManager.ExecuteSoundEvent("MenuClick");
    }

    public void OnReviveTapped()
    {
        // Taps on an instance other than the one recorded in ActiveInstance are ignored.
        if (ActiveInstance != this)
            return;

        if (!isReady)
            return;

        // Stays locked until OnPurchaseReviveAndContinueSuccess closes the modal or
        // OnPurchaseReviveAndContinueFailed unlocks it.
        isReady = false;

        // The failure handler is passed here as a callback and is also hooked to the failure event
        // in Awake.
        GameOperations.PurchaseReviveAndContinue(ReviveCost, OnPurchaseReviveAndContinueFailed);
    }

    public void OnCancelTapped()
    {
        if (ActiveInstance != this)
            return;

        if (!isReady)
            return;

        // Ensures CloseSequence picks CanceledHandler.
        accepted = false;

        SoundManager.ExecuteSoundEvent("MenuClick");
        StartCoroutine(CloseSequence());
    }
}

/*
 * Shows a modal that lets the player accept or reject one pending alliance membership request.
 * Show stores the request in a static field before opening the menu, because Awake fills the name,
 * message, trophy count and flag from it while the menu is created. An open animation and a close
 * animation bracket the modal's life, and the isReady flag ignores taps while either one runs. The
 * modal also closes itself when GameOperations reports that this same account was accepted or
 * rejected.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;

public class ModalConfirmAllianceMembershipRequest : UI_Menu
{
    public GameObject Background;
    public GameObject Content;

    public LocalizedText Name;
    public LocalizedText Message;
    public LocalizedText Trophies;
    public RawImage Flag;

    public static ModalConfirmAllianceMembershipRequest ActiveInstance;
    static AlliancePendingMemberData cachedData;

    bool isReady = false;

    public static void Show(AlliancePendingMemberData data)
    {
        // Only one instance at a time: a Show while one is open is dropped, and its data is not
        // cached.
        if (ActiveInstance != null) return;

        cachedData = data;

        UI_Menu.Display("ModalConfirmAllianceMembershipRequest", false);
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

        GameOperations.OnAllianceMembershipRequestAccepted += OnAllianceMembershipRequestAccepted;
        GameOperations.OnAllianceMembershipRequestRejected += OnAllianceMembershipRequestRejected;

        isReady = false;

        DisplayUtils.SetBattleFlagIcon(cachedData.FlagId, Flag);

        Name.SetText(cachedData.Name, cachedData.NameLanguageId);
        Message.SetText(cachedData.Message, cachedData.MessageLanguageId);
        Trophies.SetText(cachedData.TrophyCount.ToString());

        // Starts fully transparent with the content two screen heights above its rest position, so
        // OpenSequence can fade it in and slide it down to zero.
        DisplayUtils.SetUIObjectOpacity(Background, 0.0f);
        Content.transform.localPosition = Vector3.up * Screen.height * 2f;

        StartCoroutine(OpenSequence());
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameOperations.OnAllianceMembershipRequestAccepted -= OnAllianceMembershipRequestAccepted;
        GameOperations.OnAllianceMembershipRequestRejected -= OnAllianceMembershipRequestRejected;
    }

    IEnumerator OpenSequence()
    {
        isReady = false;

        // The background fades to half opacity over 0.25s, and the slide starts at 0.2s and lasts
        // 0.3s, so taps are accepted about 0.5s after opening.
        LeanTween.alpha(Background.gameObject, 0.5f, 0.25f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.3f);

        isReady = true;
    }

    IEnumerator CloseSequence()
    {
        isReady = false;

        // Reverses the opening: the content slides two screen heights downward, then the
        // background fades out, and Close runs about 0.5s after the start.
        LeanTween.moveLocal(Content, Vector3.up * Screen.height * -2f, 0.3f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0.0f, 0.25f);
        yield return new WaitForSeconds(0.3f);

        Close();
    }

    void OnAllianceMembershipRequestAccepted(AllianceMembershipAcceptanceModel model)
    {
        // The events carry an account id, so a notice about any other pending member leaves this
        // modal open.
        if (model.AccountId == cachedData.AccountId)
        {
            Close();
        }
    }

    void OnAllianceMembershipRequestRejected(int accountId)
    {
        if (accountId == cachedData.AccountId)
        {
            Close();
        }
    }

    public void OnAcceptTapped()
    {
        if (!isReady) return;
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // Sends the request and starts closing at once, without waiting for a reply.
        GameOperations.RequestAcceptAllianceMembershipRequest(cachedData.AccountId);
        StartCoroutine(CloseSequence());
    }

    public void OnRejectTapped()
    {
        if (!isReady) return;
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        GameOperations.RequestRejectAllianceMembershipRequest(cachedData.AccountId);
        StartCoroutine(CloseSequence());
    }

    public void OnCloseTapped()
    {
        if (!isReady) return;
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        StartCoroutine(CloseSequence());
    }
}

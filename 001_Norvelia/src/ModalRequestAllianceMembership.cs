/*
 * Shows a request form for joining the alliance passed to Show, with the alliance name and a
 * prefilled message. Show stores the alliance in a static field before opening the menu, because
 * Awake reads it to fill in the name. Submitting enforces a 24-hour wait since the player's last
 * alliance membership. Once that wait has passed, the censored message is sent along with the
 * current language and the modal slides closed.
 */
using System;
using UnityEngine;
using System.Collections;
  
using TorlaNex.MightAndMayhem.Client.Data;
 
public class ModalRequestAllianceMembership : UI_Menu
{
    public GameObject Background;
    public GameObject Content;
    public LocalizedText AllianceName;
    public UnityEngine.UI.InputField MessageInput;

    /// <summary>
    /// Set in Awake; while it is non-null, Show returns without replacing cachedData.
    /// </summary>
    static ModalRequestAllianceMembership ActiveInstance;
    bool isReady;

    // cached data vars.
    static AllianceListData cachedData;

    public static void Show(AllianceListData alliance)
    {
        if (ActiveInstance != null)
            return;

        cachedData = alliance;
        Display("ModalRequestAllianceMembership");
    }

    public static void Hide()
    {
        if (ActiveInstance == null)
            return;

        ActiveInstance.Close();
    }

    protected override void Awake ()
    {
        base.Awake();

        ActiveInstance = this;
        // Relies on cachedData from Show; the name's language id is passed along with it.
        AllianceName.SetText(cachedData.Name, cachedData.NameLanguageId);
        MessageInput.text = Localization.GetString (2471);
        DisplayUtils.SetUIObjectOpacity(Background, 0);
        Content.transform.localPosition = (Vector3.up * Screen.height * 2);
        StartCoroutine(OpenSequence());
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
        Close();
    }

    /// <summary>
    /// Example: a last membership 10 hours ago gives 10 &lt; 24, so the alert shows the remaining
    /// 14 hours, nothing is sent and the modal stays open.
    /// </summary>
    void RequestJoinAlliance()
    {
        TimeSpan restTime = TimeSpan.FromHours(24);
        TimeSpan elapsedTime = ServerTime.Now - Account.account.LastAllianceMembership;

        if (elapsedTime.TotalHours < restTime.TotalHours)
        {
            ModalAlert.ShowAlert(Localization.GetString(4910), Localization.GetString(4911, DisplayUtils.TimespanToLocalizedString(restTime - elapsedTime)), Localization.GetString(Localization.CommonStrings.Okay));
            return;
        }

        // Sent without waiting for a reply; the confirmation alert and the close start right
        // after.
        GameOperations.RequestAllianceMembership(new AllianceMembershipRequestModel
        {
            AllianceId = cachedData.AllianceId,
            Message = DisplayUtils.CensorMessage(MessageInput.text),
            MessageLanguageId = Localization.CurrentLanguage,
        });

        ModalAlert.ShowAlert(Localization.GetString(2472), Localization.GetString(2473));
        StartCoroutine(CloseSequence());
    }

    public void OnCancelTapped()
    {
        if (!isReady)
            return;

        StartCoroutine(CloseSequence());
    }

    public void OnSubmitTapped()
    {
        if (!isReady)
            return;

        RequestJoinAlliance();
    }
}

/*
 * Shows the player's own friend code. Show loads the prefab once; Awake writes the account ID
 * encoded by FriendCodes in upper case, fades the background to 0.75 and drops the content in from
 * above. The close button, once the open sequence is over, slides it down, fades out and closes.
 */
using System.Collections;

using TorlaNex.MightAndMayhem.Client;

using UnityEngine;

public class ModalReferAFriend : UI_Menu
{
    #region Unity UI Objects
    public GameObject Background;
    public GameObject Content;
    public LocalizedText FriendCode;
    #endregion

    #region Information

    bool isReady = false;

    #endregion

    #region Constructor/Destructor
    public static ModalReferAFriend ActiveInstance;

    public static void Show()
    {
        if (ActiveInstance != null)
        {
            return;
        }

        Display("ModalReferAFriend");
    }

    public static void Hide()
    {
        if(ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        // Upper-cased after encoding, so the shown code is in capitals whatever case Encode
        // returns.
        FriendCode.SetText(FriendCodes.Encode(Account.AccountID).ToUpper());

        DisplayUtils.SetUIObjectOpacity(Background, 0.0f);
        Content.transform.localPosition = Vector3.up * (Screen.height * 2.0f);
        StartCoroutine(OpenSequence());
    }

    IEnumerator OpenSequence()
    {
        isReady = false;

        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);

        yield return new WaitForSeconds(0.2f);

        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);

        yield return new WaitForSeconds(0.3f);

        // OnCloseTapped responds only from here on; taps during either sequence are ignored.
        isReady = true;

    }

    IEnumerator CloseSequence()
    {
        isReady = false;

        // Exits downward; with Screen.height 1920 the target is y = -3840.
        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2.0f), 0.3f).setEase(LeanTweenType.easeInQuad);

        yield return new WaitForSeconds(0.2f);

        LeanTween.alpha(Background.gameObject, 0.0f, 0.25f);

        yield return new WaitForSeconds(0.3f);
        
        Close();
    }
    #endregion

    #region Actions
    public void OnCloseTapped()
    {
        if (!isReady)
        {
            return;
        }

        StartCoroutine(CloseSequence());
    }
    #endregion
}

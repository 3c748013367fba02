/*
 * Shows a bundle offer with a shop button and a cancel button. Cancel animates the modal out, runs
 * a stored completion handler, then closes. Show stores the handler in a static field before
 * Display. Awake writes a PlayerPrefs flag and starts the opening animation. Both tap handlers act
 * only for the active instance and only after the opening has finished.
 */
using System.Collections;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Data;

public class ModalBundleOffer : UI_Menu
{
    #region Properties
    public GameObject Background;
    public GameObject Content;

    #endregion

    #region Fields
    private static System.Action CompletionHandler;
    private static ModalBundleOffer ActiveInstance;
    private bool isReady;
    #endregion

    #region Methods
    /// <summary>
    /// Shows this modal
    /// </summary>
    public static void Show(System.Action completionHandler)
    {
        if (ActiveInstance != null) { return; }

        // A null argument leaves the previous static handler in place instead of clearing it, so
        // an older handler can run for a later modal.
        if (completionHandler != null)
        {
            CompletionHandler = completionHandler;
        }
        Display("ModalBundleOffer");
    }

    /// <summary>
    /// Hides this modal
    /// </summary>
    public static void Hide()
    {
        if (ActiveInstance == null)
        {
            return;
        }
        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;

        // Writes 1 under this key each time the modal is created.
        PlayerPrefs.SetInt("mbos", 1);

        Background.SetUIObjectOpacity(0f);
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);
        StartCoroutine(OpenSequence());
    }

    IEnumerator OpenSequence()
    {
        isReady = false;
        LeanTween.alpha(Background.gameObject, 0.5f, 0.25f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutSine);
        yield return new WaitForSeconds(0.3f);
        isReady = true;
    }

    IEnumerator CloseSequence()
    {
        // StartCoroutine runs the coroutine up to its first yield at once, so this clears isReady
        // before a repeat cancel tap can arrive.
        isReady = false;
        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInSine);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);

        // The handler runs only on this cancel path; the shop tap opens ShopMenu and leaves this
        // modal open.
        if (CompletionHandler != null)
        {
            CompletionHandler();
        }
        Close();
    }
    #endregion

    #region Callbacks
    public void OnShopTapped()
    {
        if (ActiveInstance != this) { return; } //prevents redundant instances from triggering
        if (isReady == false) { return; }
        SoundManager.ExecuteSoundEvent("Submit");
        ShopMenu.Show();
    }

    public void OnCancelTapped()
    {
        if (ActiveInstance != this) { return; } //prevents redundant instances from triggering
        if (isReady == false) { return; }
        SoundManager.ExecuteSoundEvent("MenuClick");
        StartCoroutine(CloseSequence());
    }
    #endregion
}

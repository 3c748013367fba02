/*
 * Shows an announcement modal that fades in a dimmed background, slides its content down from
 * above, and on a close tap slides the content out and closes. Show destroys any live instance
 * before displaying a new one. Awake records itself as the active instance and starts the opening
 * animation. isReady ignores close taps until the opening finishes and stops repeated taps.
 */
using UnityEngine;

public class ModalAlliancesTeaser : UI_Menu
{
    #region Properties
    public GameObject Background;
    public GameObject Content;
    #endregion

    #region Fields
    static ModalAlliancesTeaser ActiveInstance;

    bool isReady;
    #endregion

    #region Methods
    /// <summary>
    /// Shows this modal
    /// </summary>
    public static void Show()
    {
        // An existing instance is destroyed rather than kept, so a second Show replaces the modal
        // instead of being ignored.
        if (ActiveInstance != null)
        {
            Destroy(ActiveInstance.gameObject);
        }
        Display("ModalAlliancesTeaser");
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
        Background.SetUIObjectOpacity(0f);
        // Parks the content two screen heights above centre, off screen, so OpenSequence can slide
        // it down to the local origin.
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);
        StartCoroutine(OpenSequence());
    }

    System.Collections.IEnumerator OpenSequence()
    {
        isReady = false;
        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutSine);
        yield return new WaitForSeconds(0.3f);
        isReady = true;
    }

    System.Collections.IEnumerator CloseSequence()
    {
        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInSine);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);
        Close();
    }

    public void OnCloseTapped()
    {
        // isReady is cleared here rather than in CloseSequence, so a second tap during the 0.5 s
        // close cannot start another close.
        if (isReady == false) { return; }
        isReady = false;
        StartCoroutine(CloseSequence());
    }
    #endregion
}

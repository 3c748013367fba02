using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;

// Allows users to view characters
public class ModalCharacterEncyclopedia : UI_Menu
{
    #region Variables

    public GameObject Background;
    public GameObject Content;
    public GameObject Grid;
    public GameObject Template;

    /// <summary>
    /// Only one encyclopedia may exist at a time; Awake sets this and Show destroys the previous
    /// one.
    /// </summary>
    static ModalCharacterEncyclopedia ActiveInstance;
    private bool isReady = false;

    #endregion

    #region Public Methods

    public static void Show()
    {
        // Can only have one instance of the modal at a time
        if (ActiveInstance != null)
        {
            Destroy(ActiveInstance.gameObject);
        }

        // The modal is opened through the shared menu loader by prefab name, so the name must
        // match the resource.
        Display("ModalCharacterEncyclopedia", false);
    }

    public static void Hide()
    {
        // Can only close if it's active
        if (ActiveInstance == null)
            return;

        ActiveInstance.Close();
    }

    #endregion

    #region Private Methods

    protected override void Awake()
    {
        base.Awake();

        // Set the active modal
        ActiveInstance = this;

        // Hide the template and create a pool
        Template.SetActive(false);
        // Entries are cloned from the hidden template; the template stays inactive so it never
        // shows as an entry itself.
        CreatePool(99);

        // Set up the screen
        DisplayUtils.SetUIObjectOpacity(Background, 0f);
        // Starts two screen heights above the centre so the content is fully off screen before it
        // drops in.
        Content.transform.localPosition = Vector3.up * Screen.height * 2;

        // Tween it open
        StartCoroutine(OpenSequence());
    }

    GameObject CreatePool(int id)
    {
        GameObject poolInstance = Instantiate(Template);
        poolInstance.SetActive(true);
        Transform t = poolInstance.transform;
        var original = Template.transform;
        t.SetParent(original.parent);
        t.localPosition = original.localPosition;
        t.localScale = original.localScale;
        poolInstance.GetComponent<ModalCharacterEncyclopedia_Pool>().Init(id);
        return poolInstance;
    }

    // Animates the modal to open and lets the player interact
    IEnumerator OpenSequence()
    {
        isReady = false;
        LeanTween.alpha(Background.gameObject, .75f, .25f);
        // Waits slightly less than the fade so the content starts moving while the background is
        // still darkening.
        yield return new WaitForSeconds(.2f);
        LeanTween.moveLocal(Content, Vector3.zero, .3f).setEase(LeanTweenType.easeOutElastic);
        yield return new WaitForSeconds(.3f);
        // Taps are ignored until the bounce-in finishes, so close cannot interrupt the opening
        // tween.
        isReady = true;
    }

    // Animates the modal to close and setting this instance to be destroyed
    IEnumerator CloseSequence()
    {
        // Slides up and out, mirroring the entry from above.
        LeanTween.moveLocal(Content, Vector3.up * Screen.height *-2, .3f).setEase(LeanTweenType.easeInQuint);
        yield return new WaitForSeconds(.2f);
        LeanTween.alpha(Background.gameObject, 0f, .25f);
        yield return new WaitForSeconds(.3f);
        Close();
    }

    #endregion

    #region Event Listeners

    /// <summary>
    /// Repeated taps while not ready are ignored, and so are taps during closing.
    /// </summary>
    public void OnCloseTapped()
    {
        if (isReady == false)
            return;

        isReady = false;
        StartCoroutine(CloseSequence());
    }

    #endregion


}

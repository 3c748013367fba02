/*
 * Confirmation dialog for opening a locked chest, showing a large chest model rendered into
 * ChestContainer. Awake hides the background and parks the content two screen heights above its
 * rest position, then OpenSequence fades and slides it in, and taps are ignored until that
 * finishes. Either button clears isReady at once and runs CloseSequence; only the open button
 * calls Account.ConfirmOpeningLockedChest before the dialog closes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class OpenLockedChestConfirmation : UI_Menu
{
    // Custom UI elements
    public GameObject Background = null;
    public GameObject Content = null;
    public RawImage ChestContainer = null;

    // Instance
    public static OpenLockedChestConfirmation ActiveInstance = null;

    private bool isReady = false;

    // Menu functions
    public static void Show()
    {
        // Prevent two duplicate instances
        if (ActiveInstance != null)
        {
            return;
        }

        Display("OpenLockedChestConfirmation", false);
    }
    public static void Hide()
    {
        // Do not close a non-existing instance
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }

    // Lifetime
    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        this.isReady = false;

        GameObject baseObj = Instantiate((GameObject)Resources.Load("UI/Prefabs/Assets/TreasureChest_Large", typeof(GameObject)));
        if (baseObj == null)
        {
            return;
        }
        Transform objTransform = baseObj.transform;

        ChestContainer.Render3D(baseObj);
        // The model is scaled by 7 and placed at z 500 after it is handed to Render3D.
        objTransform.localScale = Vector3.one * 7;
        objTransform.localPosition = new Vector3(0, -10, 500);
        
        DisplayUtils.SetUIObjectOpacity(Background, 0.0f);
        // Starts the content two screen heights above its rest position, so it can slide down into
        // place.
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);

        StartCoroutine(this.OpenSequence());
    }

    // Animations
    private IEnumerator OpenSequence()
    {
        this.isReady = false;

        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);
        yield return new WaitForSeconds(0.2f);

        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.3f);

        // Buttons start responding about 0.5 seconds after Awake, after the 0.2 and 0.3 second
        // waits.
        this.isReady = true;
    }
    private IEnumerator CloseSequence()
    {
        this.isReady = false;

        LeanTween.moveLocal(Content, Vector3.up * (-Screen.height * 2), 0.3f).setEase(LeanTweenType.easeInQuad);
        // The background fade starts 0.2 seconds into the 0.3 second slide, and Close runs 0.5
        // seconds after the sequence begins.
        yield return new WaitForSeconds(0.2f);

        LeanTween.alpha(Background.gameObject, 0.0f, 0.25f);
        yield return new WaitForSeconds(0.3f);

        Close();
    }

    // Callbacks
    public void OnOpenPressed()
    {
        if (!this.isReady)
        {
            return;
        }

        // Cleared before the close starts, so a repeated tap cannot request the chest opening
        // twice.
        this.isReady = false;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // Request purchase
        Account.ConfirmOpeningLockedChest();

        StartCoroutine(this.CloseSequence());
    }
    public void OnClosePressed()
    {
        if (!this.isReady)
        {
            return;
        }

        this.isReady = false;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        StartCoroutine(this.CloseSequence());
    }
}

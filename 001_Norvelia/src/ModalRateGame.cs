/*
 * Asks the player for a star rating once per profile. Show skips the dialog and runs the callback
 * at once if the profile item "rated" is "1", else stores the callback and loads the prefab.
 * OpenSequence fades and drops the content, then shows a character dialogue whose completion
 * enables the buttons. Submit marks the profile as rated, then opens an external link for four or
 * five stars or shows an alert for fewer; submit and cancel both run the close sequence, which
 * invokes the stored callback before closing.
 */
using System.Collections;

using TorlaNex.MightAndMayhem.Client;

using UnityEngine;

using UnityEngine.UI;

public class ModalRateGame : UI_Menu
{
    #region Unity UI Objects
    public GameObject Background;
    public GameObject Content;
    public Image Star1;
    public Image Star2;
    public Image Star3;
    public Image Star4;
    public Image Star5;
    #endregion

    #region Singleton
    /// <summary>
    /// Private, so only this class reads or closes the open instance.
    /// </summary>
    private static ModalRateGame ActiveInstance;
    /// <summary>
    /// Static so it carries over from Show to the new instance's CloseSequence; overwritten by each
    /// Show that passes the guards.
    /// </summary>
    private static System.Action cachedCompletionCallback;

    private bool isReady = false;
    /// <summary>
    /// Defaults to five, so submitting without tapping counts as a high rating.
    /// </summary>
    private int selectedStars = 5;
    #endregion

    #region Constructor/Destructor
    
    /// <summary>
    /// While an instance is open the call returns without running or storing the callback.
    /// </summary>
    public static void Show(System.Action completionCallback)
    {
        if(ActiveInstance != null)
        {
            return;
        }

        // Do not display the modal if it is already rated.
        if (Account.GetProfileItem("rated") == "1")
        {
            if (completionCallback != null)
            {
                completionCallback.Invoke();
            }

            return;
        }

        cachedCompletionCallback = completionCallback;
        Display("ModalRateGame");
    }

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

        DisplayUtils.SetUIObjectOpacity(Background, 0.0f);
        Content.transform.localPosition = Vector3.up * (Screen.height * 2.0f);
        StartCoroutine(OpenSequence());

        // With the default of 5 every star starts highlighted.
        UpdateStars();
    }

    IEnumerator OpenSequence()
    {
        isReady = false;

        LeanTween.alpha(Background.gameObject, 0.5f, 0.25f);

        yield return new WaitForSeconds(0.2f);

        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);

        yield return new WaitForSeconds(0.3f);

        // isReady is not set here; it stays false until the dialogue calls DialogueComplete.
        ModalCharacterDialogue.Show(new CharacterDialogue[]{
            new CharacterDialogue(DialogueCharacters.Priestess, new string[]{Localization.GetString(4060), Localization.GetString(4061)}, Alignment.RIGHT),
        }, DialogueComplete, true);
    }

    IEnumerator CloseSequence()
    {
        isReady = false;

        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2.0f), 0.3f).setEase(LeanTweenType.easeInQuad);

        yield return new WaitForSeconds(0.2f);

        LeanTween.alpha(Background.gameObject, 0.0f, 0.25f);

        yield return new WaitForSeconds(0.3f);

        if (cachedCompletionCallback != null)
        {
            cachedCompletionCallback.Invoke();
        }

        Close();
    }

    void UpdateStars()
    {
        // Star n is tinted cyan (0,1,1) when selectedStars is at least n and white otherwise; e.g.
        // 3 lights stars 1 to 3.
        Star1.color = selectedStars > 0 ? new Color(0, 1, 1) : Color.white;
        Star2.color = selectedStars > 1 ? new Color(0, 1, 1) : Color.white;
        Star3.color = selectedStars > 2 ? new Color(0, 1, 1) : Color.white;
        Star4.color = selectedStars > 3 ? new Color(0, 1, 1) : Color.white;
        Star5.color = selectedStars > 4 ? new Color(0, 1, 1) : Color.white;
    }


    #endregion

    void DialogueComplete()
    {
        isReady = true;
    }

    #region Actions
    /// <summary>
    /// id is stored as the star count; UpdateStars treats values above 5 like 5 and below 1 like 0.
    /// </summary>
    public void OnStarTapped (int id)
    {
        // Ignores events from any copy that is not the registered instance.
        if (ActiveInstance != this)
        {
            return;
        }

        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");

        this.selectedStars = id;
        this.UpdateStars();
    }

    public void OnSubmitPressed ()
    {
        if (ActiveInstance != this)
        {
            return;
        }

        if (!isReady)
        {
            return;
        }

        // Prevent multiple rate submissions
        Account.AddOrUpdateProfileItem("rated", "1");

        SoundManager.ExecuteSoundEvent("Submit");

        // Four or five stars lead to the external link; 1 to 3 show a localized alert instead.
        if (this.selectedStars > 3)
        {
            DisplayUtils.OpenURL("http://www.studio.example/mightandmayhem/redirect/googleplay.php");
        }
        else
        {
            ModalAlert.ShowAlert(Localization.GetString(4062), Localization.GetString(4063), Localization.GetString(4064), null);
        }

        // The close runs after either branch, so the callback fires while the link or alert is up.
        StartCoroutine(CloseSequence());
    }

    public void OnCancelPressed ()
    {
        if (ActiveInstance != this)
        {
            return;
        }

        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        StartCoroutine(CloseSequence());
    }
    #endregion
}

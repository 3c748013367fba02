/*
 * Shows a ring of emote icons that grows out from the center and sends the tapped emote to the
 * battle. Awake shrinks the circle and center icon, hides the template and starts OpenSequence,
 * which clones one node per emote onto a circle and records each in emotes by id. isReady blocks
 * taps until the opening finishes and is cleared at the start of CloseSequence, which shrinks the
 * remaining icons, fades the background and closes the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/*!
    \brief Controls the emote grid panel
*/
public class EmoteMenu : UI_Menu
{
    /// <summary>
    /// The singleton instance of the emote menu
    /// </summary>
    public static EmoteMenu ActiveInstance;

    /// <summary>
    /// False while an open or close animation runs; the tap handlers ignore input until it is true.
    /// </summary>
    bool isReady = false;

    /// <summary>
    /// The number of emotes remaining
    /// </summary>
    int numberOfEmotes = 6;

    /// <summary>
    /// The radius of the emote spin
    /// </summary>
    float radius = 200;

    /// <summary>
    /// The angle one emote makes
    /// </summary>
    float angle;

    public GameObject Background;
    public GameObject Content;
    public Image Circle;
    public Image EmoteIcon;

    public GameObject Emote_Template;

    /// <summary>
    /// Maps each emote id (1 to numberOfEmotes) to its node; CloseSequence shrinks whatever is
    /// still in it.
    /// </summary>
    Dictionary<int, Transform> emotes = new Dictionary<int, Transform>();
    #region Public Methods

    /// <summary>
    /// <para>Shows the pane</para>
    /// </summary>
    public static void Show()
    {
        if (ActiveInstance != null)
        {
            return;
        }

        Display("EmoteMenu", false);
    }

    public static void Hide()
    {
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }
    
    #endregion
    
    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        // With 6 emotes each sits 60 degrees from the next; with 0 the division is skipped, angle
        // stays 0 and no emotes are spawned.
        if (numberOfEmotes != 0)
        {        //divide the total by how many emotes we have to get the angle to place the emotes at
            angle = 360f / numberOfEmotes;
        }

        //hide the emote template
        Emote_Template.SetActive(false);

        // The background starts fully transparent and the circle and icon at 1% scale so
        // OpenSequence can animate them in.
        DisplayUtils.SetUIObjectOpacity(Background, 0);

        Circle.rectTransform.localScale = Vector3.one * 0.01f;
        EmoteIcon.rectTransform.localScale = Vector3.one * 0.01f;

        StartCoroutine(OpenSequence());
    }

    /// <summary>
    /// Opens the menu, show's each emote icon spinning around
    /// </summary>
    /// <returns></returns>
    IEnumerator OpenSequence()
    {
        isReady = false;

        //open animation
        LeanTween.alpha(Background.gameObject, 0.35f, 0.25f);

        yield return new WaitForSeconds(0.1f);

        // setUseEstimatedTime makes these scale tweens run on unscaled time, so Time.timeScale
        // does not slow them.
        LeanTween.scale(Circle.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);

        yield return new WaitForSeconds(0.1f);

        LeanTween.scale(EmoteIcon.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);

        yield return new WaitForSeconds(0.1f);

        // Emote ids start at 1, matching the ids tagged on the nodes in AddEmote.
        emotes = new Dictionary<int, Transform>();
        for (int i = 0; i < numberOfEmotes; i++)
        {
            // Emote i moves to angle * i degrees, converted to radians: with radius 200 and 60
            // degrees, i = 0 lands at (200, 0) and i = 1 at (100, 173.2), keeping the node's own
            // z.
            Transform t = AddEmote(i + 1);
            emotes.Add(i + 1, t);
            //define the positions the emote will go
            Vector3 tpos = new Vector3(radius * Mathf.Cos((angle * i * Mathf.PI) / 180),
                                       radius * Mathf.Sin((angle * i * Mathf.PI) / 180),
                                       t.localPosition.z);
            //animate the spawning emote icon
            t.localScale = Vector3.one * 0.01f;
            LeanTween.scale(t.gameObject, Vector3.one, 1f).setEase(LeanTweenType.easeOutElastic).setUseEstimatedTime(true);
            //spin the emote icon
            LeanTween.moveLocal(t.gameObject, tpos, 0.1f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
            // Staggers the spawns by 0.05 s, so six emotes take 0.3 s before the final pause.
            yield return new WaitForSeconds(0.05f);
        }

        yield return new WaitForSeconds(0.1f);

        isReady = true;
    }

    /// <summary>
    /// Closes the menu
    /// </summary>
    /// <returns></returns>
    IEnumerator CloseSequence()
    {
        isReady = false;
        // Only emotes still in the dictionary are shrunk; OnEmoteTapped removes the tapped one
        // first so it fades out instead.
        foreach (Transform t in emotes.Values)
        {
            LeanTween.scale(t.gameObject, Vector3.one * 0.01f, 0.2f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
            yield return new WaitForSeconds(0.05f);
        }
        LeanTween.scale(EmoteIcon.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
        yield return new WaitForSeconds(0.1f);  

        LeanTween.scale(Circle.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);

        yield return new WaitForSeconds(0.2f);

        LeanTween.alpha(Background.gameObject, 0, 0.25f);

        yield return new WaitForSeconds(0.3f);

        Close();
    }

    #region Adding Icons Per Emote Package
    Transform AddEmote(int id)
    {
        GameObject fighterNode = Instantiate(Emote_Template);

        fighterNode.SetActive(true);
        Transform nodeTransform = fighterNode.transform;
        Transform templateTransform = Emote_Template.transform;

        nodeTransform.SetParent(templateTransform.parent);
        nodeTransform.localPosition = templateTransform.localPosition;
        nodeTransform.localScale = templateTransform.localScale;

        // The icon comes from the account's active emote package and this id, the same pair sent
        // when the emote is tapped.
        DisplayUtils.SetEmoteIcon(Account.ActiveEmotePackage, id, fighterNode.GetComponentInChildren<Image>());

        fighterNode.SetId(id);

        return nodeTransform;
    }
    #endregion

    #region Event Handlers

    public void OnCloseTapped()
    {
        if (!isReady)
        {
            return;
        }
        // StartCoroutine runs CloseSequence up to its first yield at once, so isReady is already
        // false if another tap arrives.
        StartCoroutine(CloseSequence());
    }

    public void OnEmoteTapped(GameObject source)
    {
        if (!isReady)
        {
            return;
        }
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        // The emote is shown locally and also requested through GameOperations, both using the id
        // tagged on the tapped node.
        BattleEvents.DisplayEmote(Account.AccountID, Account.ActiveEmotePackage, source.GetId());
        GameOperations.RequestDisplayEmote(Account.ActiveEmotePackage, source.GetId());
        emotes.Remove(source.GetId());
        LeanTween.punchScale(source, 0.2f, 1f);
        DisplayUtils.FadeUIObjectOpacity(source, startOpacity:1, endOpacity:0, duration:0.7f, disableObject:false);
        StartCoroutine(CloseSequence());
    }
    #endregion
}

/*
 * Lists every language in GameMetadata as a node cloned from Template, highlights the current one,
 * and applies a new choice through Localization.SetLanguage. Awake subscribes to
 * Localization.OnLanguageChanged and OnDestroy unsubscribes. The change event, not the tap, hides
 * the wait screen and closes the modal. CloseSequence always reopens SettingsMenu before Close, so
 * leaving this modal returns to settings.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using Language = TorlaNex.MightAndMayhem.Client.Data.Language;



public class ModalLanguageSelector : UI_Menu
{

    public GameObject Background = null;
    public GameObject Content = null;
    public GameObject Template = null;

    public static ModalLanguageSelector ActiveInstance = null;

    private GameObject currentSelection = null;
    private bool isReady = false;

    public static void Show()
    {
        if (ActiveInstance != null)
            return;

        UI_Menu.Display("ModalLanguageSelector");
    }

    public static void Hide()
    {
        if (ActiveInstance == null)
            return;
        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;

        // Paired with the removal in OnDestroy so that a destroyed modal no longer receives
        // language changes.
        Localization.OnLanguageChanged += OnLanguageChanged;

        Template.SetActive(false);
        RebuildSelections();

        DisplayUtils.SetUIObjectOpacity(Background, 0f);
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);

        StartCoroutine(OpenSequence());
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Localization.OnLanguageChanged -= OnLanguageChanged;
    }

    private IEnumerator OpenSequence()
    {
        isReady = false;

        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);

        yield return new WaitForSeconds(0.2f);

        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutExpo);

        yield return new WaitForSeconds(0.3f);

        isReady = true;
    }

    private IEnumerator CloseSequence()
    {
        isReady = false;

        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInExpo);

        yield return new WaitForSeconds(0.2f);

        LeanTween.alpha(Background.gameObject, 0f, 0.25f);

        yield return new WaitForSeconds(0.3f);
        SettingsMenu.Show();
        Close();
    }

    public void RebuildSelections()
    {
        GameObject cachedSelection = null;
        // cachedSelection takes the first node and is then replaced by the current language's
        // node. With keys 1, 2 and 3 and the current language 2, node 2 ends up highlighted.
        foreach (var id in GameMetadata.Languages.Keys.ToList())
        {
            var obj = AddLanguageNode(id);
            if (obj == null)
                continue;
            if (id == Localization.CurrentLanguage || cachedSelection == null)
                cachedSelection = obj;
        }

        if (cachedSelection != null)
            LanguageSelected(cachedSelection);
    }

    private GameObject AddLanguageNode(int id)
    {
        var record = GameMetadata.Languages[id];
        var node = Instantiate(Template);
        node.SetActive(true);
        node.transform.SetParent(Template.transform.parent);
        node.transform.localPosition = Template.transform.localPosition;
        node.transform.localScale = Template.transform.localScale;
        node.SetId(id);
        node.GetComponentInChildren<LocalizedText>().SetText(record.LocalizedName, id);
        return node;
    }

    /// <summary>
    /// Restores the previous node's image to white and tints the new one green, so exactly one node
    /// is highlighted.
    /// </summary>
    private void LanguageSelected(GameObject node)
    {
        if (currentSelection != null)
            currentSelection.GetComponentInChildren<Image>().color = new Color(1f, 1f, 1f);

        currentSelection = node;
        currentSelection.GetComponentInChildren<Image>().color = new Color(0.7f, 1f, 0.8f);
    }

    private void OnLanguageChanged()
    {
        // Runs once the language has switched, removing the wait screen shown by OnLanguagePressed
        // and closing this modal.
        ModalWaitScreen.Hide();
        StartCoroutine(CloseSequence());
    }


    // Event Handlers
    public void OnLanguagePressed(GameObject source)
    {
        if (!isReady)
            return;

        // Tapping the language already in use does nothing.
        if (source.GetId() == Localization.CurrentLanguage)
            return;

        if (GameMetadata.Languages == null || GameMetadata.Languages.Count == 0)
        {
            Debug.LogErrorFormat("GameMetadata.Languages is null or empty");
            return;
        }

        // Clearing isReady blocks further taps until OnLanguageChanged closes the modal.
        isReady = false;
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        LanguageSelected(source);
        ModalWaitScreen.Show(Localization.GetString(5057));
        // The highlight and wait screen are set first because the close happens only when the
        // change event fires.
        Localization.SetLanguage(source.GetId());
    }

    public void OnClosePressed()
    {
        if (!isReady)
            return;
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        StartCoroutine(CloseSequence());
    }
}

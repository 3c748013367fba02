/*
 * Announces a zone with its header, name, description and banner, then runs a callback once the
 * player dismisses it. Show returns early if an instance already exists, logs unknown zone ids,
 * and skips the modal, invoking the callback immediately, when PlayerPrefs already holds the
 * zone's key, unless ignoreLimiter is set. Otherwise it stores the zone and callback in static
 * fields, which Awake reads to fill the texts and mark the zone as seen.
 */
using UnityEngine;
using System.Collections;
using TorlaNex.MightAndMayhem.Client.Data;

public class ModalNewZone : UI_Menu {
    public LocalizedText Name;
    public LocalizedText Flavor;
    public LocalizedText Header;

    public UnityEngine.UI.RawImage ZoneBanner;
    public UnityEngine.UI.Image Background;
    public UnityEngine.UI.Image Modal;
    public GameObject Content;
    public GameObject ContinueButton;

    public static Zone zone;
    public static System.Action cachedCallbackFunction;
    public static bool _forced;

    public static ModalNewZone ActiveInstance;

    #region Public Methods
    /// <summary>
    /// ignoreLimiter bypasses only the PlayerPrefs check; the ActiveInstance and zone id checks
    /// still apply.
    /// </summary>
    public static void Show(int zoneId, System.Action callbackFunction, bool ignoreLimiter = false) {
        if (ActiveInstance != null) { return; }

        if (!GameMetadata.Zones.ContainsKey(zoneId)) {
            Debug.LogError("ModalNewZone.Show : Zone does not exist with Id[" + zoneId + "]");
            return;
        }

        // The key is "NZ_" plus the zone id, e.g. "NZ_7", and is written in Awake.
        if (PlayerPrefs.HasKey("NZ_" + zoneId) && !ignoreLimiter) {
            if (callbackFunction != null) { callbackFunction.Invoke(); }
            return;
        }

        _forced = ignoreLimiter;

        zone = GameMetadata.Zones[zoneId];
        cachedCallbackFunction = callbackFunction;
        UI_Menu.Display("ModalNewZone");
    }
    public static void Hide() {
        if (ActiveInstance == null) { return; }

        ActiveInstance.Close();
    }
    #endregion
    protected override void Awake() {
        base.Awake();

        ActiveInstance = this;

        // Closes at once when no zone was stored by Show.
        if (zone == null) {
            Debug.LogError("ModalNewZone.Init : zone is null.");
            Close();
            return;
        }

        Header.SetText(Localization.GetString(4034));
        DisplayUtils.SetAlpha(Background, 0f);
        DisplayUtils.SetAlpha(Modal, 0f);
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);

        // The zone is marked seen on every open, including forced ones, so later unforced calls
        // skip the modal.
        PlayerPrefs.SetInt("NZ_" + zone.ID, 1);

        Name.SetText(zone.NameId);
        Flavor.SetText(zone.DescriptionId);

        DisplayUtils.SetRegionBanner(zone.BannerId, ZoneBanner);

        StartCoroutine(OpenSequence());
    }
    private IEnumerator OpenSequence() {
        ContinueButton.SetActive(false);
        // Background fades to half alpha and the panel to full over 0.25 s; Continue appears about
        // 0.7 s after opening.
        LeanTween.alpha(Background.gameObject, 0.5f, 0.25f);
        LeanTween.alpha(Modal.gameObject, 1f, 0.25f);

        yield return new WaitForSeconds(0.2f);

        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);

        yield return new WaitForSeconds(0.5f);

        ContinueButton.SetActive(true);
    }
    private IEnumerator CloseSequence() {
        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInQuad);

        yield return new WaitForSeconds(0.2f);

        LeanTween.alpha(Background.gameObject, 0f, 0.25f);
        LeanTween.alpha(Modal.gameObject, 0f, 0.25f);

        yield return new WaitForSeconds(0.3f);

        // The callback runs only after the slide-out and fades, just before Close.
        if (cachedCallbackFunction != null) { cachedCallbackFunction.Invoke(); }

        Close();
    }
    #region Button Callbacks
    public void OnContinueTapped() {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // Hiding the button keeps a second tap from starting another close sequence.
        ContinueButton.SetActive(false);
        StartCoroutine(CloseSequence());
    }
    #endregion
}

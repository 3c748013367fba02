/*
 * Shows a short animated popup with a title and subject text. Show closes any open popup, stores
 * its arguments in static fields and displays the menu by name. Awake copies those fields into the
 * new instance, sets the dimmer, plays currency particles and animates both texts in. Dismiss
 * fades the texts out, and AlertManager then calls OnDismissCompleted, which runs the press
 * handler before closing the popup.
 */
using UnityEngine.UI;
using UnityEngine;
using System;
using System.Linq;

public class ModalTextPopup : UI_Menu
{
    /// <summary>
    /// Static because Show runs before the instance exists; Awake reads these values.
    /// </summary>
    public static string CachedTitle = string.Empty;
    public static string CachedSubject = string.Empty;
    public static Action CachedPressHandler = null;
    public static Vector3 CachedOffset = Vector3.zero;
    public static bool CachedShowDimmer = false;
    public LocalizedText Title;
    public LocalizedText Subject;
    public Image Dimmer;
    public GameObject TapToContinue;

    public static ModalTextPopup ActiveInstance;

    /// <summary>
    /// Ensures the fade-out and the delayed completion are registered only once, even if Dismiss or
    /// Hide is called again.
    /// </summary>
    private bool _dismissed;
    /// <summary>
    /// Copied in Awake, so a later Show that overwrites CachedPressHandler does not change which
    /// handler this popup runs.
    /// </summary>
    private Action _pressHandler;

    #region Behaviours
    public static void Show(string title, string subject, Action onPressHandler, Vector3 offset, bool showDimmer = false)
    {
        if (ActiveInstance != null)
        {
            ActiveInstance.Close();
        }

        CachedTitle = title;
        CachedSubject = subject;
        CachedPressHandler = onPressHandler;
        CachedOffset = offset;
        CachedShowDimmer = showDimmer;

        UI_Menu.Display("ModalTextPopup", false);
    }

    public static void Hide()
    {
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Dismiss();
    }

    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;
        _pressHandler = CachedPressHandler;

        // The dimmer is half opaque and the tap prompt visible only when showDimmer was passed;
        // otherwise the dimmer is fully transparent.
        DisplayUtils.SetAlpha(Dimmer, CachedShowDimmer == true ? 0.5f : 0);
        TapToContinue.SetActive(CachedShowDimmer);

        Title.SetText(CachedTitle);
        Subject.SetText(CachedSubject);

        // Each check looks for the first character of a currency icon string in the subject text;
        // every currency found plays its own particle, so several can play at once, placed by the
        // offset's x and y only.
        if (Subject.text.text.Contains(DisplayUtils.GetCurrencyIcon(TorlaNex.MightAndMayhem.Client.Models.CurrencyTypes.Gems)[0]))
        {
            DisplayUtils.LoadUIParticle("Chest_Drop_Gems", Subject.cachedTransform.parent, new Vector2(CachedOffset.x,CachedOffset.y));
        }

        if (Subject.text.text.Contains(DisplayUtils.GetCurrencyIcon(TorlaNex.MightAndMayhem.Client.Models.CurrencyTypes.Trophies)[0]))
        {
            DisplayUtils.LoadUIParticle("Chest_Drop_Orbs", Subject.cachedTransform.parent, new Vector2(CachedOffset.x, CachedOffset.y));
        }

        if (Subject.text.text.Contains(DisplayUtils.GetCurrencyIcon(TorlaNex.MightAndMayhem.Client.Models.CurrencyTypes.Gold)[0]))
        {
            DisplayUtils.LoadUIParticle("Chest_Drop_Gold", Subject.cachedTransform.parent, new Vector2(CachedOffset.x, CachedOffset.y));
        }

        if (Subject.text.text.Contains(DisplayUtils.GetCurrencyIcon(TorlaNex.MightAndMayhem.Client.Models.CurrencyTypes.Dust)[0]))
        {
            DisplayUtils.LoadUIParticle("Chest_Drop_Dust", Subject.cachedTransform.parent, new Vector2(CachedOffset.x, CachedOffset.y));
        }
        
        // Display
        var title_endScale = Title.cachedTransform.localScale;
        Title.cachedTransform.localPosition += CachedOffset;
        Title.cachedTransform.localScale = Vector3.one;
        Title.alpha = 0;

        LeanTween.scale(Title.gameObject, title_endScale, 0.2f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.alpha(Title.gameObject, 1, 0.2f).setEase(LeanTweenType.easeOutQuad);

        var subject_endScale = Subject.cachedTransform.localScale;
        Subject.cachedTransform.localPosition += CachedOffset;
        Subject.cachedTransform.localScale = Vector3.one;
        Subject.alpha = 0;

        LeanTween.scale(Subject.gameObject, subject_endScale, 0.2f).setEase(LeanTweenType.easeOutQuad);
        // The subject fades in over 0.3 s, slightly longer than the title's 0.2 s.
        LeanTween.alpha(Subject.gameObject, 1, 0.3f).setEase(LeanTweenType.easeOutQuad);
    }
    #endregion

    #region Callbacks
    public void OnDismissCompleted(object obj)
    {
        // The handler runs before Close. A popup already destroyed by a newer Show is not closed again.
        if (_pressHandler != null)
        {
            _pressHandler();
        }

        if (this != null)
        {
            Close();
        }
    }

    public void Dismiss()
    {
        if (_dismissed)
        {
            return;
        }

        _dismissed = true;

        Title.alpha = 1;
        Subject.alpha = 1;

        LeanTween.alpha(Title.gameObject, 0, 0.2f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.alpha(Subject.gameObject, 0, 0.2f).setEase(LeanTweenType.easeOutQuad);

        // The 0.2 s delay matches the fade-out, so the handler runs once the texts are invisible.
        AlertManager.RegisterEvent(0.2f, OnDismissCompleted);
    }
    #endregion
}

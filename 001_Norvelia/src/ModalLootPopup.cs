/*
 * Shows a popup for an item, a battle boost or a reward, with a title, a name and an icon that
 * fade in. Each of the three static Show methods closes any open instance, writes the content into
 * the static Cached fields and calls Display; Awake reads those fields, so they must be set before
 * Display. Dismiss fades the popup out once, and 0.2 s later OnDismissCompleted runs the press
 * handler and closes. Hide goes through Dismiss, so hiding also runs the handler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;


public class ModalLootPopup : UI_Menu
{
    public LocalizedText Title = null;
    public LocalizedText Name = null;
    public GameObject Container = null;
    public RawImage Icon = null;
    public Image Dimmer = null;
    public GameObject TapToContinue = null;

    public static string CachedTitle = string.Empty;
    public static string CachedDescription = string.Empty;
    /// <summary>
    /// Holds an item id, a battle boost id or a reward icon id, as CachedType selects.
    /// </summary>
    public static int CachedId = 0;
    public static PopupTypes CachedType = PopupTypes.Reward;
    public static Action CachedPressHandler = null;
    public static Vector3 CachedOffset = Vector3.zero;
    public static bool CachedShowDimmer = false;

    public static ModalLootPopup ActiveInstance = null;
    private bool _dismissed = false;
    private Action _pressHandler;

    public enum PopupTypes
    {
        Item = 1,
        BattleBoost = 2,
        Reward = 3,
    }

    public static void ShowItem(string title, int id, Action onPressHandler, Vector3 offset, bool showDimmer = false)
    {
        if (ActiveInstance != null)
            ActiveInstance.Close();

        // An unknown item id still closes the previous popup but shows nothing.
        if (!GameMetadata.Items.ContainsKey(id))
            return;

        CachedTitle = title;
        // The shown name is the localized item name, looked up once here rather than in Awake.
        CachedDescription = Localization.GetString(GameMetadata.Items[id].NameId);
        CachedId = id;
        CachedType = PopupTypes.Item;
        CachedPressHandler = onPressHandler;
        CachedOffset = offset;
        CachedShowDimmer = showDimmer;
        UI_Menu.Display("ModalLootPopup");
    }

    public static void ShowBattleBoost(string title, int id, Action onPressHandler, Vector3 offset, bool showDimmer = false)
    {
        if (ActiveInstance != null)
            ActiveInstance.Close();

        if (!GameMetadata.BattleBoosts.ContainsKey(id))
            return;

        CachedTitle = title;
        CachedDescription = Localization.GetString(GameMetadata.BattleBoosts[id].NameId);
        CachedId = id;
        CachedType = PopupTypes.BattleBoost;
        CachedPressHandler = onPressHandler;
        CachedOffset = offset;
        CachedShowDimmer = showDimmer;
        UI_Menu.Display("ModalLootPopup");
    }

    /// <summary>
    /// Unlike the other two, this one takes the description text as given and does not check iconId
    /// against metadata.
    /// </summary>
    public static void ShowReward(string title, string description, int iconId, Action onPressHandler, Vector3 offset, bool showDimmer = false)
    {
        if (ActiveInstance != null)
            ActiveInstance.Close();

        CachedTitle = title;
        CachedDescription = description;
        CachedId = iconId;
        CachedType = PopupTypes.Reward;
        CachedPressHandler = onPressHandler;
        CachedOffset = offset;
        CachedShowDimmer = showDimmer;
        UI_Menu.Display("ModalLootPopup");
    }

    public static void Hide()
    {
        if (ActiveInstance == null)
            return;

        ActiveInstance.Dismiss();
    }

    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;
        // Copies the handler into the instance so that a later Show, which overwrites the static,
        // does not change what this popup runs on dismissal.
        _pressHandler = CachedPressHandler;

        Name.SetText(CachedDescription);

        // The type chooses which DisplayUtils icon setter interprets CachedId.
        switch (CachedType)
        {
            case PopupTypes.BattleBoost:
                DisplayUtils.SetBattleBoostIcon(CachedId, Icon, false, false);
                break;
            case PopupTypes.Item:
                DisplayUtils.SetItemIcon(CachedId, Icon, false, false);
                break;
            case PopupTypes.Reward:
                DisplayUtils.SetRewardIcon(CachedId, Icon, false, false);
                break;
        }
        
        // The dimmer at half alpha and the tap-to-continue prompt appear only when requested.
        DisplayUtils.SetAlpha(Dimmer, CachedShowDimmer ? 0.5f : 0f);
        TapToContinue.SetActive(CachedShowDimmer);

        Title.SetText(CachedTitle);
        // The offset is added to the container's current position; an offset of (0, 100, 0) raises
        // it by 100 units.
        Container.transform.localPosition = Container.transform.localPosition + CachedOffset;

        // Everything starts invisible; the title fades in over 0.2 s and the name and icon over
        // 0.3 s.
        Title.alpha = 0f;
        Name.alpha = 0f;
        DisplayUtils.SetAlpha(Icon, 0f);
        
        LeanTween.alpha(Title.gameObject, 1f, 0.2f).setEase(LeanTweenType.easeOutExpo);
        LeanTween.alpha(Name.gameObject, 1f, 0.3f).setEase(LeanTweenType.easeOutExpo);
        LeanTween.alpha(Icon.gameObject, 1f, 0.3f).setEase(LeanTweenType.easeOutExpo);

        // Places the particle at the same offset in the container's parent.
        DisplayUtils.LoadUIParticle("Chest_Drop_Crafting", Container.transform.parent, new Vector2(CachedOffset.x, CachedOffset.y));
    }

    /// <summary>
    /// The press handler runs before Close, while this popup is still the ActiveInstance.
    /// </summary>
    public void OnDismissCompleted(object obj)
    {
        if (_pressHandler != null)
            _pressHandler();
        Close();
    }

    public void Dismiss()
    {
        // The flag makes repeated taps or Hide calls fade out and run the handler only once.
        if (_dismissed)
            return;
        _dismissed = true;

        // Forces full opacity so the fade-out always starts from visible, even if dismissal comes
        // during the fade-in.
        Title.alpha = 1f;
        Name.alpha = 1f;
        DisplayUtils.SetAlpha(Icon, 1f);
        
        LeanTween.alpha(Title.gameObject, 0f, 0.2f).setEase(LeanTweenType.easeOutExpo);
        LeanTween.alpha(Name.gameObject, 0f, 0.2f).setEase(LeanTweenType.easeOutExpo);
        LeanTween.alpha(Icon.gameObject, 0f, 0.2f).setEase(LeanTweenType.easeOutExpo);

        // The 0.2 s delay matches the fade-out, so OnDismissCompleted runs once the text and icon
        // are hidden.
        AlertManager.RegisterEvent(0.2f, OnDismissCompleted);
    }
}

/*
 * Drives the alliance selection screen. A static Show gate checks registration and alliance
 * access, then opens a single instance. That instance's Awake subscribes to server alliance events
 * and opens either the create or the join panel. The join path requests the alliance list, caches
 * it and rebuilds a grid of cloned list items, narrowing it to the one pending request when the
 * account has one. The create path checks gems, builds a NewAllianceModel with a random flag,
 * prompts for a name, lets the player swap and recolor the three flag layers, then deducts gems
 * and submits, with server replies coming back through the subscribed handlers.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AllianceSelectionMenu : UI_Menu
{
    #region Inspector Fields

    public GameObject Background;
    public GameObject Content;

    public GameObject Panel_Base_Create;

    public GameObject Panel_Base_Join;
    /// <summary>
    /// Overlay shown while an alliance list request is in flight; OnAllianceListReceived turns it
    /// off again.
    /// </summary>
    public GameObject Panel_Base_Join_Loading;

    public GameObject Panel_Base_Design;
    public GameObject Panel_Base_Design_Flag_Base;
    public GameObject Panel_Base_Design_Flag_Design;
    public GameObject Panel_Base_Design_Flag_Logo;

    public LocalizedText Label_Base_Create_CreationCost;

    public LocalizedText Label_Base_Design_DesignFlag_Layer;
    public LocalizedText Label_Base_Design_DesignFlag_Color;
    public RawImage Sprite_Base_Design_DesignFlag_PrimaryGraphic;
    public RawImage Sprite_Base_Design_DesignFlag_SecondaryGraphic;
    public RawImage Sprite_Base_Design_DesignFlag_TertiaryGraphic;
    public Image Sprite_Base_Design_DesignFlag_ColorSelection;
    public Slider Slider_Base_Design_DesignFlag_ColorSlider;

    public LocalizedText Panel_Base_JoinInfo;
    public GameObject Panel_Base_NoRequestContainer;

    public GameObject AllianceGrid;
    public GameObject AllianceTemplate;

    public InputField AllianceSearchFilter;
    #endregion

    #region Private Fields

    /// <summary>
    /// Set to true only as the last step of Awake; most UI responders return early while it is
    /// false, so taps arriving before setup are ignored.
    /// </summary>
    private bool isReady = false;

    /// <summary>
    /// Last non-empty alliance list from the server. An empty reply never replaces it, so a
    /// previous list stays in place when a search finds nothing.
    /// </summary>
    private List<AllianceListData> cachedAlliances = new List<AllianceListData>();

    /// <summary>
    /// Alliance being built by the create flow. It is null until CreateAlliance runs, and the
    /// design and submit steps all read and write this one instance.
    /// </summary>
    private NewAllianceModel NewAllianceData;
    /// <summary>
    /// Which flag layer (base, design or logo) the editor's slider, prev/next buttons and label
    /// texts currently act on.
    /// </summary>
    private AllianceFlagIconTypes CurrentFlagSelectionType;
    private GameObject cachedSelectedFlagIconButton;
    #endregion

    #region Static Fields

    /// <summary>
    /// Set in Awake; Show and Hide use it to tell whether a menu is already open.
    /// </summary>
    public static AllianceSelectionMenu ActiveInstance;

    /// <summary>
    /// Carries the caller's panel choice from the static Show to the new instance's Awake.
    /// </summary>
    private static bool _defaultToCreate;
    #endregion

    #region Static Functions

    public static void Show()
    {
        Show(false);
    }

    /// <summary>
    /// Gates are checked in order: unregistered players get a register prompt, accounts without
    /// alliance access get an alert, and a second call while an instance exists does nothing.
    /// </summary>
    public static void Show(bool defaultToCreate)
    {
        if (!AuthManager.IsRegistered)
        {
            var registerOptions = new Dictionary<string, System.Action>();
            // Dictionary keys are button labels. The first runs the registration flow and the
            // second has a null action, so it only dismisses the alert.
            registerOptions.Add(Localization.GetString(138), OnRegisterNowPressed);
            registerOptions.Add(Localization.GetString(139), null);

            ModalAlert.ShowAlert(Localization.GetString(140),
                   Localization.GetString(141),
                   registerOptions);
            return;
        }
        else if (!Account.AlliancesAccessible)
        {
            ModalAlert.ShowAlert(Localization.GetString(142),
                   Localization.GetString(143));
            return;
        }

        if (ActiveInstance != null)
        {
            return;
        }
        
        // Stored before Display so that Awake, which reads it, opens the requested panel.
        _defaultToCreate = defaultToCreate;
        Display("AllianceSelectionMenu", false);
    }

    private static void OnRegisterNowPressed()
    {
        // The menu's own Show is handed over as the callback, so the same registration and access
        // checks run again when it fires.
        ModalRegisterAccount.Show(Show, null);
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

    #region Private Functions
    /// <summary>
    /// Subscribes to seven static GameOperations events. OnDestroy removes exactly the same set;
    /// otherwise the static events would keep invoking handlers on a destroyed menu.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;
        // The template stays hidden; CreateAllianceListNode clones it and activates each copy.
        AllianceTemplate.SetActive(false);
        GameOperations.OnAllianceListReceived += OnAllianceListReceived;
        GameOperations.OnAllianceCreated += OnAllianceCreated;
        GameOperations.OnAllianceNameAlreadyTaken += OnAllianceNameAlreadyTaken;
        GameOperations.OnAllianceMembershipRequestAccepted += OnAllianceMembershipRequestAccepted;
        GameOperations.OnAllianceMembershipRequestRejected += OnAllianceMembershipRequestRejected;
        GameOperations.OnAllianceMembershipRequestSent += OnAllianceMembershipRequestSent;
        GameOperations.OnAllianceMembershipRequestCanceled += OnAllianceMembershipRequestCanceled;

        // Only one of the two panels opens at start, chosen by the flag Show stored.
        if (_defaultToCreate)
        {
            ShowCreatePanel();
        }
        else { ShowJoinPanel(); }

        isReady = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameOperations.OnAllianceListReceived -= OnAllianceListReceived;
        GameOperations.OnAllianceCreated -= OnAllianceCreated;
        GameOperations.OnAllianceNameAlreadyTaken -= OnAllianceNameAlreadyTaken;
        GameOperations.OnAllianceMembershipRequestAccepted -= OnAllianceMembershipRequestAccepted;
        GameOperations.OnAllianceMembershipRequestRejected -= OnAllianceMembershipRequestRejected;
        GameOperations.OnAllianceMembershipRequestSent -= OnAllianceMembershipRequestSent;
        GameOperations.OnAllianceMembershipRequestCanceled -= OnAllianceMembershipRequestCanceled;
    }

    private void ShowCreatePanel()
    {
        Panel_Base_Create.SetActive(true);
        Panel_Base_Join.SetActive(false);
        Panel_Base_Design.SetActive(false);
        
        // The shown price is the base CreationCost after the sale-type adjustment, the same figure
        // CreateAlliance and SubmitAllianceToServer compare with the gem balance.
        Label_Base_Create_CreationCost.SetText("{0}", 0, GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.ALLIANCE_CREATION_COST, AllianceData.CreationCost));
    }

    private void ShowJoinPanel()
    {
        Panel_Base_Create.SetActive(false);
        Panel_Base_Join.SetActive(true);
        Panel_Base_Design.SetActive(false);

        // The "no request" container is visible only when no alliance request is pending (id of 0
        // or below).
        Panel_Base_NoRequestContainer.SetActive(Account.account.PendingAllianceId <= 0);

        // An empty cache triggers a server request with the current search text and shows the
        // loading overlay. Otherwise the grid is rebuilt from the cache without a round trip.
        // Because empty replies are not cached, an empty result is requested again on each visit.
        if (cachedAlliances.Count == 0)
        {
            GameOperations.RequestAllianceList(AllianceSearchFilter.text);
            Panel_Base_Join_Loading.SetActive(true);
        }
        else
        {
            RebuildAllianceList();
            Panel_Base_Join_Loading.SetActive(false);
        }

        // Runs every time the join panel opens until the tutorial is marked complete, which
        // happens only in Tutorial_FirstTime_2 after the dialogue ends.
        if (!Account.ContextualTutorialHasCompleted(ContextualTutorials.AllianceSelect_FirstTime))
        {
            Tutorial_FirstTime();
        }
    }

    private void ShowDesignPanel()
    {
        Panel_Base_Create.SetActive(false);
        Panel_Base_Join.SetActive(false);
        Panel_Base_Design.SetActive(true);
    }

    /// <summary>
    /// Redraws all three flag layers from NewAllianceData, then opens the sub-panel for the layer
    /// in CurrentFlagSelectionType.
    /// </summary>
    private void ShowDesignPanel_DesignFlag()
    {
        ShowDesignPanel();
        DisplayUtils.SetAllianceFlag(NewAllianceData.Flag, Sprite_Base_Design_DesignFlag_PrimaryGraphic, Sprite_Base_Design_DesignFlag_SecondaryGraphic, Sprite_Base_Design_DesignFlag_TertiaryGraphic);
        UpdateFlagForGraphicEditor();

        switch (CurrentFlagSelectionType)
        {
            case AllianceFlagIconTypes.Primary:
                ShowDesignPanel_DesignFlag_Base();
                break;
            case AllianceFlagIconTypes.Secondary:
                ShowDesignPanel_DesignFlag_Design();
                break;
            case AllianceFlagIconTypes.Tertiary:
                ShowDesignPanel_DesignFlag_Logo();
                break;
            default:
                Debug.LogError(string.Format("Unknown Flag Selection Type [{0}]", CurrentFlagSelectionType));
                break;
        }
    }

    private void ShowDesignPanel_DesignFlag_Base()
    {
        // Builds the color from the first three tint entries, so each tint array needs at least
        // three elements. The slider is set through ConvertColorToRatio so its position matches
        // the stored tint.
        var tintColor = new Color(NewAllianceData.Flag.PrimaryTint[0], NewAllianceData.Flag.PrimaryTint[1], NewAllianceData.Flag.PrimaryTint[2]);
        Sprite_Base_Design_DesignFlag_ColorSelection.color = tintColor;
        Slider_Base_Design_DesignFlag_ColorSlider.value = DisplayUtils.ConvertColorToRatio(tintColor);

        Panel_Base_Design_Flag_Base.SetActive(true);
        Panel_Base_Design_Flag_Design.SetActive(false);
        Panel_Base_Design_Flag_Logo.SetActive(false);
        Label_Base_Design_DesignFlag_Layer.SetText(144);
        Label_Base_Design_DesignFlag_Color.SetText(145);
    }

    private void ShowDesignPanel_DesignFlag_Design()
    {
        var tintColor = new Color(NewAllianceData.Flag.SecondaryTint[0], NewAllianceData.Flag.SecondaryTint[1], NewAllianceData.Flag.SecondaryTint[2]);
        Sprite_Base_Design_DesignFlag_ColorSelection.color = tintColor;
        Slider_Base_Design_DesignFlag_ColorSlider.value = DisplayUtils.ConvertColorToRatio(tintColor);

        Panel_Base_Design_Flag_Base.SetActive(false);
        Panel_Base_Design_Flag_Design.SetActive(true);
        Panel_Base_Design_Flag_Logo.SetActive(false);
        Label_Base_Design_DesignFlag_Layer.SetText(124);
        Label_Base_Design_DesignFlag_Color.SetText(116);
    }

    private void ShowDesignPanel_DesignFlag_Logo()
    {
        var tintColor = new Color(NewAllianceData.Flag.TertiaryTint[0], NewAllianceData.Flag.TertiaryTint[1], NewAllianceData.Flag.TertiaryTint[2]);
        Sprite_Base_Design_DesignFlag_ColorSelection.color = tintColor;
        Slider_Base_Design_DesignFlag_ColorSlider.value = DisplayUtils.ConvertColorToRatio(tintColor);

        Panel_Base_Design_Flag_Base.SetActive(false);
        Panel_Base_Design_Flag_Design.SetActive(false);
        Panel_Base_Design_Flag_Logo.SetActive(true);
        Label_Base_Design_DesignFlag_Layer.SetText(148);
        Label_Base_Design_DesignFlag_Color.SetText(149);
    }

    /// <summary>
    /// Clears the grid and repopulates it from a copy of the cache sorted by member count
    /// ascending; the cache order itself is left unchanged. For member counts 12, 3 and 7, the
    /// entries appear as 3, 7, 12.
    /// </summary>
    public void RebuildAllianceList()
    {
        DestroyImmediateChildren(AllianceGrid, false);

        var sortedAlliances = cachedAlliances.ToList();
        sortedAlliances.Sort((x,y) => x.MemberCount.CompareTo(y.MemberCount));
        // With a pending request, only the matching alliance is shown and the join info text
        // changes. If that alliance is not in the cache, the grid stays empty and the text is left
        // as it was.
        if (Account.account.PendingAllianceId > 0)
        {
            Panel_Base_NoRequestContainer.SetActive(false);
            foreach (var alliance in sortedAlliances)
            {
                if (alliance == null)
                {
                    continue;
                }

                if (alliance.AllianceId != Account.account.PendingAllianceId)
                {
                    continue;
                }

                CreateAllianceListNode(alliance);
                Panel_Base_JoinInfo.SetText(150);
                break;
            }
        }
        else
        {
            Panel_Base_NoRequestContainer.SetActive(true);
            Panel_Base_JoinInfo.SetText(128);
            foreach (var alliance in sortedAlliances)
            {
                if (alliance == null)
                {
                    continue;
                }

                CreateAllianceListNode(alliance);
            }
        }
    }

    /// <summary>
    /// Clones the hidden template under the template's own parent, copying its local position and
    /// scale, and fills the clone from the list data through its AllianceSelectionMenu_ListItem
    /// component.
    /// </summary>
    private Transform CreateAllianceListNode(AllianceListData alliance)
    {
        var allianceEntry = Instantiate(AllianceTemplate);
        allianceEntry.SetActive(true);

        var entryTrans = allianceEntry.transform;
        var templateTrans = AllianceTemplate.transform;

        entryTrans.SetParent(templateTrans.parent);
        entryTrans.localPosition = templateTrans.localPosition;
        entryTrans.localScale = templateTrans.localScale;

        allianceEntry.SetId(alliance.AllianceId);
        allianceEntry.GetComponent<AllianceSelectionMenu_ListItem>().Set(alliance);
        return entryTrans;
    }

    private void UpdateFlagForGraphicEditor()
    {
        DisplayUtils.SetAllianceFlag(NewAllianceData.Flag, Sprite_Base_Design_DesignFlag_PrimaryGraphic, Sprite_Base_Design_DesignFlag_SecondaryGraphic, Sprite_Base_Design_DesignFlag_TertiaryGraphic);
    }

    /// <summary>
    /// Returns the live tint array of the selected layer rather than a copy, so writing into it
    /// changes the flag directly. If the selection type matches no case, it falls back to opaque
    /// white.
    /// </summary>
    private float[] GetSelectedFlagGraphicTintReference()
    {
        float[] result = new float[] { 1f, 1f, 1f, 1f };
        switch (CurrentFlagSelectionType)
        {
            case AllianceFlagIconTypes.Primary:
                result = NewAllianceData.Flag.PrimaryTint;
                break;
            case AllianceFlagIconTypes.Secondary:
                result = NewAllianceData.Flag.SecondaryTint;
                break;
            case AllianceFlagIconTypes.Tertiary:
                result = NewAllianceData.Flag.TertiaryTint;
                break;
        }

        return result;
    }

    /// <summary>
    /// Returns 0 when the selection type matches none of the three cases.
    /// </summary>
    private int GetSelectedFlagGraphicId()
    {
        var result = 0;
        switch (CurrentFlagSelectionType)
        {
            case AllianceFlagIconTypes.Primary:
                result = NewAllianceData.Flag.PrimaryId;
                break;
            case AllianceFlagIconTypes.Secondary:
                result = NewAllianceData.Flag.SecondaryId;
                break;
            case AllianceFlagIconTypes.Tertiary:
                result = NewAllianceData.Flag.TertiaryId;
                break;
        }

        return result;
    }

    private void SetSelectedFlagGraphicId(int id)
    {
        switch (CurrentFlagSelectionType)
        {
            case AllianceFlagIconTypes.Primary:
                NewAllianceData.Flag.PrimaryId = id;
                break;
            case AllianceFlagIconTypes.Secondary:
                NewAllianceData.Flag.SecondaryId = id;
                break;
            case AllianceFlagIconTypes.Tertiary:
                NewAllianceData.Flag.TertiaryId = id;
                break;
        }
    }

    /// <summary>
    /// Converts the slider ratio into a color, previews it, then replaces the selected layer's tint
    /// with a new array whose alpha is always 1.
    /// </summary>
    private void SetSelectedFlagGraphicTintValue(float value)
    {
        var color = DisplayUtils.ConvertRatioToColor(value);
        Sprite_Base_Design_DesignFlag_ColorSelection.color = color;

        switch (CurrentFlagSelectionType)
        {
            case AllianceFlagIconTypes.Primary:
                NewAllianceData.Flag.PrimaryTint = new float[] { color.r, color.g, color.b, 1f };
                break;
            case AllianceFlagIconTypes.Secondary:
                NewAllianceData.Flag.SecondaryTint = new float[] { color.r, color.g, color.b, 1f };
                break;
            case AllianceFlagIconTypes.Tertiary:
                NewAllianceData.Flag.TertiaryTint = new float[] { color.r, color.g, color.b, 1f };
                break;
        }
    }

    /// <summary>
    /// Steps forward through the icon ids of the selected layer type, in GameMetadata order, and
    /// wraps around. For ids [3, 7, 9]: current 7 gives 9, and current 9 wraps to 3. If the current
    /// id is not in the list, the result is the first id. The list must hold at least one id for
    /// the initial index to exist.
    /// </summary>
    private void SwapToNextGraphic()
    {
        var validIconIds = GameMetadata.AllianceFlagIcons.Values.Cast<AllianceFlagIcon>().Where(i => i.Type == CurrentFlagSelectionType).Select(i => i.Id).ToList();
        var currentGraphicId = GetSelectedFlagGraphicId();
        var resultId = validIconIds[0];
        for (var i = 0; i < validIconIds.Count; i++)
        {
            if (validIconIds[i] != currentGraphicId) { continue; }
            if (i + 1 < validIconIds.Count)
            {
                resultId = validIconIds[i + 1];
            }
            break;
        }
        SetSelectedFlagGraphicId(resultId);
        UpdateFlagForGraphicEditor();
    }

    /// <summary>
    /// Mirror of SwapToNextGraphic. For ids [3, 7, 9]: current 7 gives 3, and current 3 wraps to 9.
    /// An id not in the list falls back to the last entry.
    /// </summary>
    private void SwapToPreviousGraphic()
    {
        var validIconIds = GameMetadata.AllianceFlagIcons.Values.Cast<AllianceFlagIcon>().Where(i => i.Type == CurrentFlagSelectionType).Select(i => i.Id).ToList();
        var currentGraphicId = GetSelectedFlagGraphicId();
        var resultId = validIconIds[validIconIds.Count - 1];
        for (var i = 0; i < validIconIds.Count; i++)
        {
            if (validIconIds[i] != currentGraphicId) { continue; }
            if (i - 1 >= 0)
            {
                resultId = validIconIds[i - 1];
            }
            break;
        }
        SetSelectedFlagGraphicId(resultId);
        UpdateFlagForGraphicEditor();
    }

    /// <summary>
    /// The gem check happens before any state is built, so a short balance opens the gem offer and
    /// leaves NewAllianceData untouched. On success, a fresh model with a random flag replaces any
    /// earlier draft before the name prompt appears.
    /// </summary>
    private void CreateAlliance()
    {
        var creationCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.ALLIANCE_CREATION_COST, AllianceData.CreationCost);
        if (Account.account.Gems < creationCost)
        {
            ModalGemOffer.Show(creationCost);
            return;
        }

        NewAllianceData = new NewAllianceModel();
        NewAllianceData.Flag = new AllianceFlagData();

        RandomizeFlagData();

        ReadyToNameAlliance();
    }

    private void AllianceNameSubmitted(string name)
    {
        // Accepted names are 3 to 14 characters inclusive: "Ab" is rejected, "Wolves" passes, and
        // a 15-character name is rejected. Every rejection alert reopens the name prompt when
        // dismissed.
        if (name.Length < 3)
        {
            ModalAlert.ShowAlert(
                Localization.GetString(152),
                Localization.GetString(153),
                ReadyToNameAlliance);
            return;
        }
        else if (name.Length > 14)
        {
            ModalAlert.ShowAlert(
                Localization.GetString(152),
                Localization.GetString(154),
                ReadyToNameAlliance);
            return;
        }

        // Any change made by the censor, even a single character, counts as a rejection; the name
        // is not replaced with the censored text.
        var cleanResult = DisplayUtils.CensorDisplayName(name);
        if (cleanResult != name)
        {
            ModalAlert.ShowAlert(
                Localization.GetString(152),
                Localization.GetString(155),
                ReadyToNameAlliance);
            return;
        }

        NewAllianceData.Name = name;
        // The name is stored together with the current language before moving on to flag design.
        NewAllianceData.NameLanguageId = Localization.CurrentLanguage;
        ShowDesignPanel_DesignFlag();
    }

    private void ReadyToNameAlliance()
    {
        var options = new Dictionary<string, System.Action<string>>();
        options.Add(Localization.GetString(156), AllianceNameSubmitted);
        // The cancel button has a null action, so cancelling simply leaves the create flow.
        options.Add(Localization.GetString(Localization.CommonStrings.Cancel), null);
        
        TextInputDialogue.ShowTextInputDialogue(
            Localization.GetString(158),
            Localization.GetString(159),
            options);
    }

    /// <summary>
    /// Picks one random icon id per layer from the GameMetadata icons of that type and a random
    /// color along the ratio scale for each tint, with alpha fixed at 1. Each of the three pools
    /// must be non-empty.
    /// </summary>
    private void RandomizeFlagData()
    {
        var primaryPool = GameMetadata.AllianceFlagIcons.Values.Cast<AllianceFlagIcon>().Where(i => i.Type == AllianceFlagIconTypes.Primary).Select(i => i.Id).ToList();
        var secondaryPool = GameMetadata.AllianceFlagIcons.Values.Cast<AllianceFlagIcon>().Where(i => i.Type == AllianceFlagIconTypes.Secondary).Select(i => i.Id).ToList();
        var tertairyPool = GameMetadata.AllianceFlagIcons.Values.Cast<AllianceFlagIcon>().Where(i => i.Type == AllianceFlagIconTypes.Tertiary).Select(i => i.Id).ToList();
        NewAllianceData.Flag.PrimaryId = primaryPool[MathUtils.GetRandomInt(0, primaryPool.Count)];
        NewAllianceData.Flag.SecondaryId = secondaryPool[MathUtils.GetRandomInt(0, secondaryPool.Count)];
        NewAllianceData.Flag.TertiaryId = tertairyPool[MathUtils.GetRandomInt(0, tertairyPool.Count)];

        var primaryColor = DisplayUtils.ConvertRatioToColor(MathUtils.GetRandomFloat(0f, 1f));
        var secondaryColor = DisplayUtils.ConvertRatioToColor(MathUtils.GetRandomFloat(0f, 1f));
        var tertairyColor = DisplayUtils.ConvertRatioToColor(MathUtils.GetRandomFloat(0f, 1f));
        NewAllianceData.Flag.PrimaryTint = new float[] { primaryColor.r, primaryColor.g, primaryColor.b, 1f };
        NewAllianceData.Flag.SecondaryTint = new float[] { secondaryColor.r, secondaryColor.g, secondaryColor.b, 1f };
        NewAllianceData.Flag.TertiaryTint = new float[] { tertairyColor.r, tertairyColor.g, tertairyColor.b, 1f };
    }

    /// <summary>
    /// Checks the balance again, because it can change between CreateAlliance and this tap. The gem
    /// cost is subtracted from the local account before the request goes out, and the wait screen
    /// stays up until OnAllianceCreated or OnAllianceNameAlreadyTaken hides it.
    /// </summary>
    private void SubmitAllianceToServer()
    {
        var creationCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.ALLIANCE_CREATION_COST, AllianceData.CreationCost);
        if (Account.account.Gems < creationCost)
        {
            ModalGemOffer.Show(creationCost);
            return;
        }

        ModalWaitScreen.Show(Localization.GetString(160));
        Account.account.Gems -= creationCost;
        GameOperations.RequestCreateAlliance(NewAllianceData);
    }

    private void ReadyToEnterAlliance()
    {
        AllianceMenu.Show(false);
    }
    #endregion

    #region Event Handlers
    private void OnAllianceListReceived(List<AllianceListData> alliances)
    {
        Panel_Base_Join_Loading.SetActive(false);
        // An empty reply only hides the loading overlay and shows an alert. Both the cache and the
        // grid keep their previous contents.
        if (alliances.Count == 0)
        {
            ModalAlert.ShowAlert(
                Localization.GetString(161),
                Localization.GetString(162));
            return;
        }

        cachedAlliances = alliances;
        RebuildAllianceList();
    }

    private void OnAllianceCreated()
    {
        ModalWaitScreen.Hide();
        ModalAlert.ShowAlert(
            Localization.GetString(163),
            Localization.GetString(164),
            Localization.GetString(165),
            ReadyToEnterAlliance);
    }

    /// <summary>
    /// Hides the wait screen and returns the player to the name prompt. The flag design in
    /// NewAllianceData is kept for the next attempt.
    /// </summary>
    private void OnAllianceNameAlreadyTaken()
    {
        ModalWaitScreen.Hide();
        ModalAlert.ShowAlert(
            Localization.GetString(166),
            Localization.GetString(167),
            Localization.GetString(165),
            ReadyToNameAlliance);
    }

    private void OnAllianceMembershipRequestAccepted(AllianceMembershipAcceptanceModel model)
    {
        // The event carries an account id; only an acceptance for the local account switches to
        // the alliance menu.
        if (model.AccountId == Account.AccountID)
        {
            AllianceMenu.Show(false);
        }
    }

    private void OnAllianceMembershipRequestRejected(int accountId)
    {
        if (accountId == Account.AccountID)
        {
            RebuildAllianceList();
        }
    }

    /// <summary>
    /// Rebuilds from the cache. RebuildAllianceList reads PendingAllianceId afresh, so the grid
    /// switches between the single pending entry and the full list.
    /// </summary>
    private void OnAllianceMembershipRequestSent()
    {
        RebuildAllianceList();
    }

    private void OnAllianceMembershipRequestCanceled()
    {
        RebuildAllianceList();
    }
    #endregion

    #region UI Responders
    /// <summary>
    /// Unlike the other responders, this one does not check isReady; it writes the slider value
    /// into the selected layer's tint and redraws the flag.
    /// </summary>
    public void OnDesignColorChange()
    {
        SetSelectedFlagGraphicTintValue(Slider_Base_Design_DesignFlag_ColorSlider.value);
        UpdateFlagForGraphicEditor();
    }

    public void OnCloseTapped()
    {
        if (!isReady) { return; }
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        Close();
    }

    public void OnShowCreateTapped()
    {
        if (!isReady) { return; }
        // Creating an alliance is blocked while a membership request is pending.
        if (Account.account.PendingAllianceId > 0)
        {
            ModalAlert.ShowAlert(
                Localization.GetString(5419),
                Localization.GetString(5420));
            return;
        }
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        ShowCreatePanel();
    }

    public void OnShowJoinTapped()
    {
        if (!isReady) { return; }
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        ShowJoinPanel();
    }

    public void OnSubmitFilterTapped()
    {
        if (!isReady) { return; }
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        // Shows the loading overlay until the reply reaches OnAllianceListReceived.
        Panel_Base_Join_Loading.SetActive(true);
        GameOperations.RequestAllianceList(AllianceSearchFilter.text);
    }

    public void OnCreateAllianceTapped()
    {
        if (!isReady) { return; }
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        CreateAlliance();
    }

    public void OnSubmitAllianceTapped()
    {
        if (!isReady) { return; }
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        SubmitAllianceToServer();
    }

    public void OnRandomizeFlagTapped()
    {
        if (!isReady) { return; }
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        // Redraws the design panel after randomizing so that the slider and color swatch match the
        // new tints.
        RandomizeFlagData();
        ShowDesignPanel_DesignFlag();
    }

    public void OnEditFlagPrimaryTapped()
    {
        if (!isReady) { return; }
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        // Changing the layer selection re-runs ShowDesignPanel_DesignFlag, which reloads the
        // slider and labels for that layer.
        CurrentFlagSelectionType = AllianceFlagIconTypes.Primary;
        ShowDesignPanel_DesignFlag();
    }

    public void OnEditFlagSecondaryTapped()
    {
        if (!isReady) { return; }
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        CurrentFlagSelectionType = AllianceFlagIconTypes.Secondary;
        ShowDesignPanel_DesignFlag();
    }

    public void OnEditFlagTertiaryTapped()
    {
        if (!isReady) { return; }
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        CurrentFlagSelectionType = AllianceFlagIconTypes.Tertiary;
        ShowDesignPanel_DesignFlag();
    }

    public void OnNextGraphicTapped()
    {
        if (!isReady) { return; }
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        SwapToNextGraphic();
    }

    public void OnPreviousGraphicTapped()
    {
        if (!isReady) { return; }
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        SwapToPreviousGraphic();
    }
    #endregion

    #region Tutorial Flows
    /// <summary>
    /// Plays the first-time dialogue. The completion callback Tutorial_FirstTime_2 records the
    /// tutorial as done only after the dialogue finishes.
    /// </summary>
    private void Tutorial_FirstTime()
    {
        ModalCharacterDialogue.Show(
            new CharacterDialogue[]
            {
                new CharacterDialogue(
                    DialogueCharacters.Priestess,
                    new string[]
                    {
                        Localization.GetString(168),
                        Localization.GetString(169),
                        Localization.GetString(170),
                        Localization.GetString(171),
                        Localization.GetString(172)
                    },
                    Alignment.RIGHT)
            },
            Tutorial_FirstTime_2,
            true);
    }

    private void Tutorial_FirstTime_2()
    {
        Account.ContextualTutorialCompleted(ContextualTutorials.AllianceSelect_FirstTime);
    }

    private void Tutorial_AllianceCreated()
    {
    }
    #endregion
}

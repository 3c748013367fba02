/*
 * Runs the workshop screen, where the player's items are listed, one is shown as a rotating 3D
 * model with its details, and item crates can be previewed and bought. RebuildWorkshop rebuilds
 * the sorted item grid and picks what to show. SetActiveItem fills the detail panel and chooses
 * which coroutine brings the model in. The crate handlers swap in a crate model with a random
 * preview of possible contents. Upgrade and purchase requests go out through Account, and the
 * replies come back through GameOperations events that set one-shot flags and reselect the item,
 * so the matching animation plays. The readyToLoad field blocks taps while a transition runs; the
 * animation coroutines close it at their start and reopen it when done.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only one menu is reachable at a time through ActiveInstance: Awake registers it and OnDestroy
/// clears it.
/// </summary>
public class WorkshopMenu : UI_Menu
{
    /// <summary>
    /// Transform to store all PotentialItemNode instances
    /// </summary>
    public GameObject PotentialItemsGrid;
    /// <summary>
    /// Source for all PotentialItemNode objects
    /// </summary>
    public GameObject PotentialItemTemplate;
    /// <summary>
    /// Transform to store all ItemNode instances
    /// </summary>
    public GameObject ItemsGrid;
    /// <summary>
    /// Source for all ItemNode objects
    /// </summary>
    public GameObject ItemTemplate;
    /// <summary>
    /// Source for the upgraded item
    /// </summary>
    public GameObject UpgradeGrid;
    /// <summary>
    /// Source for the chain graphic
    /// </summary>
    public GameObject ChainTemplateSmall;
    /// <summary>
    /// Source for the chain graphic
    /// </summary>
    public GameObject ChainTemplateLarge;
    /// <summary>
    /// Button for Standard Item Crates
    /// </summary>
    public GameObject StandardCrateButton;
    /// <summary>
    /// Button for Premium Item Crates
    /// </summary>
    public GameObject PremiumCrateButton;
    /// <summary>
    /// Icon visible when opening a standard crate
    /// </summary>
    public GameObject StandardCrateIcons;
    /// <summary>
    /// Icon visible when opening a premium crate
    /// </summary>
    public GameObject PremiumCrateIcons;
    /// <summary>
    /// The upgrade button
    /// </summary>
    public GameObject UpgradeButton;
    /// <summary>
    /// The recycle button
    /// </summary>
    public GameObject RecycleButton;
    /// <summary>
    /// The crate opening button
    /// </summary>
    public GameObject OpenButton;
    /// <summary>
    /// Sale tag applied to store buttons
    /// </summary>
    public GameObject SaleTag;
    /// <summary>
    /// Panel used for setting up crates
    /// </summary>
    public GameObject CratePanel;
    /// <summary>
    /// Panel used for item selection and details
    /// </summary>
    public GameObject SelectionPanel;
    /// <summary>
    /// Scroll View for all recycle cards
    /// </summary>
    public ScrollRect ItemScrollPanel;
    /// <summary>
    /// Button to display standard item crates
    /// </summary>
    public GameObject StandardCratesButton;
    /// <summary>
    /// Button to display premium item crates
    /// </summary>
    public GameObject PremiumCratesButton;
    /// <summary>
    /// Transform for owned standard crates
    /// </summary>
    public GameObject StandardCratesOwnedContainer;
    /// <summary>
    /// Transform for owned premium crates
    /// </summary>
    public GameObject PremiumCratesOwnedContainer;
    /// <summary>
    /// Transform for the crate cost container
    /// </summary>
    public GameObject CrateCostContainer;
    /// <summary>
    /// Anchor for the buttons in the Crate Panel
    /// </summary>
    public GameObject Anchor_CrateButtons;
    /// <summary>
    /// Temporary anchor for buttons that need to be removed
    /// </summary>
    public GameObject Anchor_Temp;
    /// <summary>
    /// Item node hidden until the crate opening sequence completes
    /// </summary>
    public GameObject SelectedNode;
    /// <summary>
    /// Container for the raw image
    /// </summary>
    public RawImage activeModelContainer;
    /// <summary>
    /// Icon for the item type
    /// </summary>
    public Image TypeIcon;
    /// <summary>
    /// Background image for the selected item panel
    /// </summary>
    public Image SelectedPanelBG;
    /// <summary>
    /// Border image for the selected item panel
    /// </summary>
    public Image SelectedPanelBorder;
    /// <summary>
    /// Text field for the crate cost
    /// </summary>
    public LocalizedText CrateCost;
    /// <summary>
    /// Text field for the crate title
    /// </summary>
    public LocalizedText CrateTitle;
    /// <summary>
    /// Text field for the item name
    /// </summary>
    public LocalizedText Name;
    /// <summary>
    /// Text field for the item rarity
    /// </summary>
    public LocalizedText Rarity;
    /// <summary>
    /// Text field for the item quality
    /// </summary>
    public LocalizedText Quality;
    /// <summary>
    /// Text field for the item flavor text
    /// </summary>
    public LocalizedText FlavorText;
    /// <summary>
    /// Text field for the item keyword
    /// </summary>
    public LocalizedText Keyword;
    /// <summary>
    /// Text field for the item description
    /// </summary>
    public LocalizedText Description;
    /// <summary>
    /// Text field for the item change on upgrade
    /// </summary>
    public LocalizedText BaseInfo_1;
    /// <summary>
    /// Text field for the item change on recycle
    /// </summary>
    public LocalizedText BaseInfo_2;
    /// <summary>
    /// Text field for the item sale value
    /// </summary>
    public LocalizedText SellValue;
    /// <summary>
    /// Text field for the item upgrade cost
    /// </summary>
    public LocalizedText UpgradeCost;
    /// <summary>
    /// Text field for the up graded item change on upgrade
    /// </summary>
    public LocalizedText BonusText;
    /// <summary>
    /// Text field for item level changes
    /// </summary>
    public LocalizedText LevelUpText;
    /// <summary>
    /// Text field for standard item crates owned
    /// </summary>
    public LocalizedText StandardCratesOwned;
    /// <summary>
    /// Text field for premium item crates owned
    /// </summary>
    public LocalizedText PremiumCratesOwned;
    /// <summary>
    /// Item rotator applied to each new model after initial load
    /// </summary>
    public Rotator ItemRotator;

    /// <summary>
    /// Show and Hide read this to tell whether the menu is already open.
    /// </summary>
    public static WorkshopMenu ActiveInstance;

    /// <summary>
    /// When true, the next SetActiveItem that finds the item's node schedules a scroll to it and
    /// clears the flag, so each request scrolls once. Like the two defaults below it is static, so
    /// it keeps its value across instances and can be set before the menu exists.
    /// </summary>
    public static bool AutoScrollToTarget = false;

    /// <summary>
    /// Item type to default crate panel to
    /// </summary>
    public static ItemCrateTypes DefaultCrateSelection = ItemCrateTypes.None;

    /// <summary>
    /// Item id to select on default
    /// </summary>
    public static System.Guid DefaultSelection = System.Guid.Empty;

    /// <summary>
    /// Holds what the model view shows: -1 is the standard crate, -2 the premium crate, -3 neither,
    /// and any other value is the ItemId of the shown item. The crate handlers compare against it
    /// to ignore repeat taps, and OnPurchaseCrateTapped uses it to pick the crate type.
    /// </summary>
    private int activeModelId = -3;
    /// <summary>
    /// Highlighted node. It can be an item node or one of the two crate buttons, and all of them
    /// carry a WorkshopMenu_ItemNode.
    /// </summary>
    private GameObject selectedNode;
    /// <summary>
    /// Model instance on display. The coroutines slide it out or destroy it before they assign the
    /// replacement.
    /// </summary>
    private GameObject activeModel;
    /// <summary>
    /// Camera returned by Render3D, kept and passed back in on each load.
    /// </summary>
    private Camera activeModelCamera;
    /// <summary>
    /// Item whose details are shown. It is null while a crate is shown, and it is cleared before a
    /// reselect so that SetActiveItem's same-item check does not block a refresh.
    /// </summary>
    private ItemData activeItem;
    /// <summary>
    /// Maps each item's guid to its grid node. RebuildWorkshop rebuilds it from scratch.
    /// </summary>
    private Dictionary<System.Guid, GameObject> ItemNodes = new Dictionary<System.Guid, GameObject>();

    /// <summary>
    /// Closed (false) by anything that starts a transition or a server request, and reopened when
    /// that ends. Nearly every tap handler returns early while it is false, so a second animation
    /// cannot start over the first.
    /// </summary>
    public bool readyToLoad; //gate certain events per screen lifetime
    /// <summary>
    /// One-shot flags set by the event handlers and read by SetActiveItem to choose the animation.
    /// The coroutine each one triggers clears it again.
    /// </summary>
    private bool crateWasOpened = false;
    private bool itemWasUpgraded = false;
    private bool itemWasBonusUpgraded = false;
    private bool itemUpgradeFailed = false;
    private bool itemWasRecycled = false;

    /// <summary>
    /// Displays this instance
    /// </summary>
    public static void Show ()
    {
        // A second Show while the menu exists is ignored instead of displaying another copy.
        if (ActiveInstance != null) {
            return;
        }
        UI_Menu.Display ("WorkshopMenu", true);
    }

    /// <summary>
    /// Hides this instance
    /// </summary>
    public static void Hide ()
    {
        // With no live instance there is nothing to close.
        if (ActiveInstance == null) {
            return;
        }
        ActiveInstance.Close();
    }

    protected override void Awake ()
    {
        base.Awake();

        // Starts open so that the first selection made by RebuildWorkshop below can run.
        readyToLoad = true;
        ActiveInstance = this;

        // Writes 1 under this PlayerPrefs key every time the workshop opens.
        PlayerPrefs.SetInt ("mm_lwm", 1);
        // Vector3.down * -150 is (0, 150, 0), so subtracting it lowers the anchor by 150 before
        // the tween below moves it to -445.
        Anchor_CrateButtons.transform.localPosition -= Vector3.down * -150;

        MenuBarTopMain.Set (MenuBarTopMain.State.Return);
        MenuBarBottomMain.Set (MenuBarBottomMain.State.Workshop, false);

        //Hide the store button bar
        LeanTween.moveLocalY (Anchor_Temp.gameObject, -470f, 0.25f).setEase (LeanTweenType.easeInQuad).setOnComplete (() => {
            Anchor_Temp.SetActive (false);
        });
        LeanTween.moveLocalY (Anchor_CrateButtons.gameObject, -445f, 0.25f).setEase (LeanTweenType.easeInQuad);

        ModalQuickTab.Create();

        // Both subscriptions are removed in OnDestroy; without that, the static events would keep
        // calling into a destroyed menu.
        GameOperations.OnItemUpgradeResponseReceived += OnItemUpgradeResponseReceived;
        GameOperations.OnItemAdded += OnItemAdded;

        // The level-up and bonus labels start invisible, and the upgrade sequences fade them in.
        BonusText.alpha = 0f;
        LevelUpText.alpha = 0f;
        CratePanel.SetActive (true);
        SelectionPanel.SetActive (true);

        // With items owned, the selection panel starts in view and the crate panel starts off to
        // the side. With no items, or a null list, it is the other way round.
        SetSelectionPanelState (Account.account.ITems != null && Account.account.ITems.Count > 0);
        SetCratePanelState (Account.account.ITems == null || Account.account.ITems.Count == 0);

        // The templates stay inactive so that only their clones appear; CreateItemNode and
        // CreatePotentialItemNode activate each clone.
        PotentialItemTemplate.SetActive (false);
        ItemTemplate.SetActive (false);
        ChainTemplateSmall.SetActive (false);
        ChainTemplateLarge.SetActive (false);

        // Needs the panels and templates set up above. It then selects an item, or falls back to
        // the standard crate view when there are no items.
        RebuildWorkshop();
        UpdateCrateButtons();

        //Experimental Contextual Tutorial handling
        if (!Account.ContextualTutorialHasCompleted (ContextualTutorials.FirstWorkshop)) {
            // Runs only until the FirstWorkshop tutorial is recorded as done, which
            // FirstTimeReward_PostDialogue does after the first dialogue.
            FirstTimeReward();
        }
    }

    protected override void OnDestroy ()
    {
        base.OnDestroy();
        // Clearing the instance lets the next Show open a new menu.
        ActiveInstance = null;

        GameOperations.OnItemUpgradeResponseReceived -= OnItemUpgradeResponseReceived;
        GameOperations.OnItemAdded -= OnItemAdded;
    }

    #region Item and element creation

    /// <summary>
    /// Destroys and recreates every item node, then chooses what to show. A requested crate view
    /// comes first, then the requested or previous item, then the first item, and finally the
    /// standard crate. With delayShowingSelectedItem the chosen node stays hidden until
    /// PlayCrateOpeningSequence reveals it.
    /// </summary>
    private void RebuildWorkshop (bool delayShowingSelectedItem = false)
    {
        // Remembers the highlighted item's guid before its node is destroyed.
        System.Guid previousSelection = System.Guid.Empty;
        if (selectedNode != null) {
            previousSelection = selectedNode.GetGuid();
        }

        DestroyImmediateChildren (ItemsGrid, false);
        ItemNodes.Clear();

        //Overwrite defaults if we have one.
        if (DefaultSelection != System.Guid.Empty) {
            // A pending DefaultSelection wins over the previous highlight, and it is consumed here
            // so it applies only once.
            previousSelection = DefaultSelection;
            DefaultSelection = System.Guid.Empty;
        }

        GameObject workshopObject = null;
        GameObject firstItem = null;

        // Null entries and item ids missing from metadata are dropped before sorting, because the
        // comparer looks every element up.
        var items = Account.account.ITems.Where((ItemData a) => a != null && GameMetadata.Items.ContainsKey(a.ItemId)).ToList();

        // Sorts highest quality first, then lower ItemId first within a quality. For example,
        // items with quality 2 / id 9, quality 5 / id 4 and quality 5 / id 7 come out in the order
        // ids 4, 7, 9.
        items.Sort((x, y) => {

            // Comparing y against x makes the quality order descending.
            var r = GameMetadata.Items[y.ItemId].Quality.CompareTo(GameMetadata.Items[x.ItemId].Quality);
            if (r != 0) {
                return r;
            }
            return x.ItemId.CompareTo (y.ItemId);
        });

        // Checks whether the remembered guid still exists; after a recycle it may not.
        var containedActiveItem = false;
        foreach (var itemData in items) {
            if (itemData.ItemGuid == previousSelection)
            {
                containedActiveItem = true;
            }
        }

        // A selection that no longer exists is dropped, so the first item is chosen and the grid
        // scrolls to it.
        if(!containedActiveItem) {
            AutoScrollToTarget = true;
            previousSelection = System.Guid.Empty;
        }

        foreach (var itemData in items) {
            if (itemData == null) {
                continue;
            }
            var node = CreateItemNode (itemData);
            if (previousSelection == itemData.ItemGuid) {
                workshopObject = node;
            }
            if (firstItem == null) {
                firstItem = node;
            }
            // Dictionary.Add throws on a duplicate key, so every item in the account must have a
            // distinct ItemGuid.
            ItemNodes.Add (itemData.ItemGuid, node);
        }

        //Clear for null
        SelectedNode = null;

        // A requested crate view takes precedence, and it is reset here so it applies only once.
        if (DefaultCrateSelection != ItemCrateTypes.None) {
            switch (DefaultCrateSelection) {
                case ItemCrateTypes.Premium:
                    OnPremiumCrateTapped();
                    break;
                case ItemCrateTypes.Standard:
                default:
                    OnStandardCrateTapped();
                    break;
            }
            DefaultCrateSelection = ItemCrateTypes.None;
        } else if (workshopObject != null) {
            // SetActiveItem runs before the node is hidden. It still highlights the node and
            // starts the opening sequence, which later reactivates the node through SelectedNode.
            SetActiveItem (workshopObject.GetGuid());
            if (delayShowingSelectedItem) {
                workshopObject.SetActive (false);
                SelectedNode = workshopObject;
            }
        } else if (firstItem != null) {
            // With no usable previous selection, the top of the sorted list is shown.
            SetActiveItem (firstItem.GetGuid());
        } else {
            // No item is left for a recycle sequence to show, so the flag goes with it.
            itemWasRecycled = false;
            // With no items left, the standard crate view becomes the screen's content.
            OnStandardCrateTapped();
        }
    }

    /// <summary>
    /// Clones the item template under the template's own parent, copying its local position and
    /// scale. It tags the clone with the item's guid so that taps can be mapped back through
    /// GetGuid.
    /// </summary>
    private GameObject CreateItemNode (ItemData itemData)
    {
        var obj = Instantiate (ItemTemplate);
        obj.SetActive (true);
        var t = obj.transform;
        var source = ItemTemplate.transform;
        t.SetParent (source.parent);
        t.localPosition = source.localPosition;
        t.localScale = source.localScale;

        obj.SetGuid (itemData.ItemGuid);
        obj.GetComponent<WorkshopMenu_ItemNode>().Set (itemData, false);

        return obj;
    }

    /// <summary>
    /// Shows one item in the detail panel and starts the coroutine that brings its model in.
    /// forceUpdate bypasses the readyToLoad check. OnItemUpgradeResponseReceived needs that,
    /// because OnUpgradeItemTapped closed the gate when it sent the request.
    /// </summary>
    private void SetActiveItem (System.Guid itemGuid, bool forceUpdate = false)
    {
        if (!readyToLoad && !forceUpdate) {
            //previous item transition not complete
            return;
        }

        // Reselecting the shown item does nothing. Callers that need a refresh set activeItem to
        // null first.
        if(activeItem != null && activeItem.ItemGuid == itemGuid) {
            return;
        }

        // Closed here; the coroutine started at the end of this method reopens it.
        readyToLoad = false;

        //Hide the crate panel
        SetCratePanelState (false, true);

        if (selectedNode != null) {
            selectedNode.GetComponent<WorkshopMenu_ItemNode>().SetSelected (false);
        }

        // A guid without a node leaves nothing highlighted, but the details below are still filled
        // in.
        if (ItemNodes.ContainsKey (itemGuid)) {
            selectedNode = ItemNodes [itemGuid];
            ItemNodes [itemGuid].GetComponent<WorkshopMenu_ItemNode>().SetSelected (true);
            if (AutoScrollToTarget)
            {
                // The scroll is deferred by 0.1 s through AlertManager. The node is looked up
                // again when it fires, since the grid may have been rebuilt in the meantime.
                AlertManager.RegisterEvent(0.1f, (o) =>
                {
                    if (ItemScrollPanel != null && ItemNodes.ContainsKey(itemGuid) && ItemNodes[itemGuid] != null)
                    {
                        // Turns the node's sibling index into a normalized position where 1 is the
                        // top. For example, index 12 among 20 children gives 1 - (12 - 2) / 20 =
                        // 0.5.
                        ItemScrollPanel.verticalNormalizedPosition = 1 - (ItemNodes[itemGuid].transform.GetSiblingIndex() - 2f) / ItemsGrid.transform.childCount;
                    }
                });
                AutoScrollToTarget = false;
            }
        } else {
            selectedNode = null;
        }

        // activeItem is replaced only after the early returns above, so a skipped call leaves the
        // previous item in place.
        activeItem = Account.GetItem (itemGuid);
        SetPanelBorders();

        var mdItem = GameMetadata.Items[activeItem.ItemId];

        Rarity.SetText (mdItem.Rarity);
        Name.SetText (activeItem.GetLocalizedName());

        DisplayUtils.SetItemQualityIcon (activeItem.ItemId, TypeIcon);
        FlavorText.SetText (mdItem.FlavorId);
        Keyword.SetText (mdItem.KeywordId);

        // Upgrades are offered below level 10 on items of quality 5 or lower. For example, level 9
        // at quality 5 shows the button, while level 10, or quality 6, hides it and shows the
        // bonus-upgrade text instead.
        if (activeItem.ItemLevel < 10 && mdItem.Quality <= 5)
        { //displays the upgrade button for every item that is leveling up normally
            UpgradeButton.SetActive(true);
            BaseInfo_1.SetText(LocalizationKeys.DESC_UPGRADE_ITEM);
        }
        else //hides the upgrade button for items that are level 10 or of the highest quality
        {
            UpgradeButton.SetActive(false);
            BaseInfo_1.SetText(LocalizationKeys.DESC_BONUS_UPGRADE_ITEM);
        }

        BaseInfo_2.SetText (LocalizationKeys.DESC_RECYCLE_ITEM);

        // Sell value and upgrade cost both depend on the current level, so they are recomputed on
        // every selection.
        SellValue.SetText ("+{0}", mdItem.GetSellValue (activeItem.ItemLevel).ToString());
        UpgradeCost.SetText (mdItem.GetUpgradeCost (activeItem.ItemLevel).ToString());

        // Replacing a crate sentinel here lets a later crate tap pass its repeat check.
        activeModelId = activeItem.ItemId;

        // Upgrade outcomes keep the current model and run their own sequence, which writes the
        // description and level text itself. OnItemUpgradeResponseReceived sets these three flags
        // so that at most one is true.
        if (itemWasUpgraded) {
            StartCoroutine (RunUpgradeSequence());
            return;
        }

        if (itemWasBonusUpgraded) {
            //bonus was upgraded!
            StartCoroutine(RunBonusUpgradeSequence());
            return;
        }

        if (itemUpgradeFailed)
        {
            //upgrade failed
            StartCoroutine(RunUpgradeFailedSequence());
            return;
        }

        Description.SetText (activeItem.GetLocalizedDescription());
        Quality.SetText (activeItem.GetHeaderDisplayItemLevel());

        // The item id fills both placeholders; for example, id 42 gives Asset
        // Bundles/Items/I1/Item_42/prefabs/Item_42.
        var model = (GameObject)Resources.Load (string.Format ("Asset Bundles/Items/I1/Item_{0}/prefabs/Item_{0}", activeModelId), typeof (GameObject));
        // Recycle takes priority over crate opening. Without either flag the model slides in
        // normally and the panel is brought into view here; the two sequences bring the panel in
        // themselves.
        if (itemWasRecycled) {
            StartCoroutine (PlayRecycleSequence (model));
        } else if (crateWasOpened) {
            StartCoroutine (PlayCrateOpeningSequence (model));
        } else {
            StartCoroutine (LoadNewModel (model));
            SetSelectionPanelState (true, true);
        }
    }

    /// <summary>
    /// Replaces all preview nodes with one node per entry, in list order.
    /// </summary>
    private void RebuildPotentialItems (List<Item> potentials)
    {
        DestroyImmediateChildren (PotentialItemsGrid, false);

        foreach (var item in potentials) {
            CreatePotentialItemNode (item.ID);
        }
    }

    /// <summary>
    /// Clones the template the same way CreateItemNode does, but the clone carries only the item
    /// id, which is used for its tooltip, and shows that item's icon.
    /// </summary>
    private void CreatePotentialItemNode (int itemId)
    {
        var obj = Instantiate (PotentialItemTemplate);
        obj.SetActive (true);
        var t = obj.transform;
        var source = PotentialItemTemplate.transform;
        t.SetParent (source.parent);
        t.localPosition = source.localPosition;
        t.localScale = source.localScale;

        obj.SetId (itemId);
        DisplayUtils.SetItemIcon (itemId, obj.GetComponentInChildren<RawImage>(), false, false);
    }

    /// <summary>
    /// Sets the shader's fresnel transparency to the inverse of value: value 1 sets intensity 0,
    /// and value 0.25 sets 0.75. Materials without that property are skipped.
    /// </summary>
    private void SetOpacity (GameObject obj, float value)
    {
        if (obj == null) {
            return;
        }

        var meshes = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var mesh in meshes) {
            if (mesh.material.HasProperty ("_Fresnel_Trans_Intensity")) {
                mesh.material.SetFloat ("_Fresnel_Trans_Intensity", 1f - value);
            }
        }
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Reopens the gate that OnPurchaseCrateTapped closed and marks the crate-opening sequence. It
    /// then rebuilds with the new item selected but its node hidden until the sequence reveals it.
    /// </summary>
    private void OnItemAdded (ItemData itemData)
    {
        readyToLoad = true;
        crateWasOpened = true;

        //ensure we are scrolling to the target item
        AutoScrollToTarget = true;

        DefaultSelection = itemData.ItemGuid;
        RebuildWorkshop (true);
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Instantiates the prefab and renders it into the raw image through the kept camera, switched
    /// to perspective with a far plane of 1500. The model is pushed to z 1200, inside that range,
    /// and tilted 15 degrees about X. The rotator is pointed at the new instance so that dragging
    /// turns it.
    /// </summary>
    private GameObject LoadModel (GameObject resource)
    {
        var obj = Instantiate (resource);

        if (ItemRotator != null) {
            ItemRotator.DragTarget = obj.transform;
        }

        activeModelCamera = activeModelContainer.Render3D (obj, activeModelCamera, false, 1f, false);
        activeModelCamera.orthographic = false;
        activeModelCamera.farClipPlane = 1500f;

        var t = obj.transform;
        t.localPosition = new Vector3 (t.localPosition.x, t.localPosition.y, 1200);
        t.localEulerAngles += new Vector3 (-15f, 0f, 0f);

        activeModelContainer.SetAlpha (1f);

        return obj;
    }

    /// <summary>
    /// x 0 puts the panel in view and x 600 moves it aside; animated moves take 0.3 s. The crate
    /// panel uses the same positions, and the crate handlers move the two panels in opposite
    /// directions so that one occupies the slot at a time.
    /// </summary>
    private void SetSelectionPanelState (bool isActive, bool animate = false)
    {
        if (animate) {
            LeanTween.moveLocal (SelectionPanel, new Vector3 (isActive ? 0f : 600f, 0f, 0f), 0.3f).setEase (LeanTweenType.easeOutQuad);
        } else {
            SelectionPanel.transform.localPosition = new Vector3 (isActive ? 0f : 600f, 0f, 0f);
        }
    }

    private void SetCratePanelState (bool isActive, bool animate = false)
    {
        if (animate) {
            LeanTween.moveLocal (CratePanel, new Vector3 (isActive ? 0f : 600f, 0f, 0f), 0.3f).setEase (LeanTweenType.easeOutQuad);
        } else {
            CratePanel.transform.localPosition = new Vector3 (isActive ? 0f : 600f, 0f, 0f);
        }
    }

    /// <summary>
    /// Tints the detail panel by the item's quality, from 1 to 6. The background uses half alpha
    /// and the border the same colour fully opaque. Any other quality keeps the previous colours.
    /// </summary>
    private void SetPanelBorders ()
    {
        var mdItem = GameMetadata.Items[activeItem.ItemId];

        switch (mdItem.Quality) {
            case 1:
                SelectedPanelBG.color = new Color (0.62f, 0.62f, 0.62f, 0.5f);
                SelectedPanelBorder.color = new Color (0.62f, 0.62f, 0.62f, 1f);
                break;
            case 2:
                SelectedPanelBG.color = new Color (0.37f, 0.61f, 0.51f, 0.5f);
                SelectedPanelBorder.color = new Color (0.37f, 0.61f, 0.51f, 1f);
                break;
            case 3:
                SelectedPanelBG.color = new Color (0.37f, 0.51f, 0.61f, 0.5f);
                SelectedPanelBorder.color = new Color (0.37f, 0.51f, 0.61f, 1f);
                break;
            case 4:
                SelectedPanelBG.color = new Color (0.54f, 0.37f, 0.61f, 0.5f);
                SelectedPanelBorder.color = new Color (0.54f, 0.37f, 0.61f, 1f);
                break;
            case 5:
                SelectedPanelBG.color = new Color (0.6f, 0.5f, 0.37f, 0.5f);
                SelectedPanelBorder.color = new Color (0.6f, 0.5f, 0.37f, 1f);
                break;
            case 6:
                SelectedPanelBG.color = new Color (0.6f, 0.37f, 0.37f, 0.5f);
                SelectedPanelBorder.color = new Color (0.6f, 0.37f, 0.37f, 1f);
                break;
        }
    }

    /// <summary>
    /// Shows each owned-crate counter only when its count is above zero, and pulses the matching
    /// button through a Scaler while the counter is shown. The Scaler is added the first time it is
    /// needed and is afterwards only enabled or disabled. Disabling it also resets the button to
    /// unit scale so it does not stay at a partial scale.
    /// </summary>
    private void UpdateCrateButtons ()
    {
        PremiumCratesOwnedContainer.SetActive (Account.account.PremiumItemCrates > 0);
        PremiumCratesOwned.SetText ("^{0}", 0, Account.account.PremiumItemCrates);

        // activeInHierarchy also depends on the parents, so a hidden ancestor leaves the pulse
        // off.
        if (PremiumCratesOwnedContainer.activeInHierarchy) {
            if (PremiumCratesButton.GetComponent<Scaler>() == null) {
                PremiumCratesButton.AddComponent<Scaler>().Set (1.1f, 2f);
            } else {
                PremiumCratesButton.GetComponent<Scaler>().enabled = true;
            }
        } else {
            if (PremiumCratesButton.GetComponent<Scaler>() != null) {
                PremiumCratesButton.GetComponent<Scaler>().enabled = false;
                PremiumCratesButton.transform.localScale = Vector2.one;
            }
        }

        StandardCratesOwnedContainer.SetActive (Account.account.StandardItemCrates > 0);
        StandardCratesOwned.SetText ("^{0}", 0, Account.account.StandardItemCrates);

        if (StandardCratesOwnedContainer.activeInHierarchy) {
            if (StandardCratesButton.GetComponent<Scaler>() == null) {
                StandardCratesButton.AddComponent<Scaler>().Set (1.1f, 2f);
            } else {
                StandardCratesButton.GetComponent<Scaler>().enabled = true;
            }
        } else {
            if (StandardCratesButton.GetComponent<Scaler>() != null) {
                StandardCratesButton.GetComponent<Scaler>().enabled = false;
                StandardCratesButton.transform.localScale = Vector2.one;
            }
        }
    }

    /// <summary>
    /// Handles the server reply to an upgrade request. LevelAdjustment picks the animation: exactly
    /// 1 is a normal level-up, above 1 is a bonus upgrade, and 0 or below is a failure.
    /// </summary>
    private void OnItemUpgradeResponseReceived (ItemUpgradeResponseModel response)
    {
        var item = Account.GetItem (response.ItemGuid);
        if (item == null) {
            Debug.LogErrorFormat ("The upgraded item [{0}] does not exist on the Account", response.ItemGuid);
            return;
        }

        // Clearing activeItem defeats SetActiveItem's same-item check, and forceUpdate below
        // bypasses the gate, which has stayed closed since the request was sent.
        activeItem = null;
        // Makes a later RebuildWorkshop keep this item selected.
        DefaultSelection = item.ItemGuid;
        itemWasUpgraded = (response.LevelAdjustment == 1);
        itemUpgradeFailed = (response.LevelAdjustment <= 0);
        itemWasBonusUpgraded = (response.LevelAdjustment > 1);

        SetActiveItem (response.ItemGuid, true);
    }

    #endregion

    #region Event Callbacks

    /// <summary>
    /// Passed as the callback to the recycle modals. Setting the model id to -3 keeps a crate
    /// sentinel from blocking a later crate tap. The rebuild then selects the previous item if it
    /// still exists, or else the first one, and that selection plays the recycle sequence.
    /// </summary>
    public void OnItemRecycled ()
    {
        itemWasRecycled = true;
        activeItem = null;
        activeModelId = -3;
        RebuildWorkshop();
    }

    public void OnHomeTapped ()
    {
        // Navigation is ignored while a transition runs.
        if (!readyToLoad) {
            return;
        }
        SoundManager.ExecuteSoundEvent ("MenuClick");
        MainMenu.Show();
    }

    public void OnHelpTapped ()
    {
        // Unlike the other handlers, help opens even while the gate is closed.
        HelpOverlay_Workshop.Show();
    }

    public void OnBarracksTapped ()
    {
        if (!readyToLoad) {
            return;
        }
        SoundManager.ExecuteSoundEvent ("MenuClick");
        BarracksMenu.Show();
    }

    public void OnMassRecycleTapped ()
    {
        if (!readyToLoad) {
            return;
        }
        SoundManager.ExecuteSoundEvent ("MenuClick");
        ModalMassRecycle.Show (OnItemRecycled);
    }

    /// <summary>
    /// The gate closes only when Account accepts the request. OnItemUpgradeResponseReceived then
    /// forces the refresh, and the upgrade sequence it starts reopens the gate.
    /// </summary>
    public void OnUpgradeItemTapped ()
    {
        if (!readyToLoad) {
            return;
        }
        SoundManager.ExecuteSoundEvent ("MenuClick");
        if (activeItem == null) {
            return;
        }
        if (!Account.UpgradeItem (activeItem.ItemGuid)) {
            return;
        }
        readyToLoad = false;
        SoundManager.ExecuteSoundEvent ("OnPurchase");
    }

    public void OnSellItemTapped ()
    {
        if (!readyToLoad) {
            return;
        }
        SoundManager.ExecuteSoundEvent ("MenuClick");
        if (activeItem == null) {
            return;
        }
        // The modal receives OnItemRecycled as its callback.
        ModalRecycleItem.Show (activeItem, OnItemRecycled);
    }

    /// <summary>
    /// Switches the view to the standard crate. It hides the item details, shows the price, marks a
    /// sale, highlights the crate button and brings in the tilted crate model. Repeat taps return
    /// early while -1 is set.
    /// </summary>
    public void OnStandardCrateTapped ()
    {
        if (!readyToLoad) {
            return;
        }

        if (activeModelId == -1) {
            return;
        }
        activeItem = null;
        activeModelId = -1;

        SoundManager.ExecuteSoundEvent ("MenuClick");

        StandardCrateIcons.SetActive (true);
        PremiumCrateIcons.SetActive (false);

        // The cost is shown only while no standard crate is owned.
        CrateCostContainer.SetActive (Account.account.StandardItemCrates <= 0);
        // The base crate cost after any sale adjustment.
        CrateCost.SetText (GameMetadata.GetCostAdjustmentForSaleType (SaleTypes.STANDARD_CRATE, DataUtils.GetItemCrateCost (ItemCrateTypes.Standard)).ToString());
        CrateTitle.SetText (LocalizationKeys.ITEM_CRATE_STANDARD);

        SaleTag.SetActive (GameMetadata.GetSaleForSaleType (SaleTypes.STANDARD_CRATE) != null);

        SetCratePanelState (true, true);
        SetSelectionPanelState (false, true);

        if (selectedNode != null) {
            selectedNode.GetComponent<WorkshopMenu_ItemNode>().SetSelected (false);
        }
        selectedNode = StandardCrateButton;
        selectedNode.GetComponent<WorkshopMenu_ItemNode>().SetSelected (true);

        // This is not pretty
        var lootTable = new List<Item>();
        // Builds a preview of six possible contents: two distinct quality 1 items, one quality 2
        // item, two distinct quality 3 items and one quality 4 item. RemoveAt keeps the paired
        // draws from repeating, and each pool needs at least as many chest-available items as are
        // drawn from it.
        var weightedPool = GameMetadata.Items.Values.Where ((Item it) => it.Quality == 1 && it.IsAvailableInChests).ToList();
        for (int i = 0; i < 2; i++) {
            var index = MathUtils.GetRandomInt (0, weightedPool.Count);
            lootTable.Add (weightedPool [index]);
            weightedPool.RemoveAt (index);
        }
        weightedPool = GameMetadata.Items.Values.Where ((Item it) => it.Quality == 2 && it.IsAvailableInChests).ToList();
        lootTable.Add (weightedPool [MathUtils.GetRandomInt (0, weightedPool.Count)]);
        weightedPool = GameMetadata.Items.Values.Where ((Item it) => it.Quality == 3 && it.IsAvailableInChests).ToList();
        for (int i = 0; i < 2; i++) {
            var index = MathUtils.GetRandomInt (0, weightedPool.Count);
            lootTable.Add (weightedPool [index]);
            weightedPool.RemoveAt (index);
        }
        weightedPool = GameMetadata.Items.Values.Where ((Item it) => it.Quality == 4 && it.IsAvailableInChests).ToList();
        lootTable.Add (weightedPool [MathUtils.GetRandomInt (0, weightedPool.Count)]);
        RebuildPotentialItems (lootTable);

        // tilt true gives the crate a -15 degree X tilt when it arrives.
        StartCoroutine (LoadNewModel ((GameObject)Resources.Load ("UI/Prefabs/Assets/TreasureChest_Crate", typeof (GameObject)), true));
    }

    /// <summary>
    /// Premium counterpart of OnStandardCrateTapped. It uses sentinel -2, the premium price and
    /// sale, and the premium crate model.
    /// </summary>
    public void OnPremiumCrateTapped ()
    {
        if (!readyToLoad) {
            return;
        }

        if (activeModelId == -2) {
            return;
        }
        activeItem = null;
        activeModelId = -2;

        SoundManager.ExecuteSoundEvent ("MenuClick");

        StandardCrateIcons.SetActive (false);
        PremiumCrateIcons.SetActive (true);

        CrateCostContainer.SetActive (Account.account.PremiumItemCrates <= 0);
        CrateCost.SetText (GameMetadata.GetCostAdjustmentForSaleType (SaleTypes.PREMIUM_CRATE, DataUtils.GetItemCrateCost (ItemCrateTypes.Premium)).ToString());
        CrateTitle.SetText (LocalizationKeys.ITEM_CRATE_PREMIUM);

        SaleTag.SetActive (GameMetadata.GetSaleForSaleType (SaleTypes.PREMIUM_CRATE) != null);

        SetCratePanelState (true, true);
        SetSelectionPanelState (false, true);

        if (selectedNode != null) {
            selectedNode.GetComponent<WorkshopMenu_ItemNode>().SetSelected (false);
        }
        selectedNode = PremiumCrateButton;
        selectedNode.GetComponent<WorkshopMenu_ItemNode>().SetSelected (true);

        // This is not pretty
        var lootTable = new List<Item>();
        // Draws two distinct quality 3 items, one quality 4, two distinct quality 5 and one
        // quality 6, six in all.
        var weightedPool = GameMetadata.Items.Values.Where ((Item it) => it.Quality == 3 && it.IsAvailableInChests).ToList();
        for (int i = 0; i < 2; i++) {
            var index = MathUtils.GetRandomInt (0, weightedPool.Count);
            lootTable.Add (weightedPool [index]);
            weightedPool.RemoveAt (index);
        }
        weightedPool = GameMetadata.Items.Values.Where ((Item it) => it.Quality == 4 && it.IsAvailableInChests).ToList();
        lootTable.Add (weightedPool [MathUtils.GetRandomInt (0, weightedPool.Count)]);
        weightedPool = GameMetadata.Items.Values.Where ((Item it) => it.Quality == 5 && it.IsAvailableInChests).ToList();
        for (int i = 0; i < 2; i++) {
            var index = MathUtils.GetRandomInt (0, weightedPool.Count);
            lootTable.Add (weightedPool [index]);
            weightedPool.RemoveAt (index);
        }
        weightedPool = GameMetadata.Items.Values.Where ((Item it) => it.Quality == 6 && it.IsAvailableInChests).ToList();
        lootTable.Add (weightedPool [MathUtils.GetRandomInt (0, weightedPool.Count)]);
        RebuildPotentialItems (lootTable);

        StartCoroutine (LoadNewModel ((GameObject)Resources.Load ("UI/Prefabs/Assets/TreasureChest_PremiumCrate", typeof (GameObject)), true));
    }

    /// <summary>
    /// Buys whichever crate is shown, chosen by the sentinel in activeModelId. A refused purchase
    /// leaves the gate open; an accepted one closes it until OnItemAdded reopens it.
    /// </summary>
    public void OnPurchaseCrateTapped ()
    {
        if (!readyToLoad) {
            return;
        }

        SoundManager.ExecuteSoundEvent ("MenuClick");

        if (activeModelId == -2 && !Account.PurchaseItemCrate (ItemCrateTypes.Premium)) {
            return;
        }
        if (activeModelId == -1 && !Account.PurchaseItemCrate (ItemCrateTypes.Standard)) {
            return;
        }
        readyToLoad = false;
    }

    public void OnItemTapped (GameObject source)
    {
        if (!readyToLoad) {
            return;
        }
        SoundManager.ExecuteSoundEvent ("MenuClick");
        // The guid attached in CreateItemNode identifies the tapped item.
        SetActiveItem (source.GetGuid());
    }

    public void OnPotentialItemTapped (GameObject source)
    {
        if (!readyToLoad) {
            return;
        }
        SoundManager.ExecuteSoundEvent ("MenuClick");
        // Preview nodes carry only an item id, so a tap shows a tooltip at the node instead of
        // selecting anything.
        Tooltip.ShowItemTooltip (source.GetId(), (Vector2)source.transform.position);
    }

    public void OnUpgradeItemNodeTapped (GameObject source)
    {
        if (!readyToLoad) {
            return;
        }
        SoundManager.ExecuteSoundEvent ("MenuClick");
        // Uses the same tooltip path as the preview nodes and reads the id stored on the tapped
        // node.
        Tooltip.ShowItemTooltip (source.GetId(), (Vector2)source.transform.position);
    }

    #endregion

    #region Animations

    /// <summary>
    /// Slides the current model out to the left, destroys it, and drops the new one in from above.
    /// The new model keeps the old Y rotation so the view does not snap. A null prefab ends the
    /// coroutine at once without touching the gate.
    /// </summary>
    private IEnumerator LoadNewModel (GameObject resource, bool tilt = false)
    {
        if(resource == null) {
            yield break;
        }

        readyToLoad = false;

        // The default facing is 180 degrees about Y, with a -15 degree X tilt for crates.
        var lastRotation = tilt ? new Vector3 (-15f, 180f, 0f) : Vector3.up * 180f;
        //Remove the old model, if it exists
        if (activeModel != null) {
            lastRotation = new Vector3 (tilt ? -15f : 0f, activeModel.transform.localEulerAngles.y, 0f);

            LeanTween.moveLocal (activeModel.gameObject, new Vector3 (-1000f, 0f, activeModel.transform.localPosition.z), 0.25f).setEase (LeanTweenType.easeInQuad);
            // Waits 0.3 s, slightly longer than the 0.25 s tween, before destroying the old model.
            yield return new WaitForSeconds (0.3f);

            // Checked again because the object may have been destroyed during the wait.
            if (activeModel != null) {
                Destroy (activeModel);
            }
        }

        //Instantiate the new model
        var newModel = LoadModel (resource);
        var t = newModel.transform;
        t.localEulerAngles = lastRotation;
        // Starts 1000 units above the centre and tweens down to it over 0.25 s.
        t.localPosition = new Vector3 (0f, 1000f, t.localPosition.z);

        LeanTween.moveLocal (newModel.gameObject, new Vector3 (0f, 0f, t.localPosition.z), 0.25f).setEase (LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds (0.3f);

        // activeModel is assigned only after the drop finishes, and the gate reopens at the same
        // time.
        activeModel = newModel;
        readyToLoad = true;
    }

    /// <summary>
    /// Level-up animation. It hides the item buttons, spawns particles and shakes the model, then
    /// pops the level-up label in from 1% scale. It then updates the level and description texts
    /// and the grid node before restoring the buttons and sliding the panel back. The waits add up
    /// to about 3.4 s before the gate reopens.
    /// </summary>
    private IEnumerator RunUpgradeSequence ()
    {
        readyToLoad = false;

        //Set up upgrade text
        Vector3 textScale = new Vector3 (LevelUpText.cachedTransform.localScale.x, LevelUpText.cachedTransform.localScale.y, LevelUpText.cachedTransform.localScale.z); //to avoid editing the prefab I'm cloning the local scale and then forcing it to scale from 0.01 back to the original
        // Shrinks the label to 1% so the tween below can grow it back to textScale; the full scale
        // is restored again at the end.
        LevelUpText.cachedTransform.localScale = textScale * 0.01f;
        LevelUpText.color = new Color (0.65f, 1f, 1f);
        LevelUpText.alpha = 0f;
        LevelUpText.SetText (LocalizationKeys.LABEL_ANIM_LEVEL_UP);

        //hide the item buttons
        bool showUpgradeButton = UpgradeButton.activeInHierarchy;
        bool showRecycleButton = RecycleButton.activeInHierarchy;
        UpgradeButton.SetActive(false);
        RecycleButton.SetActive(false);

        if (activeModel != null) {
            DisplayUtils.AttachParticle ("Workshop_UpgradeComplete", activeModel.transform.parent);
        }

        yield return new WaitForSeconds (0.25f);
        LeanTween.shakePosition (activeModel, 15f, 1.5f);
        yield return new WaitForSeconds (1.25f);

        LeanTween.alpha (LevelUpText.gameObject, 1f, 0.1f);
        LeanTween.scale (LevelUpText.gameObject, textScale, 0.1f);
        yield return new WaitForSeconds (0.1f);

        LeanTween.punchScale (LevelUpText.gameObject, 0.2f, 0.3f);
        yield return new WaitForSeconds (0.3f);

        // The details change only now, after the label, so the new level appears as part of the
        // animation.
        Description.SetText (activeItem.GetLocalizedDescription());
        Quality.SetText (activeItem.GetHeaderDisplayItemLevel());
        LeanTween.punchScale (Quality.gameObject, 0.2f, 0.3f);
        LeanTween.punchScale (Description.gameObject, 0.2f, 0.3f);
        Quality.alpha = 1f;

        if (selectedNode != null) {
            // Refreshes the grid node with the upgraded data.
            selectedNode.GetComponent<WorkshopMenu_ItemNode>().Set (activeItem, true);
        }

        LeanTween.alpha (LevelUpText.gameObject, 0f, 0.3f);

        yield return new WaitForSeconds (0.3f);
        // Restores the original scale once the label has faded, leaving it ready for the next run.
        LevelUpText.cachedTransform.localScale = textScale;
        yield return new WaitForSeconds (1f);

        //show the buttons
        Description.gameObject.SetActive(true);
        UpgradeButton.SetActive(showUpgradeButton);
        RecycleButton.SetActive(showRecycleButton);

        yield return new WaitForSeconds (0.2f);
        SetSelectionPanelState (true, true);

        // Clearing the flag before reopening the gate means the next SetActiveItem loads normally.
        itemWasUpgraded = false;
        readyToLoad = true;
    }

    /// <summary>
    /// Bonus variant of the upgrade sequence. A bonus label appears 0.1 s before the level-up
    /// label, both pop and then fade together, and both original scales are restored at the end.
    /// The waits add up to about 3.5 s.
    /// </summary>
    private IEnumerator RunBonusUpgradeSequence ()
    {
        readyToLoad = false;

        //Set up upgrade text
        Vector3 textScale = new Vector3 (LevelUpText.cachedTransform.localScale.x, LevelUpText.cachedTransform.localScale.y, LevelUpText.cachedTransform.localScale.z); //to avoid editing the prefab I'm cloning the local scale and then forcing it to scale from 0.01 back to the original
        Vector3 bonusScale = new Vector3 (BonusText.cachedTransform.localScale.x, BonusText.cachedTransform.localScale.y, BonusText.cachedTransform.localScale.z); //to avoid editing the prefab I'm cloning the local scale and then forcing it to scale from 0.01 back to the original
        LevelUpText.cachedTransform.localScale = textScale * 0.01f;
        LevelUpText.color = new Color (0.65f, 1f, 1f);
        LevelUpText.alpha = 0f;
        LevelUpText.SetText (LocalizationKeys.LABEL_ANIM_LEVEL_UP);

        BonusText.cachedTransform.localScale = bonusScale * 0.01f;
        BonusText.color = new Color(0.65f, 1f, 1f);
        BonusText.alpha = 0f;
        BonusText.SetText(LocalizationKeys.LABEL_ANIM_BONUS_EXCLAIM);

        //hide the item buttons
        bool showUpgradeButton = UpgradeButton.activeInHierarchy;
        bool showRecycleButton = RecycleButton.activeInHierarchy;
        UpgradeButton.SetActive(false);
        RecycleButton.SetActive(false);

        if (activeModel != null) {
            DisplayUtils.AttachParticle ("Workshop_UpgradeCompleteBonus", activeModel.transform.parent);
        }

        yield return new WaitForSeconds (0.25f);
        LeanTween.shakePosition (activeModel, 15f, 1.5f);
        yield return new WaitForSeconds (1.25f);

        // BonusText is revealed first, and LevelUpText follows after the 0.1 s wait.
        LeanTween.alpha(BonusText.gameObject, 1f, 0.1f);
        LeanTween.scale(BonusText.gameObject, bonusScale, 0.1f);
        yield return new WaitForSeconds(0.1f);

        LeanTween.alpha(LevelUpText.gameObject, 1f, 0.1f);
        LeanTween.scale(LevelUpText.gameObject, textScale, 0.1f);

        LeanTween.punchScale(BonusText.gameObject, 0.2f, 0.3f);
        yield return new WaitForSeconds(0.1f);

        LeanTween.punchScale(LevelUpText.gameObject, 0.2f, 0.3f);
        yield return new WaitForSeconds (0.3f);

        Description.SetText (activeItem.GetLocalizedDescription());
        Quality.SetText (activeItem.GetHeaderDisplayItemLevel());
        LeanTween.punchScale (Quality.gameObject, 0.2f, 0.3f);
        LeanTween.punchScale (Description.gameObject, 0.2f, 0.3f);
        Quality.alpha = 1f;

        if (selectedNode != null) {
            selectedNode.GetComponent<WorkshopMenu_ItemNode>().Set (activeItem, true);
        }

        LeanTween.alpha (LevelUpText.gameObject, 0f, 0.3f);
        LeanTween.alpha(BonusText.gameObject, 0f, 0.3f);

        yield return new WaitForSeconds (0.3f);
        LevelUpText.cachedTransform.localScale = textScale;
        BonusText.cachedTransform.localScale = bonusScale;

        yield return new WaitForSeconds (1f);

        //show the buttons
        Description.gameObject.SetActive(true);
        UpgradeButton.SetActive(showUpgradeButton);
        RecycleButton.SetActive(showRecycleButton);

        yield return new WaitForSeconds (0.2f);
        SetSelectionPanelState (true, true);

        // Cleared before the gate reopens, so the next selection loads normally.
        itemWasBonusUpgraded = false;
        readyToLoad = true;
    }

    /// <summary>
    /// Failure variant with the same layout as the bonus sequence, but tinted (1, 0.65, 0.65) and
    /// using failure texts. It skips the punch on the quality and description texts and the
    /// one-second hold, so the gate reopens after about 2.5 s.
    /// </summary>
    private IEnumerator RunUpgradeFailedSequence()
    {
        readyToLoad = false;

        //Set up upgrade failed text
        Vector3 textScale = new Vector3(LevelUpText.cachedTransform.localScale.x, LevelUpText.cachedTransform.localScale.y, LevelUpText.cachedTransform.localScale.z); //to avoid editing the prefab I'm cloning the local scale and then forcing it to scale from 0.01 back to the original
        Vector3 bonusScale = new Vector3(BonusText.cachedTransform.localScale.x, BonusText.cachedTransform.localScale.y, BonusText.cachedTransform.localScale.z); //to avoid editing the prefab I'm cloning the local scale and then forcing it to scale from 0.01 back to the original
        LevelUpText.cachedTransform.localScale = textScale * 0.01f;
        LevelUpText.color = new Color(1f, 0.65f, 0.65f);
        LevelUpText.alpha = 0f;
        LevelUpText.SetText(LocalizationKeys.LABEL_ANIM_UPGRADE_FAIL);

        BonusText.cachedTransform.localScale = bonusScale * 0.01f;
        BonusText.color = new Color(1f, 0.65f, 0.65f);
        BonusText.alpha = 0f;
        BonusText.SetText(LocalizationKeys.LABEL_ANIM_BONUS_FAIL);

        //hide the item buttons
        bool showUpgradeButton = UpgradeButton.activeInHierarchy;
        bool showRecycleButton = RecycleButton.activeInHierarchy;
        UpgradeButton.SetActive(false);
        RecycleButton.SetActive(false);

        if (activeModel != null)
        {
            DisplayUtils.AttachParticle("Workshop_UpgradeFailed", activeModel.transform.parent);
        }

        yield return new WaitForSeconds(0.25f);
        LeanTween.shakePosition(activeModel, 15f, 1.5f);
        yield return new WaitForSeconds(1.25f);

        //whiffed bonus animation
        LeanTween.alpha(BonusText.gameObject, 1f, 0.1f);
        LeanTween.scale(BonusText.gameObject, bonusScale, 0.1f);
        yield return new WaitForSeconds(0.1f);

        //upgrade fail text
        LeanTween.alpha(LevelUpText.gameObject, 1f, 0.1f);
        LeanTween.scale(LevelUpText.gameObject, textScale, 0.1f);

        LeanTween.punchScale(BonusText.gameObject, 0.2f, 0.3f);
        yield return new WaitForSeconds(0.1f);

        LeanTween.punchScale(LevelUpText.gameObject, 0.2f, 0.3f);
        yield return new WaitForSeconds(0.3f);

        // The texts are still rewritten so that they match whatever the account now holds for the
        // item.
        Description.SetText(activeItem.GetLocalizedDescription());
        Quality.SetText(activeItem.GetHeaderDisplayItemLevel());
        Quality.alpha = 1f;

        if (selectedNode != null)
        {
            selectedNode.GetComponent<WorkshopMenu_ItemNode>().Set(activeItem, true);
        }

        LeanTween.alpha(LevelUpText.gameObject, 0f, 0.3f);
        LeanTween.alpha(BonusText.gameObject, 0f, 0.3f);

        yield return new WaitForSeconds(0.3f);
        LevelUpText.cachedTransform.localScale = textScale;
        BonusText.cachedTransform.localScale = bonusScale;

        //show the buttons
        Description.gameObject.SetActive(true);
        UpgradeButton.SetActive(showUpgradeButton);
        RecycleButton.SetActive(showRecycleButton);

        yield return new WaitForSeconds(0.2f);
        SetSelectionPanelState(true, true);

        // Cleared before the gate reopens, so the next selection loads normally.
        itemUpgradeFailed = false;
        readyToLoad = true;
    }

    /// <summary>
    /// Recycle animation. It plays the recycle sound and dust particles, then after 0.3 s replaces
    /// the shown model with the newly selected item's model, dropped in from above, and slides the
    /// details panel in.
    /// </summary>
    private IEnumerator PlayRecycleSequence (GameObject resource)
    {
        readyToLoad = false;
        SoundManager.ExecuteSoundEvent ("ItemRecycled");
        LeanTween.shakePosition (resource, 15f, 1.2f);
        DisplayUtils.AttachParticle ("Workshop_RecycleDust", activeModel.transform.parent);

        yield return new WaitForSeconds (0.3f);
        Quaternion lastRotation = Quaternion.identity;
        if (activeModel != null) {
            lastRotation = activeModel.transform.rotation;
            //destroy the model that's being recycled
            Destroy (activeModel);
        }

        var newModel = LoadModel (resource);
        var t = newModel.transform;
        // The world rotation is carried over here, whereas LoadNewModel copies local Euler angles.
        t.rotation = lastRotation;
        t.localPosition = new Vector3 (0f, 1000, t.localPosition.z);

        LeanTween.moveLocal (newModel.gameObject, new Vector3 (0f, 0f, t.localPosition.z), 0.25f).setEase (LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds (0.3f);

        SetSelectionPanelState (true, true);
        activeModel = newModel;
        // Cleared so that later selections use the normal load path.
        itemWasRecycled = false;
        readyToLoad = true;
    }

    /// <summary>
    /// Crate opening animation. The crate model still on display plays a clip, particles, a sound
    /// and a wait chosen by the new item's quality. The item's model is then placed straight at the
    /// centre, and the crate is destroyed 0.3 s later. Finally the crate counters are refreshed,
    /// the panel slides in and the hidden grid node is shown.
    /// </summary>
    private IEnumerator PlayCrateOpeningSequence (GameObject resource)
    {
        readyToLoad = false;
        var item = GameMetadata.Items[activeItem.ItemId];
        // Quality 4 and above also shakes the whole menu.
        if (item.Quality > 3) {
            LeanTween.shakePosition (gameObject, 15f, 1.2f);
        }
        // Waits grow with quality: 0.2 s for quality 2, 0.5 s for 3, and 0.9 s for 4 to 6.
        // Qualities 5 and 6 share the open_04 clip, and any other quality uses the quality 2
        // effects.
        switch (item.Quality) {
            case 2:
                if (activeModel.GetComponent<Animation>() != null) {
                    activeModel.GetComponent<Animation>().Play ("open_01");
                }
                DisplayUtils.AttachParticle ("Workshop_BoxOpen_Lvl1", activeModel.transform.parent);
                SoundManager.ExecuteSoundEvent ("CrateOpened_1");
                yield return new WaitForSeconds (0.2f);
                break;
            case 3:
                if (activeModel.GetComponent<Animation>() != null) {
                    activeModel.GetComponent<Animation>().Play ("open_02");
                }
                DisplayUtils.AttachParticle ("Workshop_BoxOpen_Lvl2", activeModel.transform.parent);
                SoundManager.ExecuteSoundEvent ("CrateOpened_2");
                yield return new WaitForSeconds (0.5f);
                break;
            case 4:
                if (activeModel.GetComponent<Animation>() != null) {
                    activeModel.GetComponent<Animation>().Play ("open_03");
                }
                DisplayUtils.AttachParticle ("Workshop_BoxOpen_Lvl3", activeModel.transform.parent);
                SoundManager.ExecuteSoundEvent ("CrateOpened_3");
                yield return new WaitForSeconds (0.9f);
                break;
            case 5:
                if (activeModel.GetComponent<Animation>() != null) {
                    activeModel.GetComponent<Animation>().Play ("open_04");
                }
                DisplayUtils.AttachParticle ("Workshop_BoxOpen_Lvl4", activeModel.transform.parent);
                SoundManager.ExecuteSoundEvent ("CrateOpened_4");
                yield return new WaitForSeconds (0.9f);
                break;
            case 6:
                if (activeModel.GetComponent<Animation>() != null) {
                    activeModel.GetComponent<Animation>().Play ("open_04");
                }
                DisplayUtils.AttachParticle ("Workshop_BoxOpen_Lvl5", activeModel.transform.parent);
                SoundManager.ExecuteSoundEvent ("CrateOpened_5");
                yield return new WaitForSeconds (0.9f);
                break;
            default:
                if (activeModel.GetComponent<Animation>() != null) {
                    activeModel.GetComponent<Animation>().Play ("open_01");
                }
                DisplayUtils.AttachParticle ("Workshop_BoxOpen_Lvl1", activeModel.transform.parent);
                SoundManager.ExecuteSoundEvent ("CrateOpened_1");
                yield return new WaitForSeconds (0.2f);
                break;
        }

        var newModel = LoadModel (resource);
        var t = newModel.transform;
        // There is no drop-in here; the item appears in place while the crate is still shown.
        t.localPosition = new Vector3 (0f, 0f, t.localPosition.z);

        // The crate stays alongside the new model for 0.3 s before it is destroyed.
        yield return new WaitForSeconds (0.3f);
        if (activeModel != null) {
            Destroy (activeModel);
        }
        activeModel = newModel;

        // The owned counts may have changed with the purchase, so the badges and pulses are
        // refreshed.
        UpdateCrateButtons();
        SetSelectionPanelState (true, true);
        // SelectedNode is the grid node that RebuildWorkshop hid through delayShowingSelectedItem.
        if (SelectedNode != null) {
            SelectedNode.SetActive (true);
        }

        // Cleared so that later selections use the normal load path.
        crateWasOpened = false;
        readyToLoad = true;
    }

    #endregion

    #region First Time Experience
    /// <summary>
    /// Shows the first time prompt.
    /// </summary>
    private void FirstTimeReward ()
    {
        Debug.Log ("Workshop - First Time - Showing dialogue");
        StartCoroutine (FirstTimeReward_Routine());
    }

    /// <summary>
    /// First time of the day coroutine.
    /// </summary>
    /// <returns>The IEnumerator.</returns>
    private IEnumerator FirstTimeReward_Routine ()
    {
        // Waits for any running transition, opens the standard crate view, and waits again until
        // the crate model has landed.
        while (!readyToLoad) {
            yield return null;
        }

        OnStandardCrateTapped();
        while (!readyToLoad) {
            yield return null;
        }

        // Closes the gate so taps are ignored while the first dialogue is open. Its callback,
        // FirstTimeReward_PostDialogue, records the tutorial as done.
        readyToLoad = false;
        ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue (DialogueCharacters.Priestess, new string[] { Localization.GetString (LocalizationKeys.MODAL_FIRST_WORKSHOP), Localization.GetString (LocalizationKeys.MODAL_FIRST_WORKSHOP_b) }, Alignment.LEFT) }, FirstTimeReward_PostDialogue, false);
        // readyToLoad is public, so this wait ends once any code sets it true again. The second
        // dialogue is then shown with no callback.
        while (!readyToLoad) {
            yield return null;
        }

        ModalCharacterDialogue.Show (new CharacterDialogue[] { new CharacterDialogue (DialogueCharacters.Priestess, new string[] { Localization.GetString (LocalizationKeys.MODAL_FIRST_WORKSHOP_c), Localization.GetString (LocalizationKeys.MODAL_FIRST_WORKSHOP_d) }, Alignment.LEFT) }, null, false);
    }

    private void FirstTimeReward_PostDialogue ()
    {
        Debug.Log ("Workshop - First Time - Granting chest");
        // Recording completion keeps Awake from starting this flow again.
        Account.ContextualTutorialCompleted (ContextualTutorials.FirstWorkshop);
    }
    #endregion
}

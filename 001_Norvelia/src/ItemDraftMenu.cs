/*
 * Runs a two-phase draft screen. In the first phase the account's drafted items appear as 3D
 * crates; the player opens them one by one and then assigns each item to a drafted character. In
 * the second phase the drafted battle boosts drop as chests, which the player opens before the
 * draft is submitted and the menu closes. Awake builds the crate data and picks the starting
 * phase, coroutines chain the stages, and the public On...Tapped handlers route taps by the object
 * id given with SetId. The flags isClickable, equipItemIsSelected and DraftingCompleted, together
 * with targetCrate and targetCharacter, carry state between taps and coroutines. The static
 * cachedCrateObjects list holds crate records first and is replaced by chest records in the second
 * phase.
 */
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen draft menu; the instance registers itself in ActiveInstance, which Show and Hide
/// check.
/// </summary>
public class ItemDraftMenu : UI_Menu {

  // ========================================================================
  // Inspector Fields

  public LocalizedText TapToAssign;
  public LocalizedText ItemName;
  public LocalizedText ItemDescription;
  public LocalizedText ItemQuality;
  public Image ItemType;
  public Image BurstItem;

  public Image Modal;

  public GameObject Content;

  public GameObject ChestTemplate;
  public GameObject ChestGrid;

  public GameObject CrateTemplate;
  public Transform CrateGridTop;
  public Transform CrateGridBottom;

  public GameObject TeamTemplate;
  public GameObject TeamGrid;
  public GameObject TeamDimmer;

  public GameObject BattleBoostTemplate;

  // ========================================================================
  // Properties

  private static List<ItemCrate> cachedCrateObjects;
  /// <summary>
  /// cachedCrateObjects (above) holds one ItemCrate per crate, or per chest in the second phase, in
  /// index order. cachedCrateData holds one TreasureChest per drafted item id, and its indices
  /// match the crate indices and targetCrate. It is only rebuilt in Awake when drafted items exist.
  /// </summary>
  private static List<TreasureChest> cachedCrateData;

  /// <summary>
  /// Set in Awake; Show does nothing and Hide acts only while it is set.
  /// </summary>
  public static ItemDraftMenu ActiveInstance;

  /// <summary>
  /// Gate for taps. It is cleared while a sequence or animation runs and set again when that ends.
  /// The modal, character, chest and battle boost handlers return early while it is false.
  /// </summary>
  private bool isClickable;
  /// <summary>
  /// Set while PlayCrateOpeningSequence fades in the item texts, so an overlapping opening skips
  /// its own text fade.
  /// </summary>
  private bool isAnimatingText;
  /// <summary>
  /// True once an opened item has been picked for assignment. While true, character taps are
  /// accepted and a modal tap returns to the assignment overview.
  /// </summary>
  private bool equipItemIsSelected;
  /// <summary>
  /// Set when every chest is opened; the next accepted modal tap then runs LoadNextMenu.
  /// </summary>
  private bool DraftingCompleted;
  /// <summary>
  /// Index into cachedCrateObjects and cachedCrateData of the crate being opened or assigned.
  /// </summary>
  private int targetCrate;
  /// <summary>
  /// Character id picked in CharacterSelected, read when the equip confirmation returns.
  /// </summary>
  private int targetCharacter;

  /// <summary>
  /// Polled once per frame by each tutorial wait; reset before a dialogue opens and set by
  /// DialogueCompleted.
  /// </summary>
  private bool dialogueHasCompleted = false;

  // ========================================================================
  // Static

  public static void Show() {
    // A second call does nothing while a menu is registered.
    if (ActiveInstance != null) {
      return;
    }
    UI_Menu.Display("ItemDraftMenu");
  }

  public static void Hide() {
    // No-op when no menu has registered itself.
    if (ActiveInstance == null)
      return;
    ActiveInstance.Close();
  }
  // ========================================================================
  // Unity Lifecycle
  protected override void Awake() {
    base.Awake();
    // Registered before any coroutine below starts.
    ActiveInstance = this;

    // The static list is reset for each new menu; IntroSequence fills it in index order.
    cachedCrateObjects = new List<ItemCrate>();

    // Templates stay hidden; the visible entries are clones of them.
    CrateTemplate.SetActive(false);
    TeamTemplate.SetActive(false);
    ChestTemplate.SetActive(false);
    BattleBoostTemplate.SetActive(false);

    TapToAssign.SetText(352);

    ItemName.SetText(3744);
    ItemQuality.SetText(3745);
    // Item texts and icons start invisible and are faded in by the sequences below.
    ItemQuality.alpha = 0.0f;
    ItemDescription.alpha = 0.0f;
    ItemType.SetAlpha(0.0f);
    BurstItem.SetAlpha(0.0f);

    TeamDimmer.SetUIObjectOpacity(0.0f);
    // Builds the team row from the current equipped draft before either phase starts.
    UpdateTeamIcons();
    ItemType.gameObject.SetActive(false);

    LeanTween.alpha(TeamDimmer, 0.5f, 0.3f);

    // With drafted items the crate phase runs first; otherwise the menu goes straight to the
    // battle boost chests. For example, DraftedItems {12, 40, 7} yields entries 0, 1 and 2 holding
    // items 12, 40 and 7.
    if (Account.DraftedItems != null && Account.DraftedItems.Count > 0) {
      cachedCrateData = new List<TreasureChest>();
      foreach (int ii in Account.DraftedItems) {
        TreasureChest chestData = new TreasureChest();
        chestData.Item = ii;
        cachedCrateData.Add(chestData);
      }
      StartCoroutine(IntroSequence());
    } else {
      StartCoroutine(BeginDraftingBattleBoosts());
    }

    SoundManager.ExecuteSoundEvent("BattleStarted");
  }

  /// <summary>
  /// Callback passed to ModalCharacterDialogue.Show; it ends the wait loops in the coroutines.
  /// </summary>
  private void DialogueCompleted() {
    dialogueHasCompleted = true;
  }

  #region Crate Sequence

  /// <summary>
  /// Fades in the modal and creates every crate. It then spawns them 0.15 seconds apart, shows the
  /// tutorial if its profile key is absent, bounces the quality text and enables taps.
  /// </summary>
  private IEnumerator IntroSequence() {
    isClickable = false;
    LeanTween.alpha(Modal.gameObject, 0.85f, 0.25f);
    yield return new WaitForSeconds(0.2f);

    // Each successful LoadCrate appends one entry, so passing the current count as the id loads
    // crates 0, 1, 2 and onward until both lists have the same length.
    while (cachedCrateObjects.Count < cachedCrateData.Count) {
      LoadCrate(cachedCrateObjects.Count);
    }

    // Each row stays active only if it received at least one crate.
    CrateGridTop.gameObject.SetActive(CrateGridTop.gameObject.GetImmediateChildren().Count > 0);
    CrateGridBottom.gameObject.SetActive(CrateGridBottom.gameObject.GetImmediateChildren().Count > 0);
    yield return null;

    foreach (ItemCrate crate in cachedCrateObjects) {
      StartCoroutine(SpawnCrate(crate));
      yield return new WaitForSeconds(0.15f);
    }
    yield return new WaitForSeconds(0.2f);

    // Tutorial Conversation
    if (!Account.HasProfileItem("ETD_T3")) {

      #pragma warning disable CS0618
      Account.AddOrUpdateProfileItem("ETD_T3", "1");
      #pragma warning restore CS0618

      dialogueHasCompleted = false;
      ModalCharacterDialogue.Show(
          new CharacterDialogue[] {
            new CharacterDialogue(DialogueCharacters.Priestess,
                new string[] {
                      Localization.GetString(3746),
                      Localization.GetString(3747),
                      Localization.GetString(3748)
                },
                Alignment.RIGHT)
          },
          DialogueCompleted, true);
      // Waits frame by frame until DialogueCompleted fires.
      while (!dialogueHasCompleted) {
        yield return null;
      }
    }

    // The quality text drops in from 10x scale with a bounce, then the content panel punches and
    // shakes before taps are enabled.
    LeanTween.alpha(ItemQuality.gameObject, 1.0f, 0.2f);
    LeanTween.scale(ItemQuality.gameObject, new Vector3(1, 1, 1), 0.7f).setEase(LeanTweenType.easeOutBounce).setFrom(new Vector3(10, 10, 1));
    yield return new WaitForSeconds(0.2f);
    LeanTween.punchScale(Content, 0.2f, 1);
    LeanTween.shakePosition(Content, 15, 0.3f);
    yield return new WaitForSeconds(0.2f);
    isClickable = true;
  }

  /// <summary>
  /// Load in the 3d Crates
  /// </summary>
  private void LoadCrate(int id) {
    // Every crate uses the same premium crate prefab; the item's quality only shows later, in the
    // opening animation.
    GameObject crateAsset = Instantiate((GameObject)Resources.Load("UI/Prefabs/Assets/TreasureChest_PremiumCrate", typeof(GameObject)));

    if (crateAsset == null) {
      Debug.LogErrorFormat("Failed to load Resource for Crate type [{0}]", cachedCrateData[id].ChestType.ToString());
      return;
    }

    // The container is a UI clone of CrateTemplate that receives the crate's 3D render. Its id is
    // the crate index, which OnCrateTapped reads back.
    GameObject containerObj = Instantiate(CrateTemplate);
    containerObj.SetActive(true);
    Transform containerTransform = containerObj.transform;
    containerTransform.SetParent(GetGridContainerForCrate(id));
    containerTransform.localPosition = Vector3.zero;
    containerTransform.localScale = CrateTemplate.transform.localScale;
    containerObj.SetId(id);

    // Id is the index into cachedCrateData, Object is the 3D model and Container is the UI slot.
    ItemCrate data = new ItemCrate();
    data.Id = id;
    data.Opened = false;
    data.Container = containerObj.GetComponent<RectTransform>();
    data.Object = crateAsset.transform;

    cachedCrateObjects.Add(data);
  }

  /// <summary>
  /// Renders the crate model into its container's RawImage through the camera returned by Render3D,
  /// then animates it in.
  /// </summary>
  private IEnumerator SpawnCrate(ItemCrate crate) {
    RawImage image = crate.Container.GetComponent<RawImage>();
    Camera cam = image.Render3D(crate.Object.gameObject);
    cam.orthographicSize = 555;
    image.SetAlpha(1);

    // Starts at 1% scale, 500 units deep, with an extra random yaw between 0 and 360 degrees.
    crate.Object.localScale = Vector3.one * 0.01f;
    crate.Object.localPosition = new Vector3(0, 0, 500);
    crate.Object.localEulerAngles += new Vector3(0, MathUtils.GetRandomFloat(0, 360), 0);

    yield return new WaitForSeconds(0.1f);
    // Settles over 1 second to a tilt of (-15, -40 plus or minus 10, 14) degrees with a bounce,
    // while scaling elastically to full size.
    LeanTween.rotateLocal(crate.Object.gameObject, new Vector3(-15, -40 + MathUtils.GetRandomFloat(-10, 10), 14), 1).setEase(LeanTweenType.easeOutBounce);
    LeanTween.scale(crate.Object.gameObject, Vector3.one, 1).setEase(LeanTweenType.easeOutElastic);

    yield return new WaitForSeconds(0.25f);
    // Range and Frequency are the same for every crate, but each crate gets its own random Seed
    // between 0 and 1.
    FloatingObjectController floatingController = crate.Object.gameObject.AddComponent<FloatingObjectController>();
    floatingController.Range = 7;
    floatingController.Frequency = 2;
    floatingController.Seed = MathUtils.GetRandomFloat(0, 1);
  }

  /// <summary>
  /// Indices 3, 4 and 6 go to the bottom row, and every other index goes to the top. For example,
  /// seven crates put 0, 1, 2 and 5 on top and 3, 4 and 6 below. Picking the bottom row also
  /// activates it.
  /// </summary>
  private Transform GetGridContainerForCrate(int num) {
    switch (num) {
      case 3:
      case 4:
      case 6:
        CrateGridBottom.gameObject.SetActive(true);
        return CrateGridBottom;
      default:
        return CrateGridTop;
    }
  }

  /// <summary>
  /// An unopened crate opens at once, with no isClickable check. An opened crate, once taps are
  /// allowed, shows its item. When no crate is left unopened, that tap also selects the crate for
  /// assignment.
  /// </summary>
  private void CrateTapped(int num) {
    // Ids beyond the loaded list are logged and ignored.
    if (num >= cachedCrateObjects.Count) {
      Debug.LogError(string.Format("Invalid Crate Tapped [{0}]", num));
      return;
    }

    if (!cachedCrateObjects[num].Opened) {
      OpenCrate(num);
      return;
    }

    if (!isClickable) {
      return;
    }

    SelectCrate(num);

    if (!cachedCrateObjects.Any(i => !i.Opened)) {
      StartCoroutine(AssignmentItemSelected(num));
    }
  }

  /// <summary>
  /// Shows the item of crate num at full alpha and unit scale, undoing the hidden or scaled states
  /// left by the intro and opening animations.
  /// </summary>
  private void SelectCrate(int num) {
    // The crate's item id indexes GameMetadata.Items, and ItemData is built from that entry's ID
    // to get the localized name and description.
    Item item = GameMetadata.Items[cachedCrateData[num].Item];
    ItemData data = new ItemData(item.ID);
    ItemName.SetText(data.GetLocalizedName());
    ItemQuality.SetText(item.KeywordId);
    ItemDescription.SetText(data.GetLocalizedDescription());

    ItemType.gameObject.SetActive(true);
    DisplayUtils.SetItemQualityIcon(item.ID, ItemType);
    ItemName.alpha = 1;
    ItemQuality.alpha = 1;
    ItemDescription.alpha = 1;
    ItemType.SetAlpha(1);
    ItemName.cachedTransform.localScale = new Vector3(1, 1, 1);
    ItemQuality.cachedTransform.localScale = new Vector3(1, 1, 1);
    ItemDescription.cachedTransform.localScale = new Vector3(1, 1, 1);
    ItemType.rectTransform.localScale = new Vector3(1, 1, 1);
  }

  /// <summary>
  /// Dynamically load in the item for the specific Crate.
  /// </summary>
  private void OpenCrate(int num) {
    // Taps stay blocked until the opening sequence, or the no-model branch below, turns them back
    // on.
    isClickable = false;
    targetCrate = num;
    ItemCrate crate = cachedCrateObjects[num];
    // Marked opened before any animation, so another tap on this crate takes the opened path in
    // CrateTapped.
    crate.Opened = true;
    LeanTween.punchScale(crate.Object.gameObject, 0.2f, 1);

    // Start item and Crate in hidden state for animations
    ItemName.alpha = 0.0f;
    ItemQuality.alpha = 0.0f;
    ItemDescription.alpha = 0.0f;
    ItemType.SetAlpha(0.0f);
    ItemType.gameObject.SetActive(true);
    // Texts are filled while hidden; PlayCrateOpeningSequence fades them in.
    Item item = GameMetadata.Items[cachedCrateData[targetCrate].Item];
    ItemData tempData = new ItemData(item.ID);
    ItemName.SetText(tempData.GetLocalizedName());
    ItemQuality.SetText(item.KeywordId);
    ItemDescription.SetText(tempData.GetLocalizedDescription());
    DisplayUtils.SetItemQualityIcon(item.ID, ItemType);
    // The model prefab path is built from the item id; for example, item 57 loads Asset
    // Bundles/Items/I1/Item_57/prefabs/Item_57.
    GameObject itemAssetPrefab = (GameObject)Resources.Load(string.Format("Asset Bundles/Items/I1/Item_{0}/prefabs/Item_{0}", item.ID), typeof(GameObject));
    // Without a model the crate stays opened and no animation plays. Taps come back if unopened
    // crates remain; otherwise assignment starts directly.
    if (itemAssetPrefab == null) {
      if (cachedCrateObjects.Any(i => !i.Opened)) {
        isClickable = true;
      } else {
        StartCoroutine(AssignItemsToCharacters());
      }
      return;
    }
    GameObject itemModel = Instantiate(itemAssetPrefab);
    // The item model is rendered into the same RawImage, using the Camera found on or above the
    // crate object.
    crate.Container.GetComponent<RawImage>().Render3D(itemModel, crate.Object.GetComponentInParent<Camera>());

    StartCoroutine(PlayCrateOpeningSequence(itemModel, crate));
  }

  /// <summary>
  /// Plays the open animation chosen by item quality, reveals the model and fades in the texts. It
  /// then either re-enables taps or, after the last crate, waits for a press and starts assignment.
  /// </summary>
  private IEnumerator PlayCrateOpeningSequence(GameObject itemModel, ItemCrate crateData) {
    // targetCrate was set to this crate by OpenCrate just before this coroutine started.
    Item item = GameMetadata.Items[cachedCrateData[targetCrate].Item];
    // Items of quality 4 and above also shake the content panel.
    if (item.Quality > 3) {
      LeanTween.shakePosition(Content, 15, 0.8f);
    }
    // The model stays hidden until the crate's open animation has played.
    itemModel.SetActive(false);

    crateData.Container.localEulerAngles = Vector3.zero;
    LeanTween.scale(crateData.Object.gameObject, crateData.Object.localScale * 1.2f, 0.3f).setEase(LeanTweenType.easeOutQuad);
    // Quality selects the animation, particle, sound and wait. Quality 2 plays open_01 and waits
    // 0.3s; 3 plays open_02, 0.5s; 4 plays open_03, 1s. Qualities 5 and 6 both play open_04 with
    // different particles and sounds, 1s. Any other value takes the common case, which matches
    // quality 2. For example, quality 4 shows the model after 1s plus 0.1s.
    switch (item.Quality) {
      case 2:
        crateData.Object.GetComponent<Animation>().Play("open_01");
        DisplayUtils.AttachParticle("Workshop_BoxOpen_Lvl1", crateData.Object.transform.parent, true);
        SoundManager.ExecuteSoundEvent("CrateOpened_1");
        yield return new WaitForSeconds(0.3f);
        break;
      case 3:
        crateData.Object.GetComponent<Animation>().Play("open_02");
        DisplayUtils.AttachParticle("Workshop_BoxOpen_Lvl2", crateData.Object.transform.parent, true);
        SoundManager.ExecuteSoundEvent("CrateOpened_2");
        yield return new WaitForSeconds(0.5f);
        break;
      case 4:
        crateData.Object.GetComponent<Animation>().Play("open_03");
        DisplayUtils.AttachParticle("Workshop_BoxOpen_Lvl3", crateData.Object.transform.parent, true);
        SoundManager.ExecuteSoundEvent("CrateOpened_3");
        yield return new WaitForSeconds(1f);
        break;
      case 5:
        crateData.Object.GetComponent<Animation>().Play("open_04");
        DisplayUtils.AttachParticle("Workshop_BoxOpen_Lvl4", crateData.Object.transform.parent, true);
        SoundManager.ExecuteSoundEvent("CrateOpened_4");
        yield return new WaitForSeconds(1f);
        break;
      case 6:
        crateData.Object.GetComponent<Animation>().Play("open_04");
        DisplayUtils.AttachParticle("Workshop_BoxOpen_Lvl5", crateData.Object.transform.parent, true);
        SoundManager.ExecuteSoundEvent("CrateOpened_5");
        yield return new WaitForSeconds(1f);
        break;
      default: // Common Crate
        crateData.Object.GetComponent<Animation>().Play("open_01");
        DisplayUtils.AttachParticle("Workshop_BoxOpen_Lvl1", crateData.Object.transform.parent, true);
        SoundManager.ExecuteSoundEvent("CrateOpened_1");
        yield return new WaitForSeconds(0.3f);
        break;
    }
    yield return new WaitForSeconds(0.1f);
    itemModel.SetActive(true);

    // Skips the text fade when another opening is already running it.
    if (!isAnimatingText) {
      isAnimatingText = true;
      ItemName.alpha = 0.0f;
      LeanTween.alpha(ItemName.gameObject, 1.0f, 0.2f).setEase(LeanTweenType.easeOutQuad);
      yield return new WaitForSeconds(0.1f);
      ItemType.SetAlpha(0.0f);
      LeanTween.alpha(ItemType.gameObject, 1.0f, 0.3f).setEase(LeanTweenType.easeOutQuad);
      yield return new WaitForSeconds(0.1f);
      ItemQuality.alpha = 0.0f;
      LeanTween.alpha(ItemQuality.gameObject, 1.0f, 0.2f).setEase(LeanTweenType.easeOutQuad);
      yield return new WaitForSeconds(0.2f);
      isAnimatingText = false;
    }

    // The crate model is hidden once the item model is showing.
    crateData.Object.gameObject.SetActive(false);
    yield return new WaitForSeconds(0.1f);

    // With crates left, taps resume. After the last crate, the coroutine polls each frame until
    // mouse button 0 is held, then moves to assignment, leaving isClickable false until that
    // sequence ends.
    if (cachedCrateObjects.Any(i => !i.Opened)) {
      isClickable = true;
    } else {
      while (!Input.GetMouseButton(0)) {
        yield return null;
      }

      StartCoroutine(AssignItemsToCharacters());
    }
  }

  /// <summary>
  /// Returns to the assignment overview. It hides the item details, dims the team row to 0.5, shows
  /// every remaining crate at full alpha and prompts for a pick. It runs after the last crate
  /// opens, after each confirmed equip and when the modal is tapped with an item selected.
  /// </summary>
  private IEnumerator AssignItemsToCharacters() {

    equipItemIsSelected = false;
    BurstItem.SetAlpha(0f);

    // A one-frame wait lets containers removed with Destroy in EquipCharacterConfirmed disappear
    // before the rows count their children.
    yield return null;

    CrateGridTop.gameObject.SetActive(CrateGridTop.gameObject.GetImmediateChildren().Count > 0);
    CrateGridBottom.gameObject.SetActive(CrateGridBottom.gameObject.GetImmediateChildren().Count > 0);

    LeanTween.alpha(TeamDimmer, 0.5f, 0.3f);
    LeanTween.alpha(ItemType.gameObject, 0.0f, 0.2f);
    LeanTween.alpha(ItemQuality.gameObject, 0.0f, 0.2f);
    LeanTween.alpha(ItemName.gameObject, 0.0f, 0.2f);
    LeanTween.alpha(ItemDescription.gameObject, 0.0f, 0.2f);
    TapToAssign.alpha = 0;
    LeanTween.alpha(TapToAssign.gameObject, 1.0f, 0.2f).setEase(LeanTweenType.easeInQuad);

    yield return new WaitForSeconds(0.1f);

    foreach (ItemCrate crate in cachedCrateObjects) {
      // A destroyed container compares equal to null through Unity's overloaded equality, so
      // equipped crates are skipped.
      if (crate.Container == null || crate.Container.gameObject == null) {
        continue;
      }
      LeanTween.alpha(crate.Container.gameObject, 1.0f, 0.2f).setEase(LeanTweenType.easeInQuad);
    }

    ItemType.gameObject.SetActive(false);
    ItemName.SetText(3749);
    ItemQuality.SetText(3750);
    TapToAssign.SetText(3751);
    LeanTween.alpha(ItemName.gameObject, 1.0f, 0.2f);
    LeanTween.alpha(ItemQuality.gameObject, 1.0f, 0.3f);
    TapToAssign.alpha = 0;
    LeanTween.alpha(TapToAssign.gameObject, 1.0f, 0.2f).setEase(LeanTweenType.easeInQuad);

    yield return new WaitForSeconds(0.2f);

    // Tutorial Conversation
    if (!Account.HasProfileItem("ETD_T5")) {

      #pragma warning disable CS0618
      Account.AddOrUpdateProfileItem("ETD_T5", "1");
      #pragma warning restore CS0618

      dialogueHasCompleted = false;
      ModalCharacterDialogue.Show(
          new CharacterDialogue[] {
            new CharacterDialogue(DialogueCharacters.Priestess,
                new string[] {
                      Localization.GetString(3752),
                      Localization.GetString(3753),
                      Localization.GetString(3754),
                      Localization.GetString(3755),
                      Localization.GetString(3756)
                },
                Alignment.RIGHT)
          },
          DialogueCompleted, true);
      while (!dialogueHasCompleted) {
        yield return null;
      }
    }

    // Crate taps now take CrateTapped's opened path, which selects an item for assignment.
    isClickable = true;
  }

  /// <summary>
  /// Selects crate num for assignment. It highlights that crate at full alpha, fades the others to
  /// 0.3, shows its description, removes the team dimmer and waits for a character tap.
  /// </summary>
  private IEnumerator AssignmentItemSelected(int num) {
    equipItemIsSelected = true;
    isClickable = false;
    targetCrate = num;
    ItemCrate crateData = cachedCrateObjects[num];
    crateData.Opened = true;

    TapToAssign.alpha = 0;
    LeanTween.alpha(TapToAssign.gameObject, 1.0f, 0.2f).setEase(LeanTweenType.easeInQuad);

    foreach (ItemCrate crate in cachedCrateObjects) {
      if (crate.Container == null || crate.Container.gameObject == null) {
        continue;
      }
      if (crate == crateData)
        LeanTween.alpha(crate.Container.gameObject, 1.0f, 0.2f).setEase(LeanTweenType.easeInQuad);
      else
        LeanTween.alpha(crate.Container.gameObject, 0.3f, 0.2f).setEase(LeanTweenType.easeInQuad);
    }

    // crateData.Id is the index into cachedCrateData, so this reads the selected crate's item id.
    ItemData data = new ItemData(cachedCrateData[crateData.Id].Item, 1);
    ItemDescription.SetText(data.GetLocalizedDescription());
    ItemDescription.alpha = 0;
    LeanTween.alpha(ItemDescription.gameObject, 1.0f, 0.2f).setEase(LeanTweenType.easeInQuad);

    TapToAssign.SetText(3757);
    TapToAssign.alpha = 0;
    LeanTween.alpha(TapToAssign.gameObject, 1.0f, 0.2f).setEase(LeanTweenType.easeInQuad);

    // The team row stays undimmed while an item is selected; AssignItemsToCharacters restores the
    // dimmer to 0.5.
    LeanTween.alpha(TeamDimmer, 0f, 0.3f);

    yield return new WaitForSeconds(0.2f);

    // Tutorial Conversation
    if (!Account.HasProfileItem("ETD_T6")) {

      #pragma warning disable CS0618
      Account.AddOrUpdateProfileItem("ETD_T6", "1");
      #pragma warning restore CS0618

      dialogueHasCompleted = false;
      ModalCharacterDialogue.Show(
          new CharacterDialogue[] {
            new CharacterDialogue(DialogueCharacters.Priestess,
                new string[] {
                      Localization.GetString(3758)
                },
                Alignment.RIGHT)
          },
          DialogueCompleted, true);
      while (!dialogueHasCompleted) {
        yield return null;
      }
    }

    // From here OnCharacterTapped accepts taps, and OnModalTapped cancels the selection.
    isClickable = true;
  }

  /// <summary>
  /// Disables taps, fades the modal out over 0.25s and closes the menu after 0.3s.
  /// </summary>
  private IEnumerator CloseSequence() {
    isClickable = false;
    LeanTween.alpha(Modal.gameObject, 0, 0.25f);

    yield return new WaitForSeconds(0.3f);
    Close();
  }

  /// <summary>
  /// Rebuilds the team row from Account.EquippedDraftCharacters. Old entries are destroyed
  /// immediately, and one TeamTemplate clone is made per character id known to GameMetadata, with
  /// that id set for OnCharacterTapped. Only the character equal to triggerAnimId gets the equip
  /// animation, so the default 0 animates none unless a character has id 0.
  /// </summary>
  private void UpdateTeamIcons(int triggerAnimId = 0) {
    TeamGrid.DestroyImmediateChildren();

    foreach (int cid in Account.EquippedDraftCharacters.Keys) {
      // Characters missing from metadata get no entry.
      if (!GameMetadata.Characters.ContainsKey(cid)) {
        continue;
      }

      GameObject cp = Instantiate(TeamTemplate);
      cp.SetActive(true);
      Transform cpt = cp.transform;
      cpt.SetParent(TeamTemplate.transform.parent);
      cpt.localPosition = TeamTemplate.transform.localPosition;
      cpt.localScale = TeamTemplate.transform.localScale;
      cp.SetId(cid);

      // Character & Item Renderers
      foreach (RawImage image in cp.GetComponentsInChildren<RawImage>()) {
        if (image.name.Contains("CharacterIcon")) {
          // Elite characters pass 1 to SetCharacterIcon; all others pass 3.
          DisplayUtils.SetCharacterIcon(cid, GameMetadata.Characters[cid].IsElite ? 1 : 3, image, false, false);
        }

        // Item Icons
        if (image.name == "ItemIcon1") {
          // ItemIcon1, ItemIcon2 and ItemIcon3 show the character's items at indices 0, 1 and 2.
          SetupItemIconOnCharacter(image, 0, cid, cid == triggerAnimId);
        }

        // Item Icons
        if (image.name == "ItemIcon2") {
          SetupItemIconOnCharacter(image, 1, cid, cid == triggerAnimId);
        }

        // Item Icons
        if (image.name == "ItemIcon3") {
          SetupItemIconOnCharacter(image, 2, cid, cid == triggerAnimId);
        }
      }
    }
  }

  /// <summary>
  /// Shows item num of character cid in s, or disables s when the character has no item at that
  /// index. For example, with two equipped items, ItemIcon1 and ItemIcon2 show and ItemIcon3 is
  /// disabled. When animate is set, the icon punches, plays the equip sound and gets a lock
  /// particle.
  /// </summary>
  private void SetupItemIconOnCharacter(RawImage s, int num, int cid, bool animate) {
    if (Account.EquippedDraftCharacters[cid].Count > num) {
      s.enabled = true;
      DisplayUtils.SetItemIcon(Account.EquippedDraftCharacters[cid][num], s, false, false);
      if (animate) {
        LeanTween.punchScale(s.gameObject, 0.2f, 1);
        SoundManager.ExecuteSoundEvent("OnCharacterEquipped");
        DisplayUtils.LoadUIParticle("Char_Equipment_Lock", s.transform.parent, Vector3.back * 100, 1, 1);
      }
    } else {
      s.enabled = false;
    }
  }

  /// <summary>
  /// Remembers the character and opens the confirmation for the selected crate's item; the two
  /// callbacks decide what follows.
  /// </summary>
  private void CharacterSelected(int id) {
    targetCharacter = id;

    EquipDraftItemConfirmation.Show(
      cachedCrateData[targetCrate].Item, 
      id, EquipCharacterConfirmed, 
      EquipCharacterCanceled);
  }

  /// <summary>
  /// Cancelling leaves equipItemIsSelected and isClickable as they were, so another character can
  /// be tapped.
  /// </summary>
  private void EquipCharacterCanceled() {
  }

  /// <summary>
  /// Sends the choice to Account, rebuilds the team row with this character animated, removes the
  /// crate's container and marks the crate equipped. If any crate is still unequipped, the player
  /// returns to the overview; otherwise the battle boost phase begins.
  /// </summary>
  private void EquipCharacterConfirmed() {
    Account.SubmitDraftItemSelection(targetCharacter, cachedCrateData[targetCrate].Item);
    UpdateTeamIcons(targetCharacter);
    var crate = cachedCrateObjects[targetCrate];
    // With its container destroyed, this crate can no longer be tapped.
    Destroy(crate.Container.gameObject);
    crate.Equipped = true;

    if (cachedCrateObjects.Any(i => !i.Equipped)) {
      StartCoroutine(AssignItemsToCharacters());
    } else {
      StartCoroutine(BeginDraftingBattleBoosts());
    }
  }

  #endregion

  #region Chest Sequence

  /// <summary>
  /// Starts the battle boost phase. It fades out the item UI, switches the headings and replaces
  /// cachedCrateObjects with a fresh list. It then loads one chest per drafted battle boost, shows
  /// the tutorial if needed and enables taps.
  /// </summary>
  private IEnumerator BeginDraftingBattleBoosts() {
    isClickable = false;
    equipItemIsSelected = false;
    ItemType.gameObject.SetActive(false);
    TapToAssign.SetText(352);

    ItemName.alpha = 1.0f;
    LeanTween.alpha(ItemName.gameObject, 0.0f, 0.2f).setEase(LeanTweenType.easeInQuad);
    ItemType.SetAlpha(1.0f);
    LeanTween.alpha(ItemType.gameObject, 0.0f, 0.2f).setEase(LeanTweenType.easeInQuad);
    BurstItem.SetAlpha(1.0f);
    LeanTween.alpha(BurstItem.gameObject, 0.0f, 0.2f).setEase(LeanTweenType.easeInQuad);
    yield return new WaitForSeconds(0.1f);

    ItemQuality.alpha = 1.0f;
    LeanTween.alpha(ItemQuality.gameObject, 0.0f, 0.3f).setEase(LeanTweenType.easeInQuad);
    yield return new WaitForSeconds(0.1f);

    ItemDescription.alpha = 1.0f;
    LeanTween.alpha(ItemDescription.gameObject, 0.0f, 0.3f).setEase(LeanTweenType.easeInQuad);
    yield return new WaitForSeconds(0.1f);

    ItemName.SetText(2698);
    ItemQuality.SetText(3761);
    LeanTween.alpha(ItemName.gameObject, 1.0f, 0.2f);
    LeanTween.alpha(ItemQuality.gameObject, 1.0f, 0.2f);
    // Crate records are dropped here; from now on, list indices are chest indices.
    cachedCrateObjects = new List<ItemCrate>();

    yield return new WaitForSeconds(0.3f);
    // Chest indices follow the order of Account.DraftedBattleBoosts.
    for (int ii = 0; ii < Account.DraftedBattleBoosts.Count; ii++) {
      LoadChest(ii);
    }

    yield return new WaitForSeconds(0.7f);

    // Tutorial Conversation
    if (!Account.HasProfileItem("ETD_T7")) {

      #pragma warning disable CS0618
      Account.AddOrUpdateProfileItem("ETD_T7", "1");
      #pragma warning restore CS0618

      dialogueHasCompleted = false;
      ModalCharacterDialogue.Show(
          new CharacterDialogue[] {
            new CharacterDialogue(DialogueCharacters.Priestess,
                new string[] {
                      Localization.GetString(3762),
                      Localization.GetString(3763),
                      Localization.GetString(3764),
                },
                Alignment.RIGHT)
          },
          DialogueCompleted, true);
      while (!dialogueHasCompleted) {
        yield return null;
      }
    }

    isClickable = true;
  }

  /// <summary>
  /// Creates chest num. It clones the medium chest prefab and renders it, invisible, into a
  /// ChestTemplate clone whose id is num. The drop animation and sound are scheduled through
  /// AlertManager.
  /// </summary>
  private void LoadChest(int num) {
    // In the chest phase ItemCrate.Id holds this battle boost id, not an index as in the crate
    // phase.
    int dataId = Account.DraftedBattleBoosts[num];

    GameObject l = Instantiate((GameObject)Resources.Load("UI/Prefabs/Assets/TreasureChest_Medium", typeof(GameObject)));
    if (l == null)
      return;
    GameObject container = Instantiate(ChestTemplate);
    container.SetActive(true);
    Transform containerTransform = container.transform;
    containerTransform.SetParent(ChestTemplate.transform.parent);
    containerTransform.localEulerAngles = Vector3.zero;
    container.SetId(num);

    Transform chestTransform = l.transform;
    RawImage chestRenderer = container.GetComponent<RawImage>();
    chestRenderer.Render3D(l, null, false, 1f, false);
    chestRenderer.SetAlpha(0);
    chestTransform.localScale = Vector3.one * 7;
    chestTransform.localPosition = new Vector3(0, -10, 500);
    // First callback: anchors the impact particle to the top centre of the chest image, plays the
    // drop animation and fades the container in.
    AlertManager.RegisterEvent(0.3f, delegate (object[] i) {
      RawImage p = DisplayUtils.LoadUIParticle("Battle_ChestMedium_Impact", chestRenderer.transform);
      RectTransform pr = p.rectTransform;
      pr.anchorMin = new Vector2(0.5f, 1f);
      pr.anchorMax = new Vector2(0.5f, 1f);
      pr.pivot = new Vector2(0.5f, 1f);
      pr.anchoredPosition = Vector2.zero;
      chestTransform.GetComponent<Animation>().Play("drop");
      LeanTween.alpha(container, 1.0f, 0.2f);
    });
    // Second callback only plays the drop sound, registered with a longer delay than the first.
    AlertManager.RegisterEvent(0.6f, delegate (object[] i) {
      SoundManager.ExecuteSoundEvent("ChestDrop");
    });


    // Records are added in index order, matching the container id num.
    ItemCrate crate = new ItemCrate();
    crate.Container = containerTransform;
    crate.Object = chestTransform;
    crate.Opened = false;
    crate.Id = dataId;
    cachedCrateObjects.Add(crate);
  }

  /// <summary>
  /// An opened chest forwards the tap to OnModalTapped, which moves on only once every chest is
  /// opened; an unopened chest starts OpenChest.
  /// </summary>
  private void ChestTapped(int id) {
    if (cachedCrateObjects[id].Opened) {
      OnModalTapped();
      return;
    }

    StartCoroutine(OpenChest(id));
  }

  /// <summary>
  /// Plays the chest's open animation and particle, and spawns a battle boost icon that rises 310
  /// units above the chest hitbox. BurstItem moves under the icon, and the texts take the boost's
  /// name, cost and description before fading in.
  /// </summary>
  private IEnumerator OpenChest(int id) {
    isClickable = false;
    BurstItem.SetAlpha(0);
    ItemName.alpha = 0;
    ItemQuality.alpha = 0;
    SoundManager.ExecuteSoundEvent("ChestOpened");

    ItemCrate chestData = cachedCrateObjects[id];
    Image hitbox = chestData.Container.GetComponentInChildren<Image>();
    RectTransform hitboxTransform = hitbox.rectTransform;
    chestData.Object.GetComponent<Animation>().Play("open");
    chestData.Opened = true;

    RawImage img = DisplayUtils.LoadUIParticle("Battle_ChestMedium_Open", chestData.Container);
    RectTransform r = img.rectTransform;
    r.anchorMin = new Vector2(0.5f, 0.5f);
    r.anchorMax = new Vector2(0.5f, 0.5f);
    r.pivot = new Vector2(0.5f, 0.5f);
    r.anchoredPosition = new Vector2(0, -128);

    // Instantiate Battle Boost Asset
    GameObject battleBoostObj = Instantiate(BattleBoostTemplate);
    battleBoostObj.SetActive(true);
    Transform bbt = battleBoostObj.transform;
    bbt.SetParent(BattleBoostTemplate.transform.parent);
    battleBoostObj.GetComponent<RawImage>().SetAlpha(0);
    RectTransform burstTransform = BurstItem.rectTransform;
    // BurstItem is reparented to the new icon, so it follows the rise animation; its anchored
    // position is reset to the icon's centre.
    burstTransform.SetParent(bbt);
    burstTransform.anchoredPosition = Vector2.zero;

    LeanTween.alpha(battleBoostObj, 1, 0.5f).setEase(LeanTweenType.easeInQuad);
    LeanTween.scale(battleBoostObj, Vector3.one, 0.5f).setFrom(new Vector3(0.01f, 0.01f, 1f)).setEase(LeanTweenType.easeOutQuad);
    LeanTween.move(battleBoostObj, hitboxTransform.position + Vector3.up * 310, 0.5f).setFrom(hitboxTransform.position).setEase(LeanTweenType.easeOutQuad);

    LeanTween.alpha(BurstItem.gameObject, 0.25f, 0.5f).setEase(LeanTweenType.easeInQuad);
    LeanTween.scale(BurstItem.gameObject, new Vector3(1.5f, 1.5f, 1f), 0.5f).setFrom(new Vector3(0.1f, 0.1f, 1f)).setEase(LeanTweenType.easeOutQuad);

    // The icon shares the chest index as its id, so OnBattleBoostTapped finds the same record.
    battleBoostObj.SetId(id);
    DisplayUtils.SetAbilityIcon(GameMetadata.BattleBoosts[chestData.Id].AbilityID, battleBoostObj.GetComponentInChildren<RawImage>(), false, false);

    yield return new WaitForSeconds(0.3f);

    ItemDescription.alpha = 0;
    BattleBoost boost = GameMetadata.BattleBoosts[chestData.Id];
    // Only the x of the name's world position is reset to 0; y and z are kept.
    ItemName.cachedTransform.position = new Vector3(0, ItemName.cachedTransform.position.y, ItemName.cachedTransform.position.z);
    ItemName.SetText(boost.NameId);
    ItemQuality.SetText(3765, 0, boost.APCost);
    ItemDescription.SetText(boost.DescriptionId);

    yield return new WaitForSeconds(0.1f);
    ItemName.alpha = 0;
    LeanTween.alpha(ItemName.gameObject, 1.0f, 0.2f).setEase(LeanTweenType.easeInQuad);
    yield return new WaitForSeconds(0.1f);
    ItemQuality.alpha = 0;
    LeanTween.alpha(ItemQuality.gameObject, 1.0f, 0.3f).setEase(LeanTweenType.easeInQuad);
    yield return new WaitForSeconds(0.1f);

    ItemDescription.alpha = 0;
    LeanTween.alpha(ItemDescription.gameObject, 1.0f, 0.3f).setEase(LeanTweenType.easeInQuad);
    yield return new WaitForSeconds(0.1f);

    // From here Object points at the battle boost icon, which BattleBoostPressed and LoadNextMenu
    // use instead of the chest model.
    chestData.Object = bbt;
    isClickable = true;

    // After the last chest, DraftingCompleted lets the next accepted modal tap, or a tap on an
    // opened chest, run LoadNextMenu.
    if (!cachedCrateObjects.Any(c => !c.Opened)) {
      DraftingCompleted = true;
    }
  }

  /// <summary>
  /// Shows the details of an opened boost again and moves BurstItem to its icon's world position.
  /// </summary>
  private void BattleBoostPressed(int id) {
    ItemCrate chestData = cachedCrateObjects[id];

    BattleBoost boost = GameMetadata.BattleBoosts[chestData.Id];
    ItemName.SetText(boost.NameId);
    ItemQuality.SetText(3765, 0, boost.APCost);
    ItemDescription.SetText(boost.DescriptionId);
    BurstItem.transform.position = chestData.Object.position;
  }

  /// <summary>
  /// Ends the draft. It fades the texts, burst, dimmer and modal, fades each battle boost icon 0.1s
  /// apart and punches each team member. After 1s it shows the last tutorial, then submits the
  /// draft.
  /// </summary>
  private IEnumerator LoadNextMenu() {
    isClickable = false;
    ItemName.alpha = 1.0f;
    LeanTween.alpha(ItemName.gameObject, 0.0f, 0.2f).setEase(LeanTweenType.easeInQuad);
    yield return new WaitForSeconds(0.1f);

    ItemQuality.alpha = 1.0f;
    LeanTween.alpha(ItemQuality.gameObject, 0.0f, 0.3f).setEase(LeanTweenType.easeInQuad);
    yield return new WaitForSeconds(0.1f);

    ItemDescription.alpha = 1.0f;
    LeanTween.alpha(ItemDescription.gameObject, 0.0f, 0.3f).setEase(LeanTweenType.easeInQuad);
    yield return new WaitForSeconds(0.1f);
    BurstItem.SetAlpha(1);
    LeanTween.alpha(BurstItem.gameObject, 0, 0.2f).setEase(LeanTweenType.easeInQuad);

    yield return new WaitForSeconds(0.1f);

    LeanTween.alpha(TeamDimmer, 0, 0.3f);

    LeanTween.alpha(Modal.gameObject, 0.0f, 0.7f);

    foreach (ItemCrate crate in cachedCrateObjects) {
      // Object is the battle boost icon by now, because DraftingCompleted is only set once every
      // chest has been opened.
      DisplayUtils.FadeUIObjectOpacity(crate.Object.gameObject, 0, 0.2f, false);
      yield return new WaitForSeconds(0.1f);
    }

    foreach (Transform characterTransform in TeamGrid.GetImmediateChildren()) {
      LeanTween.punchScale(characterTransform.gameObject, 0.2f, 1);
      yield return new WaitForSeconds(0.1f);
    }

    yield return new WaitForSeconds(1f);

    // Tutorial Conversation
    if (!Account.HasProfileItem("ETD_T8")) {

      #pragma warning disable CS0618
      Account.AddOrUpdateProfileItem("ETD_T8", "1");
      #pragma warning restore CS0618

      dialogueHasCompleted = false;
      ModalCharacterDialogue.Show(
          new CharacterDialogue[] {
            new CharacterDialogue(DialogueCharacters.Priestess,
                new string[] {
                      Localization.GetString(3766),
                      Localization.GetString(3767),
                },
                Alignment.RIGHT)
          },
          DialogueCompleted, true);
      while (!dialogueHasCompleted) {
        yield return null;
      }
    }

    CharacterDraftCompleted();
  }

  /// <summary>
  /// Sends draft completion to Account before the menu fades out and closes.
  /// </summary>
  private void CharacterDraftCompleted() {
    SoundManager.ExecuteSoundEvent("startbattle");
    Account.SubmitDraftCompleted();
    StartCoroutine(CloseSequence());
  }

  #endregion

  #region Trigger Events

  /// <summary>
  /// When taps are allowed, equipItemIsSelected is checked first and leaves the item selection.
  /// Otherwise a completed draft starts the end sequence, and in any other state the tap does
  /// nothing.
  /// </summary>
  public void OnModalTapped() {
    if (!isClickable) {
      return;
    }

    if (equipItemIsSelected) {
      StartCoroutine(AssignItemsToCharacters());
      return;
    }

    if (DraftingCompleted) {
      StartCoroutine(LoadNextMenu());
      return;
    }
  }

  /// <summary>
  /// Character taps count only while an item is selected; the source's id is the character id set
  /// in UpdateTeamIcons.
  /// </summary>
  public void OnCharacterTapped(GameObject source) {
    if (!isClickable) {
      return;
    }

    if (!equipItemIsSelected) {
      return;
    }

    CharacterSelected(source.GetId());
  }

  /// <summary>
  /// No isClickable check here; CrateTapped applies it only to opened crates.
  /// </summary>
  public void OnCrateTapped(GameObject source) {
    CrateTapped(source.GetId());
  }

  public void OnChestTapped(GameObject source) {
    if (!isClickable) {
      return;
    }
    ChestTapped(source.GetId());
  }

  /// <summary>
  /// The id is the chest index given to the battle boost icon in OpenChest.
  /// </summary>
  public void OnBattleBoostTapped(GameObject source) {
    if (!isClickable) {
      return;
    }

    BattleBoostPressed(source.GetId());
  }
  #endregion
  // ========================================================================
  // Subclasses

  private class ItemCrate {
    /// <summary>
    /// Index into cachedCrateData for crates; battle boost id for chests.
    /// </summary>
    public int Id;
    /// <summary>
    /// Set when the crate or chest is opened; the checks for unopened entries read it.
    /// </summary>
    public bool Opened;
    /// <summary>
    /// Set once the crate's item is equipped; only used in the crate phase.
    /// </summary>
    public bool Equipped;
    /// <summary>
    /// 3D model transform; for chests it is replaced by the battle boost icon after opening.
    /// </summary>
    public Transform Object;
    /// <summary>
    /// UI slot holding the render; for crates it is destroyed once the item is equipped.
    /// </summary>
    public Transform Container;
  }
}

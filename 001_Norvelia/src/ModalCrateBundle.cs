using TorlaNex.MightAndMayhem.Client.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Displays a movie where crates are opened live
/// </summary>
public class ModalCrateBundle : UI_Menu 
{
    // ----- Definitions -------------------------------------------------------------------
    /// <summary>
    /// Contains information for a crate object
    /// </summary>
    private class ItemCrate
    {
        /// <summary>
        /// Crate ID
        /// </summary>
        public int Id;

        /// <summary>
        /// Crate is Opened
        /// </summary>
        public bool Opened;

        /// <summary>
        /// Crate Object
        /// </summary>
        public Transform Object;

        /// <summary>
        /// Crate Render Target
        /// </summary>
        public RectTransform Container;
    }

    // ----- Members -----------------------------------------------------------------------
    // object references
    public GameObject Content;                  // Content
    public GameObject CrateTemplate;            // Template for spawning Crates
    public GameObject TapToContinue;            // Tap to Continue    
    public Transform CrateGridTop;              // Crate Grid
    public Transform CrateGridBottom;           // Crate Grid
    public LocalizedText TapToOpen;             // Tap To Open 
    public LocalizedText ItemName;              // Item Info
    public LocalizedText ItemQuality;           // Item Info
    public LocalizedText ItemDescription;       // Item Info    
    public Image ItemType;                      // Item Info
    public Image Modal;

    // local data
    static private Action CompletionCallback;                   // Cached callback
    /// <summary>
    /// Indexed by crate position; the crate at index i is loaded from entry i, so this list and
    /// cachedCrateObjects stay aligned.
    /// </summary>
    static private List<ItemCrateDataModel> cachedCrateData;
    /// <summary>
    /// Filled in load order, so an entry's Id always equals its index here; CrateTapped relies on
    /// that to look crates up by the tapped node's id.
    /// </summary>
    static private List<ItemCrate> cachedCrateObjects;
    /// <summary>
    /// Set in Awake and checked by Show, so a second Show while this modal exists is ignored, along
    /// with its crates and callback.
    /// </summary>
    public static ModalCrateBundle ActiveInstance;      // Global Reference

    // state
    bool isClickable = false; // this menu is a movie, users can only continue if its their turn

    // resources
    int targetCrate;
    /// <summary>
    /// Model of the most recently opened crate's item; each opening replaces it, so only the
    /// current reveal is referenced here.
    /// </summary>
    GameObject itemModel;
    Transform crateObject;
    RectTransform crateObjectContainer;

    /// <summary>
    /// Show the Modal
    /// </summary>
    public static void Show(List<ItemCrateDataModel> theCrates, Action completionCallback = null)
    {
        // if already opened, return
        if (ActiveInstance != null)
            return;
        
        // set completion callback
        CompletionCallback = completionCallback;

        // cache data
        cachedCrateData = theCrates;

        // show
        Display("ModalCrateBundle", guarded: false);
    }

    /// <summary>
    /// Close the modal
    /// </summary>
    public static void Hide()
    {
        // Hide does nothing when no instance exists.
        if (ActiveInstance == null)
            return;

        ActiveInstance.Close();
    }

    /// <summary>
    /// Display event
    /// </summary>
    protected override void Awake()
    {
        // base
        base.Awake();

        // set instance
        ActiveInstance = this;

        // initialize crate collection
        cachedCrateObjects = new List<ItemCrate>();

        // initialize content
        Content.transform.localPosition = Vector3.up * Screen.height * 2;
        // The template stays inactive so only its clones show; each clone is activated in
        // LoadCrate.
        CrateTemplate.SetActive(false);
        // The bottom row stays hidden until GetGridContainerForCrate places a crate in it.
        CrateGridBottom.gameObject.SetActive(false);
        TapToContinue.SetActive(false);

        // hide information initially
        TapToOpen.alpha = 0.0f;
        // Item info starts invisible and only appears once a crate is opened or selected.
        ItemName.alpha = 0.0f;
        ItemQuality.alpha = 0.0f;
        ItemDescription.alpha = 0.0f;
        ItemType.SetAlpha(0.0f);

        // start the intro sequence
        StartCoroutine(IntroSequence());
    }

    // ----- Intro Sequence ----------------------------------------------------------------
    /// <summary>
    /// Transitions the menu into view
    /// </summary>
    IEnumerator IntroSequence()
    {
        // not clickable yet
        isClickable = false;

        // fade in
        LeanTween.alpha(Modal.gameObject, 0.95f, 0.25f);
        // Content starts two screen heights up (set in Awake) and slides to the centre over the
        // same 0.25s as the fade.
        LeanTween.moveLocal(Content, Vector3.zero, 0.25f).setEase(LeanTweenType.easeOutQuad);

        // wait for transition
        yield return new WaitForSeconds(0.25f);

        // load crates
        while (cachedCrateObjects.Count < cachedCrateData.Count)
        {
            // Loads one crate per pass; the next index is the current count, so crates load in
            // data order. If a prefab fails to load nothing is added, the count never grows and
            // this loop does not end.
            LoadCrate(cachedCrateObjects.Count);
            yield return new WaitForSeconds(0.15f);
        }
        // Every crate is loaded before any entrance animation starts; the 0.15s stagger then
        // repeats for the spawns.
        yield return null; 

        // spawn crates
        foreach(ItemCrate data in cachedCrateObjects)
        {
            // Runs as its own coroutine so the entrances overlap, each starting 0.15s after the
            // previous one.
            StartCoroutine(SpawnCrate(data));
            yield return new WaitForSeconds(0.15f);
        }

        // wait for transition
        yield return new WaitForSeconds(0.1f);

        // allow taps
        isClickable = true;

        // show tap to open
        LeanTween.alpha(TapToOpen.gameObject, 1.0f, 0.2f);
        // Taps are accepted only now, after all crates have spawned.
        LeanTween.punchScale(TapToOpen.gameObject, 0.2f, 0.2f);
    }

    /// <summary>
    /// Load a crate
    /// </summary>
    private void LoadCrate(int id)
    {
        // load resource for crate type
        GameObject prefab = null;
        // Only Premium crates use the premium model; every other type gets the standard crate.
        if (cachedCrateData[id].Type == ItemCrateTypes.Premium)
        {
            prefab = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Assets/TreasureChest_PremiumCrate", typeof(GameObject)));
        }
        else
        {
            prefab = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Assets/TreasureChest_Crate", typeof(GameObject)));
        }
        // A null here only catches a failed Instantiate; the logged type is the one that failed to
        // load.
        if (prefab == null)
        {
            Debug.LogErrorFormat("Failed to load Resource for Crate type [{0}]", cachedCrateData[id].Type.ToString());
            return;
        }

        // instantiate template
        GameObject node = Instantiate(CrateTemplate);
        node.SetActive(true);

        // add to grid
        Transform nodeXform = node.transform;
        // Grid choice depends on the crate's index; see GetGridContainerForCrate.
        nodeXform.SetParent(GetGridContainerForCrate(id));
        nodeXform.localPosition = Vector3.zero;
        // The clone copies the template's scale, because re-parenting does not reset it.
        nodeXform.localScale = CrateTemplate.transform.localScale;

        // assign click id
        node.SetId(id);

        // initialize crate data
        ItemCrate data = new ItemCrate();
        data.Id = id;
        data.Opened = false;
        data.Container = node.GetComponent<RectTransform>();
        data.Object = prefab.transform;

        // add to collections
        cachedCrateObjects.Add(data);
    }

    /// <summary>
    /// Spawn a crate into a node
    /// </summary>
    IEnumerator SpawnCrate(ItemCrate crate)
    {
        // assign crate model to container render target
        RawImage image = crate.Container.GetComponent<RawImage>();
        // Renders the crate model through its own camera into this node's RawImage; the
        // orthographic size sets how large the model is framed.
        Camera cam = image.Render3D(crate.Object.gameObject);
        cam.orthographicSize = 555.0f;
        image.SetAlpha(1.0f);

        // move crate offscreen
        crate.Object.localScale = Vector3.one * 0.01f;
        // Starts tiny and pushed back in depth, with a random yaw, so each crate grows in from a
        // different angle.
        crate.Object.localPosition = new Vector3(0, 0, 500);
        crate.Object.localEulerAngles += new Vector3(0.0f, MathUtils.GetRandomFloat(0, 360), 0.0f);

        yield return new WaitForSeconds(0.1f);

        // animate entrance        
        LeanTween.rotateLocal(crate.Object.gameObject, new Vector3(-15.0f, -40.0f + MathUtils.GetRandomFloat(-10.0f, 10.0f), 14.0f), 1.0f).setEase(LeanTweenType.easeOutBounce);
        // Bounce rotation and elastic scale both run 1s; the 0.25s wait below starts the float
        // loop while they are still settling.
        LeanTween.scale(crate.Object.gameObject, Vector3.one, 1.0f).setEase(LeanTweenType.easeOutElastic);

        yield return new WaitForSeconds(0.25f);

        // animate loop
        FloatingObjectController floatingAnimation = crate.Object.gameObject.AddComponent<FloatingObjectController>();
        floatingAnimation.Range = 7.0f;
        floatingAnimation.Frequency = 2.0f;
        // A random seed keeps the crates from bobbing in sync.
        floatingAnimation.Seed = MathUtils.GetRandomFloat(0.0f, 1.0f);
    }

    // ----- Methods -----------------------------------------------------------------------
    /// <summary>
    /// Get the Grid to add a crate to
    /// </summary>
    private Transform GetGridContainerForCrate(int num)
    {
        // Indices 3, 4 and 6 go to the bottom row and every other index goes to the top. Index 5
        // goes to the top. The first call that returns the bottom row also makes it visible.
        switch (num)
        {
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
    /// Crate was Tapped
    /// </summary>
    private void CrateTapped(int num)
    {
        // Only the upper bound is checked; the index comes from the node id set in LoadCrate.
        if (num >= cachedCrateObjects.Count)
        {
            Debug.LogError(string.Format("Invalid Crate Tapped [{0}]", num));
            return;
        }

        // open the crate
        if (!cachedCrateObjects[num].Opened)
        {
            // The first tap opens a crate; later taps on the same crate only show its item again.
            OpenCrate(num);
        }

        // else if the crate has already been opened
        else
        {
            SelectCrate(num);
        }
    }

    /// <summary>
    /// Select a Previously Opened Crate
    /// </summary>
    private void SelectCrate(int num)
    {
        // get item data
        Item item = GameMetadata.Items[cachedCrateData[num].Item.ItemId];
        // Builds item data at level 0 only to get the localized name and description.
        ItemData itemData = new ItemData(item.ID, 0);

        // display item information
        ItemName.SetText(itemData.GetLocalizedName());
        ItemQuality.SetText(item.KeywordId);
        ItemDescription.SetText(itemData.GetLocalizedDescription());
        DisplayUtils.SetItemQualityIcon(item.ID, ItemType);

        // set alpha
        ItemName.alpha = 1.0f;
        ItemQuality.alpha = 1.0f;
        ItemDescription.alpha = 1.0f;
        ItemType.SetAlpha(1.0f);

        // set state
        ItemName.cachedTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        // Resets the scale the reveal tween animated, so a reselected item shows at full size
        // without animating.
        ItemQuality.cachedTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        ItemDescription.cachedTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        ItemType.rectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    /// <summary>
    /// Trigger Opening a Crate
    /// </summary>
    private void OpenCrate(int num)
    {
        // set state
        isClickable = false;

        // clear tap to open
        TapToOpen.alpha = 0;

        // store current active crate
        targetCrate = num;

        // get crate object data
        ItemCrate data = cachedCrateObjects[num];
        // Marked opened before the model loads, so even if the item prefab is missing the crate
        // counts as opened.
        data.Opened = true;
        crateObject = data.Object;
        // Stored in fields because PlayCrateOpeningSequence reads them after this method returns.
        crateObjectContainer = data.Container;

        // punch the crate
        LeanTween.punchScale(crateObject.gameObject, 0.2f, 1.0f);
        
        // start with item information hidden
        ItemName.alpha = 0.0f;
        ItemQuality.alpha = 0.0f;
        ItemDescription.alpha = 0.0f;
        ItemType.SetAlpha(0.0f);
        
        // get item data
        Item item = GameMetadata.Items[cachedCrateData[targetCrate].Item.ItemId];
        ItemData itemData = new ItemData(item.ID, 0);

        // display item information
        ItemName.SetText(itemData.GetLocalizedName());
        ItemQuality.SetText(item.KeywordId);
        ItemDescription.SetText(itemData.GetLocalizedDescription());
        DisplayUtils.SetItemQualityIcon(item.ID, ItemType);

        // instantiate item
        GameObject newItem = (GameObject)Resources.Load(string.Format("Asset Bundles/Items/I1/Item_{0}/prefabs/Item_{0}", item.ID), typeof(GameObject));
        // If no item prefab exists the sequence never runs, so taps are allowed again right away.
        if (newItem == null)
        {
            isClickable = true;
            return;
        }
        
        // instantiate the prefab
        itemModel =  Instantiate(newItem);

        // render item to target
        crateObjectContainer.GetComponent<RawImage>().Render3D(itemModel, crateObject.GetComponentInParent<Camera>());

        // start animating
        StartCoroutine(PlayCrateOpeningSequence());
    }

    /// <summary>
    /// Play the animations for opening the crate
    /// </summary>
    IEnumerator PlayCrateOpeningSequence()
    {
        // get item we won
        Item item = GameMetadata.Items[cachedCrateData[targetCrate].Item.ItemId];

        // shake screen
        if (item.Quality > 3)
        {
            // Only qualities above 3 shake the screen.
            LeanTween.shakePosition(Content, 15.0f, 1.3f);
        }

        // hide item model
        itemModel.SetActive(false);

        // reset rotation
        crateObjectContainer.transform.localEulerAngles = Vector3.zero;

        // bounce effect
        LeanTween.scale(crateObject.gameObject, (crateObject.localScale * 1.2f), 0.3f).setEase(LeanTweenType.easeOutQuad);

        // play animation device    
        switch (item.Quality)
        {
            // Quality picks the open animation, particle and sound; a higher quality pauses longer
            // before the item appears. Qualities 5 and 6 share the same animation.
            case 2:       // common
                crateObject.GetComponent<Animation>().Play("open_01");
                DisplayUtils.AttachParticle("Workshop_BoxOpen_Lvl1", crateObject.transform.parent, true);
                SoundManager.ExecuteSoundEvent("CrateOpened_1");
                yield return new WaitForSeconds(0.3f);
                break;

            case 3:     // uncommon
                crateObject.GetComponent<Animation>().Play("open_02");
                DisplayUtils.AttachParticle("Workshop_BoxOpen_Lvl2", crateObject.transform.parent, true);
                SoundManager.ExecuteSoundEvent("CrateOpened_2");
                yield return new WaitForSeconds(0.5f);
                break;

            case 4:         // rare
                crateObject.GetComponent<Animation>().Play("open_03");
                DisplayUtils.AttachParticle("Workshop_BoxOpen_Lvl3", crateObject.transform.parent, true);
                SoundManager.ExecuteSoundEvent("CrateOpened_3");
                yield return new WaitForSeconds(1.0f);
                break;
                
            case 5:       // unique
                crateObject.GetComponent<Animation>().Play("open_04");
                DisplayUtils.AttachParticle("Workshop_BoxOpen_Lvl4", crateObject.transform.parent, true);
                SoundManager.ExecuteSoundEvent("CrateOpened_4");
                yield return new WaitForSeconds(1.0f);
                break;
                
            case 6:     // mythical
                crateObject.GetComponent<Animation>().Play("open_04");
                DisplayUtils.AttachParticle("Workshop_BoxOpen_Lvl5", crateObject.transform.parent, true);
                SoundManager.ExecuteSoundEvent("CrateOpened_5");
                yield return new WaitForSeconds(1.0f);
                break;

            // Any quality not listed is treated like quality 2.
            default:            // common
                crateObject.GetComponent<Animation>().Play("open_01");
                DisplayUtils.AttachParticle("Workshop_BoxOpen_Lvl1", crateObject.transform.parent, true);
                SoundManager.ExecuteSoundEvent("CrateOpened_1");
                yield return new WaitForSeconds(0.3f);
                break;
        }
        yield return new WaitForSeconds(0.1f);

        // show item model
        itemModel.SetActive(true);

        // animate item name transition
        ItemName.alpha = 0.0f;
        LeanTween.alpha(ItemName.gameObject, 1.0f, 0.2f);
        // Name and icon shrink from 10x to full size; quality and description only fade.
        LeanTween.scale(ItemName.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeInQuad).setFrom(new Vector3(10, 10, 1.0f));
        yield return new WaitForSeconds(0.1f);

        // animate item type icon transition
        ItemType.SetAlpha(0.0f);
        LeanTween.alpha(ItemType.gameObject, 1.0f, 0.3f);
        LeanTween.scale(ItemType.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeInQuad).setFrom(new Vector3(10, 10, 1.0f));
        yield return new WaitForSeconds(0.1f);

        // animate item quality transition
        ItemQuality.alpha = 0.0f;
        LeanTween.alpha(ItemQuality.gameObject, 1.0f, 0.2f);
        yield return new WaitForSeconds(0.1f);

        // animate item description transition
        ItemDescription.alpha = 0.0f;
        LeanTween.alpha(ItemDescription.gameObject, 1.0f, 0.2f);
        yield return new WaitForSeconds(0.1f);

        // hide opened crate
        crateObject.gameObject.SetActive(false);
        // Once no crate is unopened, tap-to-continue appears, and OnModalTapped will then close.
        yield return new WaitForSeconds(0.1f);

        // check if all crates are opened
        if (!cachedCrateObjects.Any(i => !i.Opened))
            TapToContinue.gameObject.SetActive(true); // show tap to continue

        // allow player to click again
        isClickable = true;
    }

    /// <summary>
    /// Close sequence
    /// </summary>
    IEnumerator CloseSequence()
    {
        // disable
        isClickable = false;

        // move menu offscreen
        LeanTween.moveLocal(Content, Vector3.up * Screen.height * -2, 0.3f).setEase(LeanTweenType.easeInQuad);
        // The background fade starts 0.2s in, while the content is still moving out.
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Modal.gameObject, 0, 0.25f);
        yield return new WaitForSeconds(0.3f);

        // invoke completion callback if set
        if(CompletionCallback != null)
        {
            // Called before Close, while this modal still exists.
            CompletionCallback();
        }

        // close the modal
        Close();
    }
    
    // ------ Button Events ----------------------------------------------------------------
    /// <summary>
    /// Modal Tapped
    /// </summary>
    public void OnModalTapped()
    {
        // unable to click yet
        if (!isClickable)
            return;

        // continue when all crates have been opened
        if (!cachedCrateObjects.Any(i => !i.Opened))
            StartCoroutine(CloseSequence());
    }

    /// <summary>
    /// Crate Tapped
    /// </summary>
    public void OnCrateTapped(GameObject node)
    {
        // unable to click yet
        if (!isClickable)
            return;

        // handle tap event
        CrateTapped(node.GetId());
    }
}

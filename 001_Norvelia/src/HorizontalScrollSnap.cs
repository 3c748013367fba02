using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// Pages are the active direct children of the ScrollRect content. Initialize records one content
/// position per page. Update then lerps toward TargetPage's position whenever no drag is in
/// progress.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
[AddComponentMenu("UI/Extensions/Horizontal Scroll Snap")]
public class HorizontalScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{

    #region Serializable Fields
    /// <summary>
    /// The Next button for navigation
    /// </summary>
    public GameObject NextButton;

    /// <summary>
    /// The Prev button for navigation
    /// </summary>
    public GameObject PrevButton;

    /// <summary>
    /// Swipe to snap position
    /// </summary>
    public bool UseFastSwipe = true;

    /// <summary>
    /// Limit the amount of item to go by on fast swipe
    /// </summary>
    public int FastSwipeThreshold = 100;

    /// <summary>
    /// the total pages
    /// </summary>
    private float pages = 1;

    /// <summary>
    /// if we should start drag
    /// </summary>
    private bool startDrag = true;

    /// <summary>
    /// where we started dragging from
    /// </summary>
    private Vector3 startPosition = new Vector3();

    /// <summary>
    /// Speed to lerp the pages
    /// </summary>
    public float SpringSpeed = 7.0f;

    /// <summary>
    /// Size of a page relative to the screen width
    /// </summary>
    public float PageScale = 1.0f;

    /// <summary>
    /// Template for the page control bullets
    /// </summary>
    public GameObject PageControlDotTemplate;

    /// <summary>
    /// Template for the page control base
    /// </summary>
    public GameObject PageControlBaseTemplate;

    /// <summary>
    /// The templates to use as padding
    /// </summary>
    public GameObject[] PaddingTemplates;

    /// <summary>
    /// Fire off the initialize method on Start()
    /// </summary>
    public bool InitializeAutomatically = true;

    /// <summary>
    /// allows us to scroll to a specific target page
    /// </summary>
    public bool ScrollToTarget = false;

    /// <summary>
    /// our target page
    /// </summary>
    [HideInInspector]
    public int TargetPage;

    /// <summary>
    /// allow us to scroll to a specific page on initialization
    /// </summary>
    public int StartPage;

    #endregion

    #region Private Fields

    /// <summary>
    /// page size
    /// </summary>
    private float pageSize;

    /// <summary>
    /// last page
    /// </summary>
    private int lastPage;
    /// <summary>
    /// The scroll rect
    /// </summary>
    private ScrollRect scroll_rect;

    /// <summary>
    /// Set at drag start. Drags that end within 0.3 s of it can count as fast swipes.
    /// </summary>
    private DateTime fastSwipeStart;

    /// <summary>
    /// Update does nothing until Initialize has filled positions.
    /// </summary>
    private bool initialized = false;

    /// <summary>
    /// Where the scroll rect is located
    /// </summary>
    private RectTransform scrolltransform;

    /// <summary>
    /// the content holding the pages
    /// </summary>
    private RectTransform screensContainer;

    /// <summary>
    /// positions of the pages
    /// </summary>
    private List<Vector3> positions;

    /// <summary>
    /// reference to the page doti template
    /// </summary>
    private List<Transform> pagedots;

    /// <summary>
    /// padding and bullets created by Initialize
    /// </summary>
    private List<GameObject> spawnedObjects = new List<GameObject>();

    /// <summary>
    /// whether the user is dragging
    /// </summary>
    private bool dragging;

    #endregion

    #region Private Methodss
    /// <summary>
    /// Awake instance.
    /// </summary>
    void Awake()
    {
        pagedots = new List<Transform>();
        positions = new List<Vector3>();

        scrolltransform = GetComponent<RectTransform>();
        scroll_rect = GetComponent<ScrollRect>();

        screensContainer = scroll_rect.content;

        // Templates are hidden and only their clones are shown. A template left active directly
        // under the content would be counted as a page.
        if (PaddingTemplates != null)
        {
            foreach (GameObject item in PaddingTemplates)
            {
                if (item != null)
                    item.SetActive(false);
            }
        }

        if (PageControlDotTemplate != null)
            PageControlDotTemplate.SetActive(false);

        if (PageControlBaseTemplate != null)
            PageControlBaseTemplate.SetActive(false);

        if (NextButton != null)
        {
            NextButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                NextScreen();
            });
        }

        if (PrevButton != null)
        {
            PrevButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                PreviousScreen();
            });
        }
    }

    /// <summary>
    /// Start instance.
    /// </summary>
    void Start()
    {
        if (InitializeAutomatically)
        {
            Initialize();
        }
    }

    /// <summary>
    /// Update instance.
    /// </summary>
    void Update()
    {
        if (!initialized)
            return;

        // Each frame moves SpringSpeed × unscaled delta of the remaining distance. At 7 and 60 fps
        // that is about 0.12. Unscaled time keeps snapping while timeScale is 0, and Lerp clamps
        // factors above 1.
        if (!dragging)
        {
            // lerp towards our target page
            screensContainer.localPosition = Vector3.Lerp(screensContainer.localPosition, positions[TargetPage], SpringSpeed * Time.unscaledDeltaTime);
        }

        // Dots and buttons follow the content's actual position, not TargetPage.
        UpdateBullets();
    }

    /// <summary>
    /// Call this manually to set up the scroller
    /// </summary>
    /// <remarks>Usefull for dynamic content scrolling</remarks>
    public void Initialize()
    {
        // get a list of pages by examining the container for transforms that are NOT the container
        // and are active
        var Tranform = screensContainer.transform;
        foreach (GameObject spawned in spawnedObjects)
        {
            if (spawned != null)
            {
                spawned.SetActive(false);
                Destroy(spawned);
            }
        }
        spawnedObjects.Clear();
        pagedots.Clear();
        positions.Clear();
        // GetComponentsInChildren also returns the container and grandchildren. The parent check
        // keeps direct children only.
        List<RectTransform> validPages = screensContainer.GetComponentsInChildren<RectTransform>().Where(p => p.parent == Tranform && p.gameObject.activeInHierarchy).ToList();

        pages = validPages.Count;

        // set up the page size

        // of the screen
        var width = Screen.width * (1f / scrolltransform.lossyScale.x);

        // times the scale factor
        pageSize = (width * PageScale);



        // Page width is the screen width in this object's local units times PageScale. A 1080 px
        // screen at lossy scale 0.5 gives 2160.
        for (int i = 0; i < pages; i++)
        {
            var rt = validPages[i];

            // Pages are centred on 0: x = (ceil(i - n/2) + (n even ? 0.5 : 0)) × pageSize. Three
            // pages land at -1, 0 and 1 page widths; four land at -1.5, -0.5, 0.5 and 1.5.
            rt.anchoredPosition = new Vector2((Mathf.Ceil(i - (pages * 0.5f)) + ((pages % 2f == 0) ? (0.5f)
                : (0f))) * pageSize, rt.anchoredPosition.y);
            // pad out the sides
            if (PaddingTemplates != null && PaddingTemplates.Length > 0)
            {
                // Padding templates are used round-robin, one clone per page, each placed half a
                // page left of its page.
                var paddingIndex = i % PaddingTemplates.Length;

                var padding = Instantiate<GameObject>(PaddingTemplates[paddingIndex]);
                spawnedObjects.Add(padding);
                padding.SetActive(true);
                var ptrans = padding.transform;
                ptrans.SetParent(PaddingTemplates[paddingIndex].transform.parent);
                ptrans.localRotation = Quaternion.identity;
                ptrans.localScale = Vector3.one;
                ptrans.localPosition = Vector3.right * rt.anchoredPosition.x - Vector3.right * pageSize * 0.5f;
                ptrans.SetAsFirstSibling(); // Or it mucks with the scroll bar
            }
        }

        // adjust the container so that the first page is visible in the center
        screensContainer.offsetMax = new Vector2((pages * pageSize) + (width - pageSize), 0);

        // scroll through and get positions
        if (pages > 0)
        {
            // Entry i must be the content position for page i. TargetPage and GetClosestPage index
            // into this list.
            for (float i = 0; i < pages; i++)
            {

                scroll_rect.horizontalNormalizedPosition = i / (pages - 1);
                positions.Add(screensContainer.localPosition);
            }
        }

        // An out-of-range StartPage is pulled into range, so 9 with four pages starts on page 3.
        var startingPage = Mathf.Max(0f, Mathf.Clamp(StartPage, 0, pages - 1));

        if (pages > 1)
        {
            // Page p maps to normalized p / (pages - 1). Page 1 of 4 gives 0.333.
            scroll_rect.horizontalNormalizedPosition = (startingPage / (pages - 1));
        }
        else
        {
            scroll_rect.horizontalNormalizedPosition = 0;
        }

        // With ScrollToTarget set, a TargetPage assigned before Initialize is kept. Otherwise
        // StartPage replaces it.
        if (!ScrollToTarget)
            TargetPage = (int)startingPage;

        // see if we need to add the page control base
        if (PageControlBaseTemplate != null)
        {
            // Base dots are not added to pagedots, so they never change scale. Only dots from
            // PageControlDotTemplate mark the active page.
            for (int i = 0; i < pages; i++)
            {
                // create our bullet
                var newDotB = GameObject.Instantiate<GameObject>(PageControlBaseTemplate);
                spawnedObjects.Add(newDotB);
                newDotB.SetActive(true);

                // get our bullet's transform
                var btrans = newDotB.transform;

                // set it up under our container
                btrans.SetParent(PageControlBaseTemplate.transform.parent);

                // reset some attributions for placement and orientation
                btrans.localPosition = Vector3.zero;
                btrans.localRotation = Quaternion.identity;
                btrans.localScale = Vector3.one;

                // set a cached version of the index as our value
                var cached = i;

                // add an on click listener to make the bullets clickable
                newDotB.AddComponent<Button>().onClick.AddListener(() =>
                {
                    // Uses cached, a per-iteration copy. Capturing i directly would give every
                    // listener the loop's final value.
                    Debug.LogFormat("Move to page {0}", cached);
                    TargetPage = cached;
                });
            }
        }

        // see if we need to add page control bullets
        if (PageControlDotTemplate != null)
        {
            for (int i = 0; i < pages; i++)
            {
                // create our bullet
                var newDot = GameObject.Instantiate<GameObject>(PageControlDotTemplate);
                spawnedObjects.Add(newDot);
                newDot.SetActive(true);

                // get our bullet's transform
                var trans = newDot.transform;

                // set it up under our container
                trans.SetParent(PageControlDotTemplate.transform.parent);

                // reset some attributions for placement and orientation
                trans.localPosition = Vector3.zero;
                trans.localRotation = Quaternion.identity;
                trans.localScale = Vector3.one;

                // add it to our list so we keep track of it
                pagedots.Add(trans);

                // set a cached version of the index as our value
                var cached = i;

                // add an on click listener to make the bullets clickable
                newDot.AddComponent<Button>().onClick.AddListener(() =>
                {
                    Debug.LogFormat("Move to page {0}", cached);
                    TargetPage = cached;
                });
            }
        }

        // Set last so Update never reads positions while they are still being filled.
        initialized = pages > 0;


    }

    /// <summary>
    /// Gets the active page.
    /// </summary>
    /// <returns>The active page.</returns>
    public int GetActivePage()
    {
        // The +0.5 before truncation rounds to the nearest page. With pageSize 1000, offset -1600
        // gives 2.1, so page 2, and -1400 gives 1.9, so page 1.
        return (int)(Mathf.Clamp((screensContainer.offsetMin.x / (-pageSize) + 0.5f), 0, pages - 1));
    }

    /// <summary>
    /// Nexts the screen command
    /// </summary>
    public void NextScreen()
    {
        // Steps from the page currently shown, not from TargetPage. Two presses before the content
        // moves advance only one page.
        var newTarget = GetActivePage() + 1;
        TargetPage = Mathf.Clamp(newTarget, 0, (int)pages - 1);
    }

    /// <summary>
    /// Previouses the screen command.
    /// </summary>
    public void PreviousScreen()
    {
        var newTarget = GetActivePage() - 1;
        TargetPage = Mathf.Clamp(newTarget, 0, (int)pages - 1);
    }

    /// <summary>
    /// Gets the 
    /// </summary>
    /// <returns>The closest page.</returns>
    /// <param name="start">Start.</param>
    /// <param name="positions">Positions.</param>
    int GetClosestPage(Vector3 start, List<Vector3> positions)
    {
        // Ties keep the lower index. An empty list returns 0.
        int result = 0;
        float distance = float.PositiveInfinity;

        for (int i = 0; i < positions.Count; i++)
        {
            // Squared distance ranks the same as distance.
            float testDist = Vector3.SqrMagnitude(start - positions[i]);
            if (testDist < distance)
            {
                distance = testDist;
                result = i;
            }
        }

        return result;
    }

    /// <summary>
    /// Updates the bullets.
    /// </summary>
    void UpdateBullets()
    {
        if (pagedots == null)
            return;

        var index = GetActivePage();

        for (var i = 0; i < pagedots.Count; i++)
        {
            // Only the active page's dot is visible. The others are scaled to zero.
            pagedots[i].localScale = (index == i) ? Vector3.one
                : Vector3.zero;
        }

        if (PrevButton != null)
        {
            PrevButton.SetActive(index != 0);
        }

        if (NextButton != null)
        {
            NextButton.SetActive(index != pagedots.Count - 1);
        }


    }

    /// <summary>
    /// Raises the tapped event.
    /// </summary>
    /// <param name="go">Go.</param>
    void OnPageDotTapped(GameObject go)
    {
    }

    #endregion

    #region Events

    /// <summary>
    /// Raises the begin drag event.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        dragging = true;

        // A fast swipe moves one page from this starting page.
        lastPage = GetActivePage();
        // start our drag
        startPosition = screensContainer.localPosition;

        // reset our timer
        fastSwipeStart = DateTime.UtcNow;
    }

    /// <summary>
    /// Raises the end drag event.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;
        // Re-arms OnDrag so the next drag starts with OnBeginDrag.
        startDrag = true;

        // A ScrollRect without horizontal scrolling leaves TargetPage unchanged.
        if (scroll_rect.horizontal)
        {
            if (UseFastSwipe)
            {
                // Released within 0.3 s and moved more than FastSwipeThreshold local units counts
                // as a fast swipe. Content moved left goes to the next page. A 150-unit move in
                // 0.2 s with threshold 100 goes from lastPage to lastPage + 1.
                bool fastSwipeTimer = (DateTime.UtcNow - fastSwipeStart).TotalSeconds <= 0.3f;
                bool fastSwipeDiff = Math.Abs(startPosition.x - screensContainer.localPosition.x) > FastSwipeThreshold;


                if (fastSwipeTimer && fastSwipeDiff)
                {
                    TargetPage = Mathf.Clamp(lastPage + ((startPosition.x - screensContainer.localPosition.x) > 0 ? 1 : -1), 0, (int)pages - 1);
                    return;
                }


            }

            // Otherwise snap to the nearest recorded page position.
            TargetPage = GetClosestPage(screensContainer.localPosition, positions);
        }
    }

    /// <summary>
    /// Raises the drag event.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnDrag(PointerEventData eventData)
    {
        // The first OnDrag also runs OnBeginDrag. The flag stops it repeating on every drag event.
        if (startDrag)
            OnBeginDrag(eventData);
        startDrag = false;
    }
    #endregion
}

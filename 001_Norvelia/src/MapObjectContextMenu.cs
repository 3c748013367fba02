/*
 * Shows a floating button menu pinned over a world-space object. Show stores the camera, target,
 * buttons and texts in static fields and then displays the menu; Awake and every Update move
 * Container to the target's screen point. The vertical half of the viewport picks the top or
 * bottom variant, and the horizontal half decides which way the panel is mirrored. The first time
 * a variant is chosen, it fills the texts, clones one button per dictionary key and plays a
 * pop-in, and it accepts taps only after a 0.15 s wait. A tap runs the handler whose key matches
 * the button's sid, then closes the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class MapObjectContextMenu : UI_Menu
{
    public RectTransform Container;

    public RectTransform Top;
    public RectTransform Top_Base;
    public LocalizedText Top_Title;
    public LocalizedText Top_Subtitle;
    public LocalizedText Top_HelperText;
    public GameObject Top_ButtonGrid;
    public GameObject Top_ButtonTemplate;

    public RectTransform Bottom;
    public RectTransform Bottom_Base;
    public LocalizedText Bottom_Title;
    public LocalizedText Bottom_Subtitle;
    public LocalizedText Bottom_HelperText;
    public GameObject Bottom_ButtonGrid;
    public GameObject Bottom_ButtonTemplate;
    
    /// <summary>
    /// These point at either the Top_* or the Bottom_* set, chosen by Setup_Top or Setup_Bottom;
    /// the rest of the code uses only these.
    /// </summary>
    private RectTransform Main;
    private RectTransform Base;
    private LocalizedText Title;
    private LocalizedText Subtitle;
    private LocalizedText HelperText;
    private GameObject ButtonGrid;
    private GameObject ButtonTemplate;
    /// <summary>
    /// Static because Show fills them before the instance exists. Each key serves both as a button
    /// label and as its sid.
    /// </summary>
    public static Dictionary<string, System.Action> _ButtonsAndHandlers;
    public static string _Title;
    public static string _Subtitle;
    public static string _HelperText;
    public static Transform _Target;
    public static Camera _SourceCamera;
    public static float _yOffset = 0;
    public static bool _RestrictVerticalAccess;

    public static MapObjectContextMenu ActiveInstance;

    /// <summary>
    /// Taps are ignored until WaitForAnimation has waited 0.15 s.
    /// </summary>
    private bool isReady;

    /// <summary>
    /// Each flag marks a variant that is already filled; the first switch to a variant triggers its
    /// setup in UpdatePosition.
    /// </summary>
    private bool topSetup;
    private bool bottomSetup;
    /// <summary>
    /// True from Display until the new instance's Awake; Show calls in between are dropped.
    /// </summary>
    private static bool isLoading;

    public static void Show(Camera sourceCamera, Transform target, string button, System.Action callbackHandler, string title = "", string subtitle = "", string helperText = "", float yOffset = 0f, bool restrictVerticalAccess = false)
    {
        var buttonsAndHandlers = new Dictionary<string, System.Action>();
        buttonsAndHandlers.Add(button, callbackHandler);
        Show(sourceCamera, target, buttonsAndHandlers, title, subtitle, helperText, yOffset, restrictVerticalAccess);
    }

    public static void Show(Camera sourceCamera, Transform target, Dictionary<string, System.Action> buttonsAndHandlers, string title = "", string subtitle = "", string helperText = "", float yOffset = 0f, bool restrictVerticalAccess = false)
    {
        if (isLoading)
        {
            return;
        }
        
        if (ActiveInstance != null)
        {
            // If the same target is already showing, the open menu is kept and the new buttons are
            // discarded.
            if (_Target == target)
            {
                return;
            }

            Hide();
        }

        _SourceCamera = sourceCamera;
        _Target = target;

        _ButtonsAndHandlers = buttonsAndHandlers;

        _Title = title;
        _Subtitle = subtitle;
        _HelperText = helperText;

        _yOffset = yOffset;
        _RestrictVerticalAccess = restrictVerticalAccess;

        isLoading = true;
        MapObjectContextMenu.Display("MapObjectContextMenu", false);
    }

    public static void Hide()
    {
        if (ActiveInstance != null)
        {
            ActiveInstance.Close();
            // Cleared at once so that a Show in the same frame does not treat the closing menu as
            // open.
            ActiveInstance = null;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        MapObjectContextMenu.ActiveInstance = this;
        isReady = false;
        isLoading = false;
        // The templates are hidden so that only their clones appear.
        Top_ButtonTemplate.SetActive(false);
        Bottom_ButtonTemplate.SetActive(false);
        // Positions the menu on its first frame instead of waiting for Update.
        UpdatePosition();
    }

    private void Setup_Top()
    {
        topSetup = true;

        Top.gameObject.SetActive(true);
        Bottom.gameObject.SetActive(false);

        ButtonGrid = Top_ButtonGrid;
        ButtonTemplate = Top_ButtonTemplate;
        Title = Top_Title;
        Subtitle = Top_Subtitle;
        HelperText = Top_HelperText;
        Main = Top;
        Base = Top_Base;
    }

    private void Setup_Bottom()
    {
        bottomSetup = true;

        Top.gameObject.SetActive(false);
        Bottom.gameObject.SetActive(true);

        ButtonGrid = Bottom_ButtonGrid;
        ButtonTemplate = Bottom_ButtonTemplate;
        Title = Bottom_Title;
        Subtitle = Bottom_Subtitle;
        HelperText = Bottom_HelperText;
        Main = Bottom;
        Base = Bottom_Base;
    }

    private void RebuildButtons()
    {
        if (_ButtonsAndHandlers == null || _ButtonsAndHandlers.Count == 0)
        {
            return;
        }

        // The grid is cleared before one node per key is added, in the dictionary's enumeration
        // order.
        DestroyImmediateChildren(ButtonGrid, false);
        foreach (string title in _ButtonsAndHandlers.Keys)
        {
            CreateButtonNode(title);
        }
    }

    private Transform CreateButtonNode(string title)
    {
        // Each clone sits beside the template, with the template's local position and scale; its
        // sid is set to the title so that OnButtonTapped can match it.
        GameObject button = GameObject.Instantiate(ButtonTemplate);
        button.SetActive(true);
        Transform child = button.transform;
        Transform template = ButtonTemplate.transform;
        child.SetParent(template.parent);
        child.localPosition = template.localPosition;
        child.localScale = template.localScale;

        button.SetSid(title);

        LocalizedText text = button.GetComponentInChildren<LocalizedText>();
        if (text != null)
        {
            text.SetText(title);
        }
        return child;
    }

    private void UpdatePosition()
    {
        // Checked every frame, so the menu closes once the target is gone or inactive.
        if (_SourceCamera == null || _Target == null || !_Target.gameObject.activeInHierarchy)
        {
            Close();
            return;
        }
        
        // The screen point is divided by the canvas scale factor to get anchored units; for
        // example, screen x 800 at scaleFactor 2 gives 400.
        Vector3 screenPosition = RectTransformUtility.WorldToScreenPoint(_SourceCamera, _Target.position);
        screenPosition.y += _yOffset;
        Container.anchoredPosition = screenPosition / base.gameObject.GetComponent<Canvas>().scaleFactor;

        Vector3 pos = Camera.main.ScreenToViewportPoint(Container.position);

        // Setup_* runs every frame, but firstSetup is true only the first time each variant is
        // picked by this instance.
        bool firstSetup = false;        
        if (pos.y > 0.5f && !_RestrictVerticalAccess)
        {
            firstSetup = !topSetup;
            Setup_Top();
        }
        else
        {
            firstSetup = !bottomSetup;
            Setup_Bottom();
        }

        // On the left half, x becomes positive and scale x negative, mirroring the panel and its
        // base; on the right half both are flipped back. For example, viewport x 0.3 gives Main x
        // = |x| and scale x = -|scale x|.
        if (pos.x < 0.5f)
        {
            Main.anchoredPosition = new Vector3(Math.Abs(Main.localPosition.x), Main.localPosition.y);
            Main.localScale = new Vector3(-Math.Abs(Main.localScale.x), Main.localScale.y, Main.localScale.z);
            Base.localScale = new Vector3(-Math.Abs(Base.localScale.x), Base.localScale.y, Base.localScale.z);
        }
        else if (pos.x >= 0.5f)
        {
            Main.anchoredPosition = new Vector3(-Math.Abs(Main.localPosition.x), Main.localPosition.y);
            Main.localScale = new Vector3(Math.Abs(Main.localScale.x), Main.localScale.y, Main.localScale.z);
            Base.localScale = new Vector3(Math.Abs(Base.localScale.x), Base.localScale.y, Base.localScale.z);
        }

        if (firstSetup)
        {
            // Strings of zero or one character hide their label, including the default "".
            if (_Title.Length <= 1)
            {
                Title.gameObject.SetActive(false);
            }

            if (_Subtitle.Length <= 1)
            {
                Subtitle.gameObject.SetActive(false);
            }

            if (_HelperText.Length <= 1)
            {
                HelperText.gameObject.SetActive(false);
            }

            RebuildButtons();

            Title.SetText(_Title);
            Subtitle.SetText(_Subtitle);
            HelperText.SetText(_HelperText);

            // Scales up from 0.5 to the current scale over 0.15 s, matching WaitForAnimation's
            // delay, and fades in over 0.1 s.
            LeanTween.scale(Main.gameObject, Main.localScale, 0.15f).setFrom(new Vector3(0.5f, 0.5f, 1f)).setEase(LeanTweenType.easeOutBack);
            DisplayUtils.FadeUIObjectOpacity(Main.gameObject, 0f, 1f, 0.1f, false);
            StartCoroutine(WaitForAnimation());
        }
    }

    protected override void Update()
    {
        base.Update();
        UpdatePosition();
    }

    private IEnumerator WaitForAnimation()
    {
        isReady = false;
        yield return StartCoroutine(DisplayUtils.WaitForRealSeconds(0.15f));
        isReady = true;
    }

    public void OnButtonTapped(GameObject source)
    {
        if (!isReady)
        {
            return;
        }

        // Runs the handler whose key equals the tapped object's sid, skipping a null handler.
        // Close runs whether or not a key matched, but a tap before the menu is ready returns
        // without closing.
        foreach (string title in _ButtonsAndHandlers.Keys)
        {
            if (title == source.GetSid())
            {
                if (_ButtonsAndHandlers[title] != null)
                {
                    _ButtonsAndHandlers[title]();
                }
                isReady = false;
                break;
            }
        }

        this.Close();
    }
}

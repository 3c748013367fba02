/*
 * Builds a pop-up context menu of buttons at a screen position and runs the chosen button's action
 * with an object supplied by the caller. Show writes the position, return object, button list and
 * dismiss callback into static fields, closes any menu already open, and opens a new one whose
 * Awake reads those fields. Awake picks a top or bottom layout from the position, clones one
 * button per entry from that layout's template, and indexes the entries by title. Each menu keeps
 * its own copy of the dismiss callback and calls it after a button action or in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModalContextMenu : UI_Menu
{
    public RectTransform   Container;
    public GameObject      Top;
    public GameObject      Bottom;
    public RectTransform   Top_ButtonTemplate;
    public RectTransform   Bottom_ButtonTemplate;

    RectTransform ButtonTemplate;

    Dictionary<string, iContextMenuData> Buttons = new Dictionary<string, iContextMenuData>();
    List<GameObject> ButtonRefs = new List<GameObject>();

    public static Action OnDismiss;
    public static object ReturnObject;
    public static iContextMenuData[] ButtonData;
    public static Vector2 TargetPosition;
    public static ModalContextMenu ActiveInstance;

    Vector2 lastPosition;
    /// <summary>
    /// Copied from the static OnDismiss in Awake, so a later Show that replaces OnDismiss does not
    /// change which callback this menu calls.
    /// </summary>
    Action dismissCallback;

    public static void Show(Vector2 pos, object returnObject, iContextMenuData[] contextItems)
    {
        Show(pos, returnObject, contextItems, null);
    }

    public static void Show(Vector2 pos, object returnObject, iContextMenuData[] contextItems, Action onDismiss)
    {
        OnDismiss = onDismiss;
        ReturnObject = returnObject;
        TargetPosition = pos;
        ButtonData = contextItems;

        // Closes any open menu first so its OnDismiss runs; each menu captured its own callback
        // in Awake, so that old menu's OnDestroy calls its own onDismiss.
        Hide();

        UI_Menu.Display("ModalContextMenu", false);
    }

    public static void Hide()
    {
        if (ActiveInstance == null) return;
        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;
        dismissCallback = OnDismiss;

        Top_ButtonTemplate.gameObject.SetActive(false);
        Bottom_ButtonTemplate.gameObject.SetActive(false);

        Container.position = new Vector3(TargetPosition.x, TargetPosition.y, 0.0f);

        // Compares the target height with half the screen. Example: on a screen 1000 pixels high,
        // y = 300 gives 0.3, so the Top layout is used; y = 700 gives 0.7 and the Bottom layout.
        if ((TargetPosition.y / Screen.height) < 0.5f)
        {
            Setup_Top();
        }
        else
        {
            Setup_Bottom();
        }

        // Build Context Buttons
        ButtonRefs.Clear();
        foreach (iContextMenuData d in ButtonData)
        {
            ButtonRefs.Add(AddContextButton(d));
        }

        // Cache Buttons
        Buttons = new Dictionary<string, iContextMenuData>();
        foreach (iContextMenuData c in ButtonData)
        {
            // Title is the key, so two entries with the same title make Dictionary.Add throw; each
            // button carries the same title as its sid, which OnButtonTapped uses for the lookup.
            Buttons.Add(c.Title, c);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (dismissCallback != null)
        {
            dismissCallback();
        }
    }

    void Setup_Top()
    {
        Top.SetActive(true);
        Bottom.SetActive(false);
        ButtonTemplate = Top_ButtonTemplate;
    }

    void Setup_Bottom()
    {
        Top.SetActive(false);
        Bottom.SetActive(true);
        ButtonTemplate = Bottom_ButtonTemplate;
    }

    GameObject AddContextButton(iContextMenuData data)
    {
        var newButton = Instantiate(ButtonTemplate.gameObject);
        newButton.SetActive(true);
        var t = newButton.GetComponent<RectTransform>();

        t.SetParent(ButtonTemplate.parent);
        t.localPosition = ButtonTemplate.localPosition;
        t.localScale = ButtonTemplate.localScale;

        newButton.SetSid(data.Title);

        Image buttonImage = newButton.GetComponentInChildren<Image>();
        Color inactiveColor = new Color(1.0f, 0.81f, 0.78f, 1.0f);

        if (buttonImage != null)
        {
            // Type only changes the look: Negative gets the inactive sprite with a pinkish tint,
            // Positive and Neutral get the action sprite, and Disabled gets the inactive sprite
            // untinted; OnButtonTapped does not check it.
            switch (data.Type)
            {
            case iContextMenuData.Types.Negative:
                buttonImage.sprite = SpriteMap.GetSprite("button_main_inactive");
                buttonImage.color = inactiveColor;
                break;
            case iContextMenuData.Types.Positive:
                buttonImage.sprite = SpriteMap.GetSprite("button_main_action");
                break;
            case iContextMenuData.Types.Neutral:
                buttonImage.sprite = SpriteMap.GetSprite("button_main_action");
                break;
            case iContextMenuData.Types.Disabled:
                buttonImage.sprite = SpriteMap.GetSprite("button_main_inactive");
                break;
            }
        }

        LocalizedText textComponent = newButton.GetComponentInChildren<LocalizedText>();

        if (textComponent != null)
        {
            textComponent.SetText(data.Title);
        }

        return newButton;
    }

    public void OnButtonTapped(GameObject button)
    {
        string tag = button.GetSid();
        // A tap on a button with no entry or no action still dismisses and closes the menu, just
        // without the click sound.
        if (Buttons.ContainsKey(tag) && Buttons[tag] != null && Buttons[tag].Action != null)
        {
            SoundManager.ExecuteSoundEvent("ContextClick");
            // ReturnObject is the static value from the latest Show call.
            Buttons[tag].Action(ReturnObject);
        }

        if (dismissCallback != null)
        {
            dismissCallback();
            // Cleared after the call so OnDestroy, which also calls it, does not run it a second
            // time.
            dismissCallback = null;
        }

        Close();
    }

    public void OnCloseTapped()
    {
        // Closing without choosing a button still runs the dismiss callback, through OnDestroy
        // when the menu is destroyed.
        Close();
    }
}

public class iContextMenuData
{
    public enum Types
    {
        Positive,
        Negative,
        Neutral,
        Disabled
    }

    public Types Type;
    public string Title;
    public Action<object> Action;

    /// <summary>
    /// Type defaults to Positive when omitted.
    /// </summary>
    public iContextMenuData(string title, Action<object> action,iContextMenuData.Types type = iContextMenuData.Types.Positive)
    {
        Title = title;
        Type = type;
        Action = action;
    }
}

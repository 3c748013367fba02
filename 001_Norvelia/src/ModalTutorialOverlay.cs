/*
 * Shows a modal tutorial layer over the battle screen, built from a TutorialOverlayInput of
 * hitboxes, positioned arrows, arrows that follow battle characters, and textboxes. Show stores
 * the input in the static cachedData and displays the menu, or queues it when an overlay is
 * already up. Awake then starts OpenSequence, which clones a hidden template for each element and
 * sets readyToContinue only after every textbox has appeared. Taps arrive through OnModalTapped
 * and OnTargetTapped. They either dismiss the overlay, passing a TutorialOverlayOutput to the
 * input's callback, or pulse the arrows and shake the hitbox targets as a hint, while Update keeps
 * character arrows over their characters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ModalTutorialOverlay : UI_Menu {
    /// <summary>
    /// Input of the overlay being built or shown. OpenSequence, the tap handlers and Dismiss all
    /// read it, and Show or LoadNextTutorial overwrite it just before Display.
    /// </summary>
    private static TutorialOverlayInput cachedData;

    /// <summary>
    /// Each element is a clone of one of these templates, placed under the template's parent with
    /// the template's local position and scale. Awake deactivates the templates themselves so only
    /// the clones show.
    /// </summary>
    public GameObject ArrowTemplate;
    public GameObject HitboxTemplate;
    public GameObject TextboxTemplate_Top;
    public GameObject TextboxTemplate_Bottom;

    /// <summary>
    /// Stays false until OpenSequence finishes and is cleared again on dismissal; both tap handlers
    /// ignore taps while it is false.
    /// </summary>
    [HideInInspector] public bool readyToContinue = false;

    /// <summary>
    /// Set in Awake. While it is non-null, Show queues requests instead of displaying them, and
    /// IsReadyToLoad reports ready only once it is null.
    /// </summary>
    public static ModalTutorialOverlay ActiveInstance;

    /// <summary>
    /// Objects shaken on a missed tap, taken from each hitbox's ShakeTarget.
    /// </summary>
    private List<GameObject> shakeTargets   = new List<GameObject>();
    /// <summary>
    /// Roots of every arrow, both positioned and character-following; PulseArrows and
    /// UpdateArrowFacings walk this list.
    /// </summary>
    private List<GameObject> pulseArrows    = new List<GameObject>();
    /// <summary>
    /// Maps each character arrow's root rect to the manager whose world object it tracks; Update
    /// repositions every entry each frame.
    /// </summary>
    private Dictionary<RectTransform, CharacterManager> characterArrows = new Dictionary<RectTransform, CharacterManager>();

    /// <summary>
    /// Null arrays are skipped when building the overlay. Whether Hitboxes and Characters are null
    /// also decides how OnModalTapped lets the player continue.
    /// </summary>
    public class TutorialOverlayInput {
        public TutorialArrow[] Arrows;
        public TutorialHitbox[] Hitboxes;
        public TutorialTextbox[] Textboxes;
        public TutorialCharacter[] Characters;
        public Action<TutorialOverlayOutput> OnCompletedCallback;
    }
    public class TutorialTextbox {
        public string Title;
        public string Info;
        public string HelperText;
        /// <summary>
        /// Position also picks the template and facing: y above half the screen height selects the
        /// top template, and x below half the screen width mirrors the box.
        /// </summary>
        public Vector2 Position = Vector2.zero;
        public Anchor Anchor = Anchor.Center;
    }
    public class TutorialHitbox {
        /// <summary>
        /// Stored as the clone's sid and returned as SelectedHitbox when that hitbox is tapped.
        /// </summary>
        public string Name;
        public GameObject ShakeTarget;
        public Anchor Anchor = Anchor.Center;
        public Vector2 Position = Vector2.zero;
        public Vector2 Size = Vector2.one;
    }
    public class TutorialArrow {
        /// <summary>
        /// Degrees around z, applied to the arrow's Container child.
        /// </summary>
        public float Rotation;
        public Vector2 Position = Vector2.zero;
        public Anchor Anchor = Anchor.Center;
    }
    public class TutorialCharacter
    {
        public Guid CharacterGuid;
        /// <summary>
        /// Only characters with ShowArrow get an arrow, but every listed character can be tapped to
        /// dismiss.
        /// </summary>
        public bool ShowArrow;
    }

    /// <summary>
    /// A character tap fills only SelectedCharacter and a hitbox tap fills only SelectedHitbox; a
    /// plain tap-to-continue returns Guid.Empty and an empty string.
    /// </summary>
    public class TutorialOverlayOutput {
        public Guid SelectedCharacter;
        public string SelectedHitbox;       // Name of the object
    }


    /// <summary>
    /// Display the tutorial overlay with the data provided, or queue it if an overlay is already active.
    /// </summary>
    public static void Show(TutorialOverlayInput data) {
        // While an overlay is up, the request is queued and a conditional event is registered with
        // IsReadyToLoad as its condition and LoadNextTutorial as its action. Each queued call
        // registers its own event, and each LoadNextTutorial call takes one entry.
        if (ActiveInstance != null) {
            pendingTutorials.Add(data);

            AlertManager.RegisterConditionalEvent(IsReadyToLoad, LoadNextTutorial);
            return;
        }

        cachedData = data;
        // Awake sets this flag back to false once the overlay instance exists.
        if (BattleHUD.ActiveInstance != null) { BattleHUD.IgnorePlayerInputs = true; }
        Display("ModalTutorialOverlay");
    }

    /// <summary>
    /// Manually close and dismiss any active instance of  the  tutorial overlay.
    /// </summary>
    public static void Hide() {
        if (ActiveInstance == null) { return; }

        ActiveInstance.Close();
    }


    /// <summary>
    /// First-in, first-out queue of requests made while an overlay was active; the head is loaded
    /// first.
    /// </summary>
    private static List<TutorialOverlayInput> pendingTutorials
        = new List<TutorialOverlayInput>();

    private static bool IsReadyToLoad()
    {
        return ActiveInstance == null;
    }

    private static void LoadNextTutorial(object obj)
    {
        if (pendingTutorials.Count == 0) { return; }

        // The head's arrays are copied with ToArray into a new input, so later changes to the
        // queued arrays do not affect this overlay, although the element objects themselves are
        // shared.
        cachedData = new TutorialOverlayInput();
        cachedData.Arrows = pendingTutorials[0].Arrows == null ? null : pendingTutorials[0].Arrows.ToArray();
        cachedData.Characters = pendingTutorials[0].Characters == null ? null : pendingTutorials[0].Characters.ToArray();
        cachedData.Hitboxes = pendingTutorials[0].Hitboxes == null ? null : pendingTutorials[0].Hitboxes.ToArray();
        cachedData.Textboxes = pendingTutorials[0].Textboxes == null ? null : pendingTutorials[0].Textboxes.ToArray();
        cachedData.OnCompletedCallback = pendingTutorials[0].OnCompletedCallback;
        pendingTutorials.RemoveAt(0);

        if (BattleHUD.ActiveInstance != null) { BattleHUD.IgnorePlayerInputs = true; }
        Display("ModalTutorialOverlay");
    }


    protected override void Awake()
    {
        base.Awake();

        // Assigned before anything else, so any Show from here on is queued.
        ActiveInstance = this;

        if (BattleHUD.ActiveInstance != null) { BattleHUD.IgnorePlayerInputs = false; }

        ArrowTemplate.SetActive(false);
        TextboxTemplate_Top.SetActive(false);
        TextboxTemplate_Bottom.SetActive(false);
        HitboxTemplate.SetActive(false);

        // Building reads cachedData, so Show or LoadNextTutorial must set it before Display.
        StartCoroutine(OpenSequence());
    }

    private Transform CreateHitbox(TutorialHitbox data) {
        GameObject obj = Instantiate(HitboxTemplate);
        obj.SetActive(true);
        Transform t = obj.transform;
        Transform template = HitboxTemplate.transform;

        t.SetParent(template.parent);
        t.localPosition = template.localPosition;
        t.localScale = template.localScale;

        // This sid is what OnTargetTapped reports as SelectedHitbox.
        obj.SetSid(data.Name);
        // The anchor goes on the root, the offset on the Container child and the size on the
        // Hitbox child, all found by name; if a named child is missing, the template's value
        // stays.
        DisplayUtils.SetAnchor(data.Anchor, obj.GetComponent<RectTransform>());

        RectTransform[] objs = obj.GetComponentsInChildren<RectTransform>();
        foreach (RectTransform rect in objs) {
            switch (rect.gameObject.name) {
                case "Container":
                    rect.anchoredPosition = new Vector2(data.Position.x, data.Position.y);
                    break;
                case "Hitbox":
                    rect.sizeDelta = new Vector2(data.Size.x, data.Size.y);
                    break;
            }
        }

        // Only hitboxes that have a target join the shake list.
        if (data.ShakeTarget != null) {
            shakeTargets.Add(data.ShakeTarget);
        }

        return t;
    }
    private Transform CreateTextbox(TutorialTextbox data) {
        // Example: on a 1080-pixel-high screen, y = 600 gives 0.56 and uses the top template,
        // while y = 540 gives exactly 0.5 and uses the bottom one.
        GameObject source = data.Position.y / Screen.height > 0.5f
            ? TextboxTemplate_Top
            : TextboxTemplate_Bottom;
        
        GameObject obj = Instantiate(source);
        obj.SetActive(true);
        Transform t = obj.transform;
        Transform template = source.transform;

        t.SetParent(template.parent);
        t.localPosition = template.localPosition;
        t.localScale = template.localScale;

        LocalizedText[] texts = obj.GetComponentsInChildren<LocalizedText>();
        foreach (LocalizedText txt in texts) {
            switch (txt.gameObject.name) {
                case "Title":
                    txt.SetText(data.Title);
                    break;
                case "Info":
                    txt.SetText(data.Info);
                    break;
                case "HelperText":
                    // A null or empty HelperText leaves the template's own text in place.
                    if(data.HelperText != null && data.HelperText.Length > 0) {
                        txt.SetText(data.HelperText);
                    }
                    break;
            }
        }

        RectTransform anchor_rect = obj.GetComponent<RectTransform>();
        RectTransform rt = null;

        DisplayUtils.SetAnchor(data.Anchor, anchor_rect);
        anchor_rect.anchoredPosition = new Vector2(data.Position.x, data.Position.y);

        // Find the assets we will disable or flip for left-sided assets (if any)
        RectTransform[] objs = obj.GetComponentsInChildren<RectTransform>();
        foreach (RectTransform rect in objs) {
            switch (rect.gameObject.name) {
                case "Base":
                    rt = rect;
                    break;
                case "Main":
                    // The Main image is disabled on every textbox. Base is kept for the flip below
                    // and stays null when no child has that name, so the left-side branch needs a
                    // Base child.
                    rect.GetComponent<Image>().enabled = false;
                    break;
            }
        }

        // If this is an asset designed for the left-side of the screen, flip it
        if (data.Position.x / Screen.width < 0.5f) {
            // Example: on a 1920-pixel-wide screen, x = 400 gives 0.21, so the box moves to (-400,
            // y) and its root is mirrored on x. Base is negated a second time, so as a child of
            // the mirrored root it keeps its original facing.
            anchor_rect.anchoredPosition
                = new Vector3(-anchor_rect.anchoredPosition.x, anchor_rect.anchoredPosition.y);

            anchor_rect.localScale
                = new Vector3(-anchor_rect.localScale.x, anchor_rect.localScale.y, anchor_rect.localScale.z);

            rt.localScale
                = new Vector3(-rt.localScale.x, rt.localScale.y, rt.localScale.z);
        }

        // Animate it in using LeanTween and fade it in
        LeanTween.scale(obj, obj.transform.localScale, 0.5f)
            .setFrom(new Vector3(0.5f, 0.5f, 1f))
            .setEase(LeanTweenType.easeOutBack);

        // Opacity rises over 0.3 s. The scale tween above runs 0.5 s from half size to the scale
        // read after any flip, so a mirrored box stays mirrored.
        obj.FadeUIObjectOpacity(0f, 1f, 0.3f);
        
        return t;
    }
    private Transform CreateCharacterArrow(TutorialCharacter data)
    {
        GameObject obj = Instantiate(ArrowTemplate);
        obj.SetActive(true);
        Transform t = obj.transform;
        Transform template = ArrowTemplate.transform;

        t.SetParent(template.parent);
        t.localPosition = template.localPosition;
        t.localScale = template.localScale;
        
        RectTransform rect = obj.GetComponent<RectTransform>();
        CharacterManager manager = BattleManager.GetCharacterManager(data.CharacterGuid);
        // Each clone's rect is a new key, so Add never meets a duplicate. A null manager is stored
        // too, and that arrow then stays at the template position.
        characterArrows.Add(rect, manager);
        
        // Placed once now, so the arrow is already over its character before the first Update.
        UpdateCharacterArrow(rect, manager);

        // Animate necesary components
        Transform[] objTransforms = obj.GetComponentsInChildren<Transform>();
        foreach (Transform trans in objTransforms)
        {
            switch (trans.gameObject.name)
            {
                case "Graphic":
                    AnimateArrow(trans.gameObject);
                    break;
            }
        }
        
        // Pulsers handled in update
        pulseArrows.Add(obj);

        return t;
    }
    private Transform CreateArrow(TutorialArrow data) {
        GameObject obj = Instantiate(ArrowTemplate);
        obj.SetActive(true);
        Transform t = obj.transform;
        Transform template = ArrowTemplate.transform;

        t.SetParent(template.parent);
        t.localPosition = template.localPosition;
        t.localScale = template.localScale;

        // Unlike character arrows, these are anchored on the root and then offset and rotated
        // through their Container child.
        DisplayUtils.SetAnchor(data.Anchor, obj.GetComponent<RectTransform>());

        // Set position and animate necesary components
        RectTransform[] objs = obj.GetComponentsInChildren<RectTransform>();        
        foreach (RectTransform rect in objs) {
            switch (rect.gameObject.name) {
                case "Container":
                    rect.anchoredPosition = new Vector2(data.Position.x, data.Position.y);
                    rect.localEulerAngles = new Vector3(0f, 0f, data.Rotation);
                    break;
                case "Graphic":
                    AnimateArrow(rect.gameObject);
                    break;
            }
        }
        
        // Pulsers handled in update
        pulseArrows.Add(obj);

        return t;
    }
    private void AnimateArrow(GameObject arrow) {
        // Bobs the graphic 20 units up from its current local position and back, 0.3 s each way,
        // looping indefinitely.
        LeanTween.moveLocal(arrow,
                arrow.transform.localPosition + (Vector3.up * 20f), 0.3f)
                    .setEase(LeanTweenType.easeInOutQuad)
                    .setLoopPingPong();
    }

    /// <summary>
    /// Upon display, the arrows behave based on hard-coded locations and rotations. Since we
    /// use different arrow templates and anchors for different left/right facing ones, we 
    /// just correct their scale on the X axis here if placed on the left side of the screen.
    /// </summary>
    private void UpdateArrowFacings() {
        // Each call negates the scale again, so it must run only once per build; OpenSequence
        // calls it one frame after creating the arrows.
        if (pulseArrows == null) { return; }

        foreach (GameObject localArrow in pulseArrows) {
            if (localArrow == null) { continue; }

            RectTransform[] objs = localArrow.GetComponentsInChildren<RectTransform>();
            foreach (RectTransform rect in objs) {
                if (rect.gameObject.name != "Graphic") { continue; }

                // Compares the offset of the Graphic's parent with half the screen width. Example:
                // an offset of 300 on a 1920-pixel screen is below 960, so that graphic is
                // mirrored.
                if (rect.transform.parent.GetComponent<RectTransform>().anchoredPosition.x < Screen.width * 0.5f) {
                    rect.transform.localScale
                        = new Vector3(-rect.transform.localScale.x, rect.transform.localScale.y, rect.transform.localScale.z);
                }

                // Only the first Graphic under each arrow is considered.
                break;
            }
        }
    }
    
    private void UpdateCharacterArrows()
    {
        if (characterArrows == null) { return; }

        foreach (KeyValuePair<RectTransform, CharacterManager> pair in characterArrows)
        {
            UpdateCharacterArrow(pair.Key, pair.Value);
        }
    }

    private void UpdateCharacterArrow(RectTransform container, CharacterManager manager)
    {
        // Leaves the arrow where it is when the manager or its world object is missing.
        if (manager == null) { return; }
        
        GameObject worldObj = manager.GetWorldObject();

        if (worldObj == null)
        {
            return;
        }

        // Converts the character's world position to screen pixels with the main camera and raises
        // it 108 pixels. Dividing by the Canvas scale factor then gives canvas units: screen point
        // (960, 400) with a factor of 2 becomes (480, 254).
        Vector3 position = RectTransformUtility.WorldToScreenPoint(Camera.main, worldObj.transform.position);

        position.y += 108f;
        
        // Needs a Canvas component on this same GameObject.
        container.anchoredPosition = position / gameObject.GetComponent<Canvas>().scaleFactor;
    }

    /// <summary>
    /// Used to make the arrow icons expand outwards and fade from display.
    /// </summary>
    private void PulseArrows() {
        if (pulseArrows == null) { return; }

        foreach (GameObject localArrow in pulseArrows) {
            if (localArrow == null) { continue; }

            Transform[] objs = localArrow.GetComponentsInChildren<Transform>();
            foreach (Transform trans in objs) {
                switch (trans.gameObject.name) {
                    case "Pulser":
                        // Pulser restarts from unit scale, so each miss replays the full growth to
                        // double size over 0.3 s while Pulse_Sprite fades out over the same time.
                        trans.localScale = Vector3.one;
                        LeanTween.scale(trans.gameObject,
                            new Vector3(2f, 2f, 1f), 0.3f).setEase(LeanTweenType.easeOutQuad);
                        break;
                    case "Pulse_Sprite":
                        trans.gameObject.FadeUIObjectOpacity(1f, 0f, 0.3f);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Used to shake any hitbox that a player misses 
    /// </summary>
    private void ShakeHitboxTargets() {
        if (shakeTargets == null) { return; }

        foreach (GameObject target in shakeTargets) {
            // Null entries are skipped, so a destroyed target does not stop the others from
            // shaking.
            if (target == null) { continue; }

            LeanTween.shakePosition(target,
                15f, 0.2f, false);
        }
    }

    private IEnumerator OpenSequence() {
        readyToContinue = false;

        /**
         * Create pre-arrow features first, as arrows get Update() positions associated with
         * where they currently are.
         */
        if (cachedData.Hitboxes != null) {
            foreach (TutorialHitbox hitbox in cachedData.Hitboxes) {
                CreateHitbox(hitbox);
            }
        }
        
        if (cachedData.Arrows != null) {
            foreach (TutorialArrow arrow in cachedData.Arrows) {
                CreateArrow(arrow);
            }
        }
        
        if (cachedData.Characters != null)
        {
            foreach (TutorialCharacter character in cachedData.Characters)
            {
                if(character.ShowArrow)
                {
                    CreateCharacterArrow(character);
                }
            }
        }


        // UpdateArrowFacings runs one frame after creation and reads each arrow's position as it
        // stands then.
        yield return null;
        UpdateArrowFacings();

        if (cachedData.Textboxes != null) {
            foreach (TutorialTextbox textbox in cachedData.Textboxes) {
                CreateTextbox(textbox);
                // Textboxes appear one at a time, 0.3 s apart.
                yield return new WaitForSeconds(0.3f);
            }
        }
        
        yield return new WaitForSeconds(0.1f);

        // Example: with two textboxes, taps are accepted about 0.7 s after the first frame (0.3 +
        // 0.3 + 0.1).
        readyToContinue = true;
    }

    protected override void Update()
    {
        base.Update();

        // Re-tracks every character arrow each frame.
        UpdateCharacterArrows();
    }

    private void Dismiss(TutorialOverlayOutput output) {
        // Cleared first, so no further tap is handled while closing.
        readyToContinue = false;

        if (cachedData.OnCompletedCallback != null) {
            // The callback runs before Close, while ActiveInstance still points at this overlay,
            // so a Show called from inside it is queued rather than displayed.
            cachedData.OnCompletedCallback(output);
        }

        Close();
    }

    public void OnModalTapped() {
        if(!readyToContinue) { return; }

        // Only null arrays count as absent. With an empty Hitboxes array and null Characters, this
        // branch is skipped and a tap only pulses and shakes.
        if (cachedData.Hitboxes == null && cachedData.Characters == null) {
            // If there are no hitboxes or actors involved, the way to continue is to tap to continue if there are only arrows
            TutorialOverlayOutput output = new TutorialOverlayOutput();
            output.SelectedCharacter = Guid.Empty;
            output.SelectedHitbox = String.Empty;

            Dismiss(output);
            return;
        }

        if (cachedData.Characters != null) {
            // If we tapped on top of an actor, determine if it is in our list of actors and return (otherwise fall through)
            RaycastHit outHit;
            // A miss leaves outHit at its default, whose collider is null, so the loop below is
            // skipped.
            Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out outHit);

            if (outHit.collider != null) {
                foreach (TutorialCharacter character in cachedData.Characters) {
                    CharacterManager manager = BattleManager.GetCharacterManager(character.CharacterGuid);
                    if (manager == null) { continue; }

                    GameObject go = manager.GetWorldObject();
                    if (go == null) { continue; }

                    // Only the first collider found under the character's world object matches; a
                    // hit on another collider of the same character does not count.
                    Collider c = go.GetComponentInChildren<Collider>();
                    if (c == null) { continue; }
                    if (c != outHit.collider) { continue; }


                    TutorialOverlayOutput output = new TutorialOverlayOutput();
                    output.SelectedCharacter = manager.BattleCharacterGuid;
                    output.SelectedHitbox = String.Empty;

                    Dismiss(output);
                    return;
                }
            }
        }

        // Any tap that did not dismiss, including one on an unlisted object, replays the arrow
        // pulse and shakes the hitbox targets as a hint.
        PulseArrows();
        ShakeHitboxTargets();
    }

    public void OnTargetTapped(GameObject source) {
        if(!readyToContinue) { return; }
        readyToContinue = false;

        TutorialOverlayOutput output = new TutorialOverlayOutput();
        output.SelectedCharacter = Guid.Empty;
        // Reports the tapped object's sid, which CreateHitbox set from the hitbox Name.
        output.SelectedHitbox = source.GetSid();

        Dismiss(output);
    }
}

/*
 * Shows the waiting screen while a match is being sought, with three spinning anchors and a cancel
 * button that appears after a delay. Show stores the battle type and message in statics before
 * Display, because Awake reads the message and OnCancelTapped reads the type. ShowBar switches the
 * screen to a progress bar and closes the selection menus; Update then eases the bar toward
 * StartupScreen's target value. Cancelling sends the dequeue or duel cancel that matches the
 * stored type and re-enables the selection menus' taps.
 */
using System.Collections;
using UnityEngine;

public class MultiplayerQueue : UI_Menu
{
    // Custom UI elements
    public RectTransform Anchor1 = null;
    public RectTransform Anchor2 = null;
    public RectTransform Anchor3 = null;
    public GameObject ProgressBarBase = null;
    public UnityEngine.UI.Slider ProgressBar = null;
    public LocalizedText Message = null;
    public GameObject CancelButton = null;

    // Instance
    public static MultiplayerQueue ActiveInstance = null;
    private static string CustomMessage = null;

    private static TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleTypes battleType = TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleTypes.Standard;

    // Menu functions
    public static void Show(TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleTypes type, string message)
    {
        // Closes any existing queue screen first, so the new type and message apply to a fresh
        // instance.
        Hide();

        battleType = type;

        CustomMessage = message;

        Display("MultiplayerQueue", false);
    }
    public static void Hide()
    {
        // Do not close a non-existing instance
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }

    // Lifetime
    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        ProgressBarBase.SetActive(false);

        MenuBarTopMain.Set(MenuBarTopMain.State.Hidden);
        MenuBarBottomMain.Set(MenuBarBottomMain.State.Hidden, false);

        this.Message.SetText(CustomMessage);

        this.CancelButton.SetActive(false);
        StartCoroutine(this.ShowCancelAfterDelay());
    }
    private IEnumerator ShowCancelAfterDelay()
    {
        yield return new WaitForSeconds(3.0f);

        // After 3 seconds the cancel button appears only if ShowBar has not already shown the
        // progress bar.
        if (!ProgressBarBase.activeInHierarchy && this.CancelButton != null)
        {
            this.CancelButton.SetActive(true);
        }
    }

    // Lifetime Helpers
    public void ShowBar(string message)
    {
        if (this.CancelButton != null)
        {
            this.CancelButton.SetActive(false);
        }
        MultiplayerMenu.Hide();
        DraftBattleMenu.Hide();

        // Resets both shared progress values to 0, so the bar starts empty instead of continuing
        // from a previous value.
        StartupScreen.CurrentProgressValue = 0.0f;
        StartupScreen.TargetProgressValue = 0.0f;
        ProgressBar.value = StartupScreen.CurrentProgressValue;
        ProgressBarBase.SetActive(true);
        Message.SetText(message);
    }

    // Per-Frame
    protected override void Update()
    {
        base.Update();

        // Queue Animation
        Anchor1.localEulerAngles -= new Vector3(0.0f, 0.0f, Time.deltaTime * 500.0f);
        // Speeds are in degrees per second, and subtracting from the z angle turns the anchors
        // clockwise; this middle anchor turns at half the speed of the other two.
        Anchor2.localEulerAngles -= new Vector3(0.0f, 0.0f, Time.deltaTime * 250.0f);
        Anchor3.localEulerAngles -= new Vector3(0.0f, 0.0f, Time.deltaTime * 500.0f);

        // Update Progress Bar
        if (ProgressBarBase.activeInHierarchy)
        {
            // Lerp with Time.deltaTime as the factor closes that fraction of the remaining gap
            // each frame, about 1.7 percent at 60 fps, so the bar slows as it nears the target.
            StartupScreen.CurrentProgressValue = Mathf.Lerp(StartupScreen.CurrentProgressValue, StartupScreen.TargetProgressValue, Time.deltaTime);
            ProgressBar.value = StartupScreen.CurrentProgressValue;
        }
    }

    // Callbacks
    public void OnCancelTapped()
    {
        MultiplayerMenu.isReady = true;
        DraftBattleMenu.isReady = true;

        SoundManager.ExecuteSoundEvent("BattleQueueCanceled");

        // Standard and CoOp queues are left through the match dequeue, and a Duel through
        // CancelDuel.
        if (battleType == TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleTypes.Standard ||
            battleType == TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleTypes.CoOp)
        {
            GameOperations.RequestDequeueForMatch();
        }

        if (battleType == TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleTypes.Duel)
        {
            GameOperations.CancelDuel();
        }

        if (battleType != TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleTypes.CoOp)
        {
            SoundManager.ExecuteSoundEvent("TallyMusicCompleted");
        }

        this.Close();

        // Restores the menu bars that Awake hid, in the same states MultiplayerMenu.Awake sets.
        MenuBarTopMain.Set(MenuBarTopMain.State.Return);
        MenuBarBottomMain.Set(MenuBarBottomMain.State.Wallet, false);
    }
}

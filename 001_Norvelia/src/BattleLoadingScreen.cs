/*
 * Runs the battle loading screen. Its tip and status text come from static overrides that are
 * stored before the menu exists, and its slider eases toward a target progress value kept on
 * StartupScreen. Show hands off to an open multiplayer queue bar if there is one. It changes the
 * texts in place if a screen is already up, and otherwise displays the menu so that Awake reads
 * the stored overrides. Hide either closes at once or runs a close sequence that waits for the
 * slider to fill, fades any custom background and then closes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BattleLoadingScreen : UI_Menu
{
	public LocalizedText GameTip;
	public LocalizedText WaitingOnOpponent;
	public Slider ProgressBar;
	/// <summary>
	/// These are static so that Show can record them before the menu instance is created; Awake and
	/// UpdateTip read them later.
	/// </summary>
	static string msgOverride = string.Empty;
	static string msg2Override = string.Empty;
	static string screenIdOverride = string.Empty;
	
	public static BattleLoadingScreen ActiveInstance;
	bool isOpen = false;
	bool isClosing = false;
	RectTransform ActiveBackground;
	
	public static void Show(string msg = " ", string msg2 = " ", string screenId="0")
	{
        if (MultiplayerQueue.ActiveInstance != null)
        {
            MultiplayerQueue.ActiveInstance.ShowBar(Localization.GetString(130));
            return;
        }
        msgOverride = msg;
        msg2Override = msg2;
        screenIdOverride = screenId;
        if (ActiveInstance != null)
        {
            // The default " " has length 1, so it passes this check and replaces the tip shown in
            // place.
            if (msgOverride.Length > 0)
                ActiveInstance.GameTip.SetText(msgOverride);
            ActiveInstance.WaitingOnOpponent.SetText(msg2Override);
            return;
        }
        Display("BattleLoadingScreen", true);
	}
    public static void Hide(bool immediately = false)
    {
        if (ActiveInstance == null)
        {
            LoadingScreen.Hide();
            MultiplayerQueue.Hide();
            return;
        }

        if (immediately)
        {
            ActiveInstance.Close();
        }
        else
        {
            ActiveInstance.BeginCloseSequence();
        }		
    }
	public static void ShowWaitingOnOpponentText(string msg)
	{
		if (ActiveInstance != null)
		{
			ActiveInstance.WaitingOnOpponent.SetText(msg);
		}
	}
    public static void UpdateProgress(float val)
    {
        StartupScreen.TargetProgressValue = val;
    }

	void UpdateTip()
	{
		// A message longer than one character wins; the default " " falls back to a random tip.
		GameTip.SetText(msgOverride.Length > 1 ? msgOverride : DisplayUtils.GetRandomTip());
	}
    
    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;
        StartupScreen.TargetProgressValue = 0f;
        StartupScreen.CurrentProgressValue = 0f;
        MenuBarTopMain.Set(MenuBarTopMain.State.Hidden);
        MenuBarBottomMain.Set(MenuBarBottomMain.State.Hidden, false);
        ProgressBar.value = StartupScreen.TargetProgressValue;
        UpdateTip();
        WaitingOnOpponent.SetText(msg2Override);
        isOpen = true;
    }

    protected override void Update()
    {
        base.Update();
        // Lerp by deltaTime moves the bar a fraction of the remaining gap each frame. At 60 fps
        // that is about 1/60 of the gap, so the bar approaches the target without landing exactly
        // on it.
        ProgressBar.value = Mathf.Lerp(ProgressBar.value, StartupScreen.TargetProgressValue, Time.deltaTime);
    }
    void AnimateProgress(float val)
	{
		StartupScreen.TargetProgressValue = val;
	}


    void BeginCloseSequence()
    {
        if (isClosing)
            return;
        // Setting a target above 1 lets the easing bar actually cross 1, which ends the second
        // wait loop in CloseSequence.
        UpdateProgress(1.1f);
        isClosing = true;
        StartCoroutine(CloseSequence());
    }
	IEnumerator CloseSequence()
	{
        // isOpen is set at the end of Awake, so the close waits until setup has run.
        while (!isOpen)
			yield return null;
        while (ProgressBar.value < 1f)
            yield return null;

        if (ActiveBackground != null)
        {
            // we have a custom background, fade it out
            RawImage[] images = ActiveBackground.GetComponentsInChildren<RawImage>();
            foreach (RawImage img in images)
            {
                img.CrossFadeAlpha(0, 0.5f, true);
            }
            yield return StartCoroutine(DisplayUtils.WaitForRealSeconds(0.5f));
		}
		Close();
	}
}

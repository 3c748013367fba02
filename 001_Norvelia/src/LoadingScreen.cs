/*
 * Runs the loading stage between the startup screen and the game. It swaps in a background prefab
 * and marks the game as running. WaitForChatLogs then requests alliance, chat, inbox, mailbox and
 * gift chest data, raising StartupScreen.TargetProgressValue as it goes. Update eases
 * StartupScreen.CurrentProgressValue toward that target each frame and mirrors it on the bar, so
 * those static fields carry progress across both screens. After the chat waits, the bar is driven
 * full, attribution tracking starts, and the terms and privacy prompts run in sequence.
 * LoadLastState runs only after both are accepted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.Social.Models;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : UI_Menu
{
    /// <summary>
    /// Set by the chat event handlers; WaitForChatLogs polls them with a timeout.
    /// </summary>
    private bool receivedChatInbox;
    private bool receivedChatLog;
    public LocalizedText Tip;
    public Slider ProgressBar;
    public Transform BackgroundContainer;
    /// <summary>
    /// Holds the cloned background prefab.
    /// </summary>
    private RectTransform ActiveBackground;
    
	public static LoadingScreen ActiveInstance;

	public static void Show()
	{
		if (ActiveInstance != null) return;

        Display("LoadingScreen", true);
	}

    public static void Hide()
    {
        if (ActiveInstance == null) return;
        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();

        StartupScreen.Hide();
        ActiveInstance = this;
        if (BackgroundContainer != null)
        {
            if (ActiveBackground != null)
            {
                Destroy(ActiveBackground.gameObject);
            }
            // The prefab path ends with the background index cached by StartupScreen. The clone is
            // reparented and zeroed so its position and size follow its anchors in the container.
            var backgroundGo = Instantiate(Resources.Load("UI/LoadingScreens/LS" + StartupScreen.cachedBG) as GameObject);
            ActiveBackground = backgroundGo.GetComponent<RectTransform>();
            ActiveBackground.SetParent(BackgroundContainer);
            ActiveBackground.localScale = Vector3.one;
            ActiveBackground.anchoredPosition = Vector2.zero;
            ActiveBackground.sizeDelta = Vector2.zero;
        }
        GameOperations.OnChatLogReceived += OnChatLogReceived;
        GameOperations.OnChatInboxReceived += OnChatInboxReceived;

        Game.TransitionGameState(GameRunningState.Running);
        ManagerInit.ins.HasDisconnected = false;

        // Starts from the progress the startup screen reached, so the bar does not jump back.
        ProgressBar.value = StartupScreen.CurrentProgressValue;
        Tip.SetText(DisplayUtils.GetRandomTip());

        // Fades the tip in over 0.2 s.
        LeanTween.value(gameObject, OnUpdateAlpha, 0f, 1f, 0.2f);
        StartCoroutine(WaitForChatLogs());
    }

    private void OnUpdateAlpha(float value)
    {
        if (Tip != null)
        {
            Tip.alpha = value;
        }
    }

    public IEnumerator WaitForChatLogs()
    {
        // If the player has an alliance, this waits up to about 5s for its data. The later
        // alliance retry has a 5s limit.
        if (Account.Alliance == null && Account.account.AllianceGuid != Guid.Empty)
        {
            GameOperations.RequestAllianceData();
            float allianceWait = 0;
            while (Account.Alliance == null && allianceWait < 5)
            {
                allianceWait += 0.1f;
                yield return new WaitForSeconds(0.1f);
            }
        }
        
        // Each request is sent only while its data is still missing; the 0.1 s yield spaces the
        // requests before the target rises.
        if (Account.ChatLog == null || Account.ChatLog.Count == 0)
        {
            GameOperations.RequestChatLog();
            yield return new WaitForSeconds(0.1f);
            StartupScreen.TargetProgressValue = .6f;
        }
        
        if (Account.ChatInbox == null || Account.ChatInbox.Count == 0)
        {
            GameOperations.RequestChatInbox();
            yield return new WaitForSeconds(0.1f);
            StartupScreen.TargetProgressValue = .7f;
        }

        if (Account.SystemMailbox == null || Account.SystemMailbox.Count == 0)
        {
            GameOperations.RequestGetSystemMailbox();
            yield return new WaitForSeconds(0.1f);
            StartupScreen.TargetProgressValue = .8f;
        }
        
        if (!Account.HasReceivedGiftChests)
        {
            GameOperations.RequestPendingGiftChests();
            yield return new WaitForSeconds(0.1f);
        }

        StartupScreen.TargetProgressValue = 1f;
        
        // Waits at most about 5 s, in 0.1 s steps, for both chat replies; on timeout loading
        // continues anyway.
        float timeout = 0;
        while ((!receivedChatInbox || !receivedChatLog) && timeout < 5)
        {
            timeout += 0.1f;
            yield return new WaitForSeconds(0.1f);
        }

	    if (Account.Alliance == null && Account.account.AllianceGuid != Guid.Empty)
	    {
		    GameOperations.RequestAllianceData();
		    timeout = 0;
		    while (Account.Alliance == null && timeout < 5)
		    {
			    timeout += 0.1f;
			    yield return new WaitForSeconds(0.1f);
		    }
	    }

        // Fades the tip out over 0.2 s.
        LeanTween.value(gameObject, OnUpdateAlpha, 1f, 0f, 0.2f);

        // A target above 1 lets the easing in Update cross 1 in finite time, whereas Lerp toward
        // exactly 1 would only approach it; the loop below waits for that crossing.
        StartupScreen.TargetProgressValue = 1.1f;
        while (ProgressBar.value < 1f)
        {
            yield return null;
        }

        var appToken = "YOUR_ADJUST_APP_TOKEN";
        // Production servers use the production environment with logging suppressed; other servers
        // use sandbox and send SDK messages to the Unity log.
        var environment = ManagerInit.SelectedServerOption == ServerTypes.Production ? com.adjust.sdk.AdjustEnvironment.Production : com.adjust.sdk.AdjustEnvironment.Sandbox;
        var config = new com.adjust.sdk.AdjustConfig(appToken, environment, true);
        
        if (ManagerInit.SelectedServerOption == ServerTypes.Production)
        {
            config.setLogLevel(com.adjust.sdk.AdjustLogLevel.Suppress);	// suppress logging for live
        }
        else
        {
            config.setLogDelegate((msg) => Debug.Log(msg));
        }
        
        com.adjust.sdk.Adjust.start(config);
        
		// Declining either agreement shows NonconsentMenu and stops here. Accepting both stores
		// the answers, sending an update only when they changed, then continues to LoadLastState.
		ModalEUToS.Show(tos => 
		{
			if (!tos)
			{
				NonconsentMenu.Show();
			}
			else
			{
				ModalEUPrivacy.Show(pp =>
				{
					if (!pp)
					{
						NonconsentMenu.Show();
					}
					else
					{
						if (Account.account.EUToSAgreement != tos || Account.account.EUPrivacyAgreement != pp)
						{
							Account.account.EUToSAgreement = tos;
							Account.account.EUPrivacyAgreement = pp;
							GameOperations.UpdateEUAgreements(tos, pp);	
						}
					
						LoadLastState();
					}
				});
			}
		});
    }

    private void LoadLastState()
    {
        // A saved battle keeps this screen open: progress resets to 0, the tip fades back in with
        // a resume message, and the resume request goes out, with raid battle types using the
        // alliance raid call.
        if (Account.account.LastBattleState != null)
        {
            if (Account.account.LastBattleState.BattleData.BattleType == BattleTypes.AllianceRaidBoss ||
                Account.account.LastBattleState.BattleData.BattleType == BattleTypes.AllianceRaidSkirmish)
            {
                StartupScreen.CurrentProgressValue = 0;
                StartupScreen.TargetProgressValue = 0;
                LeanTween.value(gameObject, OnUpdateAlpha, 0f, 1f, 0.2f);
                Tip.SetText(3775);
                GameOperations.RequestResumeAllianceRaidEncounterBattle();
            }
            else
            {
                StartupScreen.CurrentProgressValue = 0;
                StartupScreen.TargetProgressValue = 0;
                LeanTween.value(gameObject, OnUpdateAlpha, 0f, 1f, 0.2f);
                Tip.SetText(3777);
                GameOperations.RequestResumeSavedBattle();
            }
        }
        else
        {
            // An account at tutorial step 0 that already has campaign missions is moved to 999 so
            // the tutorial is skipped.
            if (Account.TutorialProgress == 0 && Account.account.CampaignMissions != null && Account.account.CampaignMissions.Count() > 0)
            {
                Account.TutorialProgress = 999;
                Debug.Log("Account does not need to complete the tutorial. Skipping it.");
            }
            Debug.Log($"Tutorial Progress [{Account.TutorialProgress}]");
            // Without a saved battle, the screen closes and the tutorial resumes if it can;
            // otherwise the main menu opens.
            Hide();
            if (!Tutorial.Resume())
            {
                MainMenu.Show();
            }
        }
    }

    private void OnChatLogReceived(List<ChatMessage> messages)
    {
        receivedChatLog = true;
    }

    private void OnChatInboxReceived(List<GameMessage> messages)
    {
        receivedChatInbox = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameOperations.OnChatLogReceived -= OnChatLogReceived;
        GameOperations.OnChatInboxReceived -= OnChatInboxReceived;
    }

    protected override void Update()
    {
        base.Update();
        // Lerp by Time.deltaTime covers that fraction of the remaining gap each frame, for example
        // about 1/60 of it at 60 fps, which gives an easing curve.
        StartupScreen.CurrentProgressValue = Mathf.Lerp(StartupScreen.CurrentProgressValue, StartupScreen.TargetProgressValue, Time.deltaTime);
        ProgressBar.value = StartupScreen.CurrentProgressValue;
    }
}

/*
 * Static members of the partial Account class read and change player state held in the shared
 * account object, and pass most changes on to the server through GameOperations calls. Tutorial
 * setters write the local value first and then send the same value, and skip the call when nothing
 * would change. Tips rotate through _tips, with the last shown index kept in PlayerPrefs. World
 * event members combine GameMetadata (current event id, start time, active flag) with account
 * fields to work out the wave state, start battles and choose a dialogue for each event.
 * Init_WorldEvents and Reset_WorldEvents attach and detach the token handler as a pair, and
 * Reset_Social detaches the social and chat handlers.
 */
using System;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;

using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Social.Models;

public partial class Account
{
    #region Social
    
    /// <summary>
    /// Detaches the chat, mail, gift, friend and report handlers from the static GameOperations
    /// events. A static event holds a reference to this instance through each handler, so any
    /// handler left attached would keep running after a reset. Removing a delegate that is not
    /// attached does nothing in C#, so calling this twice is harmless.
    /// </summary>
    void Reset_Social()
    {
        GameOperations.OnChatLogReceived -= OnChatLogReceived;
        GameOperations.OnChatMessageReceived -= OnChatMessageReceived;
        GameOperations.OnChatMessageSent -= OnSendChatMessageSuccess;
        GameOperations.OnChatInboxReceived -= OnChatInboxReceived;
        GameOperations.OnPrivateMessageReceived -= OnPrivateMessageReceived;
        GameOperations.OnPrivateMessageSent -= OnSendPrivateMessageSuccess;
        GameOperations.OnPrivateMessageMarkedAsRead -= OnPrivateMessageMarkedAsRead;
        GameOperations.OnDailyGiftsReceived -= OnPendingGiftChestsReceived;
        GameOperations.OnDailyGiftNotification -= OnPendingGiftChestReceived;
        GameOperations.OnRequestFriendListReceived -= OnRequestFriendListReceived;
        GameOperations.OnFriendRequestSent -= OnFriendRequestSent;
        GameOperations.OnFriendRequestFailed -= OnFriendRequestFailed;
        GameOperations.OnFriendRequestReceived -= OnFriendRequestReceived;
        GameOperations.OnFriendRequestAccepted -= OnFriendRequestAccepted;
        GameOperations.OnFriendRequestRejected -= OnFriendRequestRejected;
        GameOperations.OnFriendRequestCanceled -= OnFriendRequestCanceled;
        GameOperations.OnFriendRemoved -= OnFriendRemoved;
        GameOperations.OnReportAbuseSuccess -= OnReportAbuseSuccess;
        GameOperations.OnFriendOnlineStatusChanged -= OnFriendOnlineStatusChanged;
        GameOperations.OnFriendIgnored -= OnFriendIgnored;
        GameOperations.OnFriendStatsUpdated -= OnFriendStatsUpdated;
    }
    
    #endregion
    
    #region Tutorial
 
    /// <summary>
    /// Gets or sets the index of the tutorial that has been completed
    /// by the <see cref="account"/>.
    /// </summary>
    /// <value>The tutorial index.</value>
    public static int  TutorialProgress {
        // Reads straight from account and makes no server call.
        get {
            return account.TutorialProgress;
        }

        set
        {
            // The early return avoids a redundant server call: setting 3 while progress is already
            // 3 sends nothing.
            if (account.TutorialProgress == value)
                return;

            // The local value is written before the request is made, so readers see the new index
            // right away without waiting for the server.
            account.TutorialProgress = value;
            GameOperations.SetTutorialProgress(value);
        }
    }
    
    /// <summary>
    /// Contextuals the tutorial has completed.
    /// </summary>
    /// <returns><c>true</c>, if tutorial has completed was contextualed, <c>false</c> otherwise.</returns>
    /// <param name="id">Identifier.</param>
    public static bool ContextualTutorialHasCompleted(ContextualTutorials id)
    {
        // A null list means no contextual tutorial was recorded, so every id reads as not
        // completed.
        if (account.ContextualTutorials == null)
            return false;

        return account.ContextualTutorials.Contains(id);
    }
    
    /// <summary>
    /// Contextuals the tutorial completed.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public static void ContextualTutorialCompleted(ContextualTutorials id)
    {
        // The list is created on first use, so the Contains and Add calls below never run on null.
        if (account.ContextualTutorials == null)
        {
            account.ContextualTutorials = new List<ContextualTutorials>();
        }
        
        // Duplicates are ignored, so the list holds each id once and the server is told once per
        // id.
        if (account.ContextualTutorials.Contains(id))
            return;

        Debug.Log(string.Format("Contextual Tutorial Completed [{0}]", id.ToString()));

        account.ContextualTutorials.Add(id);
        GameOperations.SetContextualTutorialCompleted(id);
    }
    
    // Called when the account has finished hard reseting, so that the client can reset the user's contextual tutorials
    public static void ResetContextualTutorials()
    {
        // Replaces the list with an empty one rather than null, then tells the server to clear its
        // copy as well.
        account.ContextualTutorials = new List<ContextualTutorials>();
        GameOperations.ResetContextualTutorials();
    }
    
    public static void ResetTutorialProgress()
    {
        // Unlike the TutorialProgress setter, this writes 0 and sends it even when progress is
        // already 0.
        account.TutorialProgress = 0;
        
        GameOperations.SetTutorialProgress(0);
    }

    #endregion

    #region Tips

    /// <summary>
    /// Each read has a side effect: it advances the saved index by one, wraps it to 0 at
    /// _tips.Length, and stores it. With 5 tips and a stored 4, it stores and returns 0.
    /// </summary>
    public static int NextTip
    {
        get {
            // PlayerPrefs.GetInt returns 0 for a missing key, so the first read on a device
            // returns 1, or 0 when there is only one tip.
            int lastTip = PlayerPrefs.GetInt("tip");
            lastTip++;
            if (lastTip >= _tips.Length) lastTip = 0;
            PlayerPrefs.SetInt("tip", lastTip);
            return lastTip;
        }
    }

    public static int TotalTips {
        get { return _tips.Length; }
    }

    /// <summary>
    /// An index below _tips.Length returns that tip directly. A larger index falls back to NextTip,
    /// which also moves the saved rotation forward.
    /// </summary>
    public static string GetTip(int index)
    {
        if (_tips.Length > index)
        {
            return _tips[index];
        }
        else return _tips[NextTip];
    }

    #endregion

    #region Contextual Tutorials
    
    void Init_Tutorial()
    {
    }
    
    void Reset_Tutorial()
    {
    }

    #endregion

    #region World Events

    /// <summary>
    /// Raised after every assignment to Tokens, including when the value is unchanged or has been
    /// clamped.
    /// </summary>
    public static event Action TokensModified;

    public static bool WorldEventsAccessible
    {
        // Requires CampaignDifficulty above 1, so 1 gives false and 2 gives true.
        get { return account.CampaignDifficulty > 1; }
    }
    
    public static int Tokens
    {
        get { return account.Tokens; }
        set
        {
            // Negative values are clamped, so assigning -5 stores 0.
            account.Tokens = Math.Max(0, value);

            // The null check covers the case where no listener is subscribed, since invoking a
            // null event would throw.
            if (TokensModified != null)
            {
                TokensModified.Invoke();
            }
        }
    }
    
    public static WorldEvent CurrentWorldEvent
    {
        get
        {
            // Returns null instead of throwing when the current id has no entry in
            // GameMetadata.WorldEvents.
            if (!GameMetadata.WorldEvents.ContainsKey(GameMetadata.CurrentWorldEventId)) return null;

            return GameMetadata.WorldEvents[GameMetadata.CurrentWorldEventId];
        }
    }
    
    public static WorldEvent NextWorldEvent
    {
        get
        {
            // Same lookup as CurrentWorldEvent, but keyed by the next event id.
            if (!GameMetadata.WorldEvents.ContainsKey(GameMetadata.NextWorldEventId)) return null;

            return GameMetadata.WorldEvents[GameMetadata.NextWorldEventId];
        }
    }

    public static WorldEventWaveStates WorldEventWaveState
    {
        get
        {
            // The active flag is checked first, so an inactive event never reports Complete or
            // InProgress, whatever LastWorldEventCompletion holds.
            if (!GameMetadata.CurrentWorldEventActive)
            {
                return WorldEventWaveStates.WorldEventNotActive;
            }
            else
            {
                // The wave counts as done only if the last completion is at or after the current
                // event's start. A completion from an earlier event is older than this start, so
                // the wave is in progress again.
                return (account.LastWorldEventCompletion >= GameMetadata.CurrentWorldEventStart)
                    ? WorldEventWaveStates.WorldEventComplete
                    : WorldEventWaveStates.WorldEventInProgress;
            }
        }
    }
    
    /// <summary>
    /// Returns true once the request has been sent, not when the battle begins. This method does
    /// not hide the wait screen it shows.
    /// </summary>
    public static bool StartWorldEventBattle(int difficulty, int boostId, List<CharacterData> team)
    {
        // The wave state is checked first, so no team validation or request happens outside a
        // wave in progress.
        if (WorldEventWaveState != WorldEventWaveStates.WorldEventInProgress)
        {
            Debug.LogError("Account.StartWorldEventBattle : Cannot start battle. The Current Event is not active.");
            return false;
        }
        
        /// Validate the Team Composition
        foreach (var character in team)
        {
            // The whole team is validated before any ids are collected, so a single null or
            // undeployable member aborts the start with nothing sent. An empty team passes both
            // loops and is sent as an empty id list.
            if (character == null)
            {
                Debug.LogError("Account.StartWorldEventBattle : Invalid Character - Character is null.");
                return false;
            }
            
            if (!character.IsDeployable)
            {
                Debug.LogError("Account.StartWorldEventBattle : Invalid Character [" + character.GetName() + "] - Character is not deployable.");
                return false;
            }
        }
        
        /// Assemble The List of Player Characters
        var characterIds = new List<Guid>();
        foreach (var character in team)
        {
            // Only the character Guids are sent; the server identifies the team by id.
            characterIds.Add(character.CharacterGuid);
        }

        /// Show a Wait Screen and Start Battle
        ModalWaitScreen.Show(Localization.GetString(LocalizationKeys.PLEASE_WAIT), true);
        
        // The difficulty and boostId values are passed through unchecked.
        GameOperations.RequestStartWorldEventBattle(difficulty, boostId, characterIds);
        return true;
    }
    
    public static bool ShowWorldEventStartedDialogue()
    {
        // The accessibility check runs before the id is saved, so a player who cannot yet access
        // events will still see the dialogue once they can.
        if (!WorldEventsAccessible) return false;
        // The dialogue shows at most once per event id on this device. Because GetInt returns 0
        // when the key is missing, an event id of 0 counts as already shown.
        if (PlayerPrefs.GetInt("lwe_sd") == GameMetadata.CurrentWorldEventId) return false;
        // The id is saved before the dialogue is chosen, so an id with no matching case below is
        // still marked as shown even though this returns false.
        PlayerPrefs.SetInt("lwe_sd", GameMetadata.CurrentWorldEventId);

        // Event ids 1 to 8 each map to their own world-map intro; any other id returns false.
        switch (GameMetadata.CurrentWorldEventId)
        {
            case 1: return Account.ForceShowDialogue(Dialogues.WolfEvent_1_WorldMap);
            case 2: return Account.ForceShowDialogue(Dialogues.OrcEvent_1_WorldMap);
            case 3: return Account.ForceShowDialogue(Dialogues.RobotEvent_1_WorldMap);
            case 4: return Account.ForceShowDialogue(Dialogues.DragonEvent_1_WorldMap);
            case 5: return Account.ForceShowDialogue(Dialogues.VoidEvent_1_WorldMap);
            case 6: return Account.ForceShowDialogue(Dialogues.BeastEvent_1_WorldMap);
            case 7: return Account.ForceShowDialogue(Dialogues.HalloweenEvent_1_WorldMap);
            case 8: return Account.ForceShowDialogue(Dialogues.PirateEvent_1_WorldMap);
            default: return false;
        }
    }
    
    public static bool ShowWorldEventWaveStartedDialogue()
    {
        // Same once-per-event rule as the intro dialogue, but under its own key and with no
        // accessibility check, so the two dialogues are tracked independently.
        if (PlayerPrefs.GetInt("lwe_wsd") == GameMetadata.CurrentWorldEventId) return false;
        PlayerPrefs.SetInt("lwe_wsd", GameMetadata.CurrentWorldEventId);

        switch (GameMetadata.CurrentWorldEventId)
        {
            case 1: return Account.ForceShowDialogue(Dialogues.WolfEvent_2_FirstWaveStart);
            case 2: return Account.ForceShowDialogue(Dialogues.OrcEvent_2_FirstWaveStart);
            case 3: return Account.ForceShowDialogue(Dialogues.RobotEvent_2_FirstWaveStart);
            case 4: return Account.ForceShowDialogue(Dialogues.DragonEvent_2_FirstWaveStart);
            case 5: return Account.ForceShowDialogue(Dialogues.VoidEvent_2_FirstWaveStart);
            case 6: return Account.ForceShowDialogue(Dialogues.BeastEvent_2_FirstWaveStart);
            case 7: return Account.ForceShowDialogue(Dialogues.HalloweenEvent_2_FirstWaveStart);
            case 8: return Account.ForceShowDialogue(Dialogues.PirateEvent_2_FirstWaveStart);
            default: return false;
        }
    }

    public static bool ShowWorldEventBattleStartedDialogue(Action callbackFunction)
    {
        // A dialogue is attempted only when MathUtils.GetRandomInt(0, 3) returns 0. In every other
        // case this returns false without calling callbackFunction, so the caller has to continue
        // on its own when the result is false.
        if (MathUtils.GetRandomInt(0, 3) != 0) return false;
        switch (GameMetadata.CurrentWorldEventId)
        {
            case 1: return Account.ForceShowDialogue(Dialogues.WolfEvent_3_BattleStartRandom, callbackFunction);
            case 2: return Account.ForceShowDialogue(Dialogues.OrcEvent_3_BattleStartRandom, callbackFunction);
            case 3: return Account.ForceShowDialogue(Dialogues.RobotEvent_3_BattleStartRandom, callbackFunction);
            case 4: return Account.ForceShowDialogue(Dialogues.DragonEvent_3_BattleStartRandom, callbackFunction);
            case 5: return Account.ForceShowDialogue(Dialogues.VoidEvent_3_BattleStartRandom, callbackFunction);
            case 6: return Account.ForceShowDialogue(Dialogues.BeastEvent_3_BattleStartRandom, callbackFunction);
            case 7: return Account.ForceShowDialogue(Dialogues.HalloweenEvent_3_BattleStartRandom, callbackFunction);
            case 8: return Account.ForceShowDialogue(Dialogues.PirateEvent_3_BattleStartRandom, callbackFunction);
            default: return false;
        }
    }
    
    public static bool ShowWorldEventBattleDefeatDialogue(Action callbackFunction)
    {
        // Uses the same random gate and callback rule as the battle start dialogue, here for the
        // defeat lines.
        if (MathUtils.GetRandomInt(0, 3) != 0) return false;
        switch (GameMetadata.CurrentWorldEventId)
        {
            case 1: return Account.ForceShowDialogue(Dialogues.WolfEvent_4_PlayerDefeatRandom, callbackFunction);
            case 2: return Account.ForceShowDialogue(Dialogues.OrcEvent_4_PlayerDefeatRandom, callbackFunction);
            case 3: return Account.ForceShowDialogue(Dialogues.RobotEvent_4_PlayerDefeatRandom, callbackFunction);
            case 4: return Account.ForceShowDialogue(Dialogues.DragonEvent_4_PlayerDefeatRandom, callbackFunction);
            case 5: return Account.ForceShowDialogue(Dialogues.VoidEvent_4_PlayerDefeatRandom, callbackFunction);
            case 6: return Account.ForceShowDialogue(Dialogues.BeastEvent_4_PlayerDefeatRandom, callbackFunction);
            case 7: return Account.ForceShowDialogue(Dialogues.HalloweenEvent_4_PlayerDefeatRandom, callbackFunction);
            case 8: return Account.ForceShowDialogue(Dialogues.PirateEvent_4_PlayerDefeatRandom, callbackFunction);
            default: return false;
        }
    }

    public static bool ShowWorldEventBattleVictoryDialogue(Action callbackFunction)
    {
        // Uses the same random gate and callback rule as the battle start dialogue, here for the
        // victory lines.
        if (MathUtils.GetRandomInt(0, 3) != 0) return false;
        switch (GameMetadata.CurrentWorldEventId)
        {
            case 1: return Account.ForceShowDialogue(Dialogues.WolfEvent_5_PlayerVictoryRandom, callbackFunction);
            case 2: return Account.ForceShowDialogue(Dialogues.OrcEvent_5_PlayerVictoryRandom, callbackFunction);
            case 3: return Account.ForceShowDialogue(Dialogues.RobotEvent_5_PlayerVictoryRandom, callbackFunction);
            case 4: return Account.ForceShowDialogue(Dialogues.DragonEvent_5_PlayerVictoryRandom, callbackFunction);
            case 5: return Account.ForceShowDialogue(Dialogues.VoidEvent_5_PlayerVictoryRandom, callbackFunction);
            case 6: return Account.ForceShowDialogue(Dialogues.BeastEvent_5_PlayerVictoryRandom, callbackFunction);
            case 7: return Account.ForceShowDialogue(Dialogues.HalloweenEvent_5_PlayerVictoryRandom, callbackFunction);
            case 8: return Account.ForceShowDialogue(Dialogues.PirateEvent_5_PlayerVictoryRandom, callbackFunction);
            default: return false;
        }
    }
    
    private void OnEventTokensModified(int newValue)
    {
        // The server's value goes through the Tokens setter, so clamping and the TokensModified
        // event both apply to it.
        Account.Tokens = newValue;
    }
    
    void Init_WorldEvents()
    {
        // Must be paired with Reset_WorldEvents. Each extra call to this method adds one more
        // subscription, and the handler then runs once per subscription.
        GameOperations.OnEventTokensModified += OnEventTokensModified;
    }
    
    void Reset_WorldEvents()
    {
        GameOperations.OnEventTokensModified -= OnEventTokensModified;
    }
    
    #endregion
}

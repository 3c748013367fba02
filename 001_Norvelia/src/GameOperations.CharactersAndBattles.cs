/*
 * Turns server operations about characters, castles and battles into local account and UI changes,
 * and turns player actions into client operations for the server. Each Request method builds a
 * ClientOperationItem from an op code, a priority and a serialized payload, then hands it to
 * GameOperationsManager.EnqueueClient. The ServerOp handlers deserialize the payload and update
 * Account, BattleSystem.CurrentBattle and the open menus. Battle handlers share
 * BattleSystem.CurrentBattle, Account.account.LastBattleState, IgnoreSendingBattleResults and the
 * applyRemoteDamageData queue. Remote damage that arrives before it can be applied is held in that
 * queue and applied later through AlertManager's conditional events.
 */
using System;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;

public static partial class GameOperations
{
    #region Character Operations

    /// <summary>
    /// A newly added character is handled exactly like a modified one, so any change to
    /// add-specific behaviour has to branch here instead of delegating.
    /// </summary>
    public static void CharacterAddedServerOp(ServerOperationItemModel sop)
    {
        CharacterModifiedServerOp(sop);
    }

    /// <summary>
    /// Opens the crate through the barracks menu when that menu is active; otherwise it falls back
    /// to the standalone crate modal.
    /// </summary>
    public static void CharacterCrateOpenedServerOp(ServerOperationItemModel sop)
    {
        var data = OpSerializer<CharacterCrateDataModel>.Deserialize(sop.data);
        if (BarracksMenu.ActiveInstance != null)
        {
            BarracksMenu.ActiveInstance.RemoteOpenCharacterCrate(data);
        }
        else
        {
            // The modal takes a list, so the single crate is wrapped in a one-element list; the
            // second argument is passed as null.
            ModalCharacterCrate.Show(new List<CharacterCrateDataModel> { data }, null);
        }
    }

    public static void CharacterCratesReceivedServerOp(ServerOperationItemModel sop)
    {
    }

    /// <summary>
    /// Shows the unlocked-character modal only when the payload parses and names an unlocked
    /// character; a castle upgrade with no unlock changes nothing on this side.
    /// </summary>
    public static void CastleUpgradedServerOp(ServerOperationItemModel sop)
    {
        CastleUpgradeDataModel data = OpSerializer<CastleUpgradeDataModel>.Deserialize(sop.data);
        if (data == null)
            return;
        if (data.UnlockedCharacter == null)
            return;

        ModalUnlockedCharacters.Show(new List<int> { data.UnlockedCharacter.CharacterId }, null);
    }

    /// <summary>
    /// Boost, train, finish-training, upgrade and destroy requests are queued at High priority,
    /// while purchases, castle, barracks, skin and crate requests use Normal.
    /// </summary>
    public static void RequestBoostCharacter(Guid characterGuid, int amount)
    {
        var model = new BoostCharacterRequestModel
        {
            BoostAmount = amount,
            CharacterGuid = characterGuid
        };

        var co = new ClientOperationItem()
        {
            op = GameClientOps.BoostFighter,
            priority = GameOpPriorities.High,
            data = SerializeOp(model),
        };

        GameOperationsManager.EnqueueClient(co);
    }

    public static void RequestTrainFighter(Guid characterGuid)
    {
        // The bare character Guid is the whole payload here, with no wrapping request model.
        var co = new ClientOperationItem()
        {
            op = GameClientOps.TrainFighter,
            priority = GameOpPriorities.High,
            data = SerializeOp(characterGuid),
        };

        GameOperationsManager.EnqueueClient(co);
    }

    /// <summary>
    /// The cost is sent with the request as paidCurrencyCost; this method does not check or deduct
    /// it locally.
    /// </summary>
    public static void RequestFinishTraining(Guid characterGuid, int paidCurrencyCost)
    {
        var model = new FinishTrainingCharacterRequestModel
        {
            CharacterGuid = characterGuid,
            Cost = paidCurrencyCost
        };

        var co = new ClientOperationItem()
        {
            op = GameClientOps.FinishTraining,
            priority = GameOpPriorities.High,
            data = SerializeOp(model),
        };

        GameOperationsManager.EnqueueClient(co);
    }

    public static void RequestUpgradeCharacter(Guid characterGuid)
    {
        var co = new ClientOperationItem()
        {
            op = GameClientOps.UpgradeCharacter,
            priority = GameOpPriorities.High,
            data = SerializeOp(characterGuid),
        };

        GameOperationsManager.EnqueueClient(co);
    }

    /// <summary>
    /// The three character purchase requests differ only in op code; each sends the metadata
    /// character id, not a character Guid.
    /// </summary>
    public static void RequestPurchaseCharacter(int characterId)
    {
        var co = new ClientOperationItem
        {
            op = GameClientOps.PurchaseCharacter,
            priority = GameOpPriorities.Normal,
            data = SerializeOp(characterId)
        };

        GameOperationsManager.EnqueueClient(co);
    }

    public static void RequestSpecialPurchaseCharacter(int characterId)
    {
        var co = new ClientOperationItem
        {
            op = GameClientOps.SpecialPurchaseCharacter,
            priority = GameOpPriorities.Normal,
            data = SerializeOp(characterId)
        };

        GameOperationsManager.EnqueueClient(co);
    }

    public static void RequestEarlyPurchaseCharacter(int characterId)
    {
        var co = new ClientOperationItem
        {
            op = GameClientOps.EarlyPurchaseCharacter,
            priority = GameOpPriorities.Normal,
            data = SerializeOp(characterId)
        };

        GameOperationsManager.EnqueueClient(co);
    }

    public static void RequestDestroyCharacter(Guid characterGuid)
    {
        var co = new ClientOperationItem()
        {
            op = GameClientOps.DestroyCharacter,
            priority = GameOpPriorities.High,
            data = SerializeOp(characterGuid),
        };

        GameOperationsManager.EnqueueClient(co);
    }

    /// <summary>
    /// No data is set, so the server receives only the op code and priority.
    /// </summary>
    public static void RequestUpgradeCastle()
    {
        var co = new ClientOperationItem()
        {
            op = GameClientOps.PurchaseCastleUpgrade,
            priority = GameOpPriorities.Normal,
        };

        GameOperationsManager.EnqueueClient(co);
    }

    /// <summary>
    /// Serializes the id with OpSerializer&lt;int&gt; directly, where most other requests go
    /// through SerializeOp.
    /// </summary>
    public static void RequestBarracksDataForAccount(int accountId)
    {
        var co = new ClientOperationItem()
        {
            op = GameClientOps.RequestExternalBarracks,
            priority = GameOpPriorities.Normal,
            data = OpSerializer<int>.Serialize(accountId),
        };

        GameOperationsManager.EnqueueClient(co);
    }

#endregion // Character Operations

    #region Skin Operations

    /// <summary>
    /// Skin requests pair the owning character's Guid with the skin id in one model, serialized
    /// with the model's own OpSerializer.
    /// </summary>
    public static void RequestSetActiveSkinPackage(Guid characterGuid, int skinId)
    {
        var model = new SetActiveSkinRequestModel
        {
            CharacterGuid = characterGuid,
            SkinId = skinId
        };

        var co = new ClientOperationItem()
        {
            op = GameClientOps.SetActiveSkinPackage,
            priority = GameOpPriorities.Normal,
            data = OpSerializer<SetActiveSkinRequestModel>.Serialize(model)
        };

        GameOperationsManager.EnqueueClient(co);
    }

    public static void RequestPurchaseSkinPackage(Guid characterGuid, int skinId)
    {
        var model = new PurchaseSkinRequestModel
        {
            CharacterGuid = characterGuid,
            SkinId = skinId
        };

        var co = new ClientOperationItem()
        {
            op = GameClientOps.PurchaseSkinPackage,
            priority = GameOpPriorities.Normal,
            data = OpSerializer<PurchaseSkinRequestModel>.Serialize(model)
        };

        GameOperationsManager.EnqueueClient(co);
    }

    #endregion

    #region Character Crate Operations
    /// <summary>
    /// The crate type goes out as its underlying int value, so the enum's numeric values must match
    /// what the server expects.
    /// </summary>
    public static void RequestPurchaseCharacterCrate(CharacterCrateTypes type)
    {
        var co = new ClientOperationItem()
        {
            op = GameClientOps.PurchaseCharacterCrate,
            priority = GameOpPriorities.Normal,

            data = OpSerializer<int>.Serialize((int)type)
        };

        GameOperationsManager.EnqueueClient(co);
    }
    #endregion

    #region BattleSystem Operations

    /// <summary>
    /// Subscribers are notified about the outcome of a revive-and-continue purchase; this file
    /// declares the events but never raises them.
    /// </summary>
    public static event Action OnPurchaseReviveAndContinueSuccess;
    public static event Action OnPurchaseReviveAndContinueFailed;

    /// <summary>
    /// Menus and the wait screen are hidden before parsing. A failed parse therefore still leaves
    /// the screen cleared, and BattleSystem.CurrentBattle ends up null.
    /// </summary>
    public static void StartBattleServerOp(ServerOperationItemModel sop)
    {
        // Close any open modal popups
        ModalWaitScreen.Hide();
        CampaignMenu.Hide();
        WorldEventMenu.Hide();

        // Parse the BattleState from the ServerOperation
        BattleSystem.CurrentBattle = OpSerializer<BattleState>.Deserialize(sop.data);

        if (BattleSystem.CurrentBattle == null)
            return;
        if (BattleSystem.CurrentBattle.BattleData == null)
            return;

        // Clears the flag that RaidBattleCompletedServerOp sets, so each new battle starts with
        // results sending enabled.
        IgnoreSendingBattleResults = false;

        // Sandbox battles skip the per-player setup. In the other battle types only the entry
        // whose ID matches the local account is touched.
        if (BattleSystem.CurrentBattle.BattleData.Players != null && BattleSystem.CurrentBattle.BattleData.BattleType != BattleTypes.Sandbox)
        {
            foreach (var player in BattleSystem.CurrentBattle.BattleData.Players.Values)
            {
                if (Account.AccountID == player.ID)
                {
                    // Turns off bot mode for the local account at the start of each battle.
                    BattleManager.SetBotModeForAccount(player.ID, false);
                    // Character-selection analytics are logged only when the battle has not
                    // started yet, so a state that arrives for a battle already in progress logs
                    // nothing.
                    if (!BattleSystem.CurrentBattle.BattleStarted)
                    {
                        foreach (var character in player.Team.Characters)
                        {
                            var characterData = character.GetEvolutionData();
                            Analytics.LogEvent("Character", "Selected", characterData.Name, 0);
                        }
                    }
                }
            }
        }

        Debug.Log(string.Format("Starting battle {0} with rng seed {1} rng counter {2}  activeTeamId {3}", BattleSystem.CurrentBattle.BattleData.BattleGuid,
        BattleSystem.CurrentBattle.BattleData.Seed, BattleSystem.CurrentBattle.BattleData.RNGCounter, BattleSystem.CurrentBattle.BattleData.ActiveTeamId));

        // Init runs last, after CurrentBattle and the bot-mode setting are in place.
        BattleManager.Init();
    }
    /// <summary>
    /// Emotes, disconnects and reconnects are handled at once. Every other event type is queued on
    /// BattleManager so it plays in arrival order.
    /// </summary>
    public static void ReceiveBattleEventServerOp(ServerOperationItemModel sop)
    {
        var be = OpSerializer<BattleEvent>.Deserialize(sop.data);

        switch (be.EventType)
        {
            case BattleEventTypes.Emote: ReceiveEmote(be); break;
            case BattleEventTypes.PlayerDisconnected: BattleEvents.PlayerDisconnected(be.SourceAccount); break;
            case BattleEventTypes.PlayerReconnected: BattleEvents.PlayerReconnected(be.SourceAccount); break;
            default: BattleManager.EnqueueBattleEvent(be); break;
        }
    }
    /// <summary>
    /// Result modals are hidden and LastBattleState is cleared before parsing. A bad payload
    /// therefore still drops the saved state, and each failure check that follows sends the player
    /// to MainMenu.
    /// </summary>
    public static void BattleResultsServerOp(ServerOperationItemModel sop)
    {
        // Close any open modal popups
        ModalWaitScreen.Hide();
        BattleLoadingScreen.Hide(true);
        ModalEndTurn.Hide();
        ModalForfeitMatch.Hide();
        ModalReviveAndContinue.Hide();
        Account.account.LastBattleState = null;
        // Parse the BattleResults and BattleData from the ServerOperation
        BattleSystem.CurrentBattle = OpSerializer<BattleState>.Deserialize(sop.data);

        // Check for parsing failures
        if (BattleSystem.CurrentBattle == null)
        {
            Debug.LogWarning("Unable to process battle results. CurrentBattle is null.");
            MainMenu.Show();
            return;
        }
        if (BattleSystem.CurrentBattle.BattleResults == null)
        {
            Debug.LogWarning("Unable to process battle results. BattleResults are null.");
            MainMenu.Show();
            return;
        }
        if (BattleSystem.CurrentBattle.BattleData == null)
        {
            Debug.LogWarning("Unable to process battle results. BattleData is null.");
            MainMenu.Show();
            return;
        }

        // Both models are looked up by the local account id; the results and data must each
        // contain this account for processing to go on.
        BattleResultsAccountModel playerResults = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);
        BattleAccountModel playerData = BattleSystem.CurrentBattle.BattleData.GetAccountModel(Account.AccountID);
        // Check Player-specific results and data
        if (playerResults == null)
        {
            Debug.LogError("Unable to process battle results. Player Results are null.");
            MainMenu.Show();
            return;
        }
        if (playerData == null)
        {
            Debug.LogError("Unable to process battle results. Player Data is null.");
            MainMenu.Show();
            return;
        }

        // Boost reconciliation is skipped for Sandbox and Raid, and also when the server sent no
        // consumed list.
        if (BattleSystem.CurrentBattle.BattleResults.BattleType != BattleTypes.Sandbox
            && BattleSystem.CurrentBattle.BattleResults.BattleType != BattleTypes.Raid
            && playerResults.BoostsConsumed != null)
        {
            // Boosts already consumed during the battle are removed from the server's list so they
            // are not consumed twice. Example: local {5} and server {5, 7} leave only 7 to consume
            // below.
            foreach (int boostConsumedLocally in BattleSystem.BoostsConsumedLocally)
            {
                Debug.LogFormat("Attempting to remove locally consumed boost [{0}]", boostConsumedLocally);
                if (playerResults.BoostsConsumed.Contains(boostConsumedLocally))
                {
                    playerResults.BoostsConsumed.Remove(boostConsumedLocally);
                    Debug.LogFormat("Locally consumed boost removed!");
                }
            }

            foreach (int consumedBoost in playerResults.BoostsConsumed)
            {
                Debug.LogFormat("Consuming used boost [{0}]", consumedBoost);
                // Elite tournament boosts come out of the drafted boost list; in every other
                // battle type the account's own boost is consumed, and only if the account still
                // holds it.
                if (BattleSystem.CurrentBattle.BattleResults.BattleType == BattleTypes.EliteTournament)
                {
                    if (Account.account.EliteTournamentData.DraftedBattleBoosts.Contains(consumedBoost))
                    {
                        Account.account.EliteTournamentData.DraftedBattleBoosts.Remove(consumedBoost);
                    }
                }
                else
                {
                    if (Account.HasBattleBoost(consumedBoost))
                    {
                        Account.ConsumeBattleBoost(consumedBoost);
                    }
                }
            }
        }

        // Character deaths are applied only outside EliteTournament, Raid and Sandbox; elite
        // tournament losses are handled in the switch below.
        if (BattleSystem.CurrentBattle.BattleResults.BattleType != BattleTypes.EliteTournament
            && BattleSystem.CurrentBattle.BattleResults.BattleType != BattleTypes.Raid
            && BattleSystem.CurrentBattle.BattleResults.BattleType != BattleTypes.Sandbox)
        {
            bool applyLosses = true;
            // In a Duel with alliance boost 6 active, losing to a fellow alliance member other
            // than yourself clears the losses list, and no characters die.
            if (BattleSystem.CurrentBattle.BattleResults.BattleType == BattleTypes.Duel && Account.Alliance != null && Account.Alliance.Members != null)
            {
                if (Account.HasActiveAllianceBoost(6))
                {
                    var opponentAccount = BattleSystem.CurrentBattle.BattleData.GetOpponentAccount();
                    if (opponentAccount != null)
                    {
                        foreach (var member in Account.Alliance.Members.Values)
                        {
                            if (member == null || member.AccountId == Account.AccountID)
                                continue;
                            if (opponentAccount == null || member.AccountId != opponentAccount.ID)
                                continue;
                            applyLosses = false;
                            playerResults.Losses.Clear();
                            break;
                        }
                    }
                }
            }
            if (applyLosses)
            {
                // Only lost characters the account actually owns are killed; any other Guids in
                // the losses list are ignored.
                foreach (var guid in playerResults.Losses)
                {
                    if (Account.HasCharacter(guid))
                    {
                        Account.KillCharacter(guid);
                    }
                }
            }
        }

        switch (BattleSystem.CurrentBattle.BattleResults.BattleType)
        {
            case BattleTypes.Arena:
                if (playerResults.Victory)
                {
                    // The counter goes up by one per Arena win and stops at 12: a win at 11 makes
                    // it 12, and a win at 12 leaves it at 12.
                    if (Account.account.DailyQuestCounter < 12)
                    {
                        Account.account.DailyQuestCounter++;
                    }
                    Analytics.LogEvent("Arena", "Won");
                }
                else
                {
                    Analytics.LogEvent("Arena", "Lost");
                }
                BattleResults_Arena.Show();
                break;
            case BattleTypes.Duel:
                if (playerResults.Victory)
                {
                    Analytics.LogEvent("Duel", "Played");
                }
                BattleResults_Duel.Show();
                break;
            case BattleTypes.Campaign:
            {
                // Campaign handling runs only when the mission id exists in the metadata.
                // Otherwise only the last-mission preference and the results screen are handled.
                if (GameMetadata.Missions.ContainsKey(BattleSystem.CurrentBattle.BattleResults.MissionID))
                {
                    Mission mission = GameMetadata.Missions[BattleSystem.CurrentBattle.BattleResults.MissionID];
                    if (playerResults.Victory)
                    {
                        // Flags, completion analytics and progression run only on the first win of
                        // a mission not already in CampaignMissions.
                        if (!Account.account.CampaignMissions.Contains(mission.ID))
                        {
                            // Fire Promo Battle Flag Achievements
                            if (BattleSystem.CurrentBattle.BattleResults.Difficulty == 3
                                && mission.CurrentDifficulty() < 3)
                            {
                                switch (mission.ID)
                                {
                                    case 9:
                                        Account.AddBattleFlag(22);
                                        break;
                                    case 18:
                                        Account.AddBattleFlag(23);
                                        break;
                                    case 55:
                                        Account.AddBattleFlag(27);
                                        break;
                                    case 43:
                                        Account.AddBattleFlag(29);
                                        break;
                                    case 34:
                                        Account.AddBattleFlag(31);
                                        break;
                                    case 52:
                                        Account.AddBattleFlag(32);
                                        break;
                                }
                            }

                            switch (BattleSystem.CurrentBattle.BattleData.Difficulty)
                            {
                                case 1:
                                    // The final value is 1 when the battle was played above the
                                    // mission's current difficulty, otherwise 0.
                                    Analytics.LogEvent("Mission - Normal", "Completed", mission.Name, mission.CurrentDifficulty() < BattleSystem.CurrentBattle.BattleData.Difficulty ? 1 : 0);
                                    break;
                                case 2:
                                    Analytics.LogEvent("Mission - Heroic", "Completed", mission.Name, mission.CurrentDifficulty() < BattleSystem.CurrentBattle.BattleData.Difficulty ? 1 : 0);
                                    break;
                                case 3:
                                    Analytics.LogEvent("Mission - Champion", "Completed", mission.Name, mission.CurrentDifficulty() < BattleSystem.CurrentBattle.BattleData.Difficulty ? 1 : 0);
                                    break;
                            }

                            Account.account.CampaignMissions.Add(mission.ID);
                            Debug.LogFormat("Adding new completed mission [{0}] to CampaignMissions", mission.ID);

                            // Winning mission 52 raises CampaignDifficulty by one, up to 3. It
                            // also clears the completed list and resets progress to mission 1 in
                            // zone 1; at difficulty 3 nothing resets.
                            if (mission.ID == 52)
                            {
                                if (Account.account.CampaignDifficulty < 3)
                                {
                                    Account.account.CampaignDifficulty++;
                                    Account.account.CampaignMissions.Clear();
                                    Account.CurrentMission = 1;
                                    Account.CurrentZone = 1;
                                }
                            }
                            else
                            {
                                // When several unlocked missions exist in the metadata, each one
                                // overwrites CurrentMission and CurrentZone in turn, so the last
                                // one in the list wins.
                                foreach (int missionId in mission.UnlockedMissionIDs)
                                {
                                    if (!GameMetadata.Missions.ContainsKey(missionId))
                                        continue;

                                    Mission nextMission = GameMetadata.Missions[missionId];

                                    Account.CurrentMission = missionId;
                                    Account.CurrentZone = nextMission.ZoneID;
                                }
                            }
                        }
                    }

                    // "Played" analytics are logged for every campaign battle with a known
                    // mission, won or lost.
                    switch (BattleSystem.CurrentBattle.BattleData.Difficulty)
                    {
                        case 1:
                            Analytics.LogEvent("Mission - Normal", "Played", mission.Name);
                            break;
                        case 2:
                            Analytics.LogEvent("Mission - Heroic", "Played", mission.Name);
                            break;
                        case 3:
                            Analytics.LogEvent("Mission - Champion", "Played", mission.Name);
                            break;
                    }
                }

                if (BattleSystem.CurrentBattle.BattleResults.MissionID > 0 && playerResults.Victory)
                {
                    // Stores the mission id under the "lmc" key only for a win with a positive
                    // mission id.
                    PlayerPrefs.SetInt("lmc", BattleSystem.CurrentBattle.BattleResults.MissionID);
                }

                BattleResults_Campaign.Show();
                break;
            }
            case BattleTypes.WorldEvent:
                // Records the completion time from ServerTime as soon as the results arrive.
                Account.account.LastWorldEventCompletion = ServerTime.Now;
                BattleResults_WorldEvent.Show();
                break;
            case BattleTypes.EliteTournament:
                // Each lost battle Guid is matched to the team character carrying it, and that
                // character's id is removed from the equipped draft characters.
                foreach (Guid guid in playerResults.Losses)
                {
                    foreach (var character in playerData.Team.Characters)
                    {
                        if (character.BattleCharacterGuid == guid && Account.EquippedDraftCharacters.ContainsKey(character.CharacterID))
                        {
                            Account.EquippedDraftCharacters.Remove(character.CharacterID);
                        }
                    }
                }

                BattleResults_EliteTournament.Show();
                break;
            case BattleTypes.Sandbox:
                BattleResults_Sandbox.Show();
                break;
            case BattleTypes.BossEncounter:
                BattleResults_BossEncounter.Show();
                break;
            case BattleTypes.HordeEncounter:
                BattleResults_HordeEncounter.Show();
                break;
            // Raid results open no results screen here.
            case BattleTypes.Raid:
                break;
        }

        // Fire this event so any class can subscribe
        BattleEvents.BattleResultsReceived();
    }
    /// <summary>
    /// When the battle manager does not exist yet, the ready signal is deferred until
    /// IsBattleManagerAvailable lets AllAssetsLoadedAndManagerAvailable run.
    /// </summary>
    public static void AllBattleAssetsLoaded(ServerOperationItemModel sop)
    {
        if (BattleManager.Instance == null)
        {
            AlertManager.RegisterConditionalEvent(IsBattleManagerAvailable, AllAssetsLoadedAndManagerAvailable);
        }
        else
        {
            BattleManager.Instance.AllClientsReady = true;
        }
    }
    public static void DuelRequestAccepted(ServerOperationItemModel sop)
    {
        var model = OpSerializer<DuelRequestModel>.Deserialize(sop.data);

        // On a null model this logs and returns before hiding anything, so the wait screen and
        // request modals stay open.
        if (model == null)
        {
            Debug.LogError("GameOperations_BattleSystem.DuelRequestAccepted: DuelRequestModel is null.");
            return;
        }

        // The duel menu is shown first, and the pending wait, request and queue overlays are
        // hidden after it.
        DuelMenu.Show(model);
        ModalWaitScreen.Hide();
        ModalDuelRequest.Hide();
        MultiplayerQueue.Hide();
    }
    public static void DuelRequestRejected(ServerOperationItemModel sop)
    {
        var model = OpSerializer<DuelRequestModel>.Deserialize(sop.data);
        // Each known rejection state maps to its own pair of localized strings for the alert. Any
        // other state is only logged, and the overlays are still hidden afterwards.
        switch (model.DuelStatus)
        {
            case DuelStates.Rejected:
                ModalAlert.ShowAlert(Localization.GetString(3319), Localization.GetString(3320));
                break;
            case DuelStates.InvalidTargetDuelDisabled:
                ModalAlert.ShowAlert(Localization.GetString(3321), Localization.GetString(3322));
                break;
            case DuelStates.InvalidTargetUserBlocked:
                ModalAlert.ShowAlert(Localization.GetString(3323), Localization.GetString(3324));
                break;
            default:
                Debug.LogError("DuelReuestedRejected called from Server for Duel in state:" + model.DuelStatus.ToString());
                break;
        }
        ModalWaitScreen.Hide();
        ModalDuelRequest.Hide();
        MultiplayerQueue.Hide();

    }
    public static void DuelRequested(ServerOperationItemModel sop)
    {
        var model = OpSerializer<DuelRequestModel>.Deserialize(sop.data);
        if (model == null)
        {
            Debug.LogError("GameOperations_BattleSystem.DuelRequested: Data is null.");
        }
        // Shows the incoming duel request modal with the parsed model.
        ModalDuelRequest.Show(model);
    }
    public static void DuelCanceled(ServerOperationItemModel sop)
    {
        ModalWaitScreen.Hide();
        ModalDuelRequest.Hide();
        MultiplayerQueue.Hide();
        // When the duel menu is open it is replaced by the last menu before the cancellation alert
        // appears.
        if (DuelMenu.ActiveInstance != null)
        {
            Account.LoadLastMenu();
        }
        ModalAlert.ShowAlert(Localization.GetString(3325), Localization.GetString(3326), OnCancelDuelNotified);
    }
    public static void BattleCanceled(ServerOperationItemModel sop)
    {
        // The payload is a string array. Its first two elements become the alert's two text
        // arguments, and OnBattleCanceled runs as the callback.
        string[] strings = OpSerializer<string[]>.Deserialize(sop.data);

        ModalAlert.ShowAlert(strings[0], strings[1], OnBattleCanceled);
    }
    /// <summary>
    /// BattleResultsServerOp clears LastBattleState, so the saved state is copied into
    /// CurrentBattle before that call, and only when no battle is current.
    /// </summary>
    public static void ReceiveBattleEndedServerOp(ServerOperationItemModel sop)
    {
        if (BattleSystem.CurrentBattle == null)
        {
            BattleSystem.CurrentBattle = Account.account.LastBattleState;
        }
        GameOperations.BattleResultsServerOp(sop);
    }
    /// <summary>
    /// Drops the saved battle state so that ReceiveBattleEndedServerOp has nothing to fall back on.
    /// </summary>
    public static void TerminateBattleOps(ServerOperationItemModel sop)
    {
        Account.account.LastBattleState = null;
    }
    /// <summary>
    /// Each notification is appended to the shared applyRemoteDamageData list, which is created on
    /// first use. Entries that arrive while damage cannot yet be applied pile up and are applied
    /// together once CanApplyRemoteDamage allows it.
    /// </summary>
    public static void NotifyCharactersDamagedServerOp(ServerOperationItemModel sop)
    {
        var hcm = OpSerializer<PersistedCharacterHealthModification>.Deserialize(sop.data);
        if (applyRemoteDamageData == null)
            applyRemoteDamageData = new List<PersistedCharacterHealthModification>();
        applyRemoteDamageData.Add(hcm);

        if (!CanApplyRemoteDamage())
        {
            AlertManager.RegisterConditionalEvent(CanApplyRemoteDamage, ApplyRemoteDamage);
            return;
        }

        // The argument is passed as null when the damage is applied immediately rather than from
        // the conditional event.
        ApplyRemoteDamage(null);
    }
    public static void NotifyCharactersDefeatedServerOp(ServerOperationItemModel sop)
    {
        var hcm = OpSerializer<HordeCharacterDefeatedModel>.Deserialize(sop.data);
        if (BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleData == null)
        {
            return;
        }

        // The PvE side is the account model with id -1; without it, or without a current battle,
        // the notification is dropped.
        var pveData = BattleSystem.CurrentBattle.BattleData.GetAccountModel(-1);
        if (pveData == null)
        {
            return;
        }

        // The horde counter goes down by one per defeat notice, before the Horde-specific check.
        pveData.Team.HordeCounter--;

        Debug.Log("Remote Horde Character Defeated!");
        BattleEvents.RemoteHordeCharacterDefeated(hcm);
        // In a Horde battle, the counter reaching zero or below ends the wave, for example 1
        // becoming 0.
        if (BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.Horde && pveData.Team.HordeCounter <= 0)
        {
            foreach (var pveChar in pveData.Team.Characters)
            {
                // PvE characters that are not active get a health modifier equal to minus their
                // health.
                if (pveChar.IsActive)
                    continue;
                pveChar.HealthMod = -1 * pveChar.Health;
            }
            // Each character manager on the PvE team gets damage equal to its cached health,
            // credited to the source named in the defeat notice, and queued with any earlier
            // remote damage.
            foreach (var oChar in BattleManager.Instance.CharacterManagers)
            {
                if (oChar.TeamId == pveData.ID)
                {
                    var modification = new PersistedCharacterHealthModification
                    {
                        DamageAmount = oChar.CachedCharacter.Health,
                        SourceId = hcm.SourceId,
                        SourceName = hcm.SourceName,
                        SourceNameLanguageId = hcm.SourceNameLanguageId,
                        TargetCharacterBattleId = oChar.CachedCharacter.BattleCharacterGuid
                    };
                    if (applyRemoteDamageData == null)
                        applyRemoteDamageData = new List<PersistedCharacterHealthModification>();
                    applyRemoteDamageData.Add(modification);
                }
            }
            // The queued wave damage is then applied immediately or deferred, under the same rule
            // as NotifyCharactersDamagedServerOp.
            if (!CanApplyRemoteDamage())
            {
                AlertManager.RegisterConditionalEvent(CanApplyRemoteDamage, ApplyRemoteDamage);
            }
            else
            {
                ApplyRemoteDamage(null);
            }
        }
    }
    /// <summary>
    /// Does nothing when there is no battle manager, no current battle data, or the battle has
    /// already ended.
    /// </summary>
    public static void RaidBattleCompletedServerOp(ServerOperationItemModel sop)
    {
        if (BattleManager.Instance == null)
        {
            return;
        }
        if (BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleData == null)
        {
            return;
        }
        if (BattleSystem.CurrentBattle.BattleEnded)
        {
            return;
        }
        var opponentAccount = BattleSystem.CurrentBattle.BattleData.GetOpponentAccount();

        // Sets the flag that StartBattleServerOp clears, then zeroes the opponent's horde counter.
        IgnoreSendingBattleResults = true;
        opponentAccount.Team.HordeCounter = 0;
        foreach (var charMgr in BattleManager.Instance.CharacterManagers)
        {
            if (charMgr.TeamId == opponentAccount.ID)
            {
                // Each character on the opponent's team takes damage equal to its cached health,
                // with an empty source name and source 0.
                charMgr.ApplyRemoteHealthModification(string.Empty, 0, charMgr.CachedCharacter.Health);
            }
        }
    }
    /// <summary>
    /// Handled the same way as BattleCanceled: the first two payload strings go to an alert with
    /// the OnBattleCanceled callback.
    /// </summary>
    public static void RaidBattleFailedServerOp(ServerOperationItemModel sop)
    {
        string[] strings = OpSerializer<string[]>.Deserialize(sop.data);

        ModalAlert.ShowAlert(strings[0], strings[1], OnBattleCanceled);
    }
    #endregion
}

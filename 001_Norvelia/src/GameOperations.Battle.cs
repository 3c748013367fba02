
using Facebook.Unity;

using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.Network.Models;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;

/// <summary>
/// This class defines the logic that gets executed for a server operation that is performed by
/// the server to communicate to the game client.
/// </summary>
public static partial class GameOperations
{
    /// <summary>
    /// Notify the client that a remote player has joined/left the battle with the local character.
    /// </summary>
    /// <param name="sop">The server operation being received by the client.</param>
    public static void NotifyRemoteAccountStatusUpdatedServerOp(ServerOperationItemModel sop)
    {
        RemoteAccountStatusModel remoteAccountStatus = OpSerializer<RemoteAccountStatusModel>.Deserialize(sop.data);
        // The dictionary is created lazily, because a status update can arrive before any battle
        // code has set it up.
        if (BattleManager.RemoteAccountData == null)
        {
            BattleManager.RemoteAccountData = new Dictionary<int, RemoteAccountStatusModel>();
        }
        // A known player who disconnects is removed and raises the left event. An unknown player
        // who is disconnected is neither added nor announced. In every case the data-updated event
        // is still raised afterwards.
        if (BattleManager.RemoteAccountData.ContainsKey(remoteAccountStatus.AccountData.ID) == true)
        {
            if (remoteAccountStatus.IsConnected == true)
            {
                BattleManager.RemoteAccountData[remoteAccountStatus.AccountData.ID] = remoteAccountStatus;
            }
            else
            {
                BattleManager.RemoteAccountData.Remove(remoteAccountStatus.AccountData.ID);
                BattleEvents.RemotePlayerLeftBattle(remoteAccountStatus);
            }
        }
        else if (remoteAccountStatus.IsConnected == true)
        {
            // Add is safe from a duplicate-key error here, because the ContainsKey branch above
            // handles IDs that are already present.
            BattleManager.RemoteAccountData.Add(remoteAccountStatus.AccountData.ID, remoteAccountStatus);
            BattleEvents.RemotePlayerEnteredBattle(remoteAccountStatus);
        }
        BattleEvents.RemotePlayerDataUpdated(remoteAccountStatus);
    }

    /// <summary>
    /// Notifies the client of the connection statuses of all players participating in a co-op session.
    /// </summary>
    /// <param name="sop">The server operation being received by the client.</param>
    public static void UpdateAllRemoteAccountStatusesServerOp(ServerOperationItemModel sop)
    {
        List<RemoteAccountStatusModel> allAccountStatuses = OpSerializer<List<RemoteAccountStatusModel>>.Deserialize(sop.data);
        if (BattleManager.RemoteAccountData == null)
        {
            BattleManager.RemoteAccountData = new Dictionary<int, RemoteAccountStatusModel>();
        }
        // The statuses are applied one at a time using the same rules as a single update. Players
        // missing from this list are not removed, so the dictionary is merged with the list rather
        // than replaced by it.
        foreach (RemoteAccountStatusModel accountStatus in allAccountStatuses)
        {
            if (BattleManager.RemoteAccountData.ContainsKey(accountStatus.AccountData.ID) == true)
            {
                if (accountStatus.IsConnected == true)
                {
                    BattleManager.RemoteAccountData[accountStatus.AccountData.ID] = accountStatus;
                }
                else
                {
                    BattleManager.RemoteAccountData.Remove(accountStatus.AccountData.ID);
                    BattleEvents.RemotePlayerLeftBattle(accountStatus);
                }
            }
            else if (accountStatus.IsConnected == true)
            {
                BattleManager.RemoteAccountData.Add(accountStatus.AccountData.ID, accountStatus);
                BattleEvents.RemotePlayerEnteredBattle(accountStatus);
            }
            BattleEvents.RemotePlayerDataUpdated(accountStatus);
        }
    }

    /// <summary>
    /// Notifies the local client that the <see cref="ClientPurchaseReviveAndContinueOpHandler"/> was successful
    /// and that the game client should refresh the unit in battle.
    /// </summary>
    /// <param name="sop">The server operation being received by the client.</param>
    public static void PurchaseReviveAndContinueSuccessOp(ServerOperationItemModel sop)
    {
        // Revive results that arrive after the battle scene has been unloaded are ignored, so
        // subscribers never refresh a unit that no longer exists.
        if (BattleManager.Instance == null)
        {
            return;
        }
        if (OnPurchaseReviveAndContinueSuccess != null)
        {
            OnPurchaseReviveAndContinueSuccess.Invoke();
        }
    }

    /// <summary>
    /// Notifies the local client that the <see cref="ClientPurchaseReviveAndContinueOpHandler"/> failed.
    /// </summary>
    /// <param name="sop">The server operation being received by the client.</param>
    public static void PurchaseReviveAndContinueFailedOp(ServerOperationItemModel sop)
    {
        if (BattleManager.Instance == null)
        {
            return;
        }
        if (OnPurchaseReviveAndContinueFailed != null)
        {
            OnPurchaseReviveAndContinueFailed.Invoke();
        }
    }

    /// <summary>
    /// Notifies the client that a remote player has started charging up a character.
    /// </summary>
    /// <param name="sop">The server operation being received by the client.</param>
    public static void CharacterChargingStartedServerOp(ServerOperationItemModel sop)
    {
        if (BattleManager.Instance == null)
        {
            return;
        }
        Guid characterId = OpSerializer<Guid>.Deserialize(sop.data);
        // The character may not be loaded on this client yet, or may already be gone, so a missing
        // manager is skipped without comment.
        CharacterManager characterManager = BattleManager.GetCharacterManager(characterId);
        if (characterManager == null)
        {
            return;
        }
        characterManager.BeginCharging();
    }

    /// <summary>
    /// Notifies the client that a remote player has ended charging up a character.
    /// </summary>
    /// <param name="sop">The server operation being received by the client.</param>
    public static void CharacterChargingEndedServerOp(ServerOperationItemModel sop)
    {
        if (BattleManager.Instance == null)
        {
            return;
        }
        Guid characterId = OpSerializer<Guid>.Deserialize(sop.data);
        CharacterManager characterManager = BattleManager.GetCharacterManager(characterId);
        if (characterManager == null)
        {
            return;
        }
        characterManager.EndCharging();
    }

    /// <summary>
    /// Notifies the client that a remote player has completed a character's charge up
    /// and is ready to unleash their ultimate ability.
    /// </summary>
    /// <param name="sop">The server operation being received by the client.</param>
    public static void CharacterChargingCompletedServerOp(ServerOperationItemModel sop)
    {
        if (BattleManager.Instance == null)
        {
            return;
        }
        Guid characterId = OpSerializer<Guid>.Deserialize(sop.data);
        CharacterManager characterManager = BattleManager.GetCharacterManager(characterId);
        if (characterManager == null)
        {
            return;
        }
        characterManager.FinishCharge();
    }

    private static bool CanApplyRemoteDamage()
    {
        // Remote damage is held back while the battle manager is still processing, so health
        // changes are not applied in the middle of a local resolution step.
        return !BattleManager.IsWaitingOnProcessing(false);
    }

    /// <summary>
    /// Applies damage taken to remote players in co-op battles.
    /// </summary>
    /// <param name="data">The array of health modifications to apply.</param>
    public static void ApplyRemoteDamage(object[] data)
    {
        // The damage applied comes from the static applyRemoteDamageData list, not from the data
        // argument.
        if (applyRemoteDamageData == null)
        {
            Debug.LogWarning("ApplyRemoteDamage failed due to null data.");
            return;
        }
        // An empty list returns early, before the battle manager check, so there is nothing to
        // clear.
        if (applyRemoteDamageData.Count == 0)
        {
            return;
        }
        // When no battle is loaded, the method returns before the list is cleared, so the queued
        // entries remain for a later call.
        if (BattleManager.Instance == null)
        {
            return;
        }

        foreach (PersistedCharacterHealthModification healthModData in applyRemoteDamageData)
        {
            if (healthModData == null)
            {
                continue;
            }

            foreach (CharacterManager cm in BattleManager.Instance.CharacterManagers)
            {
                if (cm.BattleCharacterGuid != healthModData.TargetCharacterBattleId)
                {
                    continue;
                }
                // Only positive amounts carry the source name and language ID. A zero or negative
                // amount, such as healing, is applied with an empty source name and language ID 0.
                if (healthModData.DamageAmount > 0)
                {
                    cm.ApplyRemoteHealthModification(healthModData.SourceName, healthModData.SourceNameLanguageId, healthModData.DamageAmount);
                }
                else
                {
                    cm.ApplyRemoteHealthModification(string.Empty, 0, healthModData.DamageAmount);
                }
                // Each modification targets exactly one character, so the search stops at the
                // first matching battle GUID. A target GUID with no matching character is dropped
                // without any message.
                break;
            }
        }

        // The list is cleared only after every entry has been applied, so each batch is consumed
        // once. Entries added while this loop runs would throw from the enumerator.
        applyRemoteDamageData.Clear();
    }

    /// <summary>
    /// Notifies the client that a remote player has used an emote so that all clients can
    /// display the emote animation for that player's character.
    /// </summary>
    /// <param name="battleEvent">The emote event containing the ID of the account that triggered it.</param>
    public static void ReceiveEmote(BattleEvent battleEvent)
    {
        // ActionId packs the emote package and the emote into one int as package * 1000 + emote.
        // For example, 12034 splits into package 12 and emote 34. This only works while emote IDs
        // stay below 1000.
        int packageId = (battleEvent.ActionId / 1000);
        int emoteId = (battleEvent.ActionId % 1000);
        BattleEvents.DisplayEmote(battleEvent.SourceAccount, packageId, emoteId);
    }

    /// <summary>
    /// Notifies the client that the battle has been canceled before any players could begin taking actions.
    /// </summary>
    private static void OnBattleCanceled()
    {
        ModalWaitScreen.Hide();
        ModalDuelRequest.Hide();
        MultiplayerQueue.Hide();
        if (BattleManager.Instance != null)
        {
            // The type defaults to 0 when battle data is missing, and that falls to the default
            // case, which returns to the main menu.
            BattleTypes battleType = 0;
            if (BattleSystem.CurrentBattle.BattleData != null)
            {
                battleType = BattleSystem.CurrentBattle.BattleData.BattleType;
            }
            // The battle type is read before Unload, because unloading can clear the current
            // battle data that the menu choice depends on.
            BattleManager.Unload();
            switch (battleType)
            {
            default:
                MainMenu.Show();
                break;

            case BattleTypes.Player:
                MultiplayerMenu.Show();
                break;
            case BattleTypes.Mission:
                BattleMapMenu.Show();
                break;
            case BattleTypes.WorldEvent:
                WorldEventMenu.Show();
                break;
            case BattleTypes.Arena:
                DraftBattleMenu.Show();
                break;
            case BattleTypes.AllianceRaid:
            case BattleTypes.AllianceArena:
                AllianceMenu.Show(true);
                break;
            }
        }
    }

    /// <summary>
    /// Notifies the client that the player they are attempting to duel with has denied
    /// the Duel Request for Player vs Player matching.
    /// </summary>
    public static void OnCancelDuelNotified()
    {
        ModalWaitScreen.Hide();
        ModalDuelRequest.Hide();
        MultiplayerQueue.Hide();
        // The last menu is only reloaded when the duel menu is open. Otherwise the player stays on
        // the current screen with only the modals hidden.
        if (DuelMenu.ActiveInstance != null)
        {
            Account.LoadLastMenu();
        }
    }

    private static bool IsBattleManagerAvailable()
    {
        return BattleManager.Instance != null;
    }

    private static void AllAssetsLoadedAndManagerAvailable(object obj)
    {
        // This relies on the battle manager existing when it is called. The
        // IsBattleManagerAvailable check above is the matching guard.
        BattleManager.Instance.AllClientsReady = true;
	}

    /// <summary>
    /// Submits a request to the game server to add this client to the match queue.
    /// </summary>
    /// <param name="characters">The ID of the characters that will be participating in the battle.</param>
    /// <param name="BattleBoostID">The ID of the entry in the <see cref="TorlaNex.MightAndMayhem.Client.Data.BattleBoostMetadata"/> dictionary
    /// in <see cref="GameMetadata"/> of the desired battle boost.</param>
    public static void RequestEnqueueForMatch(List<Guid> characters, int BattleBoostID = -1)
    {
        // The battle type is fixed to Player. A BattleBoostID of -1 is the default and means no
        // boost was chosen.
        StartBattleRequestModel requestModel = new StartBattleRequestModel()
        {
            BattleType = BattleTypes.Player,
            BattleBoostID = BattleBoostID,
            Team = characters
        };
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.QueueForMatch,
            priority = GameOpPriorities.High,
            data = OpSerializer<StartBattleRequestModel>.Serialize(requestModel)
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Submits a request to the game server to remove this client from the match queue.
    /// </summary>
    public static void RequestDequeueForMatch()
    {
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.DequeueForMatch,
            priority = GameOpPriorities.High
        };
        GameOperationsManager.EnqueueClient(opItem);
    }
	
	/// <summary>
    /// Submits a request to the game server to start a sandbox battle with the attached battle data.
    /// </summary>
    public static void RequestSandboxBattle(BattleDataModel data)
    {
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.StartSandboxBattle,
            data = OpSerializer<BattleDataModel>.Serialize(data),
            priority = GameOpPriorities.High
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Submits a request to the game server to start a Duel Match where the local account will
    /// challenge another account to a Player vs Player battle.
    /// </summary>
    /// <param name="duelData">The duel data containing the ID of the account to duel with, etc.</param>
    public static void RequestDuel(DuelRequestModel duelData)
    {
        // The queue screen is shown before the request is queued, so the player has feedback while
        // waiting for the server's reply.
        MultiplayerQueue.Show(BattleTypes.Duel, Localization.GetString(3327));
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.RequestDuel,
            data = OpSerializer<DuelRequestModel>.Serialize(duelData),
            priority = GameOpPriorities.High
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Submits a response to a request from another account wanting to initiate a Duel Match against
    /// the local account.
    /// </summary>
    /// <param name="duelData">The duel data containing the ID of the account to duel with, etc.</param>
    public static void AcceptDuel(DuelRequestModel duelData)
    {
        MultiplayerQueue.Show(BattleTypes.Duel, Localization.GetString(3328));
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.AcceptDuel,
            data = OpSerializer<DuelRequestModel>.Serialize(duelData),
            priority = GameOpPriorities.High
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Submits a response to a request from another account wanting to initiate a Duel Match against
    /// the local account.
    /// </summary>
    /// <param name="duelData">The duel data containing the ID of the account to duel with, etc.</param>
    public static void RejectDuel(DuelRequestModel duelData)
    {
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.RejectDuel,
            data = OpSerializer<DuelRequestModel>.Serialize(duelData),
            priority = GameOpPriorities.High
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Submits a request to the game server to cancel the pending Duel Match that this client has requested.
    /// </summary>
    public static void CancelDuel()
    {
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.CancelDuel,
            priority = GameOpPriorities.High
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Submits a request to the game server to finalize a Duel Match request and begin the pending battle.
    /// </summary>
    /// <param name="battleRequestModel">The request model containing the team and optional battle boost for the client.</param>
    public static void SubmitTeamForDuel(StartBattleRequestModel battleRequestModel)
    {
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.DuelPlayerReady,
            data = OpSerializer<StartBattleRequestModel>.Serialize(battleRequestModel),
            priority = GameOpPriorities.High
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Notifies the server to provide any updates in data for a battle in progress that was resumed
    /// after the client was disconnected.
    /// </summary>
    public static void RequestResumeSavedBattle()
    {
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.RequestResumeSavedBattle,
            priority = GameOpPriorities.High
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Notifies the server to terminate the battle in progress that was resumed after the client was disconnected.
    /// </summary>
    public static void RequestForfeitSavedBattle()
    {
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.RequestForfeitSavedBattle,
            priority = GameOpPriorities.High
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Notifies the server to provide any updates in connection status of players participating
    /// in the local battle.
    /// </summary>
    public static void RequestRemoteAccountStatuses()
    {
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.RequestRemoteAccountStatuses,
            priority = GameOpPriorities.High
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Submits a request to the game server to activate an ability by the local client during battle.
    /// </summary>
    /// <param name="sourceId">The unique ID of the character that is using the ability.</param>
    /// <param name="targetId">The unique ID of the character being targeted by the ability.</param>
    /// <param name="abilityId">The ID of the entry in <see cref="ItemMetadata"/> of the ability being used.</param>
    public static void RequestActivateAbility(Guid sourceId, Guid targetId, int abilityId)
    {
        BattleEvent battleEvent = new BattleEvent()
        {
            EventType = BattleEventTypes.Ability,
            SourceAccount = Account.AccountID,
            SourceCharacter = sourceId,
            TargetCharacter = targetId,
            ActionId = abilityId
        };

        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.UseBattleAbility,
            data = OpSerializer<BattleEvent>.Serialize(battleEvent),
            priority = GameOpPriorities.High
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Submits a request to the game server to activate a battle boost by the local client during battle.
    /// </summary>
    /// <param name="sourceId">The unique ID of the character that is triggering the battle boost.</param>
    /// <param name="targetId">Unused, should be <see cref="Guid.Empty"/>.</param>
    /// <param name="battleBoostId">The ID of the battle boost being activated.</param>
    public static void RequestActivateBattleBoost(Guid sourceId, Guid targetId, int battleBoostId)
    {
        BattleEvent battleEvent = new BattleEvent()
        {
            EventType = BattleEventTypes.BattleBoost,
            SourceAccount = Account.AccountID,
            SourceCharacter = sourceId,
            TargetCharacter = targetId,
            ActionId = battleBoostId
        };

        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.UseBattleBoost,
            data = OpSerializer<BattleEvent>.Serialize(battleEvent),
            priority = GameOpPriorities.High
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Notifies the game server that the local player has completed the final round of the primary battle.
    /// </summary>
    public static void RequestEndMatch()
    {
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.RequestEndMatch,
            priority = GameOpPriorities.High
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Notifies the game server that the local player has completed their final action in the
    /// secondary round.
    /// </summary>
    public static void RequestEndRound()
    {
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.RequestEndRound,
            priority = GameOpPriorities.High
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Notifies the game server that the local player has abandoned the battle and forfeited
    /// any rewards.
    /// </summary>
    public static void RequestForfeitMatch()
    {
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.ForfeitBattle,
            priority = GameOpPriorities.High
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Submits a proposed amount of gems to be put up against an opponent when initiating
    /// a duel against another player.
    /// </summary>
    /// <param name="amount">The amount of gems proposed to be wagered by the local player. The amount
    /// of gems wagered by the opposing player must also be acknowledged before it is applied.</param>
    public static void RequestClientWager(int amount = 100)
    {
        // A wager larger than the current balance is dropped without sending anything. Gems are
        // deducted locally before the server acknowledges the wager, and the op uses the default
        // priority.
        if (Account.Gems < amount)
        {
            return;
        }

        Account.Gems -= amount;
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.RequestClientWager,
            data = OpSerializer<int>.Serialize(amount)
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Submits a request to display an emote from the local character in battle.
    /// </summary>
    /// <param name="packageId">The ID of the package in <see cref="MightAndMayhemClient.GameMetadata.TauntPackageMetadata"/>.</param>
    /// <param name="emoteId">The ID of the emote in the package being used.</param>
    public static void RequestDisplayEmote(int packageId, int emoteId)
    {
        // The emote is sent as a two-element array of package ID then emote ID. The receiving side
        // gets them packed into one ActionId, which ReceiveEmote splits back apart.
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.DisplayEmote,
            data = OpSerializer<int[]>.Serialize(new int[] { packageId, emoteId }),
            priority = GameOpPriorities.High
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Notifies any remote clients that the local player has begun charging their character.
    /// </summary>
    /// <param name="characterId">The character being charged up.</param>
    public static void NotifyCharacterChargingStarted(Guid characterId)
    {
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.CharacterChargingStarted,
            data = OpSerializer<Guid>.Serialize(characterId),
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Notifies any remote clients that the local player has stopped charging their character.
    /// </summary>
    /// <param name="characterId">The character being charged up.</param>
    public static void NotifyCharacterChargingEnded(Guid characterId)
    {
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.CharacterChargingEnded,
            data = OpSerializer<Guid>.Serialize(characterId),
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Notifies any remote clients that the local player has fully charged up their character and
    /// is now ready to unleash their ultimate ability.
    /// </summary>
    /// <param name="characterId">The character being charged up.</param>
    public static void NotifyCharacterChargingCompleted(Guid characterId)
    {
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.CharacterChargingCompleted,
            data = OpSerializer<Guid>.Serialize(characterId),
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Notifies the game server that the local player has completed a round by taking their actions.
    /// </summary>
    public static void NotifyPlayerRoundCompleted()
    {
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.PlayerRoundCompleted
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Notifies the game server that the local player has finished loading all battle assets.
    /// </summary>
    public static void NotifyClientAssetLoadCompleted()
    {
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.PlayerReady,
            priority = GameOpPriorities.High
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Sends the current battle data to the game server so that the server can validate
    /// and process the total data without the need to confirm each piece of battle data.
    /// </summary>
    public static void SendBattleData()
    {
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.SendBattleData,
            priority = GameOpPriorities.High,
            data = OpSerializer<BattleDataModel>.Serialize(BattleSystem.CurrentBattle.BattleData)
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    public static void SendBattleResults()
    {
        // While this flag is set, results are never submitted, and the battle data stays only on
        // this client.
        if (IgnoreSendingBattleResults == true)
        {
            return;
        }
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.SendBattleResults,
            priority = GameOpPriorities.High,
            data = OpSerializer<BattleDataModel>.Serialize(BattleSystem.CurrentBattle.BattleData)
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    public static void PurchaseReviveAndContinue(int cost, Action failedHandler)
    {
        if (cost < 25)
        {
            cost = 25;
        }

        // Without battle data there is nothing to revive into, so the failure handler runs at once
        // and no confirmation alert is shown.
        if (BattleSystem.CurrentBattle == null ||
            BattleSystem.CurrentBattle.BattleData == null)
        {
            if (failedHandler != null)
            {
                failedHandler();
            }
            return;
        }

        // The cost and failure handler are kept in static fields because the Yes action takes no
        // arguments. A second call before the player answers overwrites them, and the earlier
        // alert then confirms with the newer values.
        purchaseReviveAndContinueConfirmationCost = cost;
        purchaseReviveAndContinueConfirmationFailed = failedHandler;

        string title = Localization.GetString(89);
        string body = Localization.GetString(3332, LogCharacters.Gem, cost);
        Dictionary<string, Action> actions = new Dictionary<string, Action>();
        actions.Add(Localization.GetString(Localization.CommonStrings.Yes), PurchaseReviveAndContinueConfirmed);
        // Choosing No calls the caller's failure handler directly. If that handler is null, the No
        // entry has no action.
        actions.Add(Localization.GetString(Localization.CommonStrings.No), failedHandler);

        ModalAlert.ShowAlert(title, body, actions);
    }

    private static void PurchaseReviveAndContinueConfirmed()
    {
        if (purchaseReviveAndContinueConfirmationCost < 25)
        {
            purchaseReviveAndContinueConfirmationCost = 25;
        }

        // The battle can end or unload while the alert is open, so the battle data is checked
        // again at confirmation time. If it is gone, the stored failure handler runs and nothing
        // is sent.
        if (BattleSystem.CurrentBattle == null ||
            BattleSystem.CurrentBattle.BattleData == null)
        {
            if (purchaseReviveAndContinueConfirmationFailed != null)
            {
                purchaseReviveAndContinueConfirmationFailed();
            }
            return;
        }
        // Only the listed battle types check the balance and deduct gems on the client. Any other
        // type skips straight to sending the request, and the local gem count is left unchanged.
        switch (BattleSystem.CurrentBattle.BattleData.BattleType)
        {
            case BattleTypes.WorldEvent:
            case BattleTypes.Mission:
                // The balance check has to come before the deduction so the local gem count never
                // drops below zero. On failure the player sees the alert and the caller's failure
                // handler runs. No request goes to the server.
                if (Account.Gems < purchaseReviveAndContinueConfirmationCost)
                {
                    ModalAlert.ShowAlert(Localization.GetString(2385, LogCharacters.Gem), Localization.GetString(3335, LogCharacters.Gem), (Action)null);
                    if (purchaseReviveAndContinueConfirmationFailed != null)
                    {
                        purchaseReviveAndContinueConfirmationFailed();
                    }
                    return;
                }

                // Gems are taken locally before the request is queued, so the shown balance
                // updates at once. PurchaseReviveAndContinueSuccessOp and
                // PurchaseReviveAndContinueFailedOp report the server's outcome afterwards.
                Account.Gems -= purchaseReviveAndContinueConfirmationCost;

                // Analytics is only logged when the mission ID is found in metadata. A difficulty
                // outside 1 to 3 logs nothing, but the gems are still spent and the request is
                // still sent.
                if (GameMetadata.Missions.ContainsKey(BattleSystem.CurrentBattle.BattleData.MissionID) == true)
                {
                    Mission currentMission = GameMetadata.Missions[BattleSystem.CurrentBattle.BattleData.MissionID];
                    switch (BattleSystem.CurrentBattle.BattleData.Difficulty)
                    {
                        case 1:
                            Analytics.LogEvent("Revive And Continue - Campaign", "Purchased", "Normal - " + currentMission.Name, purchaseReviveAndContinueConfirmationCost);
                            break;
                        case 2:
                            Analytics.LogEvent("Revive And Continue - Campaign", "Purchased", "Heroic - " + currentMission.Name, purchaseReviveAndContinueConfirmationCost);
                            break;
                        case 3:
                            Analytics.LogEvent("Revive And Continue - Campaign", "Purchased", "Champion - " + currentMission.Name, purchaseReviveAndContinueConfirmationCost);
                            break;
                    }
                }
                break;
            case BattleTypes.AllianceRaid:
            case BattleTypes.AllianceArena:
                if (Account.Gems < purchaseReviveAndContinueConfirmationCost)
                {
                    ModalAlert.ShowAlert(Localization.GetString(2385, LogCharacters.Gem), Localization.GetString(3335, LogCharacters.Gem), (Action)null);
                    if (purchaseReviveAndContinueConfirmationFailed != null)
                    {
                        purchaseReviveAndContinueConfirmationFailed();
                    }
                    return;
                }

                Account.Gems -= purchaseReviveAndContinueConfirmationCost;
                // AllianceRaidEncounters is null-checked here, unlike Missions above, so a missing
                // table only skips analytics and does not stop the purchase.
                if (GameMetadata.AllianceRaidEncounters != null &&
                    GameMetadata.AllianceRaidEncounters.ContainsKey(BattleSystem.CurrentBattle.BattleData.MissionID) == true)
                {
                    AllianceRaidEncounter encounterInfo = GameMetadata.AllianceRaidEncounters[BattleSystem.CurrentBattle.BattleData.MissionID];
                    switch (BattleSystem.CurrentBattle.BattleData.Difficulty)
                    {
                        case 1:
                            Analytics.LogEvent("Revive And Continue - Alliance", "Purchased", "Normal - " + encounterInfo.Name, purchaseReviveAndContinueConfirmationCost);
                            break;
                        case 2:
                            Analytics.LogEvent("Revive And Continue - Alliance", "Purchased", "Heroic - " + encounterInfo.Name, purchaseReviveAndContinueConfirmationCost);
                            break;
                        case 3:
                            Analytics.LogEvent("Revive And Continue - Alliance", "Purchased", "Champion - " + encounterInfo.Name, purchaseReviveAndContinueConfirmationCost);
                            break;
                    }
                }
                break;
        }

        // The payload is an int array of three values in this order: battle type, cost and team
        // role. The server reads them by position, so the order must not change. Example: a
        // mission revive at cost 25 sends { (int)Mission, 25, (int)role }.
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.PurchaseReviveAndContinue,
            priority = GameOpPriorities.High,
            data = OpSerializer<int[]>.Serialize(new int[] { (int)BattleSystem.CurrentBattle.BattleData.BattleType, purchaseReviveAndContinueConfirmationCost, (int)BattleSystem.CurrentBattle.BattleData.GetPlayerAccount().Team.Role })
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    public static void PersistedCharacterHelthModified(PersistedCharacterHealthModification data)
    {
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.PersistedCharacterHealthModified,
            priority = GameOpPriorities.High,
            data = OpSerializer<PersistedCharacterHealthModification>.Serialize(data)
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    public static void HordeCharacterDefeated()
    {
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.HordeCharacterDefeated,
            priority = GameOpPriorities.High
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    public static void RequestStartMission(int missionId, int difficulty, int boostId, List<Guid> characters)
    {
        StartBattleRequestModel requestModel = new StartBattleRequestModel()
        {
            BattleType = BattleTypes.Mission,
            MissionID = missionId,
            Difficulty = difficulty,
            BattleBoostID = boostId,
            Team = characters
        };
        // Mission starts use Normal priority, unlike the High priority used by the battle
        // requests above.
        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.StartMission,
            data = SerializeOp(requestModel),
            priority = GameOpPriorities.Normal
        };
        GameOperationsManager.EnqueueClient(opItem);
    }

    /// <summary>
    /// Notifies the client of the results of a <see cref="ClientUpgradeItemOpHandler"/> operation.
    /// </summary>
    /// <param name="sop">The server operation being received by the client.</param>
    public static void ItemUpgradeResponseServerOp(ServerOperationItemModel sop)
    {
        ItemUpgradeResponseModel upgradeResponse = OpSerializer<ItemUpgradeResponseModel>.Deserialize(sop.data);
        ItemData itemToUpgrade = Account.GetItem(upgradeResponse.ItemGuid);
        // An upgrade for an item this account does not hold is ignored, and subscribers are not
        // notified.
        if (itemToUpgrade == null)
        {
            return;
        }

        // LevelAdjustment is added to the current level as a change, not set as the new level.
        // Applying the same response twice would raise the level twice.
        itemToUpgrade.ItemLevel += upgradeResponse.LevelAdjustment;
        if (OnItemUpgradeResponseReceived != null)
        {
            OnItemUpgradeResponseReceived(upgradeResponse);
        }
    }

    public static event Action<ItemUpgradeResponseModel> OnItemUpgradeResponseReceived;

    /// <summary>
    /// Notifies the client of the new item obtained by the local account.
    /// </summary>
    /// <param name="sop">The server operation being received by the client.</param>
    public static void ItemAddedServerOp(ServerOperationItemModel sop)
    {
        ItemData newItem = OpSerializer<ItemData>.Deserialize(sop.data);
        Account.AddItem(newItem);
        // The workshop is set up to scroll to and select the new item the next time it is shown.
        WorkshopMenu.AutoScrollToTarget = true;
        WorkshopMenu.DefaultSelection = newItem.ItemGuid;
        if (OnItemAdded != null)
        {
            OnItemAdded(newItem);
        }
    }

    public static event Action<ItemData> OnItemAdded;

    /// <summary>
    /// Notifies the client of a result of opening an item crate.
    /// </summary>
    /// <param name="sop">The server operation being received by the client.</param>
    public static void ItemCrateOpenedServerOp(ServerOperationItemModel sop)
    {

        ItemCrateDataModel reward = OpSerializer<ItemCrateDataModel>.Deserialize(sop.data);
        ModalCommandConsole.HideConsole();
        ModalWaitScreen.Hide();
        // The crate reward popup is only shown outside the workshop. The workshop menu itself is
        // expected to present rewards.
        if (WorkshopMenu.ActiveInstance == null)
        {
            ModalCrateBundle.Show(new List<ItemCrateDataModel>() { reward }, null);
        }
    }

    public static void ItemCratesReceivedServerOp(ServerOperationItemModel sop)
    {
        
    }

    public static void RequestEquipItem(Guid itemGuid, Guid characterGuid, int itemSlot)
    {
        EquipItemRequestModel requestModel = new EquipItemRequestModel();
        requestModel.CharacterGuid = characterGuid;
        requestModel.ItemGuid = itemGuid;
        requestModel.ItemSlot = itemSlot;

        ClientOperationItem opItem = new ClientOperationItem()
        {
            op = GameClientOps.EquipItem,
            data = OpSerializer<EquipItemRequestModel>.Serialize(requestModel),
            priority = GameOpPriorities.Normal
        };
        GameOperationsManager.EnqueueClient(opItem);
    }
}

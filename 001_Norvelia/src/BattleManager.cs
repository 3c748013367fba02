/*
 * Drives one client's side of a turn-based battle through a single static Instance, which Init
 * creates as the component for the current battle type. Init_Sequence attaches the protected
 * virtual handlers to BattleEvents and builds a CharacterManager for each active character. Rounds
 * and turns then advance through chained coroutines, and each one waits on IsWaitingOnProcessing
 * before raising the next phase event. Player input goes from SelectCaster, SelectAbility and
 * SelectTarget into ConfirmSelections, which builds a BattleEvent and queues it; Update runs
 * queued events one at a time once no processing delay is pending and no ability is executing.
 * State is shared between this instance and BattleSystem.CurrentBattle.BattleData, which holds the
 * seeded random stream's counter, AP, the active team and the round number. Deaths, horde refills,
 * revive offers and the battle end all wait on HaltProcessing, ProcessingDelays and
 * ProcessingCharacterDeaths, so they run in a set order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TorlaNex.AppUtilities;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Data;

/// <summary>
/// Playground battles use this class as it is; the other battle types get a subclass from
/// AddBattleTypeComponent, which can override the protected virtual handlers and sequences below.
/// </summary>
public class BattleManager : MonoBehaviour
{
    /// <summary>
    /// Assigned only by Init. Most static helpers return early when it is null, so calls made
    /// before Init has run are ignored rather than failing.
    /// </summary>
    public static BattleManager Instance = null;
    public GameObject BattleEndSounds;
    /// <summary>
    /// Reset to zero by OnBattleStartIn at the start of each battle.
    /// </summary>
    public int GoldLooted = 0;

    public static bool NoChance = false;
    /// <summary>
    /// When true, OnClientCharacterDefeated returns at once, so neither the death coroutine nor the
    /// Revenge effects for teammates run.
    /// </summary>
    private bool ignoreDeaths = false;

    /// <summary>
    /// Raised with each value GetRandomFloat returns, after RNGCounter has been increased, so a
    /// listener sees the same draws in the same order as the battle logic.
    /// </summary>
    public static event Action<float> OnRNG;

    /// <summary>
    /// Increments BattleData.RNGCounter before drawing, so the counter always equals the number of
    /// values taken from Rng through this method; Init_Sequence replays that many draws to resume
    /// the stream. Rng is only created inside Init_Sequence, so this must not be called before that
    /// point. Callers scale the value by a count and floor it to pick an index: 0.74 with 4 options
    /// gives 2.96, which floors to index 2.
    /// </summary>
    public float GetRandomFloat()
    {
        BattleSystem.CurrentBattle.BattleData.RNGCounter++;
        var rv = (float)Rng.NextDouble();

        if (OnRNG != null)
        {
            OnRNG.Invoke(rv);
        }

        return rv;
    }

    /// <summary>
    /// Seeded from BattleData.Seed. A Mersenne Twister with the same seed yields the same sequence,
    /// so the horde picks and random targets chosen here match on any client that draws in the same
    /// order.
    /// </summary>
    private MersenneTwister Rng;
    /// <summary>
    /// Snapshot of the AP granted at round start, taken after stored AP is added; AP itself may
    /// change during the round while this keeps the starting amount.
    /// </summary>
    public int TotalAP = 0;
    /// <summary>
    /// Stored in BattleData rather than on this component. Every write raises
    /// BattleEvents.APModified, and a compound write such as AP += x goes through both get and set,
    /// so it raises the event once with the new total.
    /// </summary>
    public int AP {
        get { return BattleSystem.CurrentBattle.BattleData.CurrentAP; }
        set {
            BattleSystem.CurrentBattle.BattleData.CurrentAP = value;
            BattleEvents.APModified(value);
        }
    }

    #region Turn vars
    /// <summary>
    /// Cache for ActiveTeam; set to null whenever ActiveTeamId changes, so the next read looks up
    /// the new account.
    /// </summary>
    private BattleAccountModel _activeTeam;
    /// <summary>
    /// A write with the same id changes nothing and keeps the cached account; only a different id
    /// clears the cache and stores the new id.
    /// </summary>
    public int ActiveTeamId {
        get { return BattleSystem.CurrentBattle.BattleData.ActiveTeamId; }
        set {
            if( BattleSystem.CurrentBattle.BattleData.ActiveTeamId != value )
            {
                _activeTeam = null;
                BattleSystem.CurrentBattle.BattleData.ActiveTeamId = value;
            }
        }
    }
    /// <summary>
    /// Looked up lazily in BattleData.Players by ActiveTeamId. When the id is missing it logs an
    /// error and returns null, and since the cache stays null the lookup and the log repeat on
    /// every later read.
    /// </summary>
    public BattleAccountModel ActiveTeam {
        get
        {
            if( _activeTeam == null )
            {
                if( BattleSystem.CurrentBattle.BattleData.Players.ContainsKey(ActiveTeamId))
                {
                    _activeTeam = BattleSystem.CurrentBattle.BattleData.Players[ActiveTeamId];
                }
                else
                {
                    Debug.LogError(string.Format("Get ActiveTeam failed. BattleData does not contain an account with TeamId [{0}]", ActiveTeamId));
                }
            }
            return _activeTeam;
        }
    }

    /// <summary>
    /// Selection state for the local player. ConfirmSelections reads the ability, caster and target
    /// together to build the outgoing BattleEvent, and DeselectAll clears the ability and caster.
    /// </summary>
    public BattleAbility CurrentAbility;
    public CharacterManager CurrentCaster;
    public CharacterManager CurrentTarget;
    /// <summary>
    /// While this is non-null, BeginNextAbilityCinematic neither starts a queued cinematic nor ends
    /// the turn.
    /// </summary>
    public BattleAbility AbilityAnimating;
    /// <summary>
    /// Set true by OnTurnStartOut only when the local account owns the turn; cleared by EndTurn and
    /// by RequestEndRound. OnCharacterSelected ignores taps while it is false.
    /// </summary>
    public bool ReadyToReceiveActions = false;
    /// <summary>
    /// Set by CompleteBattleEventProcessing just before an ability activates and cleared by
    /// BeginTurn_Sequence. While true, ProcessEventQueue does not run the next event,
    /// ConfirmSelections and OnCharacterSelected do nothing, and SetBotModeForAccount does not
    /// start bot logic.
    /// </summary>
    public bool ExecutingAbility = false;
    /// <summary>
    /// Set by OnAbilityComplete and cleared by OnAbilityAnimationComplete; ActivateCinematicCamera
    /// keeps its camera alive while this is true.
    /// </summary>
    public bool AbilityIsAnimating = false;
    /// <summary>
    /// Set by Forfeit. Once true, defeats are no longer queued in ProcessingCharacterDeaths, KO
    /// popups are skipped and no revive offer is made.
    /// </summary>
    public bool PlayerForfeited = false;
    /// <summary>
    /// AllAssetsLoaded_Sequence and BeginRound_Sequence wait for this to become true.
    /// OnPlayerReconnected clears it for a remote account, so the next round start waits for every
    /// client again.
    /// </summary>
    public bool AllClientsReady = false;
    /// <summary>
    /// AllAssetsLoaded_Sequence waits for this flag after calling BattleHUD.Show before it places
    /// characters.
    /// </summary>
    public bool BattleHUDInitialized = false;
    /// <summary>
    /// While true, IsWaitingOnProcessing reports busy and Update neither counts down delays nor
    /// runs queued events. ProcessCharacterDeath holds it while it settles a horde wipe, a revive
    /// offer or a round end.
    /// </summary>
    public bool HaltProcessing = false;
    /// <summary>
    /// Remote accounts that reconnected mid-battle. BeginRound_Sequence takes each out of bot mode
    /// and clears the list at the next round start.
    /// </summary>
    public List<int> ReconnectingAccounts = new List<int>();
    #endregion

    #region CinematicAbility Handling
    /// <summary>
    /// First in, first out: BeginNextAbilityCinematic dequeues and activates one entry per call,
    /// and with an empty queue it ends the turn if an ability is executing.
    /// </summary>
    public Queue<CinematicAbility> QueuedAbilities = new Queue<CinematicAbility>();
    #endregion

    #region Delegates
    /// <summary>
    /// Hands a disconnected remote account to bot control so its turns keep going; a disconnect
    /// reported for the local account is ignored.
    /// </summary>
    protected virtual void OnPlayerDisconnected(int accountId)
    {
        if (Account.AccountID == accountId)
            return; // Should not occur but just in case!

        SetBotModeForAccount(accountId, true);
    }
    /// <summary>
    /// The local account leaves bot mode at once. A remote account stays a bot until the next
    /// BeginRound_Sequence, which waits for every client to be ready and then clears its bot mode.
    /// </summary>
    protected virtual void OnPlayerReconnected(int accountId)
    {
        if( Account.AccountID == accountId )
        {
            SetBotModeForAccount(accountId, false);
        }
        else
        {
            ReconnectingAccounts.Add(accountId);
            AllClientsReady = false;
        }
    }
    /// <summary>
    /// Copies the local account's BattleBoostsConsumed into BoostsConsumedLocally and, outside
    /// Sandbox and Tutorial, removes each boost from the account: Draft battles drop it from the
    /// drafted list, other types call ConsumeBattleBoost only when the account still holds it, so a
    /// boost already gone is not consumed twice.
    /// </summary>
    protected virtual void OnBattleStartIn()
    {
        //BoostsConsumedLocally shows what boosts this client has used in this battle, and ensures they are consumed once upon battle end
        BattleSystem.BoostsConsumedLocally = new List<int>();
        foreach(int boostConsumed in BattleSystem.CurrentBattle.BattleData.GetPlayerAccount().BattleBoostsConsumed)
        {
            Debug.LogFormat("Adding locally consumed battle boost [{0}] to list.", boostConsumed);
            BattleSystem.BoostsConsumedLocally.Add(boostConsumed);

            if(BattleSystem.CurrentBattle.BattleData.BattleType != BattleTypes.Sandbox && BattleSystem.CurrentBattle.BattleData.BattleType != BattleTypes.Tutorial)
            {
                Debug.LogFormat("Consuming used boost [{0}]", boostConsumed);
                if( BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.Draft )
                {
                    // shouldn't exist but Draft Boosts are temporary so just in case they hadn't consumed it yet
                    if (Account.account.EliteTournamentData.DraftedBattleBoosts.Contains(boostConsumed))
                        Account.account.EliteTournamentData.DraftedBattleBoosts.Remove(boostConsumed);
                }
                else if (Account.HasBattleBoost(boostConsumed))
                    Account.ConsumeBattleBoost(boostConsumed);
            }
        }

        GoldLooted = 0;
    }
    protected virtual void OnBattleStartOut()
    {
    }
    /// <summary>
    /// The end sequence runs as a coroutine because it waits on processing, loot bags and
    /// animations before raising BattleEndOut.
    /// </summary>
    protected virtual void OnBattleEndIn()
    {
        StartCoroutine(BattleEndIn_Sequence());
    }
    /// <summary>
    /// For a Campaign battle with a MissionID above zero it logs the round count for that mission;
    /// battle results are then sent for every battle type.
    /// </summary>
    protected virtual void OnBattleEndOut()
    {
        if( BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.Campaign && BattleSystem.CurrentBattle.BattleData.MissionID > 0 )
        {
            var mission = Account.GetMission(BattleSystem.CurrentBattle.BattleData.MissionID);
            if( mission != null )
            {
                Analytics.LogEvent("Mission", "Rounds", mission.Name, BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber);
            }
        }
        
        GameOperations.SendBattleResults();
    }
    /// <summary>
    /// Input opens only on the local player's turn; turns of remote or bot teams leave
    /// ReadyToReceiveActions false.
    /// </summary>
    protected virtual void OnTurnStartOut()
    {
        if (BattleManager.Instance.ActiveTeamId != Account.AccountID)
            return;

        ReadyToReceiveActions = true;
    }
    /// <summary>
    /// Clears ability and caster so nothing chosen in this turn carries into the next.
    /// SelectCaster(null) also raises CasterSelected with null.
    /// </summary>
    protected virtual void OnTurnEndIn()
    {
        SelectAbility(null);
        SelectCaster(null);
    }
    protected virtual void OnTurnEndOut()
    {
        StartCoroutine(TurnEndOut_Sequence());
    }
    /// <summary>
    /// Does nothing until BattleStarted is set. Otherwise it allows a new revive offer, switches
    /// the active team (which clears the ActiveTeam cache), advances the round number, grants AP
    /// and resets per-round tallies.
    /// </summary>
    protected virtual void OnRoundStartIn(int AccountRefID)
    {
        if( !BattleSystem.CurrentBattle.BattleStarted )
            return;

        hasMadeReviveOfferThisRound = false;
        ActiveTeamId = AccountRefID;
        BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber++;

        // AP = min(max(0, APLimit), StartingAP + CurrentRoundNumber * APPerRound), using the round
        // number just incremented above; the team's StoredAP is then added on top of the cap and
        // zeroed. For example StartingAP 2, APPerRound 1, round 3 and APLimit 4 give min(4, 5) =
        // 4, and 2 stored AP makes 6, which TotalAP records.
        AP = System.Math.Min(System.Math.Max(0, BattleSystem.CurrentBattle.BattleData.APLimit), BattleSystem.CurrentBattle.BattleData.StartingAP + BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber * BattleSystem.CurrentBattle.BattleData.APPerRound);
        AP += ActiveTeam.StoredAP;
        ActiveTeam.StoredAP = 0;
        TotalAP = AP;

        // The per-round counters are reset for every character on every team, not only for the
        // team taking this round.
        foreach (var account in BattleSystem.CurrentBattle.BattleData.Players.Values)
        {
            foreach (var character in account.Team.Characters)
            {
                character.DamageTakenThisRound = 0;
                character.DamageDealtThisRound = 0;
                character.HealingReceivedThisRound = 0;
                character.DefeatedThisRound = false;
            }
        }
    }
    /// <summary>
    /// Clears the last selected character and stops the timer warning sound before the round end
    /// sequence starts waiting on processing.
    /// </summary>
    protected virtual void OnRoundEndIn(int AccountRefID)
    {
        CharacterManager.lastSelected = null;
        SoundManager.ExecuteSoundEvent("TimeWarningStop");
        StartCoroutine(RoundEndIn_Sequence(AccountRefID));
    }
    /// <summary>
    /// Not attached to any BattleEvents event; RoundEndIn_Sequence calls it directly right after
    /// raising RoundEndOut. Once the battle has ended no refill runs.
    /// </summary>
    protected virtual void OnRoundEndOut_BM(int AccountRefID)
    {
        if (BattleSystem.CurrentBattle.BattleEnded)
            return;

        StartCoroutine(OnRoundEndOut_Sequence());
    }
    /// <summary>
    /// Stops a second load notification from starting the sequence twice. The flag is set inside
    /// AllAssetsLoaded_Sequence before its first yield, so it is already true when StartCoroutine
    /// returns.
    /// </summary>
    protected virtual void OnAllAssetsLoaded()
    {
        if (AllAssetsLoaded_SequenceStarted)
            return;

        StartCoroutine(AllAssetsLoaded_Sequence());
    }
    /// <summary>
    /// Empty hook for subclasses; success is passed by ref so an override can change the result
    /// seen by whoever raised the event.
    /// </summary>
    protected virtual void OnAbilityActivated( BattleAbility ability, CharacterManager target, ref bool success )
    {
    }
    /// <summary>
    /// Marks animation as running; OnAbilityAnimationComplete clears it.
    /// </summary>
    protected virtual void OnAbilityComplete(BattleAbility ability, CharacterManager target, bool success)
    {
        AbilityIsAnimating = true;
    }
    /// <summary>
    /// Tap handling for the local player's turn while input is open and no ability is executing. A
    /// character that AI.Player.CanTargetCharacter accepts for the current ability becomes the
    /// target; otherwise a living character of the local team that is not already the caster
    /// becomes the caster. A tapped enemy that cannot be targeted does nothing.
    /// </summary>
    protected virtual void OnCharacterSelected(CharacterManager character)
    {
        if( character == null )
            return;
        
        if (!ReadyToReceiveActions)
            return;
        
        if (BattleManager.Instance.ActiveTeamId != Account.AccountID)
            return;

        if (ExecutingAbility)
            return;

        if(CurrentAbility != null && AI.Player.CanTargetCharacter(CurrentAbility, character))
        {
            SelectTarget(character);
            return;
        }

        if (character.TeamId != Account.AccountID)
            return;

        if (character.CachedCharacter.IsDead)
            return;

        if (CurrentCaster == character)
            return;

        SelectCaster(character);
    }
    /// <summary>
    /// Two-tap confirm: the first tap on a valid target stores it and shows a confirmation reticle;
    /// a second tap on the same target, an override passed to SelectTarget, or the 's_ac'
    /// preference being 1 confirms at once. Init_Sequence sets that preference to 1 when it is
    /// absent, so by default one tap confirms.
    /// </summary>
    protected virtual void OnTargetSelected(CharacterManager target)
    {
        if (CurrentAbility == null)
            return;

        var ai = AI.GetAIForAccount(CurrentAbility.TeamId);
        if( ai == null )
            return;
        
        if (!ai.CanTargetCharacter(CurrentAbility, target))
            return;

        if (PlayerPrefs.GetFloat("s_ac") == 1 || selectionToConfirm == target || this.OverrideNextConfirmation)
        {
            OverrideNextConfirmation = false;
            selectionToConfirm = null;
            SoundManager.ExecuteSoundEvent("BattleMenuConfirm");
            ConfirmSelections();
        }
        else
        {
            selectionToConfirm = target;
            target.ActivateConfirmationReticle(CurrentAbility);
        }
    }
    /// <summary>
    /// Queues the defeat; while ProcessingCharacterDeaths is not empty, IsWaitingOnProcessing
    /// reports busy and TurnEndOut_Sequence waits. ProcessCharacterDeath removes the entry later.
    /// After a forfeit defeats are not queued, so nothing waits on them.
    /// </summary>
    protected virtual void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
    {
        if (this.PlayerForfeited)
            return;

        this.ProcessingCharacterDeaths.Add(character);
    }
    /// <summary>
    /// Starts the death coroutine for the character, then, if the battle has started, gives each
    /// living teammate of the fallen character a Revenge effect.
    /// </summary>
    protected virtual void OnClientCharacterDefeated(CharacterManager character)
    {
        if(this.ignoreDeaths)
        {
            // Escape for Special outcomes in Battle such as PvP "AnnihilationPoints"
            return;
        }

        StartCoroutine(ProcessCharacterDeath(character));

        if (BattleSystem.CurrentBattle.BattleStarted == false)
        {
            return;
        }

        int membersAlive = 0;
        foreach (var cm in BattleManager.Instance.CharacterManagers)
        {
            if (cm.TeamId == character.TeamId &&
                cm.CachedCharacter.IsDead == false)
            {
                membersAlive++;
            }
        }

        // Each living teammate gets its own Revenge effect: 2 stacks and a potency of a quarter of
        // the fallen character's Power, so Power 80 gives potency 20.
        foreach (var cm in BattleManager.Instance.CharacterManagers)
        {
            if (cm.TeamId != character.TeamId)
            {
                continue;
            }
            if (cm.CachedCharacter.IsDead)
            {
                continue;
            }

            // Revenge
            {
                // A new Guid for each effect keeps the teammates' copies distinct. Source is
                // Guid.Empty and SourceAccount is the receiving teammate's own team.
                BattleStatusEffectModel se = new BattleStatusEffectModel();
                se.Id            = Guid.NewGuid();
                se.Stacks        = 2;
                se.Potency       = character.CachedCharacter.Power * 0.25f;
                se.Source        = Guid.Empty;
                se.SourceAbility = 0;
                se.SourceAccount = cm.TeamId;
                se.Target        = cm.BattleCharacterGuid;
                se.Type          = EffectTypes.Revenge;
                se.IsDispellable = true;
                se.IsNegative    = false;
                se.IsVisible     = true;
                se.NameId        = 5106;
                cm.ApplyEffect(se);
            }
        }
    }
    protected virtual void OnCharacterRevived(CharacterManager target)
    {
    }
    /// <summary>
    /// Turns every living character back to its StartingRotation over 0.1 seconds with LeanTween,
    /// then clears AbilityIsAnimating, which lets ActivateCinematicCamera release its camera.
    /// </summary>
    protected virtual void OnAbilityAnimationComplete(BattleAbility ability)
    {
        foreach( var cm in this.CharacterManagers )
        {
            if(!cm.CachedCharacter.IsDead)
            {
                LeanTween.rotateLocal(cm.GetWorldObject(), cm.StartingRotation, 0.1f);
            }
        }
        this.AbilityIsAnimating = false;
    }
    /// <summary>
    /// Campaign only. When a character not owned by the local account is at or below half health, a
    /// mid-battle dialogue plays if its CharacterID and the MissionID match one of the pairs
    /// listed.
    /// </summary>
    protected virtual void OnVisualImpact(BattleAbility ability, CharacterManager target)
    {
        if (BattleSystem.CurrentBattle.BattleData.BattleType != BattleTypes.Campaign)
            return;
        if (target.CachedAccount.ID == Account.account.AccountID)
            return;
        // Float division so the ratio is not truncated: 49 of 100 health gives 0.49 and continues,
        // 51 of 100 gives 0.51 and returns.
        if (((float)target.CachedCharacter.CurrentHealth / target.CachedCharacter.Health) > 0.5f)
            return;

        if (target.CachedCharacter.CharacterID == 23 && BattleSystem.CurrentBattle.BattleData.MissionID == 9)
        {
            Account.ShowDialogue(Account.Dialogues.LordBot_3_MidBattle, null);
        }
        else if (target.CachedCharacter.CharacterID == 43 && BattleSystem.CurrentBattle.BattleData.MissionID == 18)
        {
            Account.ShowDialogue(Account.Dialogues.Big_Chief_3_MidBattle, null);
        }
        else if (target.CachedCharacter.CharacterID == 32 && BattleSystem.CurrentBattle.BattleData.MissionID == 55)
        {
            Account.ShowDialogue(Account.Dialogues.Urmuk_3_MidBattle, null);
        }
        else if (target.CachedCharacter.CharacterID == 24 && BattleSystem.CurrentBattle.BattleData.MissionID == 34)
        {
            Account.ShowDialogue(Account.Dialogues.Banditron_3_MidBattle, null);
        }
        else if (target.CachedCharacter.CharacterID == 34 && BattleSystem.CurrentBattle.BattleData.MissionID == 43)
        {
            Account.ShowDialogue(Account.Dialogues.Faceless_Knight_3_MidBattle, null);
        }
        else if (target.CachedCharacter.CharacterID == 37 && BattleSystem.CurrentBattle.BattleData.MissionID == 52)
        {
            Account.ShowDialogue(Account.Dialogues.KingDragon_3_MidBattle, null);
        }
    }
    protected virtual void OnRemoteAccountDataUpdated(RemoteAccountStatusModel data)
    {
        
    }
    /// <summary>
    /// Called at the end of Init_Sequence, after managers are created and initialised and
    /// BattleSceneLoader.Init has run; subclasses add their own setup here.
    /// </summary>
    protected virtual void OnInit()
    {
    }
    /// <summary>
    /// Called by Unload after handlers are detached and boost objects destroyed, and before
    /// BattleUnloaded is raised.
    /// </summary>
    protected virtual void OnUnload()
    {

    }

    #endregion
    
    #region Selection Processing
    /// <summary>
    /// The static SelectAbility, SelectCaster and SelectTarget call these store steps before
    /// raising their events, so a subclass can change what gets stored.
    /// </summary>
    protected virtual void ProcessAbilitySelection( BattleAbility ability )
    {
        this.CurrentAbility = ability;
    }
    protected virtual void ProcessCasterSelection( CharacterManager caster )
    {
        this.CurrentCaster = caster;
    }
    protected virtual void ProcessTargetSelection( CharacterManager target )
    {
        this.CurrentTarget = target;
    }

    #endregion

    #region Sequences

    /// <summary>
    /// Waits until queued deaths are processed (unless the battle has ended), two more frames, and
    /// then until nothing else is pending. It then clears TurnStarted and either starts the round
    /// end chain or begins another turn for the same team.
    /// </summary>
    protected virtual IEnumerator TurnEndOut_Sequence()
    {
        while (this.ProcessingCharacterDeaths.Count > 0 &&
               !BattleSystem.CurrentBattle.BattleEnded)
        {
            yield return null;
        }

        yield return null;
        yield return null;

        while (IsWaitingOnProcessing())
        {
            yield return null;
        }

        // Must be cleared before BeginTurn below, which returns without doing anything while
        // TurnStarted is true.
        Instance.TurnStarted = false;
        
        // RoundEnded is set by EndRound or RequestEndRound during the turn; in that case
        // RoundEndIn is raised instead of another turn.
        if( this.RoundEnded )
        {
            BattleEvents.RoundEndIn(BattleManager.Instance.ActiveTeamId );
        }
        else if (!BattleSystem.CurrentBattle.BattleEnded)
        {
            // Allow for a mid-turn or mid-round start phase character such as WinningStreak.
            BeginTurn();
        }
    }

    /// <summary>
    /// Refills each team whose active characters are all dead. Horde teams first get random copies
    /// from HordeCharacters; when an enemy team is wiped, the local team may get buffs or heals in
    /// HordeEncounter and WorldEvent battles; dead managers are unloaded; then living bench
    /// characters are brought in while their Size fits. It ends by calling
    /// NotifyPlayerRoundCompleted if the battle has started.
    /// </summary>
    protected virtual IEnumerator OnRoundEndOut_Sequence()
    {
        foreach (var teamAccount in BattleSystem.CurrentBattle.BattleData.Players.Values)
        {
            if (teamAccount == null ||
                teamAccount.Team == null ||
                teamAccount.Team.Characters == null)
            {
                continue;
            }

            // Teams with at least one living active character need no refill and are skipped
            // below.
            bool hasLivingActives = false;
            bool hasLivingInactives = false;
            foreach (var character in teamAccount.Team.Characters)
            {
                if (character == null)
                {
                    continue;
                }

                if (character.IsActive && !character.IsDead)
                {
                    hasLivingActives = true;
                }
                else if (!character.IsActive && !character.IsDead)
                {
                    hasLivingInactives = true;
                }
            }

            if (hasLivingActives)
                continue;

            bool addedHordeCharacters = false;
            if (teamAccount.Team.HordeCharacters != null && teamAccount.Team.HordeCharacters.Count > 0)
            {
                // Adds random horde copies while the living count is below both HordeCounter and
                // MaximumActiveCharacters: counter 3, maximum 4 and 1 alive adds 2.
                // ProcessCharacterDeath lowers HordeCounter by one per death, so later refills
                // shrink as the horde is worn down.
                while (teamAccount.Team.HordeCounter > 0 &&
                      teamAccount.Team.Characters.Where(c => !c.IsDead).Count() < teamAccount.Team.HordeCounter &&
                      teamAccount.Team.Characters.Where(c => !c.IsDead).Count() < teamAccount.Team.MaximumActiveCharacters)
                {
                    // The pick uses the seeded GetRandomFloat, and each copy gets a new
                    // BattleCharacterGuid so its manager can be told apart from other copies of
                    // the same horde entry.
                    var index = Mathf.FloorToInt(Instance.GetRandomFloat() * teamAccount.Team.HordeCharacters.Count);
                    var battleCharacter = teamAccount.Team.HordeCharacters[index].Duplicate();
                    battleCharacter.BattleCharacterGuid = Guid.NewGuid();
                    teamAccount.Team.Characters.Add(battleCharacter);
                    addedHordeCharacters = true;
                }
            }

            // A team with no living bench and no horde additions has nothing to bring in and is
            // left as it is.
            if (hasLivingInactives == false && addedHordeCharacters == false)
            {
                continue;
            }

            // When an enemy team is wiped in a HordeEncounter, active alliance boosts help the
            // local team: CombatReadiness at half each character's Power, and a heal of 30% of its
            // Health, both only for living active local characters.
            if (BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.HordeEncounter &&
                teamAccount.ID != Account.AccountID)
            {
                if (Account.HasActiveAllianceBoost(BoostData.BoostTypes.AscendedCrest_CombatReadiness))
                {
                    foreach (var cm in CharacterManagers)
                    {
                        if (cm == null || cm.TeamId != Account.AccountID || cm.CachedCharacter.IsDead || !cm.CachedCharacter.IsActive)
                            continue;

                        cm.ApplyEffect(null, EffectTypes.CombatReadiness, 5098, 1, cm.CachedCharacter.Power * 0.5f, false, true, true, string.Empty);
                    }
                }
                if (Account.HasActiveAllianceBoost(BoostData.BoostTypes.AscendedCrest_EnduranceTraining))
                {
                    foreach (var cm in CharacterManagers)
                    {
                        if (cm == null || cm.TeamId != Account.AccountID || cm.CachedCharacter.IsDead || !cm.CachedCharacter.IsActive)
                            continue;

                        cm.ApplyHeal(null, cm.CachedCharacter.Health * 0.3f, QueuedTextTriggers.Immediate, true, "endurancetraining");
                    }
                }
            }
            // tier starts at 1 and adds 1 per dead enemy character, and healModifier =
            // clamp(ceil(tier / 3), 1, 10): 4 dead gives tier 5, ceil(1.67) = 2. The modifier only
            // appears in the text; the heal is a flat 30% of each living active local character's
            // Health.
            if (BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.WorldEvent && teamAccount.ID != Account.AccountID)
            {
                var tier = 1.0f;
                foreach (var character in teamAccount.Team.Characters)
                {
                    if( character.IsDead )
                        tier += 1;
                }
                var healModifier = (int)Math.Min(10, Math.Max(1, Math.Ceiling(tier / 3.0f)));
                BattleHUD.ActiveInstance.ShowAndFadeText($"{Localization.GetString(5338)} {healModifier}", 0, string.Empty, 0, 1.4f);
                foreach (var cm in CharacterManagers)
                {
                    if (cm == null || cm.TeamId != Account.AccountID || cm.CachedCharacter.IsDead || !cm.CachedCharacter.IsActive)
                        continue;

                    cm.ApplyHeal(null, cm.CachedCharacter.Health * 0.3f, QueuedTextTriggers.Immediate, true);
                }
            }

            // Dead managers of this team are set inactive and unloaded one at a time, waiting two
            // frames and any processing after each, and the list is rebuilt from the rest.
            // Managers of other teams are kept in either case.
            List<CharacterManager> notDead = new List<CharacterManager>();
            foreach (var cm in CharacterManagers)
            {
                if (cm.CachedCharacter.IsDead && cm.TeamId == teamAccount.ID)
                {
                    cm.CachedCharacter.IsActive = false;
                    cm.Unload();
                    yield return null;
                    yield return null;

                    while (IsWaitingOnProcessing())
                    {
                        yield return null;
                    }
                }
                else
                {
                    notDead.Add(cm);
                }
            }

            CharacterManagers = notDead;
            while (IsWaitingOnProcessing())
            {
                yield return null;
            }

            // Free slots = MaximumActiveCharacters minus the Size sum of living active characters;
            // candidates are living bench characters whose Size fits. With maximum 4 and one
            // living Size 2 active there are 2 slots, so a Size 3 candidate is left out. Both are
            // recomputed after each addition, because AddCharacterToTeam marks the new character
            // active.
            int slotsAvailable = teamAccount.Team.MaximumActiveCharacters - teamAccount.Team.Characters.Where(c => c != null && c.IsActive && !c.IsDead).Select(c => c.GetBaseCharacter().Size).Sum();
            List<Guid> potentials = teamAccount.Team.Characters.Where(c => c != null && !c.IsActive && !c.IsDead && !(c.GetBaseCharacter().Size > slotsAvailable)).Select(c => c.BattleCharacterGuid).ToList();
            while (potentials.Count > 0 && slotsAvailable > 0)
            {
                var newCharacter = potentials[0];
                // An empty Guid is logged but the character is still added.
                if (newCharacter == Guid.Empty)
                {
                    Debug.LogError("Attempting to load a HordeCharacter with an invalid BattleCharacterGuid.");
                }
                AddCharacterToTeam(teamAccount.ID, newCharacter);

                yield return new WaitForSeconds(1.0f);

                slotsAvailable = teamAccount.Team.MaximumActiveCharacters - teamAccount.Team.Characters.Where(c => c != null && c.IsActive && !c.IsDead).Select(c => c.GetBaseCharacter().Size).Sum();
                potentials = teamAccount.Team.Characters.Where(c => c != null && !c.IsActive && !c.IsDead && !(c.GetBaseCharacter().Size > slotsAvailable)).Select(c => c.BattleCharacterGuid).ToList();
            }
        }

        // Only sent once the battle has started, so a refill during loading sends nothing.
        if(BattleSystem.CurrentBattle.BattleStarted)
        {
            GameOperations.NotifyPlayerRoundCompleted();
        }
    }
    
    /// <summary>
    /// Groups defeats of characters on the same team that land within 500 ms of each other into one
    /// streak, then 0.5 seconds later shows a popup chosen by the streak size (1, 2, 3, or more
    /// than 3) and clears the list. The list and timestamp are shared between overlapping runs, so
    /// whichever run reaches the popup first reports the streak.
    /// </summary>
    protected virtual IEnumerator CheckForMultipleKO(CharacterManager source)
    {
        yield return new WaitForSeconds(0.1f);
        if (kills.Count > 0)
        {
            // Inside the window a defeat on the same team extends the streak and one on another
            // team empties it. Outside the window the list is emptied and this defeat is not
            // added.
            if ((DateTime.UtcNow - killTimeStamp).TotalMilliseconds <= 500)
            {
                if (source.TeamId == kills[0].TeamId)
                    kills.Add(source);
                else
                    kills.Clear();
                killTimeStamp = DateTime.UtcNow;
            }
            else
            {
                kills.Clear();
            }
        }
        else
        {
            kills.Add(source);
            killTimeStamp = DateTime.UtcNow;
        }
        
        yield return new WaitForSeconds(0.5f);
        if (!this.PlayerForfeited)
        {
            if (kills.Count == 1 && !this.PlayerForfeited)
            {
                BattleHUD.ShowPopupText(Localization.GetString(4834));
                kills.Clear();
            }
            if (kills.Count == 2)
            {
                BattleHUD.ShowPopupText(Localization.GetString(4828));
                kills.Clear();
            }
            else if (kills.Count == 3)
            {
                BattleHUD.ShowPopupText(Localization.GetString(4852));
                kills.Clear();
            }
            else if( kills.Count > 3 )
            {
                BattleHUD.ShowPopupText(Localization.GetString(4836));
                kills.Clear();
            }
        }
    }

    /// <summary>
    /// Runs once per client-side defeat. It drops a loot bag for eligible enemy defeats, lowers
    /// HordeCounter, checks for a multi-KO and waits for processing, then holds HaltProcessing
    /// while it handles a horde wipe, removes the character from the death queue, and either
    /// settles the battle end (with a possible revive offer) or adjusts the music and ends the
    /// round when the active team has nobody left.
    /// </summary>
    protected virtual IEnumerator ProcessCharacterDeath(CharacterManager src)
    {
        yield return null;

        // The Defeated flag makes the loot bag drop at most once per character, and only for
        // characters outside the local team in the battle types not excluded here.
        if (src.TeamId != Account.AccountID &&
            BattleSystem.CurrentBattle.BattleData.BattleType != BattleTypes.Duel &&
            BattleSystem.CurrentBattle.BattleData.BattleType != BattleTypes.Draft &&
            BattleSystem.CurrentBattle.BattleData.BattleType != BattleTypes.Sandbox &&
            BattleSystem.CurrentBattle.BattleData.BattleType != BattleTypes.Tutorial &&
            BattleSystem.CurrentBattle.BattleData.BattleType != BattleTypes.BossEncounter &&
            BattleSystem.CurrentBattle.BattleData.BattleType != BattleTypes.HordeEncounter &&
            BattleSystem.CurrentBattle.BattleData.BattleType != BattleTypes.SoloEncounter &&
            src.CachedCharacter.Defeated == false )
        {
            src.CachedCharacter.Defeated = true;
            BattleLootBag.Show(src);
        }

        // Lowered for every team, whether or not it has horde characters.
        src.CachedAccount.Team.HordeCounter--;

        if (BattleSystem.CurrentBattle.BattleStarted)
        {
            yield return StartCoroutine(CheckForMultipleKO(src));
        }

        yield return new WaitForSeconds(0.5f);
        // Passes true because this character may still be in ProcessingCharacterDeaths until it is
        // removed further down, and counting that list here would keep the wait going
        // indefinitely.
        while (IsWaitingOnProcessing(true))
        {
            yield return null;
        }

        if (BattleSystem.CurrentBattle.BattleEnded)
        {
            yield break;
        }

        // From here Update runs no queued events and other sequences wait, until HaltProcessing is
        // cleared after a revive or at the end of this method.
        HaltProcessing = true;
        // When an enemy HordeEncounter team's counter reaches zero, every benched character gets
        // HealthMod = -Health and each of that team's managers receives
        // ApplyRemoteHealthModification with its full Health.
        if (src.CachedAccount.ID != Account.AccountID &&
            src.CachedAccount.Team.HordeCounter <= 0 &&
            BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.HordeEncounter)
        {
            foreach (var ch in src.CachedAccount.Team.Characters)
            {
                if (ch.IsActive)
                {
                    continue;
                }
                ch.HealthMod = ch.Health * -1;
            }
            foreach (var cm in BattleManager.Instance.CharacterManagers)
            {
                if (cm.TeamId == src.CachedAccount.ID)
                {
                    cm.ApplyRemoteHealthModification(string.Empty, 0, cm.CachedCharacter.Health);
                }
            }
        }

        if (ProcessingCharacterDeaths.Contains(src))
        {
            ProcessingCharacterDeaths.Remove(src);
        }

        // A non-zero WinnerId means a side has won; otherwise the else branch handles a death in a
        // battle that is still going.
        if (BattleSystem.CurrentBattle.BattleData.WinnerId != 0)
        {
            // End of the battle.
            reviveCharacters = false;
            reviveCharacterRequestPending = false;
            // Offered at most once per round, and only when the local player lost without
            // forfeiting in a Campaign, WorldEvent, BossEncounter or HordeEncounter battle.
            if (this.PlayerForfeited == false &&
                this.hasMadeReviveOfferThisRound == false &&
                BattleSystem.CurrentBattle.BattleData.WinnerId != Account.AccountID &&
                (BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.Campaign ||
                 BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.WorldEvent ||
                 BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.BossEncounter ||
                 BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.HordeEncounter))
            {
                hasMadeReviveOfferThisRound = true;
                reviveCharacterRequestPending = true;
                var battleAccountModel = BattleSystem.CurrentBattle.BattleData.GetPlayerAccount();
                int teamSum = BattleTeamModelExtensions.GetTeamSum(battleAccountModel.Team);

                float reviveCost = CharacterData.GetReviveCost(teamSum);

                // Price = min(100, max(25, round(reviveCost / 5) * 5) * (RevivesThisBattle + 1)).
                // Convert.ToInt32 rounds half to even, so 37 / 5 = 7.4 gives 35: the first revive
                // costs 35, the second 70, the third is capped at 100.
                int reviveAndContinueGems = System.Math.Min(100, (System.Math.Max(25, System.Convert.ToInt32(reviveCost / 5) * 5) * (battleAccountModel.RevivesThisBattle + 1)));
                // The sale adjustment is applied after the cap, so the final price may fall
                // outside the 25 to 100 range.
                reviveAndContinueGems = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.REVIVE_AND_CONTINUE, reviveAndContinueGems);

                ModalReviveAndContinue.Show(reviveAndContinueGems, ReviveAndContinueAcceptedHandler, ReviveAndContinueCanceledHandler);
            }
            // Waits for one of the two modal handlers. When no offer was made the flag was cleared
            // above, so there is no wait.
            while (reviveCharacterRequestPending)
            {
                yield return null;
            }

            // Revives each local character for which ApplyRevive returns true, spawning a revive
            // prefab that is destroyed after 4 seconds plus an FX at b_Origin. If another team has
            // the turn, ForceEndRound is called on AI.GetAIForAccount for that team.
            if (reviveCharacters)
            {
                // Revive all my team's characters.
                foreach (var character in this.CharacterManagers)
                {
                    if (character == null)
                        continue;
                    if (character.TeamId != Account.AccountID)
                        continue;

                    if (character.ApplyRevive(null, character.CachedCharacter.Health, 1.33f, true))
                    {
                        var pos = character.GetWorldObject().transform;
                        var reviveObj = (GameObject)Resources.Load("Cinematic/Prefabs/BattleBoosts/BattleBoost_Revive", typeof(GameObject));
                        var bb = Instantiate<GameObject>(reviveObj, pos.position, pos.rotation);
                        Destroy(bb, 4);

                        BattleManager.LoadFX("ReviveAndContinue", character.GetWorldObject(), "b_Origin", String.Empty);
                    }
                }

                Debug.LogFormat("Team revived Account [{0}] Active [{1}].", Account.AccountID, ActiveTeamId);
                if (Account.AccountID != ActiveTeamId)
                {
                    Debug.LogFormat("Ending round after revive and continue was accepted.");
                    AI.GetAIForAccount(ActiveTeamId).ForceEndRound();
                }
                HaltProcessing = false;

                while (IsWaitingOnProcessing())
                {
                    yield return null;
                }
            }
            else
            {
                // No revive: the music stops, a win or loss sound plays outside Tutorial, the
                // profile item is written, and BattleEndIn is raised one frame later unless the
                // battle has already ended.
                SoundManager.ExecuteSoundEvent("BattleMusicStop");
                if (BattleSystem.CurrentBattle.BattleData.BattleType != BattleTypes.Tutorial)
                {
                    SoundManager.ExecuteSoundEvent(BattleSystem.CurrentBattle.BattleData.WinnerId == Account.AccountID ? "PlayerWon" : "PlayerLost");
                }

                Account.AddOrUpdateProfileItem("firstBattle", "true");

                yield return null;
                if( !BattleSystem.CurrentBattle.BattleEnded )
                {
                    BattleEvents.BattleEndIn();
                }
            }
            
        }
        else
        {
            // Counts living characters of the fallen character's team, benched ones included.
            int memberSurvived = 0;
            foreach (var account in BattleSystem.CurrentBattle.BattleData.Players.Values)
            {
                if (src.TeamId != account.ID)
                {
                    continue;
                }
                foreach (var character in account.Team.Characters)
                {
                    if (!character.IsDead)
                    {
                        memberSurvived++;
                    }
                }
            }
            // Outside horde and boss battles the music changes once two members remain, and again
            // once one remains.
            if (BattleSystem.CurrentBattle.BattleData.BattleType != BattleTypes.HordeEncounter &&
                BattleSystem.CurrentBattle.BattleData.BattleType != BattleTypes.BossEncounter)
            {
                if (memberSurvived == 2)
                {
                    SoundManager.ExecuteSoundEvent("BattleMusicStop");
                    SoundManager.ExecuteSoundEvent("BattleMusic02Started");
                }
                else if (memberSurvived == 1)
                {
                    SoundManager.ExecuteSoundEvent("BattleMusicStop");
                    SoundManager.ExecuteSoundEvent("BattleMusic03Started");
                }
            }

            // When the team taking the turn has nobody alive its turn cannot go on, so the round
            // is ended here.
            if (src.TeamId == BattleManager.Instance.ActiveTeamId && memberSurvived == 0)
            {
                EndRound();
            }
        }

        HaltProcessing = false;
    }

    /// <summary>
    /// Releases the wait in ProcessCharacterDeath with a revive and raises RevivesThisBattle, which
    /// doubles or triples the next offer's price.
    /// </summary>
    private void ReviveAndContinueAcceptedHandler()
    {
        reviveCharacters = true;
        reviveCharacterRequestPending = false;
        BattleSystem.CurrentBattle.BattleData.GetPlayerAccount().RevivesThisBattle++;
    }

    /// <summary>
    /// Releases the wait in ProcessCharacterDeath with no revive, so it goes on to end the battle.
    /// </summary>
    private void ReviveAndContinueCanceledHandler()
    {
        reviveCharacters = false;
        reviveCharacterRequestPending = false;
    }

    /// <summary>
    /// Marks the battle ended only after processing settles, then pops loot bags, clears reticles
    /// and removes effects from every character except LureSlowed. The winner's characters that are
    /// alive or still carry LureSlowed play Victory outside Tutorial. It then waits for loot bags
    /// to close before raising BattleEndOut.
    /// </summary>
    protected virtual IEnumerator BattleEndIn_Sequence()
    {
        // Check if the previous sequence started the sequence already.
        if (BattleSystem.CurrentBattle.BattleEnded)
            yield break;

        yield return null;
        while (IsWaitingOnProcessing())
        {
            yield return null;
        }

        BattleSystem.CurrentBattle.BattleEnded = true;
        BattleLootBag.PopAllLootBags();
        CharacterManager.ClearAllReticles();

        int WinnerID = BattleSystem.CurrentBattle.BattleData.WinnerId;
        foreach( var cm in CharacterManagers )
        {
            // Effects are removed one character at a time, with a wait after each, so processing
            // that a removal starts completes before the next character.
            cm.RemoveAllEffectsExceptType(EffectTypes.LureSlowed);

            while(IsWaitingOnProcessing()) { yield return null; }
            yield return null;

            if (cm.CachedAccount.ID != WinnerID)
                continue;
            if(cm.CachedCharacter.IsDead && !cm.CachedCharacter.HasStatusEffect(EffectTypes.LureSlowed)) // Adding the hasStatusEffect check since dead Narshes will be alive but still has their alive state.
                continue;
            GameObject wo = cm.GetWorldObject();
            if( wo == null ) continue;
            AnimController ac = wo.GetComponentInChildren<AnimController>();
            if( ac == null ) {
                Debug.LogWarning("Couldn't find an AnimController when playing Victory animation");
                continue;
            }

            if (BattleSystem.CurrentBattle.BattleData.BattleType != BattleTypes.Tutorial)
            {
                ac.ForcePlayAnimation("Victory");
            }
        }

        // At most ten half-second checks, so the wait for open loot bags lasts about 5 seconds at
        // most.
        int timeout = 0;
        while (BattleLootBag.ActiveLootBags.Count > 0 && timeout < 10)
        {
            ++timeout;
            yield return new WaitForSeconds(0.5f);
        }

        yield return null;
        while (IsWaitingOnProcessing())
        {
            yield return null;
        }

        BattleEvents.BattleEndOut();
    }

    #endregion

    #region Init
    /// <summary>
    /// Creates a new GameObject named after the battle type under ManagerInit, adds the manager
    /// component chosen for that type and starts Init_Sequence on it. An existing Instance is
    /// destroyed first.
    /// </summary>
    public static void Init()
    {
        if (Instance != null)
        {
            Destroy(Instance);
        }

        var manager = new GameObject(string.Format("BattleManager_{0}", BattleSystem.CurrentBattle.BattleData.BattleType));
        ManagerInit.AddChild(manager.transform);
        Instance = AddBattleTypeComponent(manager, BattleSystem.CurrentBattle.BattleData.BattleType);
        Instance.StartCoroutine(Instance.Init_Sequence());
    }

    /// <summary>
    /// A type with no case logs an error and returns null.
    /// </summary>
    static BattleManager AddBattleTypeComponent(GameObject target, BattleTypes type)
    {
        switch (type)
        {
            case BattleTypes.Arena:
                return target.AddComponent<BattleManager_Arena>();

            case BattleTypes.BossEncounter:
                return target.AddComponent<BattleManager_BossEncounter>();

            case BattleTypes.Campaign:
                return target.AddComponent<BattleManager_Campaign>();

            case BattleTypes.Custom:
                return target.AddComponent<BattleManager_Custom>();

            case BattleTypes.Draft:
                return target.AddComponent<BattleManager_Draft>();
                
            case BattleTypes.Duel:
                return target.AddComponent<BattleManager_Duel>();

            case BattleTypes.HordeEncounter:
                return target.AddComponent<BattleManager_HordeEncounter>();

            case BattleTypes.Playground:
                return target.AddComponent<BattleManager>();

            case BattleTypes.Sandbox:
                return target.AddComponent<BattleManager_Sandbox>();
                
            case BattleTypes.SoloEncounter:
                return target.AddComponent<BattleManager_SoloEncounter>();

            case BattleTypes.Tutorial:
                return target.AddComponent<BattleManager_Tutorial>();

            case BattleTypes.WorldEvent:
                return target.AddComponent<BattleManager_WorldEvent>();

            default:
                Debug.LogError(string.Format("Unable to locate Component for BattleType [{0}]", type));
                return null;
        }
    }

    /// <summary>
    /// Detaches every handler that Init_Sequence attached (OnRoundEndOut_BM has none, since it is
    /// called directly), unloads the CharacterManagers, destroys boost objects and the end sounds,
    /// runs OnUnload and raises BattleUnloaded. The scene, bundle cache, timescale and death
    /// slow-motion flag are reset even when there is no Instance, and the manager's GameObject is
    /// destroyed last.
    /// </summary>
    public static void Unload()
    {
        if (Instance != null)
        {
            BattleEvents.OnBattleStartIn -= Instance.OnBattleStartIn;
            BattleEvents.OnBattleStartOut -= Instance.OnBattleStartOut;
            BattleEvents.OnBattleEndIn -= Instance.OnBattleEndIn;
            BattleEvents.OnBattleEndOut -= Instance.OnBattleEndOut;
            BattleEvents.OnTurnStartOut -= Instance.OnTurnStartOut;
            BattleEvents.OnTurnEndIn -= Instance.OnTurnEndIn;
            BattleEvents.OnTurnEndOut -= Instance.OnTurnEndOut;
            BattleEvents.OnRoundStartIn -= Instance.OnRoundStartIn;
            BattleEvents.OnRoundEndIn -= Instance.OnRoundEndIn;

            BattleEvents.OnAllAssetsLoaded -= Instance.OnAllAssetsLoaded;
            BattleEvents.OnAbilityActivated -= Instance.OnAbilityActivated;
            BattleEvents.OnAbilityComplete -= Instance.OnAbilityComplete;
            BattleEvents.OnCharacterSelected -= Instance.OnCharacterSelected;
            BattleEvents.OnTargetSelected -= Instance.OnTargetSelected;
            BattleEvents.OnCharacterDefeated -= Instance.OnCharacterDefeated;
            BattleEvents.OnClientCharacterDefeated -= Instance.OnClientCharacterDefeated;
            BattleEvents.OnCharacterRevived -= Instance.OnCharacterRevived;
            BattleEvents.OnAbilityAnimationComplete -= Instance.OnAbilityAnimationComplete;
            BattleEvents.OnPlayerDisconnected -= Instance.OnPlayerDisconnected;
            BattleEvents.OnPlayerReconnected -= Instance.OnPlayerReconnected;
            BattleEvents.OnVisualImpact -= Instance.OnVisualImpact;
            BattleEvents.OnRemotePlayerDataUpdated -= Instance.OnRemoteAccountDataUpdated;

            // CharacterManagers are components on this same GameObject (added by Init_Sequence and
            // AddCharacterToTeam), so GetComponents finds them here.
            foreach(var bam in Instance.GetComponents<CharacterManager>())
            {
                if( bam != null )
                {
                    bam.Unload();
                }
            }

            if( Instance.BattleBoostObjects != null )
            {
                foreach( var go in Instance.BattleBoostObjects )
                {
                    Destroy(go);
                }
            }

            if( Instance.BattleEndSounds )
            {
                Destroy( Instance.BattleEndSounds );
            }

            Instance.OnUnload();
            BattleEvents.BattleUnloaded();
        }

        BattleSceneLoader.Unload();
        AssetManager.ClearBundleCache();

        TimeManager.SetTimescale(1.0f);
        CharacterManager.DeathTimeSlowed = false;

        if( Instance != null )
        {
            Destroy(Instance.gameObject);
        }
    }

    #endregion
    
    #region Object Methods

    /// <summary>
    /// Ignored without an Instance or a battle, or after the battle has ended. PlayerForfeited is
    /// set first so the deaths that follow are not queued and no revive offer or KO popup appears;
    /// each living character of the account then takes damage equal to its current health.
    /// </summary>
    public static void Forfeit(int accountId)
    {
        if (Instance == null)
        {
            return;
        }

        if (BattleSystem.CurrentBattle == null)
        {
            return;
        }

        if (BattleSystem.CurrentBattle.BattleEnded)
        {
            return;
        }

        Debug.Log(string.Format("Forfeit received for account [{0}]", accountId));

        Instance.PlayerForfeited = true;
        BattleEvents.Forfeit();

        foreach( var cm in BattleManager.Instance.CharacterManagers )
        {
            if( cm.CachedAccount.ID == accountId )
            {
                if( !cm.CachedCharacter.IsDead )
                    cm.ApplyDamage(null, cm.CachedCharacter.CurrentHealth, QueuedTextTriggers.Immediate, true);
            }
        }

        BattleHUD.ShowPopupText(Localization.GetString(4794), Vector3.zero, 3f);
    }

    /// <summary>
    /// Called from ExecuteBattleEvent with the round number carried in the event's ActionId.
    /// </summary>
    public static void BeginRound(int accountRefId, int roundNumber)
    {
        if (BattleManager.Instance == null)
            return;

        Instance.StartCoroutine(Instance.BeginRound_Sequence(accountRefId, roundNumber));
    }

    /// <summary>
    /// TurnStarted makes this a no-op until TurnEndOut_Sequence clears it, so a second call within
    /// the same turn does not start a second sequence.
    /// </summary>
    public static void BeginTurn()
    {
        if (BattleManager.Instance == null)
            return;

        if( Instance.TurnStarted )
            return;

        Instance.TurnStarted = true;
        Instance.TurnEnded = false;
        Instance.StartCoroutine(Instance.BeginTurn_Sequence());
    }

    /// <summary>
    /// Runs once per started turn: TurnEnded blocks repeats until BeginTurn resets it, and input
    /// closes at once.
    /// </summary>
    public static void EndTurn()
    {
        if (BattleManager.Instance == null)
            return;

        if (!Instance.TurnStarted || Instance.TurnEnded)
            return;
        
        Instance.TurnEnded = true;
        Instance.ReadyToReceiveActions = false;
        Instance.StartCoroutine(Instance.TurnEndIn_Sequence());
    }

    /// <summary>
    /// Marks the round ended and ends the turn, so TurnEndOut_Sequence raises RoundEndIn instead of
    /// beginning another turn. With no turn in progress EndTurn returns and only the flag is set;
    /// BeginTurn_Sequence clears it when the next turn starts.
    /// </summary>
    public static void EndRound()
    {
        if (BattleManager.Instance == null)
            return;

        Instance.RoundEnded = true;
        EndTurn();
    }

    /// <summary>
    /// Already ended rounds are ignored. For the local player RoundEnded is set, input closes and
    /// the request goes out through GameOperations, and the local EndRound call comes from an
    /// EndRound battle event handled in ExecuteBattleEvent. A bot team's round ends here at once.
    /// </summary>
    public static void RequestEndRound()
    {
        if (BattleManager.Instance == null)
            return;

        if (Instance.RoundEnded)
            return;

        // Only end rounds if you are the current team and are an active player, or if you are a bot for the team
        if (Instance.ActiveTeamId == Account.AccountID)
        {
            Instance.RoundEnded = true;
            Instance.ReadyToReceiveActions = false;
            GameOperations.RequestEndRound();
        }
        else if (Instance.ActiveTeam.IsBot)
        {
            BattleManager.EndRound();
        }
    }

    /// <summary>
    /// Enabling marks the account as a bot and, if it owns the current turn and no ability is
    /// executing, calls PerformLogic on AI.GetAIForAccount when its Options list is not empty, so
    /// the turn does not stall. Disabling only clears the flag.
    /// </summary>
    public static void SetBotModeForAccount(int accountId, bool enabled)
    {
        if (BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleData == null)
        {
            return;
        }

        var account = BattleSystem.CurrentBattle.BattleData.GetAccountModel(accountId);
        if (account == null)
        {
            return;
        }

        if (enabled)
        {
            account.IsBot = true;

            if (BattleManager.Instance == null || BattleManager.Instance.ExecutingAbility)
            {
                return;
            }

            if (BattleSystem.CurrentBattle.BattleData.ActiveTeamId == accountId)
            {
                var ai = AI.GetAIForAccount(accountId);
                if (ai != null &&
                    ai.Options != null && ai.Options.Count > 0)
                {
                    ai.PerformLogic();
                }
            }
        }
        else
        {
            account.IsBot = false;
        }
    }

    /// <summary>
    /// Choosing the ability already selected does nothing and raises no event. Any target waiting
    /// for a second tap is dropped, since it was chosen for the previous ability.
    /// </summary>
    public static void SelectAbility( BattleAbility ability )
    {
        if (BattleManager.Instance == null)
            return;

        if (BattleManager.Instance.CurrentAbility == ability)
            return;

        Instance.selectionToConfirm = null;
        BattleManager.Instance.ProcessAbilitySelection(ability);
        BattleEvents.AbilitySelected(BattleManager.Instance.CurrentAbility);
    }
    /// <summary>
    /// Stores and announces the caster, then for a non-null caster clears the ability and, if the
    /// caster is alive and has active abilities, asks GetAbilityIdForCaster for an ability id
    /// (passing whether this is a Tutorial) and selects it. An id of 0, or one the caster does not
    /// have, leaves no ability selected.
    /// </summary>
    public static void SelectCaster( CharacterManager caster )
    {
        if (BattleManager.Instance == null)
            return;

        if (BattleManager.Instance.CurrentCaster == caster)
            return;

        BattleManager.Instance.ProcessCasterSelection(caster);
        BattleEvents.CasterSelected(BattleManager.Instance.CurrentCaster);

        // Get the MAIN ability to use based on the AI.
        if (BattleManager.Instance.CurrentCaster == null)
            return;

        SelectAbility(null);

        if (BattleManager.Instance.CurrentCaster.CachedCharacter.IsDead)
        {
            return;
        }

        if (BattleManager.Instance.CurrentCaster.ActiveAbilities == null || BattleManager.Instance.CurrentCaster.ActiveAbilities.Count == 0)
            return;

        var ai = AI.GetAIForAccount(BattleManager.Instance.CurrentCaster.TeamId);
        if( ai == null )
            return;
        
        var abilityId = ai.GetAbilityIdForCaster(BattleManager.Instance.CurrentCaster, BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.Tutorial);
        if( abilityId == 0 )
            return;

        var ability = GetBattleAbility(BattleManager.Instance.CurrentCaster, abilityId);
        if (ability == null)
            return;

        Instance.selectionToConfirm = null;
        SelectAbility(ability);
    }
    /// <summary>
    /// Raises TargetSelected even when the target is unchanged; that repeat is how a second tap
    /// reaches OnTargetSelected and confirms.
    /// </summary>
    public static void SelectTarget( CharacterManager target, bool overrideConfirmation = false )
    {
        if (BattleManager.Instance == null)
            return;

        Instance.OverrideNextConfirmation = overrideConfirmation;
        BattleManager.Instance.ProcessTargetSelection(target);
        BattleEvents.TargetSelected(BattleManager.Instance.CurrentTarget);
    }

    /// <summary>
    /// Checks the ability, its usability, the target and that the caster owns the ability, clearing
    /// the whole selection on any failure. It then resolves random targeting, raises
    /// AbilityConfirmed, builds a BattleEvent and queues it. The ability itself runs later, when
    /// Update takes the event off the queue.
    /// </summary>
    public static void ConfirmSelections()
    {
        if (Instance == null)
            return;

        if (Instance.ExecutingAbility)
            return;

        if (Instance.CurrentAbility == null)
        {
            Debug.LogWarning("BattleManager.ConfirmSelections Error: Unable to confirm null ability selection.");
            DeselectAll();
            return;
        }

        AI ai = AI.GetAIForAccount(Instance.CurrentAbility.TeamId);
        if( ai == null )
            return;
        
        if (!ai.CanUseAbility(Instance.CurrentAbility))
        {
            Debug.LogWarning("BattleManager.ConfirmSelections Error: Current Ability is not usable.");
            DeselectAll();
            return;
        }

        if( Instance.CurrentTarget != null )
        {
            if(!ai.CanTargetCharacter(Instance.CurrentAbility, Instance.CurrentTarget))
            {
                Debug.LogWarning("BattleManager.ConfirmSelections Error: Current Ability cannot target the targeted character.");
                DeselectAll();
                return;
            }
        }

        // Battle boosts belong to the account rather than a character, so the caster check applies
        // only to ordinary abilities.
        if (!Instance.CurrentAbility.IsBattleBoost && Instance.CurrentCaster != null)
        {
            if (!Instance.CurrentCaster.HasAbility(Instance.CurrentAbility.AbilityData.ID))
            {
                Debug.LogWarning("BattleManager.ConfirmSelections Error: The current caster does not have the selected ability.");
                DeselectAll();
                return;
            }
        }

        // If several effects use random targeting, the last one in the list decides. A single
        // seeded draw picks among its candidates: 3 candidates and a draw of 0.5 give floor(1.5) =
        // index 1.
        BattleAbilityEffect randomTarget = null;
        foreach(var ae in Instance.CurrentAbility.BattleAbilityEffects)
        {
            if(ae.TargetingMethod == TargetingMethods.RandomExcludeCaster ||
               ae.TargetingMethod == TargetingMethods.RandomIncludeCaster ||
               ae.TargetingMethod == TargetingMethods.RandomFriendlyExcludeCaster ||
               ae.TargetingMethod == TargetingMethods.RandomFriendlyIncludeCaster)
            {
                randomTarget = ae;
            }
        }

        if( randomTarget != null )
        {
            var results = Instance.CurrentAbility.GetTargets(randomTarget, null, false);
            if( results != null && results.Count > 0 )
            {
                var index = Mathf.FloorToInt(Instance.GetRandomFloat() * results.Count);
                Instance.CurrentTarget = results[index];
            }
        }

        BattleEvents.AbilityConfirmed(Instance.CurrentAbility);
        
        // Boosts carry the account's BattleBoostID as ActionId and abilities carry the ability id.
        // A missing caster or target becomes Guid.Empty, which GetCharacterManager turns back into
        // null when the event runs.
        BattleEvent battleEvent = new BattleEvent();
        if (Instance.CurrentAbility.IsBattleBoost)
        {
            battleEvent.ActionId = Instance.CurrentAbility.CachedAccount.BattleBoostID;
            battleEvent.EventType = BattleEventTypes.BattleBoost;
        }
        else
        {
            battleEvent.ActionId = Instance.CurrentAbility.AbilityData.ID;
            battleEvent.EventType = BattleEventTypes.Ability;
        }

        battleEvent.SourceAccount = Instance.CurrentAbility.TeamId;
        battleEvent.SourceCharacter = (Instance.CurrentCaster == null ? Guid.Empty : Instance.CurrentCaster.BattleCharacterGuid);
        battleEvent.TargetCharacter = Instance.CurrentTarget == null ? Guid.Empty : Instance.CurrentTarget.BattleCharacterGuid;

        EnqueueBattleEvent(battleEvent);

        // The local account's own move goes to the server too, which hands it to the other
        // clients in the battle.
        if (battleEvent.SourceAccount == Account.AccountID)
        {
            if (battleEvent.EventType == BattleEventTypes.BattleBoost)
                GameOperations.RequestActivateBattleBoost(battleEvent.SourceCharacter, battleEvent.TargetCharacter, battleEvent.ActionId);
            else
                GameOperations.RequestActivateAbility(battleEvent.SourceCharacter, battleEvent.TargetCharacter, battleEvent.ActionId);
        }
    }

    /// <summary>
    /// Logs and drops the event when there is no Instance, no queue or no event, so callers do not
    /// need their own null checks.
    /// </summary>
    public static void EnqueueBattleEvent(BattleEvent battleEvent)
    {
        if (BattleManager.Instance == null)
        {
            Debug.LogWarning("Attempting to enqueue a battle event with null Battle Manager Instance.");
            return;
        }

        if (BattleManager.Instance.BattleEventQueue == null)
        {
            Debug.LogWarning("Attempting to enqueue a battle event with null BattleEventQueue.");
            return;
        }

        if (battleEvent == null)
        {
            Debug.LogWarning("Attempting to enqueue a null battle event.");
            return;
        }

        BattleManager.Instance.BattleEventQueue.Enqueue(battleEvent);
    }

    /// <summary>
    /// Static entry point; the protected virtual deselecteAll lets a subclass change what
    /// deselecting clears.
    /// </summary>
    public static void DeselectAll()
    {
        if (BattleManager.Instance != null)
            BattleManager.Instance.deselecteAll();
    }
    protected virtual void deselecteAll()
    {
        SelectAbility(null);
        SelectCaster(null);
    }

    /// <summary>
    /// Disables every active BoxCollider that FindObjectsOfType returns, not only those on
    /// characters.
    /// </summary>
    public static void DisableButtons()
    {
        if (Instance == null)
            return;

        BoxCollider[] characterColliders = (BoxCollider[])FindObjectsOfType(typeof(BoxCollider));
        
        foreach (BoxCollider col in characterColliders)
        {
            col.enabled = false;
        }
    }
    
    /// <summary>
    /// Plays queued cinematics in order while nothing is animating. Once the queue is empty and an
    /// ability is still executing, the turn ends.
    /// </summary>
    public static void BeginNextAbilityCinematic()
    {
        if (Instance == null)
            return;

        if (Instance.AbilityAnimating != null)
        {
            return;
        }

        if (Instance.QueuedAbilities.Count > 0)
        {
            CinematicAbility queuedAbility = Instance.QueuedAbilities.Dequeue();
            queuedAbility.Activate();
        }
        else
        {
            if (Instance.ExecutingAbility)
            {
                BattleManager.EndTurn();
            }
        }
    }

    /// <summary>
    /// The public overloads differ only in whether positionalOverride is applied, whether the
    /// effect is named by a path under Cinematic/Prefabs or given as a loaded GameObject, and
    /// whether it is parented to the bone.
    /// </summary>
    public static GameObject LoadFX(string fileName, GameObject targetObj, string boneName, string animToPlay = "")
    {
        return LoadFX(fileName, targetObj, boneName, false, Vector3.zero, animToPlay);
    }

    public static GameObject LoadFX(string fileName, GameObject targetObj, string boneName, Vector3 positionalOverride, string animToPlay = "")
    {
        return LoadFX(fileName, targetObj, boneName, true, positionalOverride, animToPlay);
    }
    
    public static GameObject LoadFX(GameObject resource, GameObject targetObj, Transform targetBone, string animToPlay = "", bool parented = true)
    {
        return LoadFX(resource, targetObj, targetBone, false, Vector3.zero, animToPlay, parented);
    }

    public static GameObject LoadFX(GameObject resource, GameObject targetObj, Transform targetBone, Vector3 positionalOverride, string animToPlay = "")
    {
        return LoadFX(resource, targetObj, targetBone, true, positionalOverride, animToPlay, true);
    }

    /// <summary>
    /// The bone search keeps the last descendant whose name matches and falls back to the target's
    /// own transform; an empty boneName skips the search.
    /// </summary>
    public static GameObject LoadFX(GameObject resource, GameObject targetObj, string boneName, string animToPlay = "")
    {
        Transform targetTransform = null;
        if (targetObj != null)
        {
            targetTransform = targetObj.transform;
            if (boneName != string.Empty)
            {
                Transform[] targetBones = targetObj.GetComponentsInChildren<Transform>();
                foreach (Transform bone in targetBones)
                {
                    if (bone.name == boneName)
                        targetTransform = bone;
                }
            }
        }

        return LoadFX(resource, targetObj, targetTransform, false, Vector3.zero, animToPlay);
    }

    private static GameObject LoadFX(string fileName, GameObject targetObj, string boneName, bool overridePosition, Vector3 positionalOverride, string animToPlay)
    {
        // Loaded from Cinematic/Prefabs under a Resources folder. A missing prefab gives null, and
        // the core overload returns null for it after still firing the animation trigger.
        var loadedEffect = (GameObject)Resources.Load("Cinematic/Prefabs/" + fileName, typeof(GameObject));

        Transform targetTransform = null;
        if (targetObj != null)
        {
            targetTransform = targetObj.transform;
            if (boneName != string.Empty)
            {
                Transform[] targetBones = targetObj.GetComponentsInChildren<Transform>();
                foreach (Transform bone in targetBones)
                {
                    if (bone.name == boneName)
                        targetTransform = bone;
                }
            }
        }
        return LoadFX(loadedEffect, targetObj, targetTransform, overridePosition, positionalOverride, animToPlay);
    }

    /// <summary>
    /// The trigger fires only when the target's Animator speed is above 0.01, so a frozen animator
    /// is left alone. The clone stays inactive while it is placed and is activated at the end.
    /// Parented clones take the prefab's rotation and local position under the bone; other clones
    /// go under the scene's Effects group at the bone's world position, and an override position
    /// replaces either with a world position.
    /// </summary>
    private static GameObject LoadFX(GameObject resource, GameObject targetObj, Transform targetBone, bool overridePosition, Vector3 positionalOverride, string animToPlay, bool parent = true)
    {
        if (targetObj != null && animToPlay != string.Empty)
        {
            var targetAnim = targetObj.GetComponentInChildren<Animator>();
            if (targetAnim != null)
            {
                if (targetAnim.speed > 0.01F)
                {
                    targetAnim.SetTrigger(animToPlay);
                }
            }
        }
        
        if (resource == null)
            return null;
        var loadedFX = GameObject.Instantiate(resource);
        loadedFX.SetActive(false);
        if (loadedFX == null)
            return null;

        Transform loadedTransform = loadedFX.transform;

        if (targetBone != null && parent)
        {
            loadedTransform.SetParent(targetBone);
            loadedTransform.localRotation = resource.transform.rotation;
            loadedTransform.localPosition = resource.transform.localPosition;
        }
        else
        {
            BattleSceneLoader.AddChild(loadedTransform, BattleSceneLoader.BattleObjectTypes.Effects);
        }

        loadedTransform.localRotation = resource.transform.rotation;

        if (overridePosition)
        {
            loadedTransform.position = positionalOverride;
        }
        else if(parent)
        {
            loadedTransform.localPosition = resource.transform.localPosition;
        }
        else if (targetBone != null)
        {
            loadedTransform.position = targetBone.position;
        }

        loadedFX.SetActive(true);

        return loadedFX;
    }

    /// <summary>
    /// With parent true the clone goes under targetBone keeping the prefab's own position and
    /// rotation as local values, and offset is not used. Otherwise it goes under the Effects group
    /// at the bone's world position plus offset, or at offset alone when there is no bone.
    /// </summary>
    public static GameObject LoadFXNew(GameObject resource, Transform targetBone, Vector3 offset, bool parent = true)
    {
        if (resource == null)
            return null;

        Vector3 targetPosition = Vector3.zero;
        if (targetBone != null)
        {
            targetPosition = targetBone.position;
        }

        GameObject loadedFX = GameObject.Instantiate<GameObject>(resource, resource.transform.position, resource.transform.rotation);
        loadedFX.SetActive(false);
        if (loadedFX == null)
            return null;

        Transform loadedTransform = loadedFX.transform;
        if( parent )
        {
            loadedTransform.SetParent(targetBone, false);
        }
        else
        {
            BattleSceneLoader.AddChild( loadedTransform, BattleSceneLoader.BattleObjectTypes.Effects );
            loadedTransform.position = targetPosition + offset;
        }

        loadedFX.SetActive(true);

        return loadedFX;
    }

    #endregion

    #region Character/BattleBoost Loading
    /// <summary>
    /// The manager is listed and initialised before its model loads, then given a seat, and the
    /// team is re-placed; only then are the events raised, so listeners see a character already in
    /// position. Marking it active makes the slot counts in OnRoundEndOut_Sequence include it.
    /// </summary>
    public CharacterManager AddCharacterToTeam( int teamId, Guid battleCharacterGuid )
    {
        var mgr = gameObject.AddComponent<CharacterManager>();
        mgr.TeamId = teamId;
        mgr.BattleCharacterGuid = battleCharacterGuid;
        mgr.CachedCharacter.IsActive = true;

        CharacterManagers.Add(mgr);
        mgr.Init();
        LoadCharacter(mgr);
        InsertCharacterIntoTeamIndex(teamId, mgr);
        PlaceCharacters(teamId);

        BattleEvents.CharacterAddedToTeam(mgr);
        BattleEvents.CharacterHealthModified(mgr);
        BattleEvents.HordeCharacterLoaded(mgr);

        return mgr;
    }

    /// <summary>
    /// Builds a character's model from three prefabs under Asset Bundles/Characters: base,
    /// evolution and skin. The skin instance becomes the root with base and evolution parented
    /// under it, the old world object is hidden and destroyed after a random 1 to 2.5 seconds, and
    /// the components found on the new root are initialised against the manager before
    /// CharacterLoaded is raised.
    /// </summary>
    public static void LoadCharacter(CharacterManager source, bool ignoreIntro = false)
    {
        if (source == null)
            return;

        BattleCharacterModel sourceCharacter = source.CachedCharacter;
        if (sourceCharacter == null)
            return;

        // Adds a 0.3 second processing delay, which holds the event queue and any sequence waiting
        // on processing while the model comes in.
        DelayProcessing(0.3f);

        // Evolution asset id from metadata, defaulting to 1 when the character or the evolution is
        // not found.
        var assignmentEvo = 1;
        if (GameMetadata.Characters.ContainsKey(sourceCharacter.CharacterID))
        {
            var character = GameMetadata.Characters[sourceCharacter.CharacterID];
            if (character != null)
            {
                var evo = character.GetEvolution(sourceCharacter.Evolution);
                if (evo != null)
                {
                    assignmentEvo = evo.AssetId;
                }
            }
        }

        GameObject loadedCharacter = null;
        GameObject LoadedCharacter_Base = null;
        GameObject LoadedCharacter_Evo = null;

        // The asset bundle id fills both placeholders: an id of 12 gives .../C12/prefabs/base/c12.
        string skinResourcePath = string.Format("Asset Bundles/Characters/C{0}/prefabs/base/c{0}", sourceCharacter.GetAssetBundleID());
        GameObject skinResource = (GameObject)Resources.Load(skinResourcePath);

        if (skinResource == null)
        {
            Debug.LogWarning(string.Format( "Unable to load character base prefab at path [{0}].", skinResourcePath));
        }

        if (skinResource != null)
        {
            LoadedCharacter_Base = GameObject.Instantiate<GameObject>(skinResource);
        }
        else
        { Debug.LogError("Couldn't find base at " + skinResourcePath); }

        // For id 12 and evolution asset 2 this loads c12e2, falling back to c12e1 when that is
        // missing.
        string evoResourcePath = string.Format("Asset Bundles/Characters/C{0}/prefabs/evos/c{0}e{1}", sourceCharacter.GetAssetBundleID(), assignmentEvo);
        GameObject evoResource = (GameObject)Resources.Load(evoResourcePath);

        // Fallback to first evo.
        if (evoResource == null)
        {
            string fallbackEvoResourcePath = string.Format("Asset Bundles/Characters/C{0}/prefabs/evos/c{0}e1", sourceCharacter.GetAssetBundleID());
            evoResource = (GameObject)Resources.Load(fallbackEvoResourcePath);
            if (evoResource == null)
            {
                Debug.LogWarning(string.Format("Unable to load character evo prefab at path [{0}].", evoResourcePath));
            }
        }
        if (evoResource != null)
        {
            LoadedCharacter_Evo = GameObject.Instantiate<GameObject>(evoResource);
        }
        else
        { Debug.LogError("Couldn't find evo at " + evoResourcePath); }

        // Skin path c{id}e{evo}s{skin}; a missing skin falls back to skin 1 of the same evolution.
        // Without any skin prefab the manager's existing world object is reused.
        string skinVariationResourcePath = string.Format("Asset Bundles/Characters/C{0}/prefabs/skins/c{0}e{1}s{2}", sourceCharacter.GetAssetBundleID(), assignmentEvo, sourceCharacter.ActiveSkinPackage);
        GameObject skinVariationResource = (GameObject)Resources.Load(skinVariationResourcePath);

        // Fallback to first skin.
        if (skinVariationResource == null)
        {
            string fallbackskinVariationResourcePath = string.Format("Asset Bundles/Characters/C{0}/prefabs/skins/c{0}e{1}s1", sourceCharacter.GetAssetBundleID(), assignmentEvo);
            skinVariationResource = (GameObject)Resources.Load(fallbackskinVariationResourcePath);
            if (skinVariationResource == null)
            {
                Debug.LogWarning(string.Format("Unable to load character skin prefab at path [{0}].", skinVariationResourcePath));
            }
        }

        if (skinVariationResource != null)
        {
            // Spawned 100 units below the origin with its mesh hidden;
            // EnableMeshRendererAfterDelay shows it two frames later unless the character is
            // Invisible.
            loadedCharacter = GameObject.Instantiate<GameObject>(skinVariationResource, Vector3.up * -100.0f, Quaternion.identity);

            if (loadedCharacter != null)
            {
                SkinnedMeshRenderer skinnedMeshRenderer = loadedCharacter.GetComponentInChildren<SkinnedMeshRenderer>();
                if (skinnedMeshRenderer != null)
                {
                    skinnedMeshRenderer.enabled = false;
                    if (BattleManager.Instance != null)
                    {
                        BattleManager.Instance.StartCoroutine(BattleManager.Instance.EnableMeshRendererAfterDelay(source));
                    }
                }

                Transform loadedTransform = loadedCharacter.transform;
                BattleSceneLoader.AddChild(loadedTransform, BattleSceneLoader.BattleObjectTypes.Character);
                
                // A zero StartingPosition means the character has not been placed yet, so the
                // spawn position stays until PlaceCharacters sets one.
                if (source.StartingPosition != Vector3.zero)
                {
                    loadedTransform.position = source.StartingPosition;
                }
                loadedTransform.rotation = Quaternion.Euler(source.StartingRotation);

                // In WorldEvent battles, elite or evolution 3 characters outside the local team
                // are scaled up by 1.5.
                if (BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.WorldEvent)
                {
                    if( sourceCharacter.IsElite() || sourceCharacter.Evolution == 3 ) // Any elite or mega char will be bigger in the World Event; But they don't need to be bigger when defending
                    {
                        if (source.TeamId != Account.AccountID)
                        {
                            loadedTransform.localScale *= 1.5f;
                        }
                    }
                }
                // Characters outside the local team get a collider 1.5 times taller.
                if (source.CachedAccount.ID != Account.AccountID && loadedCharacter != null)
                {// Adjust Box Colliders to cover the Multiplied AI Chars better.
                    var boxCollider = loadedCharacter.GetComponentInChildren<BoxCollider>();
                    if (boxCollider != null)
                    {
                        boxCollider.size = new Vector3(boxCollider.size.x, boxCollider.size.y * 1.5f, boxCollider.size.z);
                    }
                }
                LoadedCharacter_Base.transform.SetParent(loadedTransform);
                LoadedCharacter_Evo.transform.SetParent(loadedTransform);

                if (source.GetWorldObject() != null)
                {
                    source.GetWorldObject().SetActive(false);
                    Destroy(source.GetWorldObject(), MathUtils.GetRandomFloat(1f, 2.5f));
                }

                // With ignoreIntro the Animator jumps straight to Idle.
                if (ignoreIntro)
                {
                    loadedCharacter.GetComponentInChildren<Animator>().Play("Idle");
                }

                source.SetWorldObject(loadedCharacter);

                // Load effect from prefab
                var effectLoaders = loadedCharacter.GetComponentsInChildren<CharacterEffectLoader>();
                if (effectLoaders != null)
                {
                    foreach (var effectLoader in effectLoaders)
                    {
                        if (effectLoader != null)
                        {
                            effectLoader.Init(source);
                        }
                    }
                }
            }
        }
        else
        {
            loadedCharacter = source.GetWorldObject();
        }

        if (loadedCharacter == null)
        {
            Debug.LogError("LoadedCharacter was null");
            return;
        }

        var isShadeKiller = loadedCharacter != null && loadedCharacter.GetComponent<ShadowKiller>() != null;

        // The shadow is created with a flag saying whether the model carries a ShadowKiller
        // component.
        source.CharacterBlobShadow = BlobShadow.Create(source, isShadeKiller);

        AnimController animController = loadedCharacter.GetComponent<AnimController>();

        if (animController != null)
        {
            animController.Init(source);
        }
        else
        {
            Debug.LogError("Couldn't find an AnimController on the loaded character");
        }

        // Setup Cinematics
        int idx = 0;
        // CinematicAbility components are paired with AllAbilities by position; components beyond
        // the ability count are not initialised.
        foreach (var cinematicAbility in loadedCharacter.GetComponents<CinematicAbility>())
        {
            if (idx < source.AllAbilities.Count)
            {
                cinematicAbility.Init(source, source.AllAbilities[idx]);
                ++idx;
            }
        }

        var bqAudioEvents = loadedCharacter.GetComponents<BQAudioEvent>();
        if (bqAudioEvents != null)
        {
            foreach (var bqAudioEvent in bqAudioEvents)
            {
                bqAudioEvent.Init();
            }
        }

        var deactiveOnDeath = loadedCharacter.GetComponent<DeactivateOnDeath>();
        if (deactiveOnDeath != null)
        {
            deactiveOnDeath.Init(source);
        }

        // Searched from the world object just set, including its children.
        var modules = source.GetWorldObject().GetComponentsInChildren<CinematicModule>();
        foreach (var module in modules)
        {
            module.Load(source);
        }

        // Without a ClickableCharacter the manager's Clickable is left as it was.
        var clickable = loadedCharacter.GetComponentInChildren<ClickableCharacter>();
        if (clickable != null)
        {
            source.Clickable = clickable;
            source.Clickable.Init(source);
        }

        BattleEvents.VisualHealthModified(source);
        BattleEvents.CharacterLoaded(source);
    }

    /// <summary>
    /// Adds one BattleAbility component for the account's boost, limited to one activation per
    /// round, and replaces any boost already stored for that account. Its CA_{id} cinematic prefab
    /// is created at once but parented into the scene only after BattleSceneLoader.Ins exists,
    /// through a conditional alert event, because Init_Sequence loads boosts before
    /// BattleSceneLoader.Init runs.
    /// </summary>
    public void LoadBattleBoost(BattleAccountModel account)
    {
        BattleBoost model = GameMetadata.BattleBoosts[account.BattleBoostID];
        BattleAbility ba = gameObject.AddComponent<BattleAbility>();
        ba.TeamId = account.ID;
        ba.AbilityData = model.GetAbility();
        ba.IsBattleBoost = true;
        ba.ActivationsThisRound = 0;
        ba.MaximumActivationsThisRound = 1;

        ba.Init();

        if (!BattleBoosts.ContainsKey(account.ID))
        {
            BattleBoosts.Add(account.ID, ba);
        }
        else
        {
            BattleBoosts[account.ID] = ba;
        }

        var go = (GameObject)GameObject.Instantiate(Resources.Load(string.Format("Cinematic/Prefabs/BattleBoosts/CinematicPrefabs/CA_{0}", model.ID)));
        AlertManager.RegisterConditionalEvent(new AlertEventCondition(() =>
        {
            return BattleSceneLoader.Ins != null;
        }), data => {
            BattleSceneLoader.AddChild(go.transform, BattleSceneLoader.BattleObjectTypes.Character);
        });
        BattleBoostObjects.Add(go);
        var modules = go.GetComponents<CinematicModule>();
        foreach (var module in modules)
        {
            module.Load(null);
        }

        Debug.LogFormat("Battle boost loaded [{0}]", account.BattleBoostID);
    }

    #endregion

    #region Static Utilities

    /// <summary>
    /// Arena, Duel and Draft add 10% per round after round 10: rounds up to 10 give 1.0, round 13
    /// gives 1.3. Other types stay at 1.0.
    /// </summary>
    static public float GetSuddenDeathMultiplier(int roundNumber, BattleTypes battleType)
    {
        var rv = 1F;
        switch (battleType)
        {
            case BattleTypes.Arena:
            case BattleTypes.Duel:
            case BattleTypes.Draft:
                rv = 1F + (Mathf.Max(0, roundNumber - 10) * 0.1F);
                break;

            default:
                // if battle type changes, reconcile sudden death logic on the server.
                break;
        }
        return rv;
    }

    /// <summary>
    /// Linear search of CharacterManagers. Guid.Empty, used for a missing caster or target, returns
    /// null without searching.
    /// </summary>
    static public CharacterManager GetCharacterManager( Guid battleCharacterGuid )
    {
        if (BattleManager.Instance == null)
            return null;

        if (battleCharacterGuid == Guid.Empty)
            return null;

        foreach (var cm in BattleManager.Instance.CharacterManagers)
        {
            if (cm != null && cm.CachedCharacter.BattleCharacterGuid == battleCharacterGuid)
            {
                return cm;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first active ability with that id, or null for a null caster or no match.
    /// </summary>
    static public BattleAbility GetBattleAbility(CharacterManager character, int abilityId)
    {
        if (character == null)
            return null;

        foreach (BattleAbility a in character.ActiveAbilities)
        {
            if (a.AbilityData.ID == abilityId)
            {
                return a;
            }
        }
        return null;
    }

    /// <summary>
    /// Null when the team has no boost stored in BattleBoosts.
    /// </summary>
    static public BattleAbility GetBattleBoost(int teamId)
    {
        if (BattleManager.Instance == null)
            return null;

        BattleAbility rv = null;
        if (BattleManager.Instance.BattleBoosts.ContainsKey(teamId))
        {
            rv = BattleManager.Instance.BattleBoosts[teamId];
        }

        if (rv == null)
            return null;

        return rv;
    }

    /// <summary>
    /// Each call adds its own countdown. Update subtracts frame time from all of them at once, so
    /// overlapping delays run side by side: 0.3 and 0.5 added together hold processing for about
    /// 0.5 seconds, not 0.8.
    /// </summary>
    public static void DelayProcessing(float time)
    {
        if( Instance == null )
            return;

        if (Instance.ProcessingDelays == null)
            Instance.ProcessingDelays = new List<float>();
        Instance.ProcessingDelays.Add(time);
    }

    /// <summary>
    /// Checked in order: a halt, then pending delays, then queued deaths. Deaths count only when
    /// the caller does not ignore them and the battle has not ended.
    /// </summary>
    public static bool IsWaitingOnProcessing(bool ignoreCharacterDeathProcessing = false)
    {
        if (Instance == null)
            return false;

        if (Instance.HaltProcessing)
            return true;

        if (Instance.ProcessingDelays == null)
            return false;

        if (Instance.ProcessingDelays.Count > 0)
            return true;

        if (ignoreCharacterDeathProcessing == false &&
            Instance.ProcessingCharacterDeaths.Count > 0 &&
            BattleSystem.CurrentBattle != null &&
            !BattleSystem.CurrentBattle.BattleEnded)
        {
            return true;
        }

        return false;
    }

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// Set on the first run of AllAssetsLoaded_Sequence so OnAllAssetsLoaded starts it only once.
    /// </summary>
    private bool AllAssetsLoaded_SequenceStarted = false;
    // Contains battle properties that are for the current round.
    private bool RoundEnded = false;
    private bool TurnStarted = false;
    private bool TurnEnded = false;
    /// <summary>
    /// Set by SelectTarget for a single confirmation; OnTargetSelected uses it and resets it.
    /// </summary>
    private bool OverrideNextConfirmation = false;
    /// <summary>
    /// Target waiting for a second tap; cleared when an ability is selected or the target is
    /// confirmed.
    /// </summary>
    private CharacterManager selectionToConfirm = null;
    /// <summary>
    /// Reset by OnRoundStartIn, so the revive offer can be made again in a later round.
    /// </summary>
    private bool hasMadeReviveOfferThisRound = false;
    private bool reviveCharacters = false;
    private bool reviveCharacterRequestPending = false;
    /// <summary>
    /// Defeated characters in the current multi-KO streak; CheckForMultipleKO adds to it and clears
    /// it.
    /// </summary>
    public List<CharacterManager> kills = new List<CharacterManager>();
    /// <summary>
    /// Time of the last defeat counted in a streak; AllAssetsLoaded_Sequence resets it at load.
    /// </summary>
    private DateTime killTimeStamp = DateTime.UtcNow;

    public static Dictionary<int, RemoteAccountStatusModel> RemoteAccountData = new Dictionary<int, RemoteAccountStatusModel>();

    // Contains all battle boosts that are being used in the current battle.
    public Dictionary<int, BattleAbility> BattleBoosts = new Dictionary<int, BattleAbility>();
    /// <summary>
    /// Cinematic prefabs created by LoadBattleBoost; Unload destroys them.
    /// </summary>
    private List<GameObject> BattleBoostObjects = new List<GameObject>();

    // Contains all characters that are being used in the current battle.
    public List<CharacterManager> CharacterManagers = new List<CharacterManager>();

    /// <summary>
    /// Characters whose defeat is still being processed; filled by OnCharacterDefeated and emptied
    /// by ProcessCharacterDeath.
    /// </summary>
    private List<CharacterManager> ProcessingCharacterDeaths = new List<CharacterManager>();

    // Contains all battle events received by the local account via the network.
    private Queue<BattleEvent> BattleEventQueue = new Queue<BattleEvent>();
    /// <summary>
    /// Remaining seconds of each DelayProcessing call.
    /// </summary>
    private List<float> ProcessingDelays = new List<float>();

    /// <summary>
    /// Team id to seat index to manager; filled by InsertCharacterIntoTeamIndex and read by
    /// PlaceCharacters.
    /// </summary>
    public Dictionary<int, Dictionary<int, CharacterManager>> CharacterPositionsIndex = new Dictionary<int, Dictionary<int, CharacterManager>>();

    /// <summary>
    /// Does nothing while halted. Otherwise pending delays are counted down and the queue waits;
    /// only a frame with no delays left can run a battle event, so a delay added while an event
    /// runs holds the next one.
    /// </summary>
    private void Update()
    {
        if (HaltProcessing)
            return;

        if (ProcessingDelays != null && ProcessingDelays.Count > 0)
        {
            for (int iter = 0; iter < ProcessingDelays.Count; iter++)
            {
                ProcessingDelays[iter] -= Time.deltaTime;
            }
            // Entries at zero or below are dropped: a 0.3 second delay at 0.016 seconds per frame
            // lasts about 19 frames.
            ProcessingDelays = ProcessingDelays.Where(f => f > 0).ToList();
        }
        else
        {
            ProcessEventQueue();
        }
    }

    #region Battle Event Processing

    /// <summary>
    /// Runs at most one event per frame, and none while an ability is executing.
    /// </summary>
    private void ProcessEventQueue()
    {
        // Do not process a new battle event while we are executing one.
        if (ExecutingAbility)
            return;

        // Return if the queue is empty.
        if (BattleEventQueue.Count == 0)
            return;

        ExecuteBattleEvent(BattleEventQueue.Dequeue());
    }

    /// <summary>
    /// Events are dropped once the battle has ended or when no battle data exists.
    /// </summary>
    private void ExecuteBattleEvent(BattleEvent battleEvent)
    {
        if (BattleSystem.CurrentBattle == null)
            return;

        if (BattleSystem.CurrentBattle.BattleEnded)
            return;

        if (BattleSystem.CurrentBattle.BattleData == null)
            return;

        switch (battleEvent.EventType)
        {
            case BattleEventTypes.BeginRound:
                // For BeginRound the ActionId carries the round number.
                BeginRound(battleEvent.SourceAccount, battleEvent.ActionId);
                break;

            case BattleEventTypes.EndRound:
                EndRound();
                break;

            case BattleEventTypes.Forfeit:
                Forfeit(battleEvent.SourceAccount);
                break;

            case BattleEventTypes.Ability:
            case BattleEventTypes.BattleBoost:
                ProcessAbilityBattleEvent(battleEvent);
                break;

            default:
                Debug.LogError(string.Format("Received unrecognized or obsolete Battle Event Type: {0}", battleEvent.EventType.ToString()));
                break;
        }
    }

    /// <summary>
    /// Checks the source account, then for boosts refuses a second use in Arena, Draft and Duel.
    /// When the event names a different boost than the one loaded for that account, that boost is
    /// loaded first and activation waits two frames.
    /// </summary>
    private void ProcessAbilityBattleEvent(BattleEvent battleEvent)
    {
        BattleAccountModel source = BattleSystem.CurrentBattle.BattleData.GetAccountModel(battleEvent.SourceAccount);
        if( source == null )
        {
            Debug.LogWarning(string.Format("Received remote ability event from an invalid account [{0}]", battleEvent.SourceAccount));
            return;
        }

        if( battleEvent.EventType == BattleEventTypes.BattleBoost )
        {
            if (BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.Arena ||
                BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.Draft ||
                BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.Duel)
            {
                // On these FPB battle modes, you can't use a battle boost multiple times
                if (source.BattleBoostConsumed)
                {
                    Debug.LogError(string.Format("Account [{0}] is attempting to activate multiple battle boosts.", battleEvent.SourceAccount));
                    return;
                }
            }

            var cached = BattleSystem.CurrentBattle.BattleData.GetAccountModel(battleEvent.SourceAccount);
            Debug.LogFormat("Account boostId [{0}] EventBoost Id [{1}]", cached.BattleBoostID, battleEvent.ActionId);
            if (cached.BattleBoostID != battleEvent.ActionId)
            {
                cached.BattleBoostID = battleEvent.ActionId;
                Debug.LogFormat("Loading boostId [{0}]", battleEvent.ActionId);
                Instance.LoadBattleBoost(cached);
                StartCoroutine(WaitForNewBoostToLoad_Routine(battleEvent));
            }
            else
            {
                CompleteBattleEventProcessing(battleEvent);
            }
        }
        else
        {
            CompleteBattleEventProcessing(battleEvent);
        }
    }

    /// <summary>
    /// Turns the Guids into managers (an empty Guid gives null) and finds the ability on the
    /// caster, or the account's boost for boost events. ExecutingAbility is set before Activate so
    /// the queue pauses until BeginTurn_Sequence clears it.
    /// </summary>
    private void CompleteBattleEventProcessing(BattleEvent battleEvent)
    {
        CharacterManager source = GetCharacterManager(battleEvent.SourceCharacter);
        CharacterManager target = GetCharacterManager(battleEvent.TargetCharacter);
        BattleAbility ability = battleEvent.EventType == BattleEventTypes.BattleBoost ? GetBattleBoost(battleEvent.SourceAccount) : GetBattleAbility(source, battleEvent.ActionId);

        if (ability == null)
        {
            Debug.LogError(string.Format("Account [{0}] is attempting to activate a null battle ability. Type [{1}] AbilityID [{2}] Caster [{3}] Target [{4}]",
                                         battleEvent.SourceAccount, battleEvent.EventType.ToString(), battleEvent.ActionId, battleEvent.SourceCharacter, battleEvent.TargetCharacter));
            return;
        }

        Instance.ExecutingAbility = true;

        ability.Activate(target);
    }

    /// <summary>
    /// Gives the newly added boost component two frames before the event is completed against it.
    /// </summary>
    private IEnumerator WaitForNewBoostToLoad_Routine(BattleEvent battleEvent)
    {
        yield return null;
        yield return null;
        CompleteBattleEventProcessing(battleEvent);
    }

    #endregion

    #endregion

    #region Sequences

    /// <summary>
    /// Shows a loading screen if none is up, defaults the 's_ac' preference to 1 and waits one
    /// second. Inside the try it reseeds the generator, attaches all handlers, resets AP and the
    /// start flags, adds a component per account through AI.AddComponentForAIType, adjusts team
    /// sizes, picks active characters, creates managers and boosts, and initialises the managers
    /// and the scene loader before OnInit. Any exception forces a disconnect that carries the
    /// message and stack trace.
    /// </summary>
    private IEnumerator Init_Sequence()
    {
        AllClientsReady = false;
        if (LoadingScreen.ActiveInstance == null)
        {
            if (BattleSystem.CurrentBattle != null && BattleSystem.CurrentBattle.BattleData != null && BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.Campaign)
            {
                var mission = Account.GetMission(BattleSystem.CurrentBattle.BattleData.MissionID);
                if( mission != null )
                {
                    BattleLoadingScreen.Show(Localization.GetString(mission.DescriptionId), " ", mission.ZoneID.ToString());
                }
                else
                {
                    BattleLoadingScreen.Show(" ", " ", "0");
                }
            }
            else
            {
                BattleLoadingScreen.Show(" ", " ", "0");
            }
            
            BattleLoadingScreen.ShowWaitingOnOpponentText(" ");
        }

        if (!PlayerPrefs.HasKey("s_ac"))
            PlayerPrefs.SetFloat("s_ac", 1.0f);

        yield return new WaitForSeconds(1);

        try
        {
            // Replaying RNGCounter draws puts the generator where it was, so a reloaded client
            // continues the same sequence: a counter of 5 discards 5 values. Rng.NextDouble is
            // called directly, so the counter is not increased again.
            Rng = new MersenneTwister(BattleSystem.CurrentBattle.BattleData.Seed);
            for (int i = 0; i < BattleSystem.CurrentBattle.BattleData.RNGCounter; i++)
            {
                Rng.NextDouble();
            }

            BattleEvents.OnBattleStartIn += OnBattleStartIn;
            BattleEvents.OnBattleStartOut += OnBattleStartOut;
            BattleEvents.OnBattleEndIn += OnBattleEndIn;
            BattleEvents.OnBattleEndOut += OnBattleEndOut;
            BattleEvents.OnTurnStartOut += Instance.OnTurnStartOut;
            BattleEvents.OnTurnEndOut += OnTurnEndOut;
            BattleEvents.OnTurnEndIn += OnTurnEndIn;
            BattleEvents.OnRoundStartIn += OnRoundStartIn;
            BattleEvents.OnRoundEndIn += OnRoundEndIn;

            BattleEvents.OnAllAssetsLoaded += OnAllAssetsLoaded;
            BattleEvents.OnAbilityActivated += OnAbilityActivated;
            BattleEvents.OnAbilityComplete += OnAbilityComplete;
            BattleEvents.OnCharacterSelected += OnCharacterSelected;
            BattleEvents.OnTargetSelected += OnTargetSelected;
            BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
            BattleEvents.OnClientCharacterDefeated += OnClientCharacterDefeated;
            BattleEvents.OnCharacterRevived += OnCharacterRevived;
            BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
            BattleEvents.OnPlayerDisconnected += OnPlayerDisconnected;
            BattleEvents.OnPlayerReconnected += OnPlayerReconnected;
            BattleEvents.OnVisualImpact += OnVisualImpact;
            BattleEvents.OnRemotePlayerDataUpdated += OnRemoteAccountDataUpdated;

            // Writing AP raises APModified with 0.
            AP = 0;

            BattleSystem.CurrentBattle.BattleStarted = false;
            PlayerForfeited = false;

            // Add the AI
            foreach (var account in BattleSystem.CurrentBattle.BattleData.Players.Values)
            {
                var ai = AI.AddComponentForAIType(gameObject, account.AIType);
                ai.Init(account.ID);
            }

            BattleBoostObjects.Clear();
            BattleBoosts.Clear();
            // Tally the teamsize bonus
            foreach (var account in BattleSystem.CurrentBattle.BattleData.Players.Values)
            {
                // For each dead character whose evolution has a ChildOffspring effect,
                // MaximumActiveCharacters grows by that effect's BaseValue.
                foreach (var bc in account.Team.Characters)
                {
                    if (!bc.IsDead) continue;

                    if (!GameMetadata.Characters.ContainsKey(bc.CharacterID)) continue;
                    Character c = GameMetadata.Characters[bc.CharacterID];
                    Evolution evo = c.Evolutions[bc.Evolution];

                    foreach (Ability a in evo.Abilities)
                    {
                        foreach (AbilityEffect ae in a.EffectList)
                        {
                            if (ae.EffectType == EffectTypes.ChildOffspring)
                            {
                                Debug.Log(string.Format("Adjusting Team Size [{0}] for dead splintered character [{1}] by [{2}]", account.Team.MaximumActiveCharacters, Localization.GetString(evo.NameId), ae.BaseValue));
                                account.Team.MaximumActiveCharacters += (int)ae.BaseValue;
                            }
                        }
                    }
                }
            }

            // Only teams with no living active character are rebuilt: dead actives are benched,
            // then living bench characters are activated in list order while their Size fits. With
            // a maximum of 3 and Sizes 2, 2 and 1 the first and third are activated.
            foreach (var account in BattleSystem.CurrentBattle.BattleData.Players.Values)
            {
                if (!account.Team.Characters.Any(i => i != null && i.IsActive && !i.IsDead))
                {
                    int actives = 0;
                    int countOfSelectables = 0;
                    foreach (var i in account.Team.Characters)
                    {
                        if (i == null)
                            continue;

                        if (i.IsActive && i.IsDead)
                            i.IsActive = false;
                        else if (!i.IsActive && !i.IsDead)
                            ++countOfSelectables;
                    }

                    if (actives == 0 && countOfSelectables > 0)
                    { 
                        // If no actives are available, loop through selectables and make sure team weight doesn't exceed team size.
                        foreach (var i in account.Team.Characters)
                        {
                            if (i.IsActive)
                                continue;

                            if (i.IsDead)
                                continue;
                            
                            var w = i.GetBaseCharacter().Size;
                            if (actives + w <= account.Team.MaximumActiveCharacters)
                            {
                                i.IsActive = true;
                                actives += w;
                            }
                        }
                    }

                    // If no actives are available, shuffle in some horde characters
                    if (actives == 0 && account.Team.HordeCharacters != null && account.Team.HordeCharacters.Count > 0)
                    {
                        // Runs only when nothing was activated above: random horde copies whose
                        // Size fits are added as active until the active count reaches
                        // HordeCounter or the Size sum reaches the maximum, and it stops when no
                        // copy fits.
                        while (account.Team.Characters.Count(i => i.IsActive) < account.Team.HordeCounter && actives < account.Team.MaximumActiveCharacters)
                        {
                            var available = account.Team.HordeCharacters.Where(bc => bc != null && (actives + bc.GetBaseCharacter().Size) <= account.Team.MaximumActiveCharacters).ToList();
                            if (available.Count == 0)
                            {
                                break;
                            }
                            var index = Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * available.Count);
                            var battleCharacter = available[index].Duplicate();
                            battleCharacter.BattleCharacterGuid = Guid.NewGuid();
                            battleCharacter.IsActive = true;
                            account.Team.Characters.Add(battleCharacter);
                            actives += battleCharacter.GetBaseCharacter().Size;
                            Debug.Log(string.Format("Generating Horde Character to fill team: [{0}]", battleCharacter.GetName()));
                        }
                    }
                }

                // One manager per active character, tied to it through BattleCharacterGuid;
                // benched characters get a manager only later, through AddCharacterToTeam.
                foreach (BattleCharacterModel can in account.Team.Characters)
                {
                    if (can == null || !can.IsActive)
                        continue;
                    CharacterManager mgr = gameObject.AddComponent<CharacterManager>();
                    mgr.TeamId = account.ID;
                    mgr.BattleCharacterGuid = can.BattleCharacterGuid;
                    CharacterManagers.Add(mgr);
                }

                // A boost loads only when its id exists in GameMetadata.BattleBoosts.
                if (account.BattleBoostID > 0 && GameMetadata.BattleBoosts.ContainsKey(account.BattleBoostID))
                {
                    LoadBattleBoost(account);
                }
            }

            foreach (var cm in CharacterManagers)
            {
                // A missing Guid is replaced with a new one so the manager can still be looked up,
                // and an error is logged.
                if (cm.CachedCharacter != null && cm.CachedCharacter.BattleCharacterGuid == Guid.Empty)
                {
                    cm.BattleCharacterGuid = Guid.NewGuid();
                    Debug.LogError(string.Format("Assigning Guid to a CharacterManager for account [{0}]. This character will not cache properly.", cm.TeamId));
                }
                cm.Init();
            }

            // Runs after the managers are initialised and before OnInit.
            BattleSceneLoader.Init( BattleSystem.CurrentBattle.BattleData );

            OnInit();
        }
        catch (Exception ex)
        {
            NetworkManager.ins.ForceDisconnect(string.Format("An error occurred loading the battle [Error 1001]. Exception [{0}] StackTrace:\n{1}", ex.ToString(), ex.StackTrace));
        }
    }

    /// <summary>
    /// Spawns the end sounds, shows the HUD and waits for it, places every team, starts the music,
    /// calls NotifyClientAssetLoadCompleted and raises BattleLoaded. It then waits for
    /// AllClientsReady before setting BattleStarted and raising BattleStartIn.
    /// </summary>
    private IEnumerator AllAssetsLoaded_Sequence()
    {
        BattleLoadingScreen.UpdateProgress(0.75f);

        AllAssetsLoaded_SequenceStarted = true;

        BattleEndSounds = Instantiate(Resources.Load("Audio/SoundPackages/battleendsounds")) as GameObject;
        BattleSceneLoader.AddChild( BattleEndSounds.transform , BattleSceneLoader.BattleObjectTypes.Audio );
        
        BattleHUD.Show();

        while (!BattleHUDInitialized)
        {
            yield return null;
        }
        yield return null;

        foreach (var teamId in BattleSystem.CurrentBattle.BattleData.Players.Keys)
        {
            PlaceCharacters(teamId);
        }

        SoundManager.ExecuteSoundEvent("BattleStarted");
        SoundManager.ExecuteSoundEvent("BattleMusicStarted");

        GameOperations.NotifyClientAssetLoadCompleted();
        BattleEvents.BattleLoaded();
        // Reset here so the first multi-KO window does not count the time spent loading.
        killTimeStamp = DateTime.UtcNow;

        BattleLoadingScreen.UpdateProgress(1.0f);

        // Instantiate AssetOccluder and Parent it to the Battle Scene Loader.
        BattleSceneLoader.AddAssetOccluder();

        yield return new WaitForSeconds(0.1f);

        while (!AllClientsReady)
        {
            yield return null;
        }

        BattleSystem.CurrentBattle.BattleStarted = true;
        BattleEvents.BattleStartIn();
    }

    #region Round/Turn Management
    
    /// <summary>
    /// Takes the round number from the event, resets the turn count and discards events left from
    /// the previous round. If not every client is ready, it shows a wait screen, clears bot mode
    /// for reconnected accounts, calls NotifyClientAssetLoadCompleted again and waits. It then
    /// raises RoundStartIn, waits for processing, raises RoundStartOut and begins the first turn.
    /// </summary>
    private IEnumerator BeginRound_Sequence(int accountRefId, int roundNumber)
    {
        BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber = roundNumber;
        BattleSystem.CurrentBattle.BattleData.CurrentTurnNumber = 0;
        Instance.BattleEventQueue.Clear();

        if (!Instance.AllClientsReady)
        {
            ModalWaitScreen.Show(Localization.GetString(3300), true);

            foreach (var accountId in Instance.ReconnectingAccounts)
            {
                SetBotModeForAccount(accountId, false);
            }

            Instance.ReconnectingAccounts.Clear();

            GameOperations.NotifyClientAssetLoadCompleted();

            while (!Instance.AllClientsReady)
            {
                yield return null;
            }

            ModalWaitScreen.Hide();
        }

        yield return null;

        // OnRoundStartIn increments CurrentRoundNumber by one from the value set above before
        // computing AP.
        BattleEvents.RoundStartIn(accountRefId);

        yield return null;
        while (IsWaitingOnProcessing())
        {
            yield return null;
        }

        BattleEvents.RoundStartOut(accountRefId);

        BeginTurn();
    }

    /// <summary>
    /// Clears ExecutingAbility and RoundEnded, counts the turn and raises TurnStartIn, waiting for
    /// processing before and after it. If the round was ended during TurnStartIn, TurnStartOut is
    /// not raised.
    /// </summary>
    private IEnumerator BeginTurn_Sequence()
    {
        ExecutingAbility = false;
        RoundEnded = false;

        BattleSystem.CurrentBattle.BattleData.CurrentTurnNumber++;

        yield return null;

        while (IsWaitingOnProcessing())
        {
            yield return null;
        }

        BattleEvents.TurnStartIn();

        yield return null;

        while (IsWaitingOnProcessing())
        {
            yield return null;
        }

        if (RoundEnded)
        {
            // Escape this process loop
            yield break;
        }

        BattleEvents.TurnStartOut();
    }

    /// <summary>
    /// Waits for processing around TurnEndIn, then two more frames and 0.2 seconds before
    /// TurnEndOut, whose handler starts TurnEndOut_Sequence.
    /// </summary>
    private IEnumerator TurnEndIn_Sequence()
    {
        yield return null;
        while (IsWaitingOnProcessing())
        {
            yield return null;
        }

        BattleEvents.TurnEndIn();

        yield return null;
        while (IsWaitingOnProcessing())
        {
            yield return null;
        }

        yield return null;
        yield return new WaitForSeconds(0.2f);
        yield return null;

        while (IsWaitingOnProcessing())
        {
            yield return null;
        }

        BattleEvents.TurnEndOut();
    }

    /// <summary>
    /// Raises RoundEndOut and starts the refill through OnRoundEndOut_BM once processing settles.
    /// After another wait, battle data is sent only when the active team is the local account or is
    /// marked as a bot.
    /// </summary>
    private IEnumerator RoundEndIn_Sequence(int AccountRefID)
    {
        yield return null;
        while (IsWaitingOnProcessing())
        {
            yield return null;
        }

        BattleEvents.RoundEndOut(AccountRefID);
        OnRoundEndOut_BM(AccountRefID);

        yield return null;
        while (IsWaitingOnProcessing())
        {
            yield return null;
        }

        if (Instance.ActiveTeam.IsBot ||
            BattleSystem.CurrentBattle.BattleData.ActiveTeamId == Account.AccountID)
        {
            GameOperations.SendBattleData();
        }
    }

    #endregion

    #region Battle Effects

    /// <summary>
    /// Finds the first bone named b_Head on the caster and on the target, falling back to their
    /// root transforms, and creates a POVCamera offset (3, 4, 8) with the x sign following the side
    /// of the caster's head. The camera is unloaded once AbilityIsAnimating clears.
    /// </summary>
    IEnumerator ActivateCinematicCamera(BattleAbility ability, CharacterManager target)
    {
        Transform sourceTransform = null;
        Transform targetTransform = null;

        GameObject swo = ability.SourceCharacter.GetWorldObject();
        if (swo != null)
        {
            foreach (Transform boneTransform in swo.GetComponentsInChildren<Transform>())
            {
                if (boneTransform.name == "b_Head")
                {
                    sourceTransform = boneTransform;
                    break;
                }
            }
            if (sourceTransform == null)
                sourceTransform = swo.transform;
        }

        GameObject two = target.GetWorldObject();
        if (two != null)
        {
            foreach (Transform boneTransform in two.GetComponentsInChildren<Transform>())
            {
                if (boneTransform.name == "b_Head")
                {
                    targetTransform = boneTransform;
                    break;
                }
            }
            if (targetTransform == null)
            {
                targetTransform = two.transform;
            }
        }

        var cam = POVCamera.Create(sourceTransform, targetTransform, new Vector3(3 * (sourceTransform.position.x > 0 ? 1 : -1), 4, 8));

        while (AbilityIsAnimating)
        {
            yield return null;
        }

        if (cam != null)
        {
            cam.Unload();
        }
    }

    /// <summary>
    /// Two frames after the model loads, the mesh is shown again unless the character has become
    /// Invisible by then.
    /// </summary>
    private IEnumerator EnableMeshRendererAfterDelay(CharacterManager character)
    {
        yield return null;
        yield return null;

        if (character != null &&
            !character.HasStatusEffect(EffectTypes.Invisible))
        {
            GameObject go = character.GetWorldObject();
            if (go != null)
            {
                SkinnedMeshRenderer smr = go.GetComponentInChildren<SkinnedMeshRenderer>();
                if (smr != null)
                {
                    smr.enabled = true;
                }
            }
        }
    }

    #endregion
    #region Team Positioning
    /// <summary>
    /// Places a team's seats in a row centred on zero. Local team: x = (seat - (n-1)/2) * (7 -
    /// n/2), z = 6 - |seat - (n-1)/2| * 1.5, turned 180 degrees. Other teams: x = -(seat - (n-1)/2)
    /// * (8.5 - n/2), z = -8. Three local seats give x = -5.5, 0, 5.5 and z = 4.5, 6, 4.5. The
    /// result is stored as StartingPosition and StartingRotation.
    /// </summary>
    public void PlaceCharacters(int teamId)
    {
        if (!CharacterPositionsIndex.ContainsKey(teamId))
        {
            InitializeTeamIndex(teamId);
        }

        // n is the number of seats in the index, which can include empty or inactive entries, not
        // the number of living characters.
        float characterCount = CharacterPositionsIndex[teamId].Count;

        foreach (var character in CharacterPositionsIndex[teamId])
        {
            CharacterManager cm = character.Value;
            if (cm == null)
                continue;

            GameObject cmGo = cm.GetWorldObject();
            if (cmGo == null)
                continue;
            
            Transform cmTransform = cmGo.transform;

            var placementOverride = cmGo.GetComponent<CharacterPlacementOverride>();
            if (placementOverride != null)
            {
                // A character with a CharacterPlacementOverride positions itself through Set; the
                // row formula is not used for it.
                placementOverride.Set();
            }
            else
            {
                var positionValue = (character.Key - ((characterCount - 1) * 0.5f)) * ((teamId == Account.AccountID ? 7.0f : 8.5f) - characterCount * 0.5f) * (teamId == Account.AccountID ? 1 : -1);
                var depthValue = teamId == Account.AccountID ? 6.0f - Mathf.Abs(character.Key - ((characterCount - 1) * 0.5f)) * 1.5f : -8.0f;
                cmGo.transform.position = new Vector3(positionValue, 0, depthValue);
            }

            if (cm.TeamId == Account.AccountID)
            {
                cmTransform.rotation = Quaternion.Euler( new Vector3(0.0f, 180.0f, 0.0f));
            }

            cm.StartingPosition = cmTransform.position;
            cm.StartingRotation = cmTransform.rotation.eulerAngles;

            cm.UpdateReticlePositions();
        }

        BattleEvents.CharactersRepositioned();
    }

    /// <summary>
    /// Orders the team centre-out: even list positions are appended and odd ones put in front, so
    /// members A, B, C, D become D, B, A, C; the local team's order is then reversed to C, A, B, D.
    /// Seats are given in that order. Does nothing when the team already has an index.
    /// </summary>
    public void InitializeTeamIndex(int teamId)
    {
        if (CharacterPositionsIndex.ContainsKey(teamId))
            return;
        
        List<CharacterManager> sortedOrder = new List<CharacterManager>();
        var members = CharacterManagers.Where(m => m.TeamId == teamId).ToList();
        for (int iter = 0; iter < members.Count; iter++)
        {
            if (iter % 2 == 0)
                sortedOrder.Add(members[iter]);
            else
                sortedOrder.Insert(0, members[iter]);
        }

        if (teamId == Account.AccountID)
            sortedOrder.Reverse();

        foreach (var member in sortedOrder)
        {
            InsertCharacterIntoTeamIndex(teamId, member);
        }
    }

    /// <summary>
    /// Gives the character the lowest seat whose entry is null or inactive, or else the lowest
    /// unused index, checking up to 100 seats. The first character of a new team gets seat 0, and a
    /// character whose world object has a CharacterPlacementOverride gets no seat.
    /// </summary>
    private void InsertCharacterIntoTeamIndex(int teamId, CharacterManager character)
    {
        // Characters with a placement override are not indexed.
        var worldObject = character.GetWorldObject();
        if (worldObject != null)
        {
            CharacterPlacementOverride pso = worldObject.GetComponent<CharacterPlacementOverride>();
            if (pso != null)
                return;
        }

        if (!CharacterPositionsIndex.ContainsKey(teamId))
        {
            CharacterPositionsIndex.Add(teamId, new Dictionary<int, CharacterManager>());
            CharacterPositionsIndex[teamId].Add(0, character);
            character.PositionalIndex = 0;
        }
        else
        {
            for (int iter = 0; iter < 100; iter++)
            {
                if (CharacterPositionsIndex[teamId].ContainsKey(iter))
                {
                    if (CharacterPositionsIndex[teamId][iter] == null || !CharacterPositionsIndex[teamId][iter].CachedCharacter.IsActive)
                    {
                        // Replace an empty seat with the shuffled character
                        CharacterPositionsIndex[teamId][iter] = character;
                        character.PositionalIndex = iter;
                        break;
                    }
                }
                else
                {
                    CharacterPositionsIndex[teamId].Add(iter, character);
                    character.PositionalIndex = iter;
                    break;
                }
            }
        }
    }
    #endregion
    #endregion
}

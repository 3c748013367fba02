using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using ProtoBuf;

/// <summary>
/// Until Init is called, an instance is neither in ActiveAIs nor subscribed to any battle event.
/// Subclasses change behaviour by overriding GenerateOptions, ProcessOptions, PerformLogic or the
/// coroutines.
/// </summary>
public class AI : MonoBehaviour {

    /// <summary>
    /// Containing all the AIs created so far.
    /// </summary>
    private static List<AI> ActiveAIs = new List<AI>();

    /// <summary>
    /// Returns the AI that matches the given Id.
    /// </summary>
    public static AI GetAIForAccount(int accountId) {
        // Linear search in registration order, so if two instances share a TeamId the earlier one
        // wins. When none matches, a warning is logged and null is returned.
        foreach (AI ai in ActiveAIs) {
            if (ai.TeamId == accountId) {
                return ai;
            }
        }

        Debug.LogWarning(string.Format("Unable to locate AI for account [{0}]", accountId));
        return null;
    }

    private static AI _player;
    /// <summary>
    /// Returns the AI player
    /// </summary>
    public static AI Player {
        get {
            // A null result is not kept as an answer, so each access repeats the search and its
            // warning until an AI for Account.AccountID is registered.
            if (_player == null) {
                _player = AI.GetAIForAccount(Account.AccountID);
            }

            return _player;
        }
    }

    public List<BattleOption> Options = new List<BattleOption>();

    private int _teamId;
    public int TeamId {
        get {
            return _teamId;
        }
        set {
            // Changing the team clears the cached account so CachedAccount re-reads the players
            // table for the new id. Assigning the same value keeps the cache.
            if (_teamId != value) {
                _cachedAccount = null;
                _teamId = value;
            }
        }
    }

    private BattleAccountModel _cachedAccount;
    public BattleAccountModel CachedAccount {
        get {
            // Once found, the account model is reused until TeamId changes. Each guard below
            // returns null without caching, so a failed lookup is retried on the next access.
            if (_cachedAccount != null) {
                return _cachedAccount;
            }
            if (BattleSystem.CurrentBattle == null) {
                return null;
            }
            if (BattleSystem.CurrentBattle.BattleData == null) {
                return null;
            }
            if (!BattleSystem.CurrentBattle.BattleData.Players.ContainsKey(TeamId)) {
                return null;
            }

            _cachedAccount = BattleSystem.CurrentBattle.BattleData.Players[TeamId];
            return _cachedAccount;
        }
    }

    public void Init(int teamId) {
        Options = new List<BattleOption>();

        TeamId = teamId;

        // List.Add and += do not check for duplicates, so calling Init twice registers the
        // instance twice and runs each handler twice per event.
        ActiveAIs.Add(this);

        BattleEvents.OnTurnStartIn += OnTurnStartIn;
        BattleEvents.OnRoundStartOut += OnRoundStartOut;
        BattleEvents.OnTargetImpact += OnTargetImpact;
        BattleEvents.OnCharacterChargeCompleted += OnCharacterChargeCompleted;
    }

    private bool isExecuting;
    private bool forceEndRound = false;

    /// <summary>
    /// If true, the round will end prematurely.
    /// </summary>
    public void ForceEndRound() {
        // The flag is read and cleared at this team's next OnTurnStartIn, which then requests the
        // round end instead of acting.
        forceEndRound = true;
    }

    public void OnDestroy() {
        BattleEvents.OnTurnStartIn -= OnTurnStartIn;
        BattleEvents.OnRoundStartOut -= OnRoundStartOut;
        BattleEvents.OnTargetImpact -= OnTargetImpact;
        BattleEvents.OnCharacterChargeCompleted -= OnCharacterChargeCompleted;

        // Remove drops only the first registry entry for this instance.
        if (ActiveAIs.Contains(this)) {
            ActiveAIs.Remove(this);
        }
    }

    /// <summary>
    /// Every registered AI receives this event; all but the one whose TeamId equals
    /// BattleManager.ActiveTeamId return early.
    /// </summary>
    private void OnTurnStartIn() {
        if (BattleManager.Instance == null) {
            return;
        }
        if (BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleData == null) {
            return;
        }
        if (!BattleSystem.CurrentBattle.BattleStarted) {
            return;
        }
        if (BattleManager.Instance.ActiveTeamId != TeamId) {
            return;
        }
        if (CachedAccount == null) {
            Debug.LogWarning("AI_Base.OnTurnStartIn Error: Cached Account is null. This should not happen.");
            return;
        }

        // Options are rebuilt and shuffled before any decision, for human and bot teams alike, so
        // the query methods see this turn's options.
        GenerateOptions();
        ProcessOptions();

        // No options, or a pending ForceEndRound, ends the round. The flag is cleared first so
        // that it affects one turn only.
        if (Options == null || Options.Count < 1 || forceEndRound) {
            forceEndRound = false;
            BattleManager.RequestEndRound();
            return;
        }

        bool foundTarget = false;
        // One living character on any other team is enough to continue; if every opponent is dead,
        // the round is ended.
        foreach (CharacterManager character in BattleManager.Instance.CharacterManagers) {
            if (character.TeamId == TeamId) {
                continue;
            }
            if (character.CachedCharacter.IsDead) {
                continue;
            }

            foundTarget = true;
            break;
        }

        if (!foundTarget) {
            Debug.LogWarning("AI_Base.OnTurnStartIn: Ending round due to lack of enemies.");
            BattleManager.RequestEndRound();
            return;
        }

        var account = BattleSystem.CurrentBattle.BattleData.GetAccountModel(TeamId);

        // A non-bot team stops after its options are generated. If it is the local account, player
        // input is re-enabled so the human takes the turn.
        if (!account.IsBot) {
            if (TeamId == Account.account.AccountID) {
                BattleHUD.IgnorePlayerInputs = false;
            }
						
            return;
        }

        PerformLogic();
    }
    
    private void OnRoundStartOut(int teamId) {
        if (BattleManager.Instance == null) {
            return;
        }
        if (BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleData == null) {
            return;
        }
        if (!BattleSystem.CurrentBattle.BattleStarted) {
            return;
        }
        // Acts only while another team is active; the coroutine started below stops once this team
        // becomes active.
        if (BattleManager.Instance.ActiveTeamId == TeamId) {
            return;
        }

        var account = BattleSystem.CurrentBattle.BattleData.GetAccountModel(TeamId);

        if (!account.IsBot) {
            return;
        }

        // The charge routine starts only for a bot team that is not the local account, in a Raid
        // battle, whose account has UniqueBotId 0. Each qualifying round start launches a new
        // coroutine.
        if (TeamId != Account.AccountID && BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.Raid && CachedAccount != null && CachedAccount.UniqueBotId == 0) {
            StartCoroutine(BotCharge_Routine());
        }
    }

    private CharacterManager ChargeTarget;
    /// <summary>
    /// ChargeTarget is the character BotCharge_Routine keeps charging. When that character is hit,
    /// its charge ends and the routine picks a target again on its next pass.
    /// </summary>
    private void OnTargetImpact(CharacterManager source, CharacterManager target) {
        if (ChargeTarget == target) {
            if (ChargeTarget.IsCharging) {
                ChargeTarget.EndCharging();
            }
            ChargeTarget = null;
        }
    }
    /// <summary>
    /// Any character finishing a charge clears ChargeTarget, whichever character it was, so the
    /// routine searches again and may pick the same one.
    /// </summary>
    private void OnCharacterChargeCompleted(CharacterManager character) {
        ChargeTarget = null;
    }  
    
    /// <summary>
    /// The AI_Base class will generate all viable options that the AI can pick from using basic targeting rules.
    /// </summary>
    public virtual void GenerateOptions() {
        // Adds one option per pair of usable ability and valid target for each of this team's
        // characters that has cached data, is alive and is not encumbered. An ability is usable
        // when it has data and effects, is not passive, has activations left this round and costs
        // no more than the current AP. For example, two usable abilities each valid on three
        // characters give six options.
        this.Options.Clear();

        //Generate all viable options for each character on the current team
        foreach (CharacterManager character in BattleManager.Instance.CharacterManagers.Where(m => m.TeamId == TeamId)) {
            if (character.CachedCharacter == null) {
                continue;
            }
            if (character.CachedCharacter.IsDead) {
                continue;
            }
            if (character.IsEncumbered()) {
                continue;
            }

            foreach (BattleAbility ability in character.ActiveAbilities) {
                if (ability.AbilityData == null) {
                    continue;
                }
                if (ability.BattleAbilityEffects == null) {
                    continue;
                }
                if (ability.Type == AbilityTypes.Passive) {
                    continue;
                }
                if (ability.ActivationsThisRound >= ability.MaximumActivationsThisRound) {
                    continue;
                }
                if (ability.APCost > BattleManager.Instance.AP) {
                    continue;
                }

                foreach(CharacterManager target in BattleManager.Instance.CharacterManagers) {
                    if (ability.MeetsTargetingRequirements(target)) {
                        BattleOption finalOption = new BattleOption();

                        finalOption.AbilityId = ability.AbilityData.ID;
                        finalOption.SourceId = character.BattleCharacterGuid;
                        finalOption.TargetId = target.BattleCharacterGuid;

                        Options.Add(finalOption);
                    }
                }
            }
        }

        //If the battle boost was used, ignore adding it
        if (CachedAccount.BattleBoostConsumed) {
            // CachedAccount is non-null here when called from OnTurnStartIn, which checks it
            // first. A consumed boost is excluded only in Raid, Championship and Range battles; in
            // other types it can still be offered if the checks below pass.
            if (BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.Raid ||
                BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.Championship ||
                BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.Range) 
            {
                return;
            }
        }

        //If we dont have ANY battle boosts, ignore adding it
        if (CachedAccount.BattleBoostID == 0) {
            return;
        }

        if (!BattleManager.Instance.BattleBoosts.ContainsKey(TeamId)) {
            return;
        }

        // The boost is stored per team in BattleManager and must pass the same usability checks as
        // character abilities, except that passiveness is read from AbilityData.AbilityType.
        BattleAbility battleBoost = BattleManager.Instance.BattleBoosts[TeamId];

        if (battleBoost == null) {
            return;
        }
        if (battleBoost.AbilityData == null) {
            return;
        }
        if (battleBoost.BattleAbilityEffects == null) {
            return;
        }
        if (battleBoost.AbilityData.AbilityType == AbilityTypes.Passive) {
            return;
        }
        if (battleBoost.ActivationsThisRound >= battleBoost.MaximumActivationsThisRound) {
            return;
        }
        if (battleBoost.APCost > BattleManager.Instance.AP) {
            return;
        }

        foreach (CharacterManager target in BattleManager.Instance.CharacterManagers) {
            if (battleBoost.MeetsTargetingRequirements(target)) {
                BattleOption finalOption = new BattleOption();

                finalOption.AbilityId = battleBoost.AbilityData.ID;
                // An empty SourceId marks a battle boost option. ExecuteOption_Routine,
                // CanUseAbility and GetDefaultCharacter rely on it to tell boosts from character
                // abilities.
                finalOption.SourceId = Guid.Empty;
                finalOption.TargetId = target.BattleCharacterGuid;

                Options.Add(finalOption);
            }
        }
    }

    /// <summary>
    /// The AI_Base class will shuffle the generated options randomly.
    /// </summary>
    public virtual void ProcessOptions() {
        //No need to process sorting if theres 1 object in the list
        if (Options == null || Options.Count < 2) {
            return;
        }

        // Fisher–Yates shuffle: n walks down from the last index to 1, swapping slot n with a
        // random k in [0, n], which holds while GetRandomFloat returns values below 1. Example
        // with three options: n=2 and a roll of 0.5 give k=FloorToInt(1.5)=1, swapping slots 1 and
        // 2.
        int n = Options.Count;
        while (n > 1) {
            n--;

            int k = Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * (n + 1));

            BattleOption value = Options[k];

            Options[k] = Options[n];
            Options[n] = value;
        }
    }

    /// <summary>
    /// The AI_Base class will execute the first element of the shuffled options after it has been generated.
    /// </summary>
    public virtual void PerformLogic() {
        if (Options == null || Options.Count < 1) {
            return;
        }

        // Taking the first shuffled option weights every triple equally, so a character with more
        // ability/target pairs is more likely to act.
        this.ExecuteOption(Options[0]);
    }

    public virtual void RemoteExecuteOption(BattleOption option) {
        // Runs the given option through the same guarded coroutine; nothing checks that the option
        // is in Options.
        this.ExecuteOption(option);
    }

    /// <summary>
    /// Handles using an ability, choosing the target, and ending the turn.
    /// </summary>
    /// <param name="option"></param>
    public void ExecuteOption(BattleOption option) {
        // The coroutine sets isExecuting before its first yield, and StartCoroutine runs that part
        // at once, so a second call in the same frame is already refused.
        if (this.isExecuting) {
            Debug.LogWarning("Attempted to execute an option while already executing another option.");
            return;
        }

        this.StartCoroutine(this.ExecuteOption_Routine(option));
    }

    protected virtual IEnumerator ExecuteOption_Routine(BattleOption option) {
        this.isExecuting = true;

        // Waits for pending battle processing and then 0.25 s, before checking that no ability is
        // mid-execution.
        while(BattleManager.IsWaitingOnProcessing()) {
            yield return null;
        }

        yield return new WaitForSeconds(0.25f);

        // Every early exit clears isExecuting; otherwise every later ExecuteOption call on this
        // component would be refused.
        if (BattleManager.Instance == null || BattleManager.Instance.ExecutingAbility) {
            Debug.LogWarning("AI_Base.ExecuteOption_Sequence Warning: Attempted to execute a second ability during the turn..");
            this.isExecuting = false;
            yield break;
        }
        if (option == null || option.AbilityId < 1) {
            Debug.LogWarning("AI_Base.ExecuteOption_Sequence Warning: Invalid option data selected. This should not happen.");
            this.isExecuting = false;
            yield break;
        }

        //Get the ability, select the caster and ability
        BattleAbility ability = (option.SourceId == Guid.Empty) ? BattleManager.GetBattleBoost(this.TeamId) : BattleManager.GetBattleAbility(BattleManager.GetCharacterManager(option.SourceId), option.AbilityId);
        // Caster, then ability, then, after a delay, target are selected in that order through
        // BattleManager.
        BattleManager.SelectCaster(ability.SourceCharacter);
        BattleManager.SelectAbility(ability);

        if (BattleSystem.CurrentBattle != null && BattleSystem.CurrentBattle.BattleData != null) {
            // Raid and Championship battles pause for a random 0.25–1.0 s before targeting; other
            // battles, or no battle data, pause a fixed 0.25 s.
            if (BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.Raid || BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.Championship) {
                float waitTime = MathUtils.GetRandomFloat(0.25f, 1.0f);
                yield return new UnityEngine.WaitForSeconds(waitTime);
            } else {
                yield return new WaitForSeconds(0.25f);
            }
        } else {
            yield return new WaitForSeconds(0.25f);
        }
        //Get the target and select it
        CharacterManager target = BattleManager.GetCharacterManager(option.TargetId);
        BattleManager.SelectTarget(target, true);

        this.isExecuting = false;
    }

    /// <summary>
    /// Bot charge routine for Raids
    /// </summary>
    protected virtual IEnumerator BotCharge_Routine() {
        // Each pass waits a random delay of up to 2 s (GetRandomFloat times 2). The current target
        // is kept if it is alive, unencumbered and below 4 ChargeMeter stacks; otherwise a random
        // eligible active character of this team is chosen.
        while (true) {
            yield return new WaitForSeconds(BattleManager.Instance.GetRandomFloat() * 2.0f);

            if (BattleManager.Instance == null || BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleData == null) {
                break;
            }
            // Stops as soon as this team's turn begins.
            if (BattleManager.Instance.ActiveTeamId == TeamId) {
                break;
            }

            // The previous target is kept so its charge can be ended if a different character is
            // chosen.
            CharacterManager oldTarget = ChargeTarget;

            if (ChargeTarget == null || ChargeTarget.CachedCharacter.IsDead || ChargeTarget.IsEncumbered() || ChargeTarget.TotalStatusEffectStacks(EffectTypes.ChargeMeter) >= 4) {
                try {
                    List<CharacterManager> chargeTargets = new List<CharacterManager>();

                    foreach (BattleCharacterModel target in BattleSystem.CurrentBattle.BattleData.GetAccountModel(this.TeamId).Team.Characters.Where(c => c != null && !c.IsDead && c.IsActive)) {
                        CharacterManager cm = BattleManager.GetCharacterManager(target.BattleCharacterGuid);

                        if (cm == null) {
                            continue;
                        }
                        if (cm.IsEncumbered()) {
                            continue;
                        }
                        if (cm.TotalStatusEffectStacks(EffectTypes.ChargeMeter) >= 4) {
                            continue;
                        }

                        chargeTargets.Add(cm);
                    }

                    // If no character qualifies, ChargeTarget keeps its previous value, even when
                    // that character was just judged ineligible.
                    if (chargeTargets.Count > 0) {
                        // The index is FloorToInt(r * count); for example, r=0.7 with 3 candidates
                        // gives index 2.
                        ChargeTarget = chargeTargets[Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * chargeTargets.Count)];
                    }
                } catch (Exception e) {
                    // Exceptions from the search are logged and swallowed so the loop keeps
                    // running.
                    Debug.LogException(e);
                }
            }

            // Switching targets ends the old charge before the new one starts. BeginCharging is
            // skipped if the target is already charging.
            if (oldTarget != null && ChargeTarget != oldTarget) {
                oldTarget.EndCharging();
            }
            if (ChargeTarget != null && !ChargeTarget.IsCharging) {
                ChargeTarget.BeginCharging();
            }

            // Two extra frames pass before the next random wait.
            yield return null;
            yield return null;
        }
    }

    /// <summary>
    /// Returns true if the AI generated any options that can use the given battle ability.
    /// </summary>
    public bool CanUseAbility(BattleAbility ability) {
        if (ability == null) {
            return false;
        }

        // Options are matched by ability id. A boost option with that id counts; otherwise the
        // option's source must be the ability's own character.
        foreach (var option in Options) {
            if (option.AbilityId == ability.AbilityData.ID) {
                if (option.SourceId == Guid.Empty) {
                    return true;
                }
                if (ability.SourceCharacter != null && option.SourceId == ability.SourceCharacter.BattleCharacterGuid) {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true if the AI generated any options that can use the given battle character to take an action.
    /// </summary>
    public bool CanUseCharacter(CharacterManager character, bool ignoreZeroScores = false) {
        if (character == null) {
            return false;
        }

        foreach (var option in Options) {
            if (option.SourceId == character.BattleCharacterGuid) {
                // GenerateOptions in this class never sets Score, so this filter depends on the
                // BattleOption default or on a subclass assigning scores.
                if (option.Score <= 0 && ignoreZeroScores) {
                    continue;
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true if the AI generated any options to target the given target with the given ability and source.
    /// </summary>
    public bool CanTargetCharacter(BattleAbility ability, CharacterManager target) {
        // The ability must belong to this AI's team. When it has no SourceCharacter, any option
        // with its id qualifies, boost options included.
        if (ability == null || ability.AbilityData == null || ability.TeamId != TeamId || target == null) {
            return false;
        }

        foreach (var option in Options) {
            if (option.AbilityId != ability.AbilityData.ID) {
                continue;
            }
            if (ability.SourceCharacter != null && ability.SourceCharacter.BattleCharacterGuid != option.SourceId) {
                continue;
            }

            if (option.TargetId == target.BattleCharacterGuid) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Get the id of the first usable ability from the given caster.
    /// </summary>
    public int GetAbilityIdForCaster(CharacterManager caster, bool allowFriendlyTargetingAbilities = true) {
        if (caster == null) {
            return 0;
        }

        if (Options == null || Options.Count < 1) {
            return 0;
        }

        //Find a positive match for the given caster
        foreach (var option in Options) {
            if (option == null) {
                continue;
            }
            // Only negative scores are skipped; a score of zero passes.
            if (option.Score < 0) {
                continue;
            }
            if (option.SourceId != caster.BattleCharacterGuid) {
                continue;
            }
            if (option.AbilityId < 1) {
                continue;
            }

            bool isFriendlyTargetingAbility = false;

            // With allowFriendlyTargetingAbilities false, the first matching option decides: if
            // its ability targets allies, 0 is returned at once without checking later options.
            if (!allowFriendlyTargetingAbilities) {
                foreach (BattleAbility ability in caster.AllAbilities) {
                    if (ability.AbilityData.ID != option.AbilityId) {
                        continue;
                    }

                    isFriendlyTargetingAbility = ability.TargetsAllies;
                    break;
                }
            }

            if (isFriendlyTargetingAbility) {
                return 0;
            }

            return option.AbilityId;
        }

        return 0;
    }

    /// <summary>
    /// Get the target of the first option for the given ability.
    /// </summary>
    public Guid GetTargetForAbility(BattleAbility ability) {
        if (ability == null) {
            return Guid.Empty;
        }

        foreach (var option in Options) {
            // Returns the first non-empty target for the ability id regardless of source, so
            // another character's option with the same ability id can match.
            if (option.AbilityId == ability.AbilityData.ID) {
                if (option.TargetId == Guid.Empty) {
                    continue;
                }

                return option.TargetId;
            }
        }

        return Guid.Empty;
    }

    /// <summary>
    /// Get the caster of the optimal ability.
    /// </summary>
    public Guid GetDefaultCharacter(bool ignoreBattleBoosts = false) {
        if (Options.Count < 1) {
            return Guid.Empty;
        }

        if (!ignoreBattleBoosts) {
            // Options[0] is the option base PerformLogic executes; when it is a boost, the result
            // is Guid.Empty unless ignoreBattleBoosts is set.
            return Options[0].SourceId;
        } else {
            foreach (BattleOption option in Options) {
                if (option.SourceId != Guid.Empty) {
                    return option.SourceId;
                }
            }
        }

        return Guid.Empty;
    }

    /// <summary>
    /// Adds an assigned AI to the given game object based on the provided AI enum value.
    /// </summary>
    public static AI AddComponentForAIType(GameObject target, AITypes type) {
        // AI_Simple derives from AI_Smart. An unknown type logs an error and returns null with no
        // component added; the caller still has to call Init on a returned component.
        switch (type) {
            case AITypes.Simple:
                return target.AddComponent<AI_Simple>();

            case AITypes.Smart:
                return target.AddComponent<AI_Smart>();
            case AITypes.Tutorial:
                return target.AddComponent<AI_Tutorial>();
        }

        Debug.LogError(string.Format("Unable to locate Component for AIType [{0}]", type));
        return null;
    }
}

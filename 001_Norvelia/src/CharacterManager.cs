/*
 * Binds a single battle character to a Unity component and resolves that character's account and
 * model lazily from BattleSystem.CurrentBattle, using TeamId and BattleCharacterGuid. Damage,
 * heals, revives and remote health changes are written to the model through BattleEvents
 * allocation hooks, and their floating text is shown at once or queued until a later battle event
 * flushes it. The component also builds status-effect and battle-ability components on its
 * GameObject, drives the targeting and confirmation reticles around its world object, and runs a
 * per-frame charge meter. Init must run after TeamId and BattleCharacterGuid are set, because it
 * subscribes to BattleEvents and reads CachedCharacter. Unload unsubscribes and tears down over
 * several frames. The static fields are shared by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.Social.Models;
using UnityEngine;

public class CharacterManager : MonoBehaviour
{
    /// <summary>
    /// The team id is also the key into BattleData.Players. It is compared with Account.AccountID
    /// to tell whether this character belongs to the local player.
    /// </summary>
    private int _teamId;
    /// <summary>
    /// Matched against each team character's BattleCharacterGuid to resolve CachedCharacter.
    /// </summary>
    private Guid _battleCharacterGuid;
    /// <summary>
    /// The visible model in the scene; reticles and the charge effect are placed relative to it.
    /// SetWorldObject destroys the previous one before replacing it.
    /// </summary>
    private GameObject WorldObject;
    /// <summary>
    /// Becomes true when ShowHealthChange first displays this character as dead, so
    /// ClientCharacterDefeated is raised once per death; Reanimate clears it.
    /// </summary>
    public bool isVisuallyDead;
    public ClickableCharacter Clickable;
    public int PositionalIndex = -1;
    /// <summary>
    /// Each reticle object is created lazily from a Resources prefab on its first activation and
    /// parented under the battle scene's effects. Every Activate method hides the other reticles.
    /// </summary>
    private GameObject HealingReticle;
    private GameObject SelfReticle;
    private GameObject EnemyReticle;
    private GameObject RandomReticle;
    private GameObject ConfirmationReticle;
    /// <summary>
    /// Holds the targeting reticle that was visible when the confirmation reticle replaced it, so
    /// DeactivateConfirmationReticles can show it again.
    /// </summary>
    private GameObject LastReticle;
    /// <summary>
    /// Spawned by BeginCharging and destroyed by EndCharging.
    /// </summary>
    private GameObject ChargeEffect;
    public FloatingHealthBar HealthBar;
    public FloatingChargeBar ChargeBar;
    public int Stacks = 0;
    public float PoisonDamage = 0f;
    public float HealOverTimeAmount = 0f;
    /// <summary>
    /// Runs from 0 to 1. Update adds 0.25 per second of game time, so a full charge takes 4
    /// seconds; EndCharging and OnTargetImpact reset it to 0.
    /// </summary>
    public float Charge = 0f;
    public bool IsCharging = false;
    public float floatingObjects = 0f;
    public Vector3 StartingPosition;
    public Vector3 StartingRotation;
    /// <summary>
    /// Floating-text entries waiting for their trigger. QueueHealthChange merges matching entries,
    /// and ShowHealthChange removes an entry once it is displayed.
    /// </summary>
    private List<QueuedText> HealthChanges = new List<QueuedText>();
    /// <summary>
    /// Every BattleAbility component that Init created from the character's own abilities and its
    /// equipped items.
    /// </summary>
    public List<BattleAbility> AllAbilities = new List<BattleAbility>(); 
    /// <summary>
    /// Ordered list rebuilt by SetActiveAbilities: base abilities first, then item abilities.
    /// </summary>
    public List<BattleAbility> ActiveAbilities = new List<BattleAbility>();
    /// <summary>
    /// StatusEffect components attached to this GameObject. Effect types without a component exist
    /// only in CachedCharacter.StatusEffects.
    /// </summary>
    public List<StatusEffect> ActiveEffects = new List<StatusEffect>();
    public BlobShadow CharacterBlobShadow;
    /// <summary>
    /// The first Init subscribes to events and restores saved status effects; later calls only
    /// rebuild the abilities.
    /// </summary>
    bool Initialized = false;
    public bool IsSwapping = false;
    public static CharacterManager lastSelected;
    /// <summary>
    /// Static, so only one slow-time sequence runs at a time across all characters.
    /// </summary>
    public static bool DeathTimeSlowed = false;

    /// <summary>
    /// Assigning a different guid drops the cached character, so the next CachedCharacter read
    /// searches the team again.
    /// </summary>
    public Guid BattleCharacterGuid
    {
        get{ return _battleCharacterGuid; }
        set
        {
            if (_battleCharacterGuid != value)
            {
                _cachedCharacter = null;
                _battleCharacterGuid = value;
            }

            _battleCharacterGuid = value;
        }
    }

    /// <summary>
    /// Both caches are cleared on change, because the account lookup is keyed by team id and the
    /// character lookup goes through the account.
    /// </summary>
    public int TeamId
    {
        get{ return _teamId; }
        set
        {
            if (_teamId != value)
            {
                _cachedAccount = null;
                _cachedCharacter = null;
                _teamId = value;
            }
        }
    }

    private BattleAccountModel _cachedAccount = null;
    /// <summary>
    /// Returns null until the battle, its data and the Players entry for TeamId all exist. A null
    /// result is not cached, so later reads retry. Once found, the account is kept until TeamId
    /// changes.
    /// </summary>
    public BattleAccountModel CachedAccount
    {
        get
        {
            if (_cachedAccount != null)
            {
                return _cachedAccount;
            }

            if (BattleSystem.CurrentBattle == null)
            {
                return null;
            }

            if (BattleSystem.CurrentBattle.BattleData == null)
            {
                return null;
            }

            if (!BattleSystem.CurrentBattle.BattleData.Players.ContainsKey(TeamId))
            {
                return null;
            }

            _cachedAccount = BattleSystem.CurrentBattle.BattleData.Players[TeamId];
            return _cachedAccount;
        }
    }


    private BattleCharacterModel _cachedCharacter = null;
    /// <summary>
    /// Searches the account's team linearly for the entry whose guid equals BattleCharacterGuid.
    /// With no match it stays null and the next read searches again. ApplyDamage, ApplyHeal,
    /// ApplyRevive and similar methods read it without a null check, so the character must already
    /// resolve when they are called.
    /// </summary>
    public BattleCharacterModel CachedCharacter
    {
        get
        {
            if (_cachedCharacter != null)
            {
                return _cachedCharacter;
            }

            if (CachedAccount == null) { return null; }
            if (CachedAccount.Team == null) { return null; }
            if (CachedAccount.Team.Characters == null || CachedAccount.Team.Characters.Count == 0)
            {
                return null;
            }

            foreach (var character in CachedAccount.Team.Characters)
            {
                if (character.BattleCharacterGuid != BattleCharacterGuid)
                {
                    continue;
                }
                _cachedCharacter = character;
                break;
            }

            return _cachedCharacter;
        }
    }

    /// <summary>
    /// Shows the casting reticle when this character finishes loading while BattleManager already
    /// has it as the current caster.
    /// </summary>
    private void OnCharacterLoaded(CharacterManager character)
    {
        if (character != this) { return;}

        if (BattleManager.Instance.CurrentCaster == this)
        {
            ActivateCastingReticle();
        }
    }

    /// <summary>
    /// When another character becomes the caster, this one drops its casting reticle. When this one
    /// is selected, DeactivateTargetingReticles hides the targeting reticles and then re-shows the
    /// casting reticle, because this character is now the current caster.
    /// </summary>
    private void OnCasterSelected(CharacterManager caster)
    {
        if (caster != this)
        {
            DeactivateCastingReticle();
            return;
        }

        DeactivateTargetingReticles();
    }

    /// <summary>
    /// Every character hides its health bar and then asks the AI of the ability's owning account
    /// whether it is a valid target. If no AI exists for that account, the character is treated as
    /// not targetable. Valid targets get a reticle through Target and show their health bar only
    /// when they are on the local player's team. A null ability clears the targeting reticles.
    /// </summary>
    private void OnAbilitySelected(BattleAbility ability)
    {
        if (HealthBar != null) { HealthBar.DisableBar(); }
        if (ability == null)
        {
            DeactivateTargetingReticles();
            return;
        }

        AI abilityOwner = AI.GetAIForAccount(ability.CachedAccount.ID);
        if(abilityOwner != null && abilityOwner.CanTargetCharacter(ability,this))
        {
            Target(ability);
            if (TeamId == Account.AccountID && HealthBar != null) { HealthBar.EnableBar(); }
        }
        else
        {
            DeactivateTargetingReticles();
        }
    }

    /// <summary>
    /// A defeated character stops charging and hides all of its reticles.
    /// </summary>
    void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
    {
        if (character != this) { return;}

        EndCharging();
        DeactivateAllReticles();
    }

    /// <summary>
    /// Plays the Knockout sound and returns as soon as any teammate is still alive. For example,
    /// with two of three characters dead, the third still living means only the sound plays. When
    /// the whole team is dead, the slow-time sequence starts unless one is already running.
    /// </summary>
    void OnClientCharacterDefeated(CharacterManager src)
    {
        if (this != src) return;

        if (CachedAccount == null) { return;}
        if (CachedAccount.Team == null) { return;}
        if (CachedAccount.Team.Characters == null) { return;}
        foreach (BattleCharacterModel character in CachedAccount.Team.Characters)
        {
            if (character.IsDead)
            {
                continue;
            }
            SoundManager.ExecuteSoundEvent("Knockout");
            return;
        }

        if (DeathTimeSlowed) { return;}
        StartCoroutine(SlowTimeOnDeath());
    }

    /// <summary>
    /// Marks the slow-down as running, passes 0.22 and 2.5 to TimeManager.MultiplyTimescale, plays
    /// FinalKnockout, and waits 2.5 seconds through DisplayUtils.WaitForRealSeconds before allowing
    /// another run.
    /// </summary>
    private IEnumerator SlowTimeOnDeath()
    {
        DeathTimeSlowed = true;
        TimeManager.MultiplyTimescale(0.22f, 2.5f);
        SoundManager.ExecuteSoundEvent("FinalKnockout");
        yield return StartCoroutine(DisplayUtils.WaitForRealSeconds(2.5f));
        DeathTimeSlowed = false;
    }

    void OnAbilityConfirmed(BattleAbility ability)
    {
           // The static helper hides reticles on every character, not only this one.
           ClearAllReticles();
    }

    void OnAbilityAnimationComplete(BattleAbility ability)
    {
        // Iterates a copy, because ShowHealthChange removes entries from HealthChanges; removing
        // from the list while enumerating it directly would throw an InvalidOperationException.
        foreach (QueuedText healthChange in HealthChanges.ToList())
        {
            if (healthChange.Trigger != QueuedTextTriggers.OnAbilityComplete)
            {
                continue;
            }
            ShowHealthChange(healthChange);
        }
    }

    void OnTargetImpact(CharacterManager source, CharacterManager target)
    {
        if (target != this)
        {
            return;
        }
        // Being hit resets the charge meter without calling EndCharging, so IsCharging and the
        // charge effect stay as they were.
        Charge = 0f;
    }

    void OnVisualImpact(BattleAbility ability, CharacterManager target)
    {
        // Flushes every entry queued for OnVisualImpact. It iterates a copy for the same reason as
        // the ability-complete handler.
        foreach (QueuedText healthChange in HealthChanges.ToList())
        {
            if (healthChange.Trigger != QueuedTextTriggers.OnVisualImpact)
            {
                continue;
            }
            ShowHealthChange(healthChange);
        }
    }

    void OnTurnEndIn()
    {
        // Turn end shows every queued entry except those tied to OnRoundEnd, which wait for
        // OnRoundEndOut.
        foreach (QueuedText healthChange in HealthChanges.ToList())
        {
            if (healthChange.Trigger == QueuedTextTriggers.OnRoundEnd)
            {
                continue;
            }
            ShowHealthChange(healthChange);
        }

        DeactivateAllReticles();
    }

    private void OnRoundStartOut(int round)
    {
        // Each round start rebuilds the ordered ability list.
        SetActiveAbilities();
    }

    void OnRoundEndOut(int round)
    {
        // Without a world object there is nothing to anchor text to, so the flush is skipped and
        // entries stay queued.
        if (GetWorldObject() == null) { return;}
        if (HealthChanges == null) { return; }

        EndCharging();
        // Round end shows every remaining entry, whatever its trigger.
        foreach (QueuedText healthChange in HealthChanges.ToList())
        {
            ShowHealthChange(healthChange);
        }
    }

    /// <summary>
    /// Damage flow: reject dead targets and non-positive amounts, let allocation listeners change
    /// the amount by ref, floor it, lower HealthMod with a floor of minus Health, update damage
    /// statistics, raise events, then show or queue the text. Example: Health 100, HealthMod -90,
    /// damage 25 gives max(-100, -115) = -100. The statistics add the full floored 25, not the 10
    /// that was left.
    /// </summary>
    public void ApplyDamage(BattleAbilityEffect source, float amount, QueuedTextTriggers trigger, bool skipAllocation = false, string icon = "")
    {
        if (CachedCharacter.IsDead) { return; }
        if (amount <= 0) { return;}

        if (!skipAllocation)
        {
            // Listeners can reduce or raise the amount. Passing skipAllocation bypasses them.
            BattleEvents.DamageAllocation(source, this, icon, ref amount);    
        }

        // When allocation leaves nothing to apply, health is untouched and only text is produced.
        // For example, a fully absorbed hit of 0 displays as -0.
        if (amount <= 0)
        {
            QueuedText queuedText = new QueuedText(source, -amount, QueuedTextTypes.Damage, trigger, icon, string.Empty);
            if (trigger == QueuedTextTriggers.Immediate)
            {
                ShowHealthChange(queuedText);
                    }
            else
            {
                QueueHealthChange(queuedText);
            }
            return;
        }

        // Flooring happens after allocation, so 12.7 becomes 12.
        amount = Mathf.FloorToInt(amount);
        CachedCharacter.HealthMod = Math.Max((CachedCharacter.Health*-1),CachedCharacter.HealthMod - Mathf.FloorToInt(amount));
        
        // An amount between 0 and 1 floors to 0, which changes no health and skips the damage
        // events and statistics, although text is still shown.
        if (amount != 0)
        {
            BattleEvents.DamageApplied(source, this, icon, amount);
            CachedCharacter.DamageTakenThisBattle += (int)amount;
            CachedCharacter.DamageTakenThisRound += (int)amount;
            // The attacker's dealt-damage counters are credited only when the source effect has a
            // source character.
            if (source != null && source.SourceCharacter != null)
            {
                source.SourceCharacter.CachedCharacter.DamageDealtThisRound += (int) amount;
                source.SourceCharacter.CachedCharacter.DamageDealtThisBattle += (int) amount;
            }
        }
        BattleEvents.CharacterHealthModified(this);

        // The defeat flags and CharacterDefeated follow the model's new state right away. The
        // visual defeat comes later, when the text is shown.
        if (CachedCharacter.IsDead)
        {
            CachedCharacter.DefeatedThisBattle = true;
            CachedCharacter.DefeatedThisRound = true;
            BattleEvents.CharacterDefeated(this, source);
        }

        QueuedText data = new QueuedText(source, -amount, QueuedTextTypes.Damage, trigger, icon, string.Empty);
        if (trigger == QueuedTextTriggers.Immediate)
        {
            ShowHealthChange(data);
        }
        else
        {
            QueueHealthChange(data);
        }

        
    }


    /// <summary>
    /// Unlike damage, healing is floored before allocation and always runs the HealAllocation
    /// listeners. HealthMod is capped at 0, so health never rises above its base. Example:
    /// HealthMod -10 and a heal of 25 give min(0, 15) = 0.
    /// </summary>
    public  void ApplyHeal(BattleAbilityEffect source, float amount, QueuedTextTriggers trigger, bool skipAllocation = false, string icon = "")
    {
        if (CachedCharacter.IsDead) { return; }
        if (amount <= 0) { return;}

        amount = Mathf.FloorToInt(amount);

        BattleEvents.HealAllocation(source, this, icon, ref amount);

        if (amount <= 0)
        {
            return;
        }

        CachedCharacter.HealthMod = Math.Min(0, CachedCharacter.HealthMod + Mathf.FloorToInt(amount));
        BattleEvents.CharacterHealthModified(this);
        BattleEvents.HealApplied(source, this, icon, amount);

        // Damage taken is reduced by the full healed amount, and healing received is increased by
        // the same amount.
        CachedCharacter.DamageTakenThisBattle -= (int)amount;
        CachedCharacter.DamageTakenThisRound -= (int)amount;
        CachedCharacter.HealingReceivedThisRound += (int)amount;
        CachedCharacter.HealingReceivedThisBattle += (int)amount;

        QueuedText data= new QueuedText(source, amount, QueuedTextTypes.Heal, trigger, icon, string.Empty);
        if (trigger == QueuedTextTriggers.Immediate)
        {
            ShowHealthChange(data);
        }
        else
        {
            QueueHealthChange(data);
        }
    }


    /// <summary>
    /// Only a dead character can be revived. CharacterReviveRequested listeners may set blocked
    /// unless forceAllocation is set. A started revive restores health, shows the heal immediately,
    /// clears both defeated flags, and schedules the visual Reanimate after the delay. Returns true
    /// only when the revive was started.
    /// </summary>
    public bool ApplyRevive(BattleAbilityEffect source, float amount, float delay, bool forceAllocation = false)
    {
        if (!CachedCharacter.IsDead)
        {
            return false;
        }

        bool blocked = false;
        if (!forceAllocation)
        {
            BattleEvents.CharacterReviveRequested(this, ref blocked);
        }

        if (blocked)
        {
            return false;
        }

        
        amount = Mathf.FloorToInt(amount);
        // Like a heal, the revive's HealthMod is capped at 0.
        CachedCharacter.HealthMod = Math.Min(0, CachedCharacter.HealthMod + Mathf.FloorToInt(amount));
        BattleEvents.CharacterHealthModified(this);
        QueuedText data = new QueuedText(source, amount, QueuedTextTypes.Heal, QueuedTextTriggers.Immediate, string.Empty, string.Empty);
        ShowHealthChange(data);

        CachedCharacter.DefeatedThisBattle = false;
        CachedCharacter.DefeatedThisRound = false;

        StartCoroutine(Reanimate_Sequence(delay));
        return true;
    }

    /// <summary>
    /// A positive amount is damage and a negative one is a heal. HealthMod is clamped between minus
    /// Health and 0. Example: Health 100, HealthMod -20 and amount -30 give -20 + 30 = 10, clamped
    /// to 0. The source is a text label with a language id that is passed through to the floating
    /// text.
    /// </summary>
    public void ApplyRemoteHealthModification(string source, int sourceLanguageId, int amount)
    {
        if (CachedCharacter.IsDead) { return; }
        float value = amount;
        BattleEvents.RemoteDamageAllocation(source, sourceLanguageId, this, ref value);
        // Allocation listeners work on a float copy, and the result is floored back to an int.
        amount = Mathf.FloorToInt(value);
        CachedCharacter.HealthMod = Math.Min(0, Math.Max((CachedCharacter.Health * -1), CachedCharacter.HealthMod - Mathf.FloorToInt(amount)));
        
        if (amount != 0)
        {
            if (amount < 0)
            {
                BattleEvents.RemoteHealApplied(source, sourceLanguageId, this,amount);
            }
            else
            {
                BattleEvents.RemoteDamageApplied(source, sourceLanguageId, this, amount);
            }
            
        }
        // The text has no effect source, so QueueHealthChange merging does not apply; it is always
        // shown immediately.
        QueuedText data = new QueuedText(null, amount, amount < 0 ? QueuedTextTypes.Heal : QueuedTextTypes.Damage, QueuedTextTriggers.Immediate, string.Empty, source,
            sourceLanguageId);
        ShowHealthChange(data);
        BattleEvents.CharacterHealthModified(this);
        if (CachedCharacter.IsDead)
        {
            BattleEvents.CharacterDefeated(this, null);
        }
    }

    #region Status Effects

    /// <summary>
    /// Builds a status-effect model and hands it to the model-based overload. A source effect's
    /// TargetRestriction filters targets: DeadOnly skips living characters and LivingOnly skips
    /// dead ones. Each call creates a new Id, so repeated calls add separate entries rather than
    /// replacing one.
    /// </summary>
    public void ApplyEffect(BattleAbilityEffect source, EffectTypes effectType, int nameId, int stacks = 1, float potency = 0f, bool isNegative = false, bool isDispellable = true, bool isVisible = true, string iconOverride = "", string fxOverride = "")
    {
        if (source != null)
        {
            switch (source.TargetRestriction)
            {
                case TargetingRestrictions.DeadOnly:
                    if (!CachedCharacter.IsDead)
                    {
                        return;
                    }
                    break;
                case TargetingRestrictions.LivingOnly:
                    if (CachedCharacter.IsDead)
                    {
                        return;
                    }
                    break;
            }
        }

        BattleStatusEffectModel model = new BattleStatusEffectModel();
        model.Id = Guid.NewGuid();
        model.Type = effectType;
        model.NameId = nameId;
        model.Stacks = stacks;
        model.Potency = potency;
        model.Target = BattleCharacterGuid;
        model.FXOverride = fxOverride;
        model.IconOverride = iconOverride;
        model.IsDispellable = isDispellable;
        model.IsNegative = isNegative;
        model.IsVisible = isVisible;
        
        if (source != null)
        {
            // The source guid is empty when the source effect has no character, and the ability id
            // is 0 when it has no ability.
            model.Source = source.SourceCharacter == null ? Guid.Empty : source.SourceCharacter.CachedCharacter.BattleCharacterGuid;
            model.SourceAbility = source.SourceAbility == null ? 0 : source.SourceAbility.AbilityData.ID;
            model.SourceAccount = source.TeamId;
        }
        else
        {
            // Not a secret ability created by another ability instance
            model.Source = Guid.Empty;
            model.SourceAbility = 0;
            model.SourceAccount = 0;
        }
        ApplyEffect(model);
    }
    
    /// <summary>
    /// Used both for new effects and by Init to restore saved models. A StatusEffectAdded listener
    /// can veto the effect. When a component exists for the type, it receives the model, is
    /// initialised and is tracked. The model is then replaced in place if an entry with the same Id
    /// exists, which is the case for restored models, and appended otherwise. Activate runs only
    /// when the model has not activated yet, so restored effects are not activated twice.
    /// </summary>
    public  void ApplyEffect(BattleStatusEffectModel model)
    {
        if (model == null) { return;}
        bool blocked = false;
        BattleEvents.StatusEffectAdded(model,ref blocked);
        if (blocked)
        {
            return;
        }

        StatusEffect effectToAdd = AddStatusEffectComponent(model.Type);
        if (effectToAdd != null)
        {
            effectToAdd.Data = model;
            effectToAdd.Init();
            ActiveEffects.Add(effectToAdd);
        }

        
        int existingIndex = -1;
        // Expects StatusEffects to be non-null; Init creates the list before restoring.
        for (int i = 0; i < CachedCharacter.StatusEffects.Count; i++)
        {
            if (CachedCharacter.StatusEffects[i].Id != model.Id)
            {
                continue;
            }
            existingIndex = i;
            break;
        }

        if (existingIndex >= 0)
        {
            CachedCharacter.StatusEffects[existingIndex] = model; 
        }
        else
        {
            CachedCharacter.StatusEffects.Add(model);
        }

        // Types without a client component are only stored on the character.
        if (effectToAdd == null)
        {
            return;
        }

        if (!effectToAdd.Data.HasActivated)
        {
            effectToAdd.Activate();
        }

        // StatusEffectApplied is raised only for effects that have a component.
        BattleEvents.StatusEffectApplied( effectToAdd);
    }

    /// <summary>
    /// Effects not in ActiveEffects are ignored, so a second removal of the same effect does
    /// nothing. The model list is rebuilt without entries that share the effect's Id, then the
    /// component's Remove runs, the event is raised, and the component is destroyed.
    /// </summary>
    public void RemoveEffect(StatusEffect effect)
    {
        if (effect == null) { return;}
        if (effect.Data == null) { return;}
        if (!ActiveEffects.Contains(effect))
        {
            return;
        }
        ActiveEffects.Remove(effect);
        if (CachedCharacter != null && CachedCharacter.StatusEffects != null)
        {
            List<BattleStatusEffectModel> updatedModels = new List<BattleStatusEffectModel>();
            foreach (BattleStatusEffectModel model in CachedCharacter.StatusEffects)
            {
                if (model.Id != effect.Data.Id)
                {
                    updatedModels.Add(model);                    
                }
            }
            CachedCharacter.StatusEffects = updatedModels;
        }
        effect.Remove();
        BattleEvents.StatusEffectRemoved(effect);
        Destroy(effect);
    }

    public void RemoveAllEffects()
    {
        if (ActiveEffects == null || ActiveEffects.Count == 0) { return; }
        // Each RemoveEffect call shrinks ActiveEffects, so the loop keeps removing the head until
        // the list is empty.
        while (ActiveEffects.Count > 0)
        {
            RemoveEffect(ActiveEffects[0]);
        }
    }

    /// <summary>
    /// Matches are collected first, because RemoveEffect modifies ActiveEffects and a foreach over
    /// that list cannot survive changes. When a source is given, only effects whose SourceCharacter
    /// equals it are removed.
    /// </summary>
    public void RemoveAllEffectsByType(EffectTypes type, CharacterManager source = null)
    {
        List<StatusEffect> effects = new List<StatusEffect>();
        foreach (StatusEffect effect in ActiveEffects)
        {
            if (effect.Data.Type != type)
            {
                continue;
            }
            if (source != null)
            {
                if (effect.SourceCharacter != source)
                {
                    continue;
                }
            }
            effects.Add(effect);
        }

        foreach (StatusEffect effect in effects)
        {
            RemoveEffect(effect);
        }
    }

    /// <summary>
    /// Collects first and removes afterwards, for the same reason as RemoveAllEffectsByType.
    /// </summary>
    public void RemoveAllEffectsExceptType(EffectTypes type)
    {
        List<StatusEffect> effects = new List<StatusEffect>();
        foreach (StatusEffect effect in ActiveEffects)
        {
            if (effect.Data.Type == type)
            {
                continue;
            }
            effects.Add(effect);
        }

        foreach (StatusEffect effect in effects)
        {
            RemoveEffect(effect);
        }
    }

    /// <summary>
    /// Maps an effect type to the StatusEffect subclass attached for it. Types that end in break
    /// return null, which makes ApplyEffect keep them as model-only entries. Types not listed log
    /// an error and also return null.
    /// </summary>
    private StatusEffect AddStatusEffectComponent(EffectTypes type)
    {
        switch (type)
        {
            case EffectTypes.Adrenaline:
                return gameObject.AddComponent<StatusEffect_Adrenaline>();
            case EffectTypes.Ambush:
                return gameObject.AddComponent<StatusEffect_Ambush>();
            case EffectTypes.Anger:
                break;
            case EffectTypes.Barrier:
                break;
            case EffectTypes.Bleed:
                break;
            case EffectTypes.Block_Healing_Any:
                break;
            case EffectTypes.Block_Healing_Magical:
                break;
            case EffectTypes.Block_Healing_Physical:
                break;
            case EffectTypes.Block_Healing_Special:
                break;
            case EffectTypes.Block_Range_Any:
                break;
            case EffectTypes.Block_Range_Long:
                break;
            case EffectTypes.Block_Range_Medium:
                break;
            case EffectTypes.Block_Range_Short:
                break;
            case EffectTypes.Bonus_Steal_RandomBuff:
                break;
            case EffectTypes.Ceasefire:
                break;
            case EffectTypes.Bitten:
                return gameObject.AddComponent<StatusEffect_Bitten>();
            case EffectTypes.Blessed:
                return gameObject.AddComponent<StatusEffect_Blessed>();
            case EffectTypes.Bloodbath:
                return gameObject.AddComponent<StatusEffect_Bloodbath>();
            case EffectTypes.Bloodlust:
                return gameObject.AddComponent<StatusEffect_Bloodlust>();
            case EffectTypes.Brainwash:
                break;
            case EffectTypes.Buff:
                return gameObject.AddComponent<StatusEffect_Buff>();
            case EffectTypes.Cast_Block:
                break;
            case EffectTypes.Charge:
                return gameObject.AddComponent<StatusEffect_Charge>();
            case EffectTypes.ChargeDrain:
                break;
            case EffectTypes.ChargeRush:
                // ChargeRush is backed by StatusEffect_ChargeKill.
                return gameObject.AddComponent<StatusEffect_ChargeKill>();
            case EffectTypes.Cocoon:
                break;
            case EffectTypes.Combine:
                break;
            case EffectTypes.Combo:
                return gameObject.AddComponent<StatusEffect_Combo>();
            case EffectTypes.ComboKill:
                break;
            case EffectTypes.ComboRefund:
                break;
            case EffectTypes.CompanionLink:
                break;
            case EffectTypes.Concentrate:
                return gameObject.AddComponent<StatusEffect_Concentrate>();
            case EffectTypes.ConvertPotions:
                break;
            case EffectTypes.Cooldown:
                break;
            case EffectTypes.CooldownReset:
                break;
            case EffectTypes.CooldownResetLimit:
                break;
            case EffectTypes.CooldownResetMagical:
                break;
            case EffectTypes.CooldownResetPhysical:
                break;
            case EffectTypes.CooldownResetRange:
                break;
            case EffectTypes.CooldownResetRangeLong:
                break;
            case EffectTypes.CooldownResetRangeMedium:
                break;
            case EffectTypes.CooldownResetRangeShort:
                break;
            case EffectTypes.CordinatedStrikeSet:
                break;
            case EffectTypes.Corruption:
                break;
            case EffectTypes.CounterAdrenaline:
                break;
            case EffectTypes.CounterIncrease:
                break;
            case EffectTypes.CounterSlow:
                return gameObject.AddComponent<StatusEffect_CounterSlow>();
            case EffectTypes.CrystalForm:
                break;
            case EffectTypes.DamageApply:
                break;
            case EffectTypes.DamageBoost:
                break;
            case EffectTypes.DamageShare:
                break;
            case EffectTypes.DarkForm:
                break;
            case EffectTypes.Decoy:
                break;
            case EffectTypes.Defense:
                return gameObject.AddComponent<StatusEffect_DefBoost>();
            case EffectTypes.DefyDeath:
                return gameObject.AddComponent<StatusEffect_DefyDeath>();
            case EffectTypes.DemonicPact:
                break;
            case EffectTypes.DispelSave:
                break;
            case EffectTypes.Disarm:
                break;
            case EffectTypes.Disease:
                break;
            case EffectTypes.Disguise:
                break;
            case EffectTypes.Disrupt:
                return gameObject.AddComponent<StatusEffect_Disrupt>();
            case EffectTypes.DividePoison:
                break;
            case EffectTypes.Doom:
                return gameObject.AddComponent<StatusEffect_Doom>();
            case EffectTypes.DoubleDamageMarking:
                break;
            case EffectTypes.DoubleEffect:
                break;
            case EffectTypes.Enrage:
                return gameObject.AddComponent<StatusEffect_Enrage>();
            case EffectTypes.EvadeCounter_AllyBased:
                return gameObject.AddComponent<StatusEffect_EvadeCounter_AllyBased>();
            case EffectTypes.EvadeUpAny:
                break;
            case EffectTypes.Exalt:
                break;
            case EffectTypes.Exposed:
                return gameObject.AddComponent<StatusEffect_Exposed>();
            case EffectTypes.ExtendDurations:
                break;
            case EffectTypes.FatalDamage:
                break;
            case EffectTypes.FirstStrike:
                return gameObject.AddComponent<StatusEffect_FirstStrike>();
            case EffectTypes.Focus:
                break;
            case EffectTypes.Freeze:
                return gameObject.AddComponent<StatusEffect_Freeze>();
            case EffectTypes.Goodberry:
                break;
            case EffectTypes.GuardianCrest:
                break;
            case EffectTypes.GuardianShield:
                return gameObject.AddComponent<StatusEffect_GuardianShield>();
            case EffectTypes.GuardianTarget:
                return gameObject.AddComponent<StatusEffect_GuardianTarget>();
            case EffectTypes.Haste:
                break;
            case EffectTypes.HasteMarking:
                break;
            case EffectTypes.Heal:
                break;
            case EffectTypes.HealingReduction:
                break;
            case EffectTypes.HealOverTime:
                return gameObject.AddComponent<StatusEffect_HealOverTime>();
            case EffectTypes.HealPotencyBoost:
                break;
            case EffectTypes.Heroism:
                break;
            case EffectTypes.Hologram:
                return gameObject.AddComponent<StatusEffect_Hologram>();
            case EffectTypes.Hypnotized:
                break;
            case EffectTypes.Immunity:
                break;
            case EffectTypes.Immunized:
                return gameObject.AddComponent<StatusEffect_Immunized>();
            case EffectTypes.Implode:
                break;
            case EffectTypes.Intensity:
                break;
            case EffectTypes.Invigorate:
                break;
            case EffectTypes.Invisibility:
                break;
            case EffectTypes.Ionize:
                return gameObject.AddComponent<StatusEffect_Ionize>();
            case EffectTypes.Jinx:
                break;
            case EffectTypes.KillOnHeal:
                break;
            case EffectTypes.KillResistance:
                break;
            case EffectTypes.LastBreath:
                break;
            case EffectTypes.Leadership:
                break;
            case EffectTypes.Legion:
                break;
            case EffectTypes.LifeLeech:
                return gameObject.AddComponent<StatusEffect_LifeLeech>();
            case EffectTypes.LimitReductionMarking:
                break;
            case EffectTypes.Link:
                break;
            case EffectTypes.Lull:
                break;
            case EffectTypes.Magnetism:
                return gameObject.AddComponent<StatusEffect_Magnetism>();
            case EffectTypes.MajorChallenge:
                break;
            case EffectTypes.MajorMilestone:
                break;
            case EffectTypes.MarkedForDeath:
                return gameObject.AddComponent<StatusEffect_MarkedForDeath>();
            case EffectTypes.MarkOfLight:
                return gameObject.AddComponent<StatusEffect_MarkOfLight>();
            case EffectTypes.MaximumRangeBoost:
                break;
            case EffectTypes.MaximumRangeReduction:
                break;
            case EffectTypes.MaxStackBoost:
                break;
            case EffectTypes.MaxStackBoostMagic:
                break;
            case EffectTypes.MaxStackBoostPhysical:
                break;
            case EffectTypes.MaxStackBoostSpecial:
                break;
            case EffectTypes.MaxStackBoostWeapon:
                break;
            case EffectTypes.MaxStackReduction:
                break;
            case EffectTypes.MaxStackReductionMagic:
                break;
            case EffectTypes.MaxStackReductionPhysical:
                break;
            case EffectTypes.MaxStackReductionSpecial:
                break;
            case EffectTypes.MaxStackReductionWeapon:
                break;
            case EffectTypes.Meditate:
                return gameObject.AddComponent<StatusEffect_Meditate>();
            case EffectTypes.Mentor:
                break;
            case EffectTypes.MinimumRangeReduction:
                break;
            case EffectTypes.MinorChallenge:
                break;
            case EffectTypes.MinorMilestone:
                break;
            case EffectTypes.MissOnEvadeMarking:
                break;
            case EffectTypes.Modifier_Power:
                break;
            case EffectTypes.Modifier_Defense:
                break;
            case EffectTypes.Modifier_Magic_Attack:
                break;
            case EffectTypes.Modifier_Magic_Defense:
                break;
            case EffectTypes.MultiTargetBuff:
                break;
            case EffectTypes.MultiTargetDebuff:
                break;
            case EffectTypes.Offense:
                return gameObject.AddComponent<StatusEffect_OffBoost>();
            case EffectTypes.OffenseReductionMarking:
                break;
            case EffectTypes.Orbital:
                break;
            case EffectTypes.Overheal:
                break;
            case EffectTypes.PackLeader:
                break;
            case EffectTypes.PackLeaderSet:
                break;
            case EffectTypes.Parry:
                return gameObject.AddComponent<StatusEffect_Parry>();
            case EffectTypes.Poison:
                return gameObject.AddComponent<StatusEffect_Poison>();
            case EffectTypes.PoisonBoost:
                break;
            case EffectTypes.PoisonLock:
                break;
            case EffectTypes.PolarityReturn:
                break;
            case EffectTypes.Polarize:
                return gameObject.AddComponent<StatusEffect_Polarize>();
            case EffectTypes.PreventHealing:
                break;
            case EffectTypes.Prime:
                return gameObject.AddComponent<StatusEffect_Prime>();
            case EffectTypes.PrimeSet:
                break;
            case EffectTypes.PrimeSetBonusDamage:
                break;
            case EffectTypes.PrimeSetBonusHealing:
                break;
            case EffectTypes.Protect_StoneBased:
                return gameObject.AddComponent<StatusEffect_Protect_StoneBased>();
            case EffectTypes.Provoke:
                return gameObject.AddComponent<StatusEffect_Provoke>();
            case EffectTypes.RaceShield:
                return gameObject.AddComponent<StatusEffect_RaceShield>();
            case EffectTypes.Rally:
                return gameObject.AddComponent<StatusEffect_Rally>();
            case EffectTypes.ReactionaryHeal:
                break;
            case EffectTypes.Reaction_Apply_AOE:
                break;
            case EffectTypes.Reaction_ForceOrbs:
                break;
            case EffectTypes.Reaction_RoundEnd_AddStacks:
                break;
            case EffectTypes.Reaction_RoundEnd_Duration:
                break;
            case EffectTypes.Reaction_RoundEnd_RepeatCast:
                break;
            case EffectTypes.Reaction_RoundEnd_StatusModifier:
                break;
            case EffectTypes.Reanimate:
                return gameObject.AddComponent<StatusEffect_Reanimate>();
            case EffectTypes.RedAlert:
                break;
            case EffectTypes.RegrowHead:
                return gameObject.AddComponent<StatusEffect_RegrowHead>();
            case EffectTypes.Reincarnate:
                return gameObject.AddComponent<StatusEffect_Reincarnate>();
            case EffectTypes.RemoveAbilities:
                break;
            case EffectTypes.RemoveStatus:
                break;
            case EffectTypes.Repression:
                break;
            case EffectTypes.Role_Damage:
                return gameObject.AddComponent<StatusEffect_Role_Damage>();
            case EffectTypes.Role_Healer:
                return gameObject.AddComponent<StatusEffect_Role_Healer>();
            case EffectTypes.Role_Tank:
                return gameObject.AddComponent<StatusEffect_Role_Tank>();
            case EffectTypes.Rush:
                break;
            case EffectTypes.SacrificeRevive:
                break;
            case EffectTypes.Santuary:
                break;
            case EffectTypes.SapAbilityCharge:
                break;
            case EffectTypes.SapAdrenaline:
                break;
            case EffectTypes.Shield:
                return gameObject.AddComponent<StatusEffect_Shield>();
            case EffectTypes.ShieldSplit:
                break;
            case EffectTypes.Shine:
                break;
            case EffectTypes.Shrink:
                return gameObject.AddComponent<StatusEffect_Shrink>();
            case EffectTypes.Shroud:
                return gameObject.AddComponent<StatusEffect_Shroud>();
            case EffectTypes.Shunt:
                return gameObject.AddComponent<StatusEffect_Shunt>();
            case EffectTypes.Siphon:
                break;
            case EffectTypes.Sleep:
                return gameObject.AddComponent<StatusEffect_Sleep>();
            case EffectTypes.Slow:
                return gameObject.AddComponent<StatusEffect_Slow>();
            case EffectTypes.SP_Seizure:
                break;
            case EffectTypes.SpeedBoost:
                return gameObject.AddComponent<StatusEffect_SpeedBoost>();
            case EffectTypes.Spotlight:
                break;
            case EffectTypes.SpreadAttack:
                break;
            case EffectTypes.Stealth:
                return gameObject.AddComponent<StatusEffect_Stealth>();
            case EffectTypes.StoneForm:
                return gameObject.AddComponent<StatusEffect_Stone>();
            case EffectTypes.Stun:
                return gameObject.AddComponent<StatusEffect_Stun>();
            case EffectTypes.SureShot:
                break;
            case EffectTypes.Suspend:
                break;
            case EffectTypes.SwapWeapons:
                break;
            case EffectTypes.SwipeAlignment:
                break;
            case EffectTypes.Tavern:
                break;
            case EffectTypes.Taunt:
                break;
            case EffectTypes.TauntImmunity:
                break;
            case EffectTypes.Thorns:
                return gameObject.AddComponent<StatusEffect_Thorns>();
            case EffectTypes.ThrowAbility:
                break;
            case EffectTypes.TimeBomb:
                break;
            case EffectTypes.TookAction:
                break;
            case EffectTypes.Transform:
                return gameObject.AddComponent<StatusEffect_Transform>();
            case EffectTypes.TriggerOnDamageCrit:
                break;
            case EffectTypes.TriggerOnDefeat:
                break;
            case EffectTypes.TriggerOnKO:
                break;
            case EffectTypes.Untargetable:
                break;
            case EffectTypes.Valuable:
                break;
            case EffectTypes.Veil:
                break;
            case EffectTypes.VesselAnger:
                break;
            case EffectTypes.Vessel:
                return gameObject.AddComponent<StatusEffect_Vessel>();
            case EffectTypes.VoidRage:
                return gameObject.AddComponent<StatusEffect_VoidRage>();
            case EffectTypes.VoidTether:
                return gameObject.AddComponent<StatusEffect_VoidTether>();
            case EffectTypes.Weaken:
                return gameObject.AddComponent<StatusEffect_Weaken>();
            case EffectTypes.WildCharge:
                break;
            case EffectTypes.WolfHowl:
                break;
            case EffectTypes.Injury:
                return gameObject.AddComponent<StatusEffect_Injury>();
            case EffectTypes.DamageTakenModifier:
                break;
            case EffectTypes.HealingReceivedModifier:
                break;
            case EffectTypes.MinimumRangeIncrease:
                break;
            case EffectTypes.OffensiveBoost:
                break;
            case EffectTypes.OffensiveReduction:
                break;
            case EffectTypes.PassiveEffect:
                break;
            case EffectTypes.PassivePowerBoost:
                return gameObject.AddComponent<StatusEffect_PassivePowerBoost>();
            case EffectTypes.PreventStatusCategoryRemoval:
                break;
            case EffectTypes.PreventStatusTypeRemoval:
                break;
            case EffectTypes.StunOnPoisonDamage:
                return gameObject.AddComponent<StatusEffect_StunOnPoisonDamage>();
            case EffectTypes.TransitionDefeat:
                break;
            case EffectTypes.TriggerStatusEffectTypeRemoved:
                break;
            case EffectTypes.CleanseOverTime:
                return gameObject.AddComponent<StatusEffect_CleanseOverTime>();
            case EffectTypes.Revenge:
                // Revenge gets the base StatusEffect component rather than a subclass.
                return gameObject.AddComponent<StatusEffect>();

            default:
                Debug.LogError($"Unable to locate Component for (Status) EffectType [{type}]");
                break;
        }
        return null;
    }

    #endregion


    #region Ability Management

    /// <summary>
    /// The first call subscribes eleven BattleEvents handlers, which Unload removes. Later calls
    /// clear this character's earlier BattleAbility components, iterating a copy because the list
    /// is modified. Abilities are then rebuilt from the character and its equipped items, saved
    /// status effects are restored on the first call only, every ability is initialised, and the
    /// active list is ordered when it is this team's turn.
    /// </summary>
    public void Init()
    {
        if (!Initialized)
        {
            BattleEvents.OnCasterSelected += OnCasterSelected;
            BattleEvents.OnAbilitySelected += OnAbilitySelected;
            BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
            BattleEvents.OnAbilityConfirmed += OnAbilityConfirmed;
            BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
            BattleEvents.OnTargetImpact += OnTargetImpact;
            BattleEvents.OnVisualImpact += OnVisualImpact;
            BattleEvents.OnClientCharacterDefeated += OnClientCharacterDefeated;
            BattleEvents.OnRoundStartOut += OnRoundStartOut;
            BattleEvents.OnRoundEndOut += OnRoundEndOut;
            BattleEvents.OnTurnEndIn += OnTurnEndIn;
        }
        else
        {
            foreach (BattleAbility ability in AllAbilities.ToList())
            {
                if (ability == null)
                {
                    return;
                }
                if (ability.SourceCharacter != this )
                {  
                    return;
                }
                AllAbilities.Remove(ability);
                Destroy(ability);
            }
        }

        // Each ability becomes a BattleAbility component on this GameObject, owned by this
        // character and team.
        foreach (Ability ability in CachedCharacter.GetAbilities())
        {
            if(ability == null) { continue;}
            BattleAbility newAbility = gameObject.AddComponent<BattleAbility>();
            if (newAbility != null)
            {
                newAbility.TeamId = TeamId;
                newAbility.SourceCharacter = this;
                newAbility.AbilityData = ability;
                AllAbilities.Add(newAbility);
            }
        }

        if (CachedCharacter.EquippedITems != null)
        {
            foreach (ItemData itemData in CachedCharacter.EquippedITems)
            {
                if(itemData == null) { continue;}
                // Items without metadata, or whose item ability id is not in
                // GameMetadata.Abilities, are skipped.
                if(!GameMetadata.Items.ContainsKey(itemData.ItemId)) { continue;}

                Item itemBase = GameMetadata.Items[itemData.ItemId];
                if(!GameMetadata.Abilities.ContainsKey(itemBase.AbilityId)) { continue;}

                Ability itemAbility = GameMetadata.Abilities[itemBase.AbilityId];

                BattleAbility newAbility = gameObject.AddComponent<BattleAbility>();
                if (newAbility != null)
                {
                    newAbility.TeamId = TeamId;
                    newAbility.SourceCharacter = this;
                    newAbility.AbilityData = itemAbility;
                    // The item guid is kept so that SetActiveAbilities can order item abilities by
                    // it.
                    newAbility.ItemGuid = itemData.ItemGuid;
                    AllAbilities.Add(newAbility);
                }
            }
            
        }

        if (!Initialized && CachedCharacter != null)
        {
            
            if (CachedCharacter.StatusEffects == null)
            {
                CachedCharacter.StatusEffects = new List<BattleStatusEffectModel>();
            }
            // Iterates a copy, because ApplyEffect writes back into the same StatusEffects list.
            foreach (BattleStatusEffectModel statusEffect in CachedCharacter.StatusEffects.ToList())
            {
                if (statusEffect == null) { continue; }
                ApplyEffect(statusEffect);
            }
        }

        foreach (BattleAbility ability in AllAbilities)
        {
            ability.Init();
        }

        // Requires CurrentBattle and BattleData to be present. Characters not on the active team
        // get their order at the next round start.
        if (TeamId == BattleSystem.CurrentBattle.BattleData.ActiveTeamId)
        {
            SetActiveAbilities();            
        }

        Initialized = true;
    }

    public void Unload()
    {
        BattleEvents.OnCasterSelected -= OnCasterSelected;
        BattleEvents.OnAbilitySelected -= OnAbilitySelected;
        BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
        BattleEvents.OnClientCharacterDefeated -= OnClientCharacterDefeated;
        BattleEvents.OnAbilityConfirmed -= OnAbilityConfirmed;
        BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
        BattleEvents.OnTargetImpact -= OnTargetImpact;
        BattleEvents.OnVisualImpact -= OnVisualImpact;
        BattleEvents.OnRoundStartOut -= OnRoundStartOut;
        BattleEvents.OnRoundEndOut -= OnRoundEndOut;
        BattleEvents.OnTurnEndIn -= OnTurnEndIn;
        // Teardown is spread over frames by Unload_Sequence after the handlers are detached.
        StartCoroutine(Unload_Sequence());
    }

    /// <summary>
    /// Base abilities are sorted by ascending BaseAPCost and come first, followed by the other
    /// abilities sorted by ItemGuid. Example: base costs 3, 1, 2 become 1, 2, 3, then the item
    /// abilities. List.Sort is not stable, so abilities with equal cost may appear in either order.
    /// </summary>
    public void SetActiveAbilities()
    {
        ActiveAbilities.Clear();
        List<BattleAbility> baseAbilities = new List<BattleAbility>();
        List<BattleAbility> itemAbilities = new List<BattleAbility>();

        foreach (BattleAbility ability in AllAbilities)
        {
            if (ability.AbilityData.AbilityType == AbilityTypes.BaseAbility)
            {
                baseAbilities.Add(ability);
            }
            else 
            {
                itemAbilities.Add(ability);
            }
        }

        baseAbilities.Sort((BattleAbility x, BattleAbility y) => { return x.BaseAPCost.CompareTo(y.BaseAPCost); });
        ActiveAbilities = baseAbilities.ToList();
        

        itemAbilities.Sort((BattleAbility x, BattleAbility y) => { return x.ItemGuid.CompareTo(y.ItemGuid); });
        foreach (BattleAbility ability in itemAbilities)
        {
            ActiveAbilities.Add(ability);
        }
    }

    #endregion

    #region State Block Queries

    /// <summary>
    /// Looks for an ability by its data ID, skipping null entries and entries without data.
    /// </summary>
    public bool HasAbility(int abilityId)
    {
        if (AllAbilities == null)
        {
            return false;
        }

        foreach (BattleAbility ability in AllAbilities)
        {
            if (ability == null || ability.AbilityData == null)
            {
                continue;
            }
            if (ability.AbilityData.ID == abilityId)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True when any ability has an effect of the given type. Abilities without an effect list are
    /// skipped.
    /// </summary>
    public  bool HasAbilityWithEffect(EffectTypes effectType)
    {
        if (AllAbilities == null)
        {
            return false;
        }

        foreach (BattleAbility ability in AllAbilities)
        {
            if (ability.BattleAbilityEffects == null)
            {
                continue;
            }
            if (ability.HasEffectType(effectType))
            {
                return true;
            }

        }

        return false;
    }

    public bool HasStatusEffect(EffectTypes effectType, int effectNameId = 0)
    {
        if (CachedCharacter == null) { return false;}
        return CachedCharacter.HasStatusEffect(effectType, effectNameId);
    }

    /// <summary>
    /// Sums Stacks over every model of the given type. For example, two Poison entries with 2 and 3
    /// stacks give 5. Returns 0 when the character or its list is missing.
    /// </summary>
    public int TotalStatusEffectStacks(EffectTypes effectType, int effectNameId = 0)
    {
        if (CachedCharacter == null) { return 0;}

        // Some double checks for non-existing values
        if (CachedCharacter.StatusEffects == null) { return 0; }
        int stacks = 0;
        foreach (BattleStatusEffectModel status in CachedCharacter.StatusEffects)
        {
            if (status.Type == effectType)
            {
                stacks += status.Stacks;
            }
        }

        return stacks;
    }


    #endregion

    #region Misc

    public GameObject GetWorldObject()
    {
        return WorldObject;
    }

    /// <summary>
    /// The current world object is destroyed before the new one is stored. A null argument only
    /// logs a warning.
    /// </summary>
    public void SetWorldObject(GameObject newWorldObject)
    {
        if (WorldObject != null)
        {
            Destroy(WorldObject);
        }

        if (newWorldObject != null)
        {
            WorldObject = newWorldObject;
        }
        else
        {
            Debug.LogWarning($"A null gameObject was passed in");
        }
    }

    /// <summary>
    /// Listeners may set CanCast to false through the ref argument; the character is encumbered
    /// when any of them did.
    /// </summary>
    public bool IsEncumbered()
    {
        bool CanCast = true;
        BattleEvents.CharacterEncumberanceCheck(this, ref CanCast);
        return (!CanCast);
    }

    #endregion

    #region Reticle Control

    /// <summary>
    /// The static helpers walk BattleManager's character list and skip null entries.
    /// </summary>
    public static void ClearAllReticles()
    {
        if (BattleManager.Instance == null || BattleManager.Instance.CharacterManagers == null)
        {
            return;
        }
        foreach (CharacterManager character in BattleManager.Instance.CharacterManagers)
        {
            if (character == null)
            {
                continue;
            }

            character.DeactivateAllReticles();
        }
    }

    public static void ClearAllTargetingReticles()
    {
        if (BattleManager.Instance == null || BattleManager.Instance.CharacterManagers == null)
        {
            return;
        }

        foreach (CharacterManager character in BattleManager.Instance.CharacterManagers)
        {
            if (character == null)
            {
                continue;
            }

            character.DeactivateTargetingReticles();
        }
    }

    public static void ClearAllConfirmationReticles()
    {
        if (BattleManager.Instance == null || BattleManager.Instance.CharacterManagers == null)
        {
            return;
        }

        foreach (CharacterManager character in BattleManager.Instance.CharacterManagers)
        {
            if (character == null)
            {
                continue;
            }

            character.DeactivateConfirmationReticles();
        }
    }

    /// <summary>
    /// Only the first effect's targeting method is checked. Random-style methods show the random
    /// reticle. Otherwise an ability of this character's team shows the ally reticle, and an enemy
    /// ability shows the enemy reticle in its AoE form when the ability is not single-target.
    /// </summary>
    public void Target(BattleAbility ability)
    {
        if (ability == null)
        {
            DeactivateTargetingReticles();
            return;
        }

        if (ability.BattleAbilityEffects != null && ability.BattleAbilityEffects.Count > 0)
        {
            if (ability.BattleAbilityEffects[0].TargetingMethod == TargetingMethods.Random 
             || ability.BattleAbilityEffects[0].TargetingMethod == TargetingMethods.RandomAddingCasterToAlly
             || ability.BattleAbilityEffects[0].TargetingMethod == TargetingMethods.AllLeastHealth
             || ability.BattleAbilityEffects[0].TargetingMethod == TargetingMethods.EnemiesMarkedSquared)
            {
                ActivateRandomTargetingReticle();
                return;
            }
        }

        if (ability.TeamId == TeamId)
        {
            ActivateAllyTargetingReticle(false);
        }
        else
        {
            ActivateEnemyTargetingReticle(!ability.IsSingleTarget);
        }
    }

    /// <summary>
    /// Requires WorldObject; every existing reticle is placed 0.1 units above it.
    /// </summary>
    public void UpdateReticlePositions()
    {
        Transform reticleTransform = WorldObject.transform;
        if (EnemyReticle != null)
        {
            EnemyReticle.transform.position = reticleTransform.position+(Vector3.up * 0.1f);    
        }

        if (HealingReticle != null)
        {
            HealingReticle.transform.position = reticleTransform.position+(Vector3.up * 0.1f);    
        }
        
        if (SelfReticle != null)
        {
            SelfReticle.transform.position = reticleTransform.position+(Vector3.up * 0.1f);    
        }
        
        if (RandomReticle != null)
        {
            RandomReticle.transform.position = reticleTransform.position+(Vector3.up * 0.1f);    
        }
        
        if (ConfirmationReticle != null)
        {
            ConfirmationReticle.transform.position =reticleTransform.position+  (Vector3.up * 0.1f);    
        }

    }

    public void ActivateRandomTargetingReticle()
    {
        // Reticles appear only while the active team id equals the local account id, that is, on
        // the local player's turn.
        if (BattleSystem.CurrentBattle.BattleData.ActiveTeamId != Account.AccountID)
        {
            return;
        }
        if (RandomReticle == null)
        {
            // Without a world object nothing is created, and the later null checks simply hide the
            // other reticles.
            if (WorldObject == null)
            {
                return ;
            }

            RandomReticle =  (GameObject)Instantiate(Resources.Load("UI/Prefabs/Assets/Random_Reticle"));
            BattleSceneLoader.AddChild(RandomReticle.transform, BattleSceneLoader.BattleObjectTypes.Effects);
            RandomReticle.transform.position = WorldObject.transform.position+(Vector3.up * 0.1f);    
        }

        SetReticleScale(RandomReticle);

        if (EnemyReticle != null) { EnemyReticle.SetActive(false);}
        if (HealingReticle != null) { HealingReticle.SetActive(false); }
        if (SelfReticle != null) { SelfReticle.SetActive(false);}
        if (RandomReticle != null) { RandomReticle.SetActive(true);}
        if (ConfirmationReticle != null) { ConfirmationReticle.SetActive(false); }
    }


    public void ActivateEnemyTargetingReticle(bool AoE = false)
    {

        if (BattleSystem.CurrentBattle.BattleData.ActiveTeamId != Account.AccountID)
        {
            return;
        }
        if (EnemyReticle == null)
        {
            if (WorldObject == null)
            {
                return ;
            }

            EnemyReticle =  (GameObject)Instantiate(Resources.Load("UI/Prefabs/Assets/Enemy_Reticle"));
            BattleSceneLoader.AddChild(EnemyReticle.transform, BattleSceneLoader.BattleObjectTypes.Effects);
            EnemyReticle.transform.position = WorldObject.transform.position+(Vector3.up * 0.1f);    
        }

        if (EnemyReticle != null)
        {
            SetReticleScale(EnemyReticle);
            // The enemy reticle is moved to the current world object on every activation, not only
            // when it is created.
            EnemyReticle.transform.position = WorldObject.transform.position+(Vector3.up * 0.1f);    
            EnemyReticle.SetActive(true);
            // Children named Single and AoE are toggled by name, so only one variant shows at a
            // time.
            MeshRenderer[] renderers = EnemyReticle.GetComponentsInChildren<MeshRenderer>(true);
        
            foreach (MeshRenderer render in renderers)
            {
                if (render.name == "Single")
                {
                    render.gameObject.SetActive(!AoE);
                }else if (render.name == "AoE")
                {
                    render.gameObject.SetActive(AoE);
                }
            }
            
            // Flip based on team
            PingPong[] pinPongs = EnemyReticle.GetComponentsInChildren<PingPong>(true);
            foreach (PingPong pinpong in pinPongs)
            {
                // Child PingPong objects face 270 degrees for the local player's team and 90
                // degrees for the other team.
                pinpong.transform.localEulerAngles = new Vector3(0, (TeamId == Account.AccountID) ? 270 : 90, 0);
            }

        }
        

        if (HealingReticle != null) { HealingReticle.SetActive(false); }
        if (SelfReticle != null) { SelfReticle.SetActive(false);}
        if (RandomReticle != null) { RandomReticle.SetActive(false);}
        if (ConfirmationReticle != null) { ConfirmationReticle.SetActive(false); }
    }

    public void ActivateAllyTargetingReticle(bool AoE = false)
    {

        if (BattleSystem.CurrentBattle.BattleData.ActiveTeamId != Account.AccountID)
        {
            return;
        }
        if (HealingReticle == null)
        {
            if (WorldObject == null)
            {
                return ;
            }

            HealingReticle =  (GameObject)Instantiate(Resources.Load("UI/Prefabs/Assets/Heal_Reticle"));
            BattleSceneLoader.AddChild(HealingReticle.transform, BattleSceneLoader.BattleObjectTypes.Effects);
            HealingReticle.transform.position = WorldObject.transform.position+(Vector3.up * 0.1f);    
        }

        if (HealingReticle != null)
        {
            MeshRenderer[] renderers = HealingReticle.GetComponentsInChildren<MeshRenderer>(true);
        
            foreach (MeshRenderer render in renderers)
            {
                if (render.name == "Single")
                {
                    render.gameObject.SetActive(!AoE);
                }else if (render.name == "AoE")
                {
                    render.gameObject.SetActive(AoE);
                }
            }
        }
        // SetReticleScale ignores a null reticle, which happens when creation was skipped.
        SetReticleScale(HealingReticle);
        if (EnemyReticle != null) { EnemyReticle.SetActive(false);}
        if (HealingReticle != null) { HealingReticle.SetActive(true); }
        if (RandomReticle != null) { RandomReticle.SetActive(false);}
        if (SelfReticle != null) { SelfReticle.SetActive(false);}
        if (ConfirmationReticle != null) { ConfirmationReticle.SetActive(false); }
    }

    public void ActivateCastingReticle()
    {
        if (BattleSystem.CurrentBattle.BattleData.ActiveTeamId != Account.AccountID)
        {
            return;
        }
        if (SelfReticle == null)
        {
            if (WorldObject == null)
            {
                return ;
            }

            SelfReticle =  (GameObject)Instantiate(Resources.Load("UI/Prefabs/Assets/Selection_Reticle"));
            BattleSceneLoader.AddChild(SelfReticle.transform, BattleSceneLoader.BattleObjectTypes.Effects);
            SelfReticle.transform.position = WorldObject.transform.position+(Vector3.up * 0.1f);    
        }
        SetReticleScale(SelfReticle);
        if (EnemyReticle != null) { EnemyReticle.SetActive(false);}
        if (HealingReticle != null) { HealingReticle.SetActive(false); }
        if (SelfReticle != null) { SelfReticle.SetActive(true); }
        if (RandomReticle != null) { RandomReticle.SetActive(false);}
        if (ConfirmationReticle != null) { ConfirmationReticle.SetActive(false); }
    }

    /// <summary>
    /// Confirmation reticles on all characters are cleared first, which also restores their
    /// remembered reticles. The ally or enemy prefab is chosen only when the reticle is first
    /// created, and later calls reuse it. The visible targeting reticle is remembered in
    /// LastReticle; when several are active, the last in the order enemy, healing, self, random
    /// wins.
    /// </summary>
    public void ActivateConfirmationReticle(BattleAbility ability)
    {
        if (BattleSystem.CurrentBattle.BattleData.ActiveTeamId != Account.AccountID)
        {
            return;
        }
        ClearAllConfirmationReticles();
        if (ConfirmationReticle == null)
        {
            if (WorldObject == null)
            {
                return ;
            }

            if(ability != null && ability.TeamId == TeamId)
            {
                ConfirmationReticle =  (GameObject)Instantiate(Resources.Load("UI/Prefabs/Assets/Confirmation_Reticle_Ally"));    
            }
            else
            {
                ConfirmationReticle =  (GameObject)Instantiate(Resources.Load("UI/Prefabs/Assets/Confirmation_Reticle_Enemy"));
            }
            
            BattleSceneLoader.AddChild(ConfirmationReticle.transform, BattleSceneLoader.BattleObjectTypes.Effects);
            ConfirmationReticle.transform.position = WorldObject.transform.position+(Vector3.up * 0.1f);    
        }

        SetReticleScale(ConfirmationReticle);

        if (EnemyReticle != null) { if (EnemyReticle.activeInHierarchy) { LastReticle = EnemyReticle; } EnemyReticle.SetActive(false);}
        if (HealingReticle != null) { if (HealingReticle.activeInHierarchy) { LastReticle = HealingReticle; }  HealingReticle.SetActive(false); }
        if (SelfReticle != null) { if (SelfReticle.activeInHierarchy) { LastReticle = SelfReticle; } SelfReticle.SetActive(false);}
        if (RandomReticle != null) { if (RandomReticle.activeInHierarchy) { LastReticle = RandomReticle; } RandomReticle.SetActive(false);}
        if (ConfirmationReticle != null) { ConfirmationReticle.SetActive(true); }
    }

    /// <summary>
    /// Hides all five reticles, including the casting reticle.
    /// </summary>
    public void DeactivateAllReticles()
    {
        if (EnemyReticle != null) { EnemyReticle.SetActive(false);}
        if (HealingReticle != null) { HealingReticle.SetActive(false); }
        if (SelfReticle != null) { SelfReticle.SetActive(false);}
        if (RandomReticle != null) { RandomReticle.SetActive(false);}
        if (ConfirmationReticle != null) { ConfirmationReticle.SetActive(false); }
    }

    /// <summary>
    /// Hides the targeting and confirmation reticles; the current caster then gets its casting
    /// reticle back.
    /// </summary>
    public void DeactivateTargetingReticles()
    {
        if (EnemyReticle != null) { EnemyReticle.SetActive(false);}
        if (HealingReticle != null) { HealingReticle.SetActive(false); }
        if (RandomReticle != null) { RandomReticle.SetActive(false);}
        if (ConfirmationReticle != null) { ConfirmationReticle.SetActive(false); }
        
        // Keep the caster reticle active if interrupting
        if (BattleManager.Instance != null && BattleManager.Instance.CurrentCaster == this)
        {
            ActivateCastingReticle();
        }
    }

    public void DeactivateCastingReticle()
    {
        if (SelfReticle != null) { SelfReticle.SetActive(false);}
    }

    /// <summary>
    /// Acts only when the confirmation reticle is visible. The remembered reticle is restored once
    /// and then forgotten.
    /// </summary>
    public void DeactivateConfirmationReticles()
    {
        if (ConfirmationReticle != null && ConfirmationReticle.activeInHierarchy)
        {
            ConfirmationReticle.SetActive(false);
            if (LastReticle != null)
            {
                LastReticle.SetActive(true);
                LastReticle = null;
            }
        }
    }

    /// <summary>
    /// A child named Arrow is raised to the model's skinned-mesh half-height plus 1. A child named
    /// Base is scaled to half the box collider's width: a collider with size.x 2 gives a base scale
    /// of (1, 1, 1). The world object must have both components among its children.
    /// </summary>
    private void SetReticleScale(GameObject reticle)
    {
        if (reticle == null) { return; }

        foreach (Transform child in reticle.transform)
        {
            switch (child.name)
            {
                case "Arrow":
                    float arrowHeight = WorldObject.GetComponentInChildren<SkinnedMeshRenderer>().bounds.extents.y + 1f;
                    child.localPosition = new Vector3(child.localPosition.x, arrowHeight, child.localPosition.z);
                    break;
                case "Base":
                    float baseScale = WorldObject.GetComponentInChildren<BoxCollider>().size.x * 0.5f;
                    child.localScale = new Vector3(baseScale, 1f, baseScale);
                    break;
            }
        }
    }

    #endregion


    /// <summary>
    /// An entry merges into an existing one with the same trigger, type and icon when both have no
    /// effect, or when both effects share a SourceAbility; the amounts are then added. Example: two
    /// -10 damage entries from one ability on the same trigger become a single -20 entry. Otherwise
    /// the entry is appended.
    /// </summary>
    public void QueueHealthChange(QueuedText data)
    {
        // Consolidate
        foreach (QueuedText queued in HealthChanges)
        {
            if (queued.Trigger != data.Trigger)
            {
                continue;
            }

            if (queued.Type != data.Type)
            {
                continue;
            }

            if (queued.Icon != data.Icon)
            {
                continue;
            }

            if (queued.Effect == null)
            {
                if (data.Effect == null)
                {
                    queued.Amount += data.Amount;
                    return;
                }
            }
            else if (data.Effect != null)
            {
                if (queued.Effect.SourceAbility == data.Effect.SourceAbility)
                {
                    queued.Amount += data.Amount;
                    return;
                }
            }
        }

        HealthChanges.Add(data);
    }

    public  void ShowHealthChange(QueuedText data)
    {
        
        // The sign comes from the type and the number is the floored absolute amount, so a Damage
        // entry of -12.6 shows as -12. Heals are green and damage is red.
        BattleHUD.ShowFloatingTextAndSource(this, $"{(data.Type == QueuedTextTypes.Heal ? "+" : "-")}{Mathf.FloorToInt(Mathf.Abs(data.Amount))}", data.Source, data.SourceLanguageId,
            data.Type == QueuedTextTypes.Heal ? Color.green : Color.red, data.Icon, QueuedTextTriggers.Immediate);
        
        BattleEvents.VisualHealthModified(this);

        // The visual defeat fires once, the first time text is shown after the model reports the
        // character as dead.
        if (CachedCharacter.IsDead && !isVisuallyDead)
        {
            isVisuallyDead = true;
            BattleEvents.ClientCharacterDefeated(this);
        }

        // Queued entries are dropped once shown. Immediate entries were never queued, so nothing
        // is removed for them.
        if (HealthChanges.Contains(data))
        {
            HealthChanges.Remove(data);
        }

    }

    /// <summary>
    /// Charging is possible only outside this team's turn, and only one character charges at a
    /// time. The previous charger is stopped before the dead and encumbered checks, so it stops
    /// even if this character then cannot start. The server is notified only for the local player's
    /// team, and a charge effect is spawned at the world object.
    /// </summary>
    public void BeginCharging()
    {
        if (BattleSystem.CurrentBattle.BattleData.ActiveTeamId == TeamId) { return;}
        if (ChargingCharacter == this) { return;}
        if (ChargingCharacter != null)
        {
            ChargingCharacter.EndCharging();
        }

        if(CachedCharacter.IsDead) {return;}
        if (IsEncumbered()) { return;}

        ChargingCharacter = this;
        IsCharging = true;
        if (TeamId == Account.AccountID)
        {
            GameOperations.NotifyCharacterChargingStarted(CachedCharacter.BattleCharacterGuid);
        }


        ChargeEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/ChargeActive"));
        BattleSceneLoader.AddChild(ChargeEffect.transform, BattleSceneLoader.BattleObjectTypes.Effects);
        ChargeEffect.transform.position = GetWorldObject().transform.position+(Vector3.up*0.1f);
    }

    /// <summary>
    /// The single character currently charging, shared by all instances.
    /// </summary>
    public static CharacterManager ChargingCharacter;
    /// <summary>
    /// This resets Charge and raises CharacterChargeModified even when no charge was in progress,
    /// so it can be called freely on defeat and at round end; the shared ChargingCharacter is
    /// cleared only when it is this character.
    /// </summary>
    public void EndCharging()
    {
        Charge = 0f;
        IsCharging = false;
        if (ChargingCharacter == this) { ChargingCharacter = null; }
        BattleEvents.CharacterChargeModified(this);
        if (TeamId == Account.AccountID)
        {
            GameOperations.NotifyCharacterChargingEnded(CachedCharacter.BattleCharacterGuid);
        }

        if (ChargeEffect != null)
        {
            Destroy(ChargeEffect);
        }
    }

    public void FinishCharge()
    {
        EndCharging();
        // Ends the charge first, then applies Enrage with potency equal to a quarter of Power. For
        // example, Power 80 gives potency 20.
        Debug.LogFormat($"Charged!");
        ApplyEffect(null, EffectTypes.Enrage, 5106, 1, CachedCharacter.Power*0.25f);
        BattleEvents.CharacterChargeCompleted(this);
    }

    /// <summary>
    /// While charging, the meter stops if the battle data is gone or the turn passes to this team.
    /// Otherwise it rises by deltaTime times 0.25, capped at 1: about 0.0042 per frame at 60 fps,
    /// full after 4 seconds. Completion runs only on the client that owns the character or for bot
    /// accounts; elsewhere the meter waits at 1.
    /// </summary>
    void Update()
    {
        if (IsCharging)
        {
            if (BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleData == null || BattleSystem.CurrentBattle.BattleData.ActiveTeamId == TeamId)
            {
                EndCharging();
                return;
            }
            Charge = Mathf.Min(1f, Charge + (Time.deltaTime * 0.25f));
            BattleEvents.CharacterChargeModified(this);
            if (Charge >= 1f)
            {
                if (TeamId == Account.AccountID || CachedAccount.IsBot)
                {
                    FinishCharge();
                    GameOperations.NotifyCharacterChargingCompleted(CachedCharacter.BattleCharacterGuid);
                }
            }
        }
    }


    #region Ressurection & Unloading

    /// <summary>
    /// Clears the visual death, raises CharacterRevived, tweens the model back to StartingPosition
    /// over one second, and triggers the Idle animation.
    /// </summary>
    public void Reanimate()
    {
        isVisuallyDead = false;
        BattleEvents.CharacterRevived(this);

        if (WorldObject != null)
        {
            LeanTween.moveLocal(WorldObject, StartingPosition, 1f);

            Animator animator = WorldObject.GetComponentInChildren<Animator>();
            if (animator != null)
            {
                animator.SetTrigger("Idle");
            }
        }
    }

    /// <summary>
    /// Waits one frame, then asks BattleManager to delay processing. With a positive delay it
    /// delays by that amount and waits it out; otherwise it delays by 0.4 seconds and reanimates
    /// immediately.
    /// </summary>
    public IEnumerator Reanimate_Sequence(float delay)
    {
        yield return null;
        if (delay > 0)
        {
            BattleManager.DelayProcessing(delay);
            yield return new WaitForSeconds(delay);
        }
        else
        {
            BattleManager.DelayProcessing(0.4f);
        }

        Reanimate();
    }


    /// <summary>
    /// Abilities and status effects are destroyed with two frames between each, then the reticles,
    /// then the world object, with two frames after it.
    /// </summary>
    private IEnumerator Unload_Sequence()
    {
        foreach (BattleAbility ability in AllAbilities)
        {
            if (ability == null) { continue; }
            Destroy(ability);
            yield return null;
            yield return null;
        }

        foreach (StatusEffect effect in ActiveEffects)
        {
            if (effect == null) { continue; }
            Destroy(effect);
            yield return null;
            yield return null;
        }

        if (HealingReticle != null)
        {
            Destroy(HealingReticle);
        }
        if (SelfReticle != null)
        {
            Destroy(SelfReticle);
        }
        if (EnemyReticle != null)
        {
            Destroy(EnemyReticle);
        }

        if (RandomReticle != null)
        {
            Destroy(RandomReticle);
        }
        GameObject wo = GetWorldObject();
        if (wo != null)
        {
            Destroy(wo);
            yield return null;
            yield return null;
        }

        // Destroys this component only, not the GameObject it is attached to.
        Destroy(this);
    }

    #endregion
    




}

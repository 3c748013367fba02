#region using

using System;
using System.Collections.Generic;
using TorlaNex.AppUtilities;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using UnityEngine.UI;

#endregion

/// <summary>
/// Base for every battle effect. Subclasses that subscribe to extra events in Init must unsubscribe
/// in Remove, since handlers stay attached to BattleEvents until then.
/// </summary>
public class BattleAbilityEffect : MonoBehaviour
{
    #region Public variables

    /// <summary>
    /// A reference to the ability that created this instance
    /// </summary>
    public BattleAbility SourceAbility;

    /// <summary>
    /// The data for the effect, including effect type, target restrictions, value modifiers, etc.
    /// </summary>
    public AbilityEffect EffectData;

    /// <summary>
    /// True when the effect has successfully executed targeting and gameplay logic on the current target
    /// </summary>
    public bool happened;

    /// <summary>
    /// Most recent random number used to determine whether this effect will execute
    /// </summary>
    public float cachedRand;

    /// <summary>
    /// Collection of targets being affected by this effect instance
    /// </summary>
    public List<CharacterManager> cachedTargets = new List<CharacterManager>();

    #endregion

    #region Getters

    /// <summary>
    /// The team ID of the character that invoked the skill
    /// </summary>
    public int TeamId => !SourceAbility ? 0 : SourceAbility.TeamId;

    /// <summary>
    /// The ID of the effect data
    /// </summary>
    public int EffectId => EffectData == null ? 0 : EffectData.EffectID;

    /// <summary>
    /// The computed potency of the SourceAbility
    /// </summary>
    public float Potency
    {
        get
        {
            if (!SourceAbility)
            {
                return 0;
            }

            if (EffectData == null)
            {
                return 0;
            }

            // Potency uses the item-scaled Multiplier, not the raw EffectData value, so equipping
            // a higher-level item raises it.
            return SourceAbility.Potency * Multiplier;
        }
    }

    /// <summary>
    /// The computed basepotency of the SourceAbility
    /// </summary>
    public float BasePotency
    {
        get
        {
            if (!SourceAbility)
            {
                return 0;
            }

            if (EffectData == null)
            {
                return 0;
            }

            return SourceAbility.BasePotency * Multiplier;
        }
    }

    /// <summary>
    /// The computed base value for the effect as described by the AbilityEffect
    /// </summary>
    public float BaseValue
    {
        get
        {
            if (EffectData == null)
            {
                return 0;
            }

            // Item scaling applies only when the ability comes from an item that the source
            // character still has equipped and that has metadata; otherwise the unscaled data
            // value is used.
            if (SourceAbility != null && SourceAbility.ItemGuid != Guid.Empty)
            {
                if (SourceCharacter != null && SourceCharacter.CachedCharacter.HasItemEquipped(SourceAbility.ItemGuid))
                {
                    var itemData = SourceCharacter.CachedCharacter.GetEquippedItemByGuid(SourceAbility.ItemGuid);
                    if (itemData != null && GameMetadata.Items.ContainsKey(itemData.ItemId))
                    {
                        // Scaled value grows linearly with item level. Example: base 10, item
                        // level 3, modifier 2 gives 10 + 3 * 2 = 16.
                        return EffectData.BaseValue + (itemData.ItemLevel * GameMetadata.Items[itemData.ItemId].BaseValueModifier);
                    }
                }
            }

            return EffectData.BaseValue;
        }
    }

    /// <summary>
    /// The computed multiplier for the effect as described by the AbilityEffect
    /// </summary>
    public float Multiplier
    {
        get
        {
            if (EffectData == null)
            {
                return 0;
            }

            if (SourceAbility != null && SourceAbility.ItemGuid != Guid.Empty)
            {
                if (SourceCharacter != null && SourceCharacter.CachedCharacter.HasItemEquipped(SourceAbility.ItemGuid))
                {
                    var itemData = SourceCharacter.CachedCharacter.GetEquippedItemByGuid(SourceAbility.ItemGuid);
                    if (itemData != null && GameMetadata.Items.ContainsKey(itemData.ItemId))
                    {
                        // Same linear item-level scaling as BaseValue. Example: multiplier 1.0,
                        // level 4, modifier 0.05 gives 1.2.
                        return EffectData.Multiplier + (itemData.ItemLevel * GameMetadata.Items[itemData.ItemId].MultiplierModifier);
                    }
                }
            }

            return EffectData.Multiplier;
        }
    }

    /// <summary>
    /// Returns the chance of execution on a given target
    /// </summary>
    public float GetChance(CharacterManager target)
    {
        if (EffectData == null)
        {
            return 0;
        }

        var baseChance = EffectData.Chance;

        if (SourceAbility != null && SourceAbility.ItemGuid != Guid.Empty)
        {
            if (SourceCharacter != null && SourceCharacter.CachedCharacter.HasItemEquipped(SourceAbility.ItemGuid))
            {
                var itemData = SourceCharacter.CachedCharacter.GetEquippedItemByGuid(SourceAbility.ItemGuid);
                if (itemData != null && GameMetadata.Items.ContainsKey(itemData.ItemId))
                {
                    // Item level adds to the chance linearly, so a high-level item can push the
                    // chance to 1 or above, which skips the random roll in WillExecute.
                    baseChance += (itemData.ItemLevel * GameMetadata.Items[itemData.ItemId].ChanceModifier);
                }
            }
        }

        // Listeners may change the chance for this target through the ref argument, so the
        // returned value can differ from the data-plus-item figure.
        BattleEvents.AbilityEffectExecutionChanceRequest(this, target, ref baseChance);

        return baseChance;
    }

    /// <summary>
    /// Returns a reference to the invoking character
    /// </summary>
    public CharacterManager SourceCharacter => !SourceAbility ? null : SourceAbility.SourceCharacter;

    /// <summary>
    /// The AbilityEffectType of the effect
    /// </summary>
    public EffectTypes EffectType => EffectData.EffectType;

    /// <summary>
    /// The TargetRestrictionType of the effect
    /// </summary>
    public TargetingRestrictions TargetRestriction => EffectData.TargetingRestriction;

    /// <summary>
    /// The TargetingMethod of the effect
    /// </summary>
    public TargetingMethods TargetingMethod => EffectData.TargetingMethod;

    /// <summary>
    /// Returns true the effect is capable of targeting only one target
    /// </summary>
    public bool IsSingleTarget
    {
        get
        {
            switch (TargetingMethod)
            {
                case TargetingMethods.Self:
                case TargetingMethods.Ally:
                case TargetingMethods.Enemy:
                case TargetingMethods.Enemies_AdjacentToAlly:
                case TargetingMethods.Enemies_AdjacentToSelf:
                case TargetingMethods.Ally_Position_Adjacent:
                case TargetingMethods.Ally_Position_Forward:
                case TargetingMethods.Ally_Position_Backward:
                case TargetingMethods.Ally_Position_Row:
                case TargetingMethods.Enemy_Position_ClosestZ:
                    return true;

                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Returns true if the targeting method targets allies
    /// </summary>
    public bool TargetsAllies
    {
        get
        {
            switch (TargetingMethod)
            {
                case TargetingMethods.Enemy:
                case TargetingMethods.Enemies:
                case TargetingMethods.Enemies_AdjacentToAlly:
                case TargetingMethods.Enemies_AdjacentToSelf:
                case TargetingMethods.Enemy_Position_ClosestZ:
                    // Any targeting method not listed falls to the default and is treated as not
                    // targeting allies.
                    return false;

                case TargetingMethods.Self:
                case TargetingMethods.Ally:
                case TargetingMethods.Allies:
                case TargetingMethods.Allies_Adjacent:
                case TargetingMethods.Allies_Others:
                case TargetingMethods.Party:
                case TargetingMethods.Ally_Position_Adjacent:
                case TargetingMethods.Ally_Position_Forward:
                case TargetingMethods.Ally_Position_Backward:
                case TargetingMethods.Ally_Position_Row:
                    return true;

                default:
                    return false;
            }
        }
    }

    #endregion

    #region Setup

    /// <summary>
    /// Setup method for the BattleAbilityEffect class
    /// </summary>
    public virtual void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        // On a null ability the effect stays unbound: no data is stored and no targeting handler
        // is subscribed.
        if (ability == null)
        {
            Debug.Log("AbilityRef is null in BattleAbilityEffect");
            return;
        }

        SourceAbility = ability;

        if (abilityEffect == null)
        {
            Debug.Log("AbilityEffectRef null in Init");
            return;
        }

        // The targeting handler is only subscribed once both references are set, so Remove's
        // unsubscribe is harmless when Init returned early.
        EffectData = abilityEffect;

        BattleEvents.OnAbilityEffectRequestsTarget += OnAbilityEffectRequestsTarget;
    }

    #endregion

    #region Activation

    /// <summary>
    /// Activation method for the effect. You cannot activate an effect on a CharacterManager that doesn't have
    /// a reference to its parent ability set.
    /// </summary>
    public virtual bool Activate(CharacterManager primaryTarget = null, bool resetTargets = true, bool cancelExecution = false)
    {
        if (!SourceAbility)
        {
            return false;
        }

        if (resetTargets)
        {
            // Passing resetTargets false reuses cachedTargets from an earlier SetTargets call,
            // such as one made with forcePrimaryTarget.
            SetTargets(primaryTarget);
        }

        // Listeners can cancel by setting cancelExecution. A cancelled activation still raises
        // AbilityEffectComplete, with success false.
        BattleEvents.AbilityEffectActivated(this, primaryTarget, ref cancelExecution);

        if (!cancelExecution)
        {
            // Each target rolls separately, so one activation can succeed on some targets and fail
            // on others.
            foreach (var currentTarget in cachedTargets)
            {
                if (!WillExecute(currentTarget))
                {
                    ExecutionFailed(currentTarget);
                    BattleEvents.AbilityEffectLogicFailed(this, currentTarget);
                    continue;
                }

                ExecuteLogic(currentTarget);
                BattleEvents.AbilityEffectLogicExecuted(this, currentTarget);
            }
        }

        BattleEvents.AbilityEffectComplete(this, primaryTarget, !cancelExecution);

        return !cancelExecution;
    }

    /// <summary>
    /// Returns true if this effect will execute on a given target
    /// </summary>
    public virtual bool WillExecute(CharacterManager target)
    {
        // If the execution chance is 100% or higher, the effect will execute
        var executionChance = GetChance(target);
        // At a chance of 1 or more, no random number is drawn and cachedRand keeps its previous
        // value.
        if (executionChance >= 1)
        {
            return true;
        }

        // If the battle simulation is forcing ignoring the execution chance, the effect will execute
        if (BattleManager.NoChance)
        {
            // cachedRand is set to 0 so anything reading it afterwards sees a roll that passed.
            cachedRand = 0f;
            return true;
        }

        cachedRand = BattleManager.Instance.GetRandomFloat();

        // Uses <= so the roll succeeds when it equals the chance exactly.
        return cachedRand <= executionChance;
    }

    /// <summary>
    /// Sets target lists for the AbilityEffect object to use when its executing logic
    /// </summary>
    public virtual void SetTargets(CharacterManager primaryTarget = null, bool forcePrimaryTarget = false)
    {
        cachedTargets = SourceAbility.GetTargets(this, primaryTarget, forcePrimaryTarget);
    }

    /// <summary>
    /// Default implementation of the execution logic for the effect, meant to be overridden by child classes
    /// </summary>
    public virtual void ExecuteLogic(CharacterManager target)
    {

    }

    /// <summary>
    /// Method that can be overridden to provide 'else' logic if the execution chance results in failure
    /// </summary>
    public virtual void ExecutionFailed(CharacterManager target)
    {

    }

    #endregion

    #region Removal

    /// <summary>
    /// Default implementation for effect removal
    /// </summary>
    public virtual void Remove()
    {
        // The flag is set first so OnDestroy does not call Remove a second time.
        hasBeenRemoved = true;
        BattleEvents.OnAbilityEffectRequestsTarget -= OnAbilityEffectRequestsTarget;
    }

    #endregion

    #region Targeting

    private void OnAbilityEffectRequestsTarget(BattleAbilityEffect effect, CharacterManager target, ref bool canTarget)
    {
        // Every effect instance receives this event, so each handles only requests about itself.
        if (effect != this)
        {
            return;
        }

        if (target == null)
        {
            return;
        }

        // Only the Alive and Dead restrictions veto here. canTarget is only ever set to false,
        // never back to true, so vetoes from other listeners stand.
        if (effect.EffectData.TargetingRestriction == TargetingRestrictions.Alive &&
            target.CachedCharacter.IsDead)
        {
            canTarget = false;
            return;
        }

        if (effect.EffectData.TargetingRestriction == TargetingRestrictions.Dead && !target.CachedCharacter.IsDead)
        {
            canTarget = false;
            return;
        }
    }

    #endregion

    private bool hasBeenRemoved;
    /// <summary>
    /// Calls Remove if the object is destroyed without it, so static event handlers do not keep
    /// calling a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        if (!hasBeenRemoved)
        {
            Remove();
        }
    }
}

using System.Collections;
using UnityEngine;

/// <summary>
/// Replays the arrive-back and animation-complete events for a cached ability, waits for battle
/// processing to settle after each, then releases the animating ability and starts the next
/// cinematic.
/// </summary>
public class CA_AbilityEffectComplete : CA_BaseAction
{
    private bool handlingEvents = false;
    public int AbilityEffectId;

    BattleAbility battleAbility = null;

    public CA_AbilityEffectComplete() : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        ActionType = CineModAction.AbilityEffectComplete;

        BattleEvents.OnAbilityEffectActivated += OnAbilityEffectActivated;
    }

    public override void OnUnload()
    {
        base.OnUnload();

        BattleEvents.OnAbilityEffectActivated -= OnAbilityEffectActivated;
    }

    void OnAbilityEffectActivated(BattleAbilityEffect abilityEffect, CharacterManager target, ref bool value)
    {
        if (abilityEffect == null)
        {
            return;
        }

        if (abilityEffect.SourceAbility == null)
        {
            return;
        }

        // Trigger if our source was the first visual effector
        if (Source != abilityEffect.SourceAbility.SourceCharacter)
        {
            return;
        }

        // Is this the ability effect we should use?
        if (AbilityEffectId != abilityEffect.EffectId)
        {
            return;
        }

        // Cache our battle ability for use now
        battleAbility = abilityEffect.SourceAbility;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        // Nothing to finish until a matching ability effect has been seen.
        if (battleAbility == null)
        {
            return;
        }

        // Guards against a second coroutine replaying the same events while one is still running.
        if (handlingEvents)
        {
            return;
        }

        StartCoroutine(HandleEvents());
    }

    IEnumerator HandleEvents()
    {
        handlingEvents = true;

        // Trigger these events as if the character has arrived to give the awaiting ranged ArriveBackAction a chance
        //   to process and block the ability effect sequence.
        BattleEvents.CharacterArriveBack(battleAbility);
        // Two frames give listeners a chance to start processing before the wait loop checks the
        // flag.
        yield return null;
        yield return null;
        while (BattleManager.IsWaitingOnProcessing())
        {
            yield return null;
        }

        // Trigger these events as if the ability has completed to give the CA_MoveBack action a chance to process
        //   and block the ability effect sequence.
        BattleEvents.AbilityAnimationComplete(battleAbility);
        yield return null;
        yield return null;
        while (BattleManager.IsWaitingOnProcessing())
        {
            yield return null;
        }

        // Cleared only after both event waits, so the next ability cinematic never starts while
        // this one is still blocked.
        BattleManager.Instance.AbilityAnimating = null;

        BattleManager.BeginNextAbilityCinematic();

        handlingEvents = false;
    }
}

/*
 * Tweens the first sub-target's local rotation back to its starting rotation over Duration, unless
 * it is dead or has one of four listed status effects.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class CA_RotateTargetBackToDefault : CA_BaseAction
{
    public float Duration = 1f;

    public CA_RotateTargetBackToDefault()
        : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        ActionType = CineModAction.RotateTargetBackToDefault;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        // Validate input
        if (SubTargets == null)
        {
            return;
        }

        // Validate input
        if (SubTargets.Count <= 0)
        {
            return;
        }

        // Only the first sub-target is considered; any others keep their rotation.
        if (SubTargets[0] == null)
        {
            return;
        }

        // Don't rotate dead characters
        if (SubTargets[0].CachedCharacter.IsDead == true)
        {
            return;
        }

        // Don't rotate confused or feared characters back
        if (SubTargets[0].HasStatusEffect(EffectTypes.ApplyConfusion) == true
            || SubTargets[0].HasStatusEffect(EffectTypes.ApplyFear) == true
            || SubTargets[0].HasStatusEffect(EffectTypes.TauntOverride) == true
            || SubTargets[0].HasStatusEffect(EffectTypes.KnockDownUnmovable) == true)
        {
            return;
        }

        LeanTween.rotateLocal(SubTargets[0].GetWorldObject(), SubTargets[0].StartingRotation, Duration);
    }
}

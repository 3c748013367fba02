/*
 * Base behaviour for cinematic abilities. Init stores the source character and starting pose, and
 * Activate fires the animator trigger named by the ability. ResetPosition raises the arrive-back
 * battle event, either at once or after a delay. The subclass shown overrides Init, Activate and
 * Deactivate and calls the base versions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BaseAbility : MonoBehaviour
{
    public CinematicAbility CineAbilityRef;
    public CharacterManager Source;
    public Vector3 OriginPos;
    public Vector3 OriginRot;
    public Vector3 TargetPos;
    public Vector3 TargetRot;

    public int AbilitySlot;

    public virtual void Init(CinematicAbility _CineAbilityRef)
    {
        OriginRot = transform.rotation.eulerAngles;
        CineAbilityRef = _CineAbilityRef;
        Source = CineAbilityRef.SourceCharacter;
        OriginPos = Source.StartingPosition;
    }

    public virtual void Activate(CinematicAbility _CineAbilityRef)
    {
        OriginPos = Source.StartingPosition;
        CineAbilityRef = _CineAbilityRef;
        AbilitySlot = CineAbilityRef.AbilitySlot;

        // The trigger is skipped when the animator is missing or effectively paused, with a speed
        // of 0.01 or below.
        if (CineAbilityRef.Anim != null && CineAbilityRef.Anim.speed > 0.01f)
        {
            CineAbilityRef.Anim.SetTrigger(CineAbilityRef.AnimationName.ToString());
        }
    }

    public virtual void Deactivate()
    {

    }

    public void ResetPosition(CinematicAbility ca)
    {
        if (ca == null)
        {
            return;
        }
        // Calls for an ability in a different slot are ignored.
        if (AbilitySlot != ca.AbilitySlot)
        {
            return;
        }

        if (ca.SourceAbility==null)
        {
            return;
        }

        if (ca.ArriveBackEventDelay > 0f)
        {
            StartCoroutine(DelayArriveBackEvent(ca));
        }
        else
        {
            BattleEvents.CharacterArriveBack(ca.SourceAbility);
        }



            
    }


    IEnumerator DelayArriveBackEvent(CinematicAbility ca)
    {        
        yield return new WaitForSeconds(ca.ArriveBackEventDelay);

        // The conditions are checked again after the wait, because in the meantime the ability may
        // have been destroyed or moved to another slot.
        if (ca == null)
        {
            yield break;
        }
        if (AbilitySlot != ca.AbilitySlot)
        {
            yield break;
        }

        if (ca.SourceAbility == null)
        {
            yield break;
        }
        BattleEvents.CharacterArriveBack(ca.SourceAbility);
    }
}

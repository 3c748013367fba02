/*
 * Spawns visual effects in response to numbered calls, such as animation events, but only while
 * the character's animator is in the state named by AnimationName. Each call picks one entry of
 * SourceEffect and rolls its chance. It then takes a pooled object from CFX_SpawnSystem, places it
 * at a bone, as a child of a bone, or at this object, and activates it. For Death, the spawned
 * effect is also registered with a DeactivateOnRevive component.
 */
using UnityEngine;
using System.Collections.Generic;

public class BQAnimationEvent : MonoBehaviour
{
    /// <summary>
    /// These names must match state names on the animator's base layer, because PlaySourceEffect
    /// builds its state hash from the chosen value.
    /// </summary>
    public enum BQAnimationNames
    {
        Idle, Victory, Death, Hit, HitWeak, MoveForward, MoveBack, Stun, MoveForward0, MoveBack0,
    }
    public BQAnimationNames AnimationName;
    Animator Anim;



    public List<CinematicEffect> SourceEffect = new List<CinematicEffect>();

    public void Start()
    {
        // Anim is only assigned here, so PlaySourceEffect depends on Start having run; the
        // animator may sit on a child object.
        Anim = GetComponentInChildren<Animator>();
    }

    public void PlaySourceEffect(int i)
    {
        // An index past the end of SourceEffect is ignored silently.
        if (i > SourceEffect.Count - 1)
        {
            return;
        }

        // Chance acts as a probability from 0 to 1: with Chance 0.25 the effect plays when the
        // roll falls below 0.25, and with Chance 0 it never plays.
        float roll = MathUtils.GetRandomFloat(0f, 1f);
        if (SourceEffect[i].Chance > roll)
        {
            AnimatorStateInfo currentState = Anim.GetCurrentAnimatorStateInfo(0);
            // Comparing the full path hash of layer 0 makes any call that arrives while the
            // animator is in another state do nothing.
            int hash = Animator.StringToHash("Base Layer." + AnimationName.ToString());
            if (currentState.fullPathHash == hash)
            {
                if (SourceEffect[i].EffectToPlay != null)
                {
                    GameObject FX = CFX_SpawnSystem.Instance.GetNextObject(
                        SourceEffect[i].EffectToPlay
                        , false
                        );

                    // The pool can return null, and in that case nothing is spawned.
                    if (FX == null)
                    {
                        return;
                    }
                   
                    switch (AnimationName)
                    {
                        case BQAnimationNames.Death:
                            {
                                DeactivateOnRevive activatorOnRevive = gameObject.GetComponent<DeactivateOnRevive>();
                                // Only a newly added DeactivateOnRevive is initialised with the
                                // CinematicAbility's source character; if that ability or
                                // character is missing, this first effect is not registered.
                                if (activatorOnRevive == null)
                                {
                                    activatorOnRevive = gameObject.AddComponent<DeactivateOnRevive>();
                                    CinematicAbility ca = gameObject.GetComponent<CinematicAbility>();
                                    if (ca != null)
                                    {
                                        if (ca.SourceCharacter != null)
                                        {
                                            activatorOnRevive.Init(ca.SourceCharacter);
                                            activatorOnRevive.ObjectsToDeactivate.Add(FX);
                                        }
                                    }
                                }
                                else
                                {
                                    activatorOnRevive.ObjectsToDeactivate.Add(FX);
                                }
                            }
                            break;
                    }

                    if (SourceEffect[i].SpawnBone!=null)
                    {
                        if (SourceEffect[i].Parented == true)
                        {
                            FX.transform.SetParent(SourceEffect[i].SpawnBone.transform);                            
                            // When parented, the prefab's own world position is reused as a local
                            // offset from the bone, with Offset added to it.
                            FX.transform.localPosition = SourceEffect[i].EffectToPlay.transform.position + SourceEffect[i].Offset;
                            FX.transform.localRotation = SourceEffect[i].EffectToPlay.transform.rotation;
                            FX.SetActive(true);
                        }
                        else
                        {
                            FX.transform.position = SourceEffect[i].SpawnBone.transform.position + SourceEffect[i].Offset;
                            FX.transform.rotation = SourceEffect[i].EffectToPlay.transform.rotation;
                            FX.SetActive(true);
                        }
                    }
                    else
                    {
                        FX.transform.position = transform.position + SourceEffect[i].Offset;
                        FX.transform.rotation = SourceEffect[i].EffectToPlay.transform.rotation;
                        FX.SetActive(true);
                    }
                }
            }

        }

    }
}

/*
 * Aims a beam effect at the ability's targets. Activate turns this object toward the first target,
 * and Shoot spawns one stretched effect per target. Once the stretch finishes, Shoot hands off to
 * the CinematicAbility's target effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class BeamToTargetAbility : BaseAbility
{
    public override void Init(CinematicAbility _CineAbilityRef)
    {
        base.Init(_CineAbilityRef);



        
    }

    public override void Activate(CinematicAbility _CineAbilityRef)
    {
        base.Activate(_CineAbilityRef);

        List<CharacterManager> Targets = CineAbilityRef.GetTargets();

        if (Targets.Count > 0)
        {
            // Only the first target sets the facing; the beams spawned in Shoot take this
            // rotation.
            transform.LookAt(Targets[0].GetWorldObject().transform);            
        }
    }

    public void Shoot(int i)
    {
        // i must be below ProjectileEffect.Count; for example, with 2 entries Shoot(2) returns
        // without spawning anything.
        if (CineAbilityRef == null || i + 1 > CineAbilityRef.ProjectileEffect.Count)
        {
            return;
        }


        List<CharacterManager> Targets = CineAbilityRef.GetTargets();
        foreach (CharacterManager Target in Targets)
        {
            if (CineAbilityRef.ProjectileEffect[i] != null && CineAbilityRef.ProjectileEffect[i].EffectToPlay != null)
            {
                GameObject FX;

                if (CineAbilityRef.ProjectileEffect[i].SpawnBone != null)
                {
                    if (CineAbilityRef.ProjectileEffect[i].Parented == true)
                    {
                        // New instances are created here instead of being taken from a pool. The
                        // parented beam is placed in world space first and then attached, so it
                        // keeps its world position.
                        FX = GameObject.Instantiate(CineAbilityRef.ProjectileEffect[i].EffectToPlay,
                        CineAbilityRef.ProjectileEffect[i].SpawnBone.transform.position + CineAbilityRef.ProjectileEffect[i].Offset, transform.rotation);
                        FX.transform.SetParent(CineAbilityRef.ProjectileEffect[i].SpawnBone.transform          
                            );
                    }
                    else
                    {
                        FX = GameObject.Instantiate(CineAbilityRef.ProjectileEffect[i].EffectToPlay,
                        CineAbilityRef.ProjectileEffect[i].SpawnBone.transform.position + CineAbilityRef.ProjectileEffect[i].Offset, transform.rotation);
                    }

                   
                }
                else
                {
                    // Without a bone, the beam starts 1.5 units above this object, the same height
                    // used for the target point.
                    FX = GameObject.Instantiate(CineAbilityRef.ProjectileEffect[i].EffectToPlay,
                    transform.position + new Vector3(0f, 1.5f, 0f), transform.rotation);
                }

                Vector3 TargetPos = Target.GetWorldObject().transform.position + new Vector3(0f, 1.5f, 0f);
                float totalDistance = Vector3.Distance(transform.position, TargetPos);

                // Over the effect's Time, the z scale grows by twenty times the distance to the
                // target; a target 5 units away adds 100 to z.
                LeanTween.scale(FX, FX.transform.localScale + new Vector3(0f, 0f, totalDistance * 20f), CineAbilityRef.ProjectileEffect[i].Time).setOnComplete
                    (delegate()
                {
                    // This check uses Unity's null comparison, so a destroyed ability object skips
                    // the follow-up; with several targets, PlayTargetEffect(i) runs once per
                    // target.
                    if (gameObject != null)
                    {
                        CinematicAbility ca = gameObject.GetComponent<CinematicAbility>();
                        if (ca != null)
                        {
                            ca.PlayTargetEffect(i);
                        }
                    }
                }
                );
            }
        }
    }

    public override void Deactivate()
    {
        base.Deactivate();
    }
}

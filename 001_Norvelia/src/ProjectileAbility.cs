/*
 * Spawns and flies projectile effects for a cinematic ability, then plays hit reactions when they
 * land. Activate turns the caster toward the first target. Shoot, driven by a string of three
 * numbers, takes one pooled effect per target, places it at a bone or a default height, and moves
 * it along an arc or a straight line over the effect's Time. It then starts CorPlayHitAnim, which
 * waits that same Time, plays the reaction and calls CineAbilityRef.PlayTargetEffectProjectile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProjectileAbility : BaseAbility
{
	#region Project-level Methods
	public override void Init(CinematicAbility _CineAbilityRef)
	{
		base.Init(_CineAbilityRef);
	}


	public override void Activate(CinematicAbility _CineAbilityRef)
	{
		base.Activate(_CineAbilityRef);

		List<CharacterManager> targets = CineAbilityRef.GetTargets();
		if (targets.Count > 0)
		{
			if (targets[0].GetWorldObject() == null)
			{
				Debug.Log("Target WorldObject is null");
				return;
			}

			transform.LookAt(targets[0].GetWorldObject().transform);
		}
		else
		{
			Debug.LogError("Could not find valid target for ability " + Localization.GetString(_CineAbilityRef.SourceAbility.AbilityData.NameId));
		}
	}


	/// <summary>
	/// Expects three space-separated integers: effect index, hit animation type and hit index. For
	/// example, "1 0 2" plays ProjectileEffect[1] with a weak hit and passes 2 on as the target
	/// effect index.
	/// </summary>
	public void Shoot(string parameters)
	{
		string[] paramArray = parameters.Split(' ');
		int effectIndex = Convert.ToInt32(paramArray[0]);
		int animationType = Convert.ToInt32(paramArray[1]);
		int hitIndex = Convert.ToInt32(paramArray[2]);

		// Rejects indexes past the end of the list: with 2 effects, index 2 gives 3 > 2 and the
		// method returns.
		if (CineAbilityRef == null || effectIndex + 1 > CineAbilityRef.ProjectileEffect.Count)
		{
			return;
		}

		List<CharacterManager> targets = CineAbilityRef.GetTargets();

		// Each target gets its own effect instance, so an ability with several targets launches
		// one projectile per target.
		foreach (CharacterManager source in targets) 
		{
			if (CineAbilityRef.ProjectileEffect[effectIndex] != null && CineAbilityRef.ProjectileEffect[effectIndex].EffectToPlay != null)
			{
				GameObject tmp;
				Transform t;
				if (CineAbilityRef.ProjectileEffect[effectIndex].SpawnBone != null)
				{
					// A parented effect follows the spawn bone after it spawns; an unparented one
					// stays in world space at the bone's offset position.
					if(CineAbilityRef.ProjectileEffect[effectIndex].Parented)
					{
						tmp = CFX_SpawnSystem.Instance.GetNextObject(CineAbilityRef.ProjectileEffect[effectIndex].EffectToPlay);
						t = tmp.transform;
						Transform spawnBone = CineAbilityRef.ProjectileEffect[effectIndex].SpawnBone.transform;
						t.position = spawnBone.position + CineAbilityRef.ProjectileEffect[effectIndex].Offset;
						t.rotation = CineAbilityRef.ProjectileEffect[effectIndex].EffectToPlay.transform.rotation;
						t.SetParent(spawnBone.transform);
						tmp.SetActive(true);
					}
					else
					{
						tmp = CFX_SpawnSystem.Instance.GetNextObject(CineAbilityRef.ProjectileEffect[effectIndex].EffectToPlay);
						t = tmp.transform;
						t.position = CineAbilityRef.ProjectileEffect[effectIndex].SpawnBone.transform.position + CineAbilityRef.ProjectileEffect[effectIndex].Offset;
						// A moving effect keeps the prefab's rotation; one with no travel time
						// takes this object's facing, which Activate turned toward the first
						// target.
						if (CineAbilityRef.ProjectileEffect[effectIndex].Time > 0f)
						{
							t.rotation = CineAbilityRef.ProjectileEffect[effectIndex].EffectToPlay.transform.rotation;
						}
						else
						{
							t.rotation = transform.rotation;
						}
						tmp.SetActive(true);
					}
				}
				else
				{
					tmp = CFX_SpawnSystem.Instance.GetNextObject(CineAbilityRef.ProjectileEffect[effectIndex].EffectToPlay);
					t = tmp.transform;
					t.position = transform.position + new Vector3(0f, 1.5f, 0f);
					t.rotation = CineAbilityRef.ProjectileEffect[effectIndex].EffectToPlay.transform.rotation;
					tmp.SetActive(true);
				}

				if (source.GetWorldObject() != null)
				{
					// The default aim is 1.5 units above the target's root. A child whose name
					// matches targetBoneString overrides it, and if several match, the last one
					// found wins.
					Vector3 targetPos = source.GetWorldObject().transform.position + new Vector3(0f, 1.5f, 0f);
					Transform[] transforms = source.GetWorldObject().GetComponentsInChildren<Transform>();
					foreach (Transform child in transforms)
					{
						if (child.name == CineAbilityRef.ProjectileEffect[effectIndex].targetBoneString.ToString())
						{
							targetPos = child.position;
						}
					}

					if (CineAbilityRef.ProjectileEffect[effectIndex].Lobbed == true)
					{
						Vector3[] vectorArray;
						if(CineAbilityRef.ProjectileEffect[effectIndex].SpawnBone != null)
						{
							// The arc starts at the spawn bone, or at Source's world object when
							// there is no bone, and YOffset is passed in as a vertical offset.
							vectorArray = ArcToPoint.GetVectorArray(CineAbilityRef.ProjectileEffect[effectIndex].SpawnBone.transform.position, targetPos, new Vector3(0f, CineAbilityRef.ProjectileEffect[effectIndex].YOffset, 0f), CineAbilityRef.ProjectileEffect[effectIndex].Time);
						}
						else
						{
							vectorArray = ArcToPoint.GetVectorArray(Source.GetWorldObject().transform.position, targetPos, new Vector3(0f, CineAbilityRef.ProjectileEffect[effectIndex].YOffset, 0f), CineAbilityRef.ProjectileEffect[effectIndex].Time);
						}

						LeanTween.moveSpline(tmp, vectorArray, CineAbilityRef.ProjectileEffect[effectIndex].Time).setEase(LeanTweenType.linear).setOrientToPath(true);
					}
					else
					{
						// With a Time of zero or less, a straight projectile is not moved and
						// plays where it spawned.
						if(CineAbilityRef.ProjectileEffect[effectIndex].Time > 0f)
						{
							tmp.transform.LookAt(targetPos);
							LeanTween.move(tmp, targetPos, CineAbilityRef.ProjectileEffect[effectIndex].Time).setEase(LeanTweenType.linear);
						}
					}
				}

				// Only types 0–2 start the coroutine, so any other value skips both the hit
				// reaction and the target effect.
				if(animationType >= 0 && animationType <= 2)
				{
					StartCoroutine(CorPlayHitAnim(animationType, hitIndex, CineAbilityRef.ProjectileEffect[effectIndex].Time, tmp, source.GetWorldObject()));
				}
				DelayStopParticleEmission particleStopper = tmp.GetComponent<DelayStopParticleEmission>();
				if (particleStopper != null)
				{
					particleStopper.Delay = CineAbilityRef.ProjectileEffect[effectIndex].Time;
					StartCoroutine(particleStopper.TimedParticleStopper());
				}
			}

		}
	}


	public override void Deactivate()
	{
		base.Deactivate();
	}


	/// <summary>
	/// Waits the flight time so the reaction lines up with the projectile's arrival. For the listed
	/// targeting methods it sets HitWeak (0), Hit (1) or Death (2) on the target's Animator. The
	/// hit triggers are skipped while the animator is nearly stopped, but Death is always set. A
	/// missing Animator or a visually dead character ends the coroutine before the target effect
	/// plays.
	/// </summary>
	public IEnumerator CorPlayHitAnim(int anim, int index, float delay, GameObject tmp, GameObject target)
	{
		yield return new WaitForSeconds(delay);

		if (target != null)
		{
			if (CineAbilityRef.SourceAbility.AbilityData.EffectList[0].TargetingMethod == TorlaNex.MightAndMayhem.Client.Models.TargetingMethods.TargetSingleBot ||
				CineAbilityRef.SourceAbility.AbilityData.EffectList[0].TargetingMethod == TorlaNex.MightAndMayhem.Client.Models.TargetingMethods.TargetAll ||
				CineAbilityRef.SourceAbility.AbilityData.EffectList[0].TargetingMethod == TorlaNex.MightAndMayhem.Client.Models.TargetingMethods.TargetSingleTop ||
				CineAbilityRef.SourceAbility.AbilityData.EffectList[0].TargetingMethod == TorlaNex.MightAndMayhem.Client.Models.TargetingMethods.TargetTopDown ||
				CineAbilityRef.SourceAbility.AbilityData.EffectList[0].TargetingMethod == TorlaNex.MightAndMayhem.Client.Models.TargetingMethods.TargetBottomUp)
			{
				Animator anim1;
				anim1 = target.GetComponentInChildren<Animator>();
				if(anim1 == null)
				{
					Debug.LogError("ProjectileAbility.CorPlayHitAnim::Couldn't find the targetAnimator, breaking from coroutine");
					yield break;
				}

				CinematicAbility cine = target.GetComponent<CinematicAbility>();
				if (cine != null && cine.SourceCharacter != null && cine.SourceCharacter.isVisuallyDead == true)
				{
					yield break;
				}

				switch (anim)
				{
					case 0:
						if (anim1.speed > 0.01f)
						{
							anim1.SetTrigger("HitWeak");
						}
						break;
					case 1:
						if (anim1.speed > 0.01f)
						{
							anim1.SetTrigger("Hit");
						}
						break;
					case 2:
						anim1.SetTrigger("Death");
						break;
					default:
						Debug.LogError("AnimController::PlayAnim Can't find animation for int " + anim);
						break;
				}
			}
		}

		// An effect without a stopper gets one added, using the flight time as its delay.
		if (tmp != null)
		{
			DelayStopParticleEmission des = tmp.GetComponent<DelayStopParticleEmission>();
			if (des == null)
			{
				des = tmp.AddComponent<DelayStopParticleEmission>();
				des.Delay = delay;
			}
		}

		// Also reached for targeting methods outside the list, and when target is null.
		CineAbilityRef.PlayTargetEffectProjectile(index, CineAbilityRef.AbilitySlot, target);
	}

	#endregion
}

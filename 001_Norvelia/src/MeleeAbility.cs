/*
 * Moves the attacker in when the cinematic starts. If the first effect targets all, it goes to its
 * local origin; otherwise it goes to a point in front of the first target.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeleeAbility : BaseAbility
{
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
			if (CineAbilityRef.SourceAbility.AbilityData.EffectList[0].TargetingMethod ==
				TorlaNex.MightAndMayhem.Client.Models.TargetingMethods.TargetAll)
			{
				LeanTween.moveLocal(gameObject, Vector3.zero, CineAbilityRef.moveToTime).setEase(LeanTweenType.linear).setDelay(CineAbilityRef.moveToDelay);
			}
			else
			{
				if (targets[0].GetWorldObject() == null)
				{
					Debug.Log("WorldObject is null");
					return;
				}

				GameObject target = targets[0].GetWorldObject();
				// Once the target faces the attacker, its forward axis points back at the
				// attacker, so adding 3 units of it places the stop point between them. For
				// example, a target at (0,0,10) facing an attacker at the origin adds (0,0,-3).
				target.transform.LookAt(transform);

				TargetPos += target.transform.forward * 3f;

				LeanTween.moveLocal(gameObject, TargetPos, CineAbilityRef.moveToTime).setDelay(CineAbilityRef.moveToDelay);

				transform.LookAt(target.transform);
			}
		}


	}


	public override void Deactivate()
	{
		base.Deactivate();
	}
}

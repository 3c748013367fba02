/*
 * Turns the caster toward the first target when the ability activates, and does nothing if there
 * is no target or that target has no world object.
 */
using System.Collections.Generic;
using UnityEngine;

public class RangedAbility : BaseAbility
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

		if (targets == null || targets.Count == 0 || targets[0] == null || targets[0].GetWorldObject() == null)
		{
			return;
		}

		transform.LookAt(targets[0].GetWorldObject().transform);
	}


	public override void Deactivate()
	{
		base.Deactivate();
	}
	#endregion
}

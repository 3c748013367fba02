/*
 * Adds no behaviour beyond BaseAbility: every override only calls the base implementation, so
 * there is no movement or aiming.
 */
using UnityEngine;

public class SelfAbility : BaseAbility
{
	#region Project-level Methods
	public override void Init(CinematicAbility _CineAbilityRef)
	{
		base.Init(_CineAbilityRef);
	}


	public override void Activate(CinematicAbility _CineAbilityRef)
	{
		base.Activate(_CineAbilityRef);
	}


	public override void Deactivate()
	{
		base.Deactivate();
	}
	#endregion
}

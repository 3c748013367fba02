using UnityEngine;

/// <summary>
/// The inline notes state which attacker and target steps each type skips or adds.
/// </summary>
public enum CinematicAbilityType
{
	Melee, 		//No Launch Projectile, No PlayFX One Shot
	Projectile,	//Launch Projectile
	Ranged,		//No Launch Projectile
	BeamToTarget,	//Cinematic plays attacker cast and ongoing FX.
	Self,		//Self target, no Target animations or actions. Only Attacker Animations.
	BattleBoost	//Attacker animations and FX play on all Heroes in team, not attacker.
}

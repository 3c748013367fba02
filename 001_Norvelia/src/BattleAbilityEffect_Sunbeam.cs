/*
 * Damages only Undead targets, by Potency, and adds floating text and a camera shake. Any other
 * target is left untouched.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_Sunbeam : BattleAbilityEffect
{
	#region Methods

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		if (target == null)
			return;

		if (target.CachedCharacter.GetBaseCharacter().CharacterRace != CharacterRaces.Undead)
			return;

		// The damage text waits for the visual impact, while the label appears immediately.
		target.ApplyDamage(this, Potency, QueuedTextTriggers.OnVisualImpact);
		BattleHUD.ShowFloatingText(target, Localization.GetString(4821), QueuedTextTriggers.Immediate); //Sunbeam
		BattleCamera.ShakeCamera(2.0f, 0.35f);
	}

	#endregion
}

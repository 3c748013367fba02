/*
 * Stops dispellable, visible, non-negative status effects from landing on enemies of this effect's
 * team while the caster is alive and not Subverted. The handler sets the ref flag to cancel the
 * effect and shows floating text on the protected target.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class BattleAbilityEffect_Subversion : BattleAbilityEffect
{
	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (SourceCharacter == null)
			return;

		if (SourceCharacter.CachedCharacter.IsDead)
			return;

		//never reflect back onto the caster
		if (SourceCharacter == null || SourceCharacter.HasStatusEffect(EffectTypes.Subverted)) return;

		//never reflects negatives
		if (model.IsNegative)
			return;

		//never reflects invisible effects
		if (!model.IsVisible)
			return;

		//never reflect undispellable effects
		if (!model.IsDispellable)
			return;

		// The status model names its target by reference, which is resolved to a manager here.
		// Targets on the caster's own team keep their buffs.
		var target = BattleManager.GetCharacterManager(model.Target);

		if (target == null)
			return;

		if (target.TeamId == TeamId)
			return;

		cancelApplication = true;
		BattleHUD.ShowFloatingText(target, Localization.GetString(4847), QueuedTextTriggers.Immediate);
	}
}

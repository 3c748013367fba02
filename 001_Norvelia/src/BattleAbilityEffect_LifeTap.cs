/*
 * Registers an ability-activated handler in Init and detaches it in Remove. Neither that handler
 * nor ExecuteLogic adds anything beyond the base behavior, so the effect's result comes entirely
 * from BattleAbilityEffect.
 */
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_LifeTap : BattleAbilityEffect
{
	public BattleAbilityEffect_LifeTap() : base()
	{
	}

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnAbilityActivated += new BattleEvents.AbilityActivatedDelegate(this.OnAbilityActivated);
		return;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnAbilityActivated -= new BattleEvents.AbilityActivatedDelegate(this.OnAbilityActivated);
		return;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		return;
	}

	private void OnAbilityActivated(BattleAbility ability, CharacterManager target, ref bool ignoreEffects)
	{
		return;
	}
}

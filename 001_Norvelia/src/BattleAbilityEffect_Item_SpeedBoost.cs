/*
 * Gives the owner a speed boost once the animation of an ability it used has finished. Any ability
 * whose source character matches SourceAbility's character calls Activate, and passive abilities
 * count too. ExecuteLogic sets happened. The next animation-complete event clears the flag,
 * applies SpeedBoost with BaseValue as its integer amount and shows floating text.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_Item_SpeedBoost : BattleAbilityEffect
{
	public BattleAbilityEffect_Item_SpeedBoost() : base()
	{
	}

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnAbilityActivated += new BattleEvents.AbilityActivatedDelegate(this.OnAbilityActivated);
		BattleEvents.OnAbilityAnimationComplete += this.OnAbilityAnimationComplete;
		return;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnAbilityActivated -= new BattleEvents.AbilityActivatedDelegate(this.OnAbilityActivated);
		BattleEvents.OnAbilityAnimationComplete -= this.OnAbilityAnimationComplete;
		return;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		this.happened = true;
		return;
	}

	private void OnAbilityActivated(BattleAbility ability, CharacterManager target, ref bool ignore)
	{
		// The owner is taken from SourceAbility.SourceCharacter rather than this.SourceCharacter,
		// so a null SourceAbility blocks activation.
		if (!(this.SourceAbility == null) && !(this.SourceAbility.SourceCharacter == null) && !(ability == null) && !(this.SourceAbility.SourceCharacter != ability.SourceCharacter))
		{
			this.Activate(null, true, false);
		}
		return;
	}

	private void OnAbilityAnimationComplete(BattleAbility ability)
	{
		if (this.happened)
		{
			this.happened = false;
			if (!(this.SourceCharacter == null))
			{
				// The cast truncates BaseValue, so 2.9 becomes 2.
				this.SourceCharacter.ApplyEffect(this, EffectTypes.SpeedBoost, 5116, (int)this.BaseValue, 0f, false, true, true, string.Empty, string.Empty);
				BattleHUD.ShowFloatingText(this.SourceCharacter, Localization.GetString(4799, new object[0]), QueuedTextTriggers.Immediate);
			}
		}
		return;
	}
}

/*
 * Protects the owning character from certain control effects and instant-kill effects. Status
 * effects aimed at the owner's BattleCharacterGuid with type Stun, Freeze, Sleep or numeric type
 * 177 are cancelled through the ref flag, and floating text is shown. Ability effects whose
 * primary target is the owner and whose type is InstantKill or numeric type 135 have their
 * execution cancelled.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class BattleAbilityEffect_Miniboss : BattleAbilityEffect
{
	public BattleAbilityEffect_Miniboss() : base()
	{
		return;
	}

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnStatusEffectAdded += new BattleEvents.StatusEffectApplicationRequest(this.OnStatusEffectAdded);
		BattleEvents.OnAbilityEffectActivated += new BattleEvents.AbilityEffectTargetingRequest(this.OnAbilityEffectActivated);
		return;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnStatusEffectAdded -= new BattleEvents.StatusEffectApplicationRequest(this.OnStatusEffectAdded);
		BattleEvents.OnAbilityEffectActivated -= new BattleEvents.AbilityEffectTargetingRequest(this.OnAbilityEffectActivated);
		return;
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (this.SourceCharacter == null)
		{
			return;
		}
		if (model.Target != this.SourceCharacter.BattleCharacterGuid)
		{
			return;
		}
		if (model.Type != EffectTypes.Stun && (int)model.Type != 177 && model.Type != EffectTypes.Freeze && model.Type != EffectTypes.Sleep)
		{
			return;
		}
		// The cancel reaches the caller only through this ref flag. The handler never resets it to
		// false, so a cancel set by another subscriber stays in place.
		cancelApplication = true;
		BattleHUD.ShowFloatingText(this.SourceCharacter, Localization.GetString(4833, new object[0]), QueuedTextTriggers.OnVisualImpact);
		return;
	}

	private void OnAbilityEffectActivated(BattleAbilityEffect effect, CharacterManager primaryTarget, ref bool cancelExecution)
	{
		if (this.SourceCharacter == null)
		{
			return;
		}
		// Only primaryTarget is compared with the owner.
		if (this.SourceCharacter != primaryTarget)
		{
			return;
		}
		if (effect == null)
		{
			return;
		}
		if (effect.EffectType == EffectTypes.InstantKill || (int)effect.EffectType == 135)
		{
			cancelExecution = true;
		}
		return;
	}
}

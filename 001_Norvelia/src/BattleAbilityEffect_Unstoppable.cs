/*
 * Cancels certain status effects aimed at the owner. The status hook matches the model's Target
 * against the owner's BattleCharacterGuid and calls Activate. Only if that returns true does it
 * set cancelApplication for the blocked types and show one of two floating texts.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class BattleAbilityEffect_Unstoppable : BattleAbilityEffect
{
	private float cachedChance;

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
		{
			return;
		}
		if (model.Target != SourceCharacter.BattleCharacterGuid)
		{
			return;
		}
		// Activate runs for every status on the owner before the type is checked, so statuses that
		// are not blocked still pass through it.
		if (!Activate(null))
		{
			return;
		}
		bool isBlocked = false;
		if (model.Type == EffectTypes.Stun || model.Type == EffectTypes.Sleep || model.Type == EffectTypes.Freeze || model.Type == EffectTypes.Ice)
		{
			isBlocked = true;
		}
		// Drown and Slow are blocked only when BaseValue is positive; Stun, Sleep, Freeze and Ice
		// are blocked whenever Activate succeeds.
		if (BaseValue > 0f && (model.Type == EffectTypes.Drown || model.Type == EffectTypes.Slow))
		{
			isBlocked = true;
		}
		if (!isBlocked)
		{
			return;
		}
		cancelApplication = true;
		if (cachedChance < 1f)
		{
			BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4840), QueuedTextTriggers.Immediate);
		}
		else
		{
			BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4833), QueuedTextTriggers.Immediate);
		}
	}
}

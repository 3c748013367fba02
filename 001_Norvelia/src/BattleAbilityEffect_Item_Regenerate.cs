/*
 * Heals the owning character by the effect's Potency at the start of each round. The round-start
 * handler calls Activate whenever a source character exists, and ExecuteLogic applies the heal
 * immediately. The handler ignores the account id passed with the event, so it reacts to every
 * round start.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;

public class BattleAbilityEffect_Item_Regenerate : BattleAbilityEffect
{
	public BattleAbilityEffect_Item_Regenerate() : base()
	{
	}

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnRoundStartIn += this.OnRoundStartIn;
		return;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnRoundStartIn -= this.OnRoundStartIn;
		return;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		if (this.SourceCharacter != null)
		{
			this.SourceCharacter.ApplyHeal(this, this.Potency, QueuedTextTriggers.Immediate, false, string.Empty);
		}
		return;
	}

	private void OnRoundStartIn(int AccountRefID)
	{
		if (this.SourceCharacter != null)
		{
			this.Activate(null, true, false);
		}
		return;
	}
}

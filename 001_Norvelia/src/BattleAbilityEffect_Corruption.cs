using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;
	
/// <summary>
/// Executes with logic. Used for increasing the power of the source character at the beginning of its team's round.
/// </summary>
public class BattleAbilityEffect_Corruption : BattleAbilityEffect
{
	/// <summary>
	/// Generates the effect from the ability reference and the raw data.
	/// </summary>
	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		// Init the effect.
		base.Init(ability, abilityEffect);
		// Power increases on every round start of the owning team while the effect stays attached.
		BattleEvents.OnRoundStartOut += this.OnRoundStartOut;
	}

	/// <summary>
	/// Event that is triggered upon removal of the effect.
	/// </summary>
	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnRoundStartOut -= this.OnRoundStartOut;
	}

	/// <summary>
	/// Executes the logic of the ability.
	/// </summary>
	/// <param name="target">The target of the effect.</param>
	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		if (this.SourceCharacter == null)
			return;

		// Gain is floored, e.g. BasePotency 3 times Multiplier 1.5 adds 4. Each activation stacks
		// onto Power.
		this.SourceCharacter.CachedCharacter.Power += Mathf.FloorToInt(this.BasePotency * this.Multiplier);
	}

	private void OnRoundStartOut(int accountRefId)
	{
		if (this.SourceCharacter == null)
			return;

		if (accountRefId != this.TeamId)
			return;

		this.Activate(null, true);
	}
}

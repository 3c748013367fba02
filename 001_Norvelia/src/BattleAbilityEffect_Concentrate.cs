using System;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Executes with logic. Used for applying Concentrate buff status effect to the source character if it skips casting their ability in a turn.
/// </summary>
public class BattleAbilityEffect_Concentrate : BattleAbilityEffect
{
	/// <summary>
	/// Set when the source casts a non-counter ability; reset at every round end.
	/// </summary>
	private bool abilityCast;

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		this.abilityCast = false;

		BattleEvents.OnRoundEndIn += this.OnRoundEndIn;
		BattleEvents.OnAbilityActivated += this.OnAbilityActivated;
	}

	public override void Remove()
	{
		base.Remove();
		this.abilityCast = false;

		BattleEvents.OnRoundEndIn -= this.OnRoundEndIn;
		BattleEvents.OnAbilityActivated -= this.OnAbilityActivated;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		this.happened = true;
	}

	private void OnRoundEndIn(int AccountRefID)
	{
		// If the Source did not skip a turn, don't do anything.
		if (this.abilityCast)
		{
			// Casting this round cancels the buff and rearms tracking for the next round.
			this.abilityCast = false;
			return;
		}

		// Resolve the "If this character does not use an ability."
		this.Activate(null, true);

		if (!this.happened)
			return;

		this.happened = false;
		// Only the owning team's round end grants the buff.
		if (this.TeamId != AccountRefID)
			return;

		if (this.SourceCharacter == null)
			return;

		this.SourceCharacter.ApplyEffect(this, EffectTypes.CONCENTRATE_BUFF, 5102, 1, this.BasePotency, false, true);
	}

	private void OnAbilityActivated(BattleAbility ability, CharacterManager target, ref bool ignoreEffects)
	{
		if (ability == null)
			return;

		if (this.SourceCharacter == null)
			return;

		if (this.SourceCharacter != ability.SourceCharacter)
			return;

		// Counter abilities fire on their own, so they do not count as the character using an
		// ability.
		if (ability.Type == AbilityTypes.Counter)
			return;

		this.abilityCast = true;
	}
}

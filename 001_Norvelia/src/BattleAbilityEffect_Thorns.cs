/*
 * Queues each target of this effect's ability and, on that ability's visual impact, gives it a
 * Reflect effect. The effect is built from BaseValue and Multiplier, and the queue is then
 * cleared.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using System.Collections.Generic;

public class BattleAbilityEffect_Thorns : BattleAbilityEffect
{
	#region Members
	private List<CharacterManager> targets = new List<CharacterManager>();
	#endregion

	#region Methods
	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		BattleEvents.OnVisualImpact += OnVisualImpact;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		if (targets.Contains(target))
			return;

		targets.Add(target);
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (SourceAbility == null)
			return;

		if (SourceAbility != ability)
			return;

		if (targets.Count == 0)
			return;

		foreach (CharacterManager character in targets)
		{
			if (character == null)
				continue;

			// Casters with CharacterID 4135, 4136 or 4137 pass one named string, and 4163 passes
			// another. Every other caster uses the shorter ApplyEffect overload.
			if (SourceCharacter.CachedCharacter.CharacterID == 4135 ||
				SourceCharacter.CachedCharacter.CharacterID == 4136 ||
				SourceCharacter.CachedCharacter.CharacterID == 4137)
				character.ApplyEffect(this, EffectTypes.Reflect, 5140, (int)BaseValue, Multiplier, false, true, true, string.Empty, "UrmukThorns");
			else if (SourceCharacter.CachedCharacter.CharacterID == 4163)
				character.ApplyEffect(this, EffectTypes.Reflect, 5140, (int)BaseValue, Multiplier, false, true, true, string.Empty, "SpikedShield");
			else
				character.ApplyEffect(this, EffectTypes.Reflect, 5140, (int)BaseValue, Multiplier);
		}

		// Clearing the queue prevents targets from this cast from receiving Reflect again on a
		// later impact.
		targets.Clear();
	}
	#endregion
}

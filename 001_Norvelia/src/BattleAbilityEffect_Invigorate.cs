/*
 * Heals the owner by Potency each time a character on its team activates an ability other than a
 * normal attack. OnAbilityActivated filters the event and calls Activate. ExecuteLogic applies the
 * heal to SourceCharacter, whatever target it is given.
 */
using System;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;


/// <summary>
/// Heals the Watcher for the Potency of the ability whenever an ability is activated by a friendly character.
/// </summary>
[Serializable, UsedImplicitly]
public class BattleAbilityEffect_Invigorate : BattleAbilityEffect
{
	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		BattleEvents.OnAbilityActivated += OnAbilityActivated;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnAbilityActivated -= OnAbilityActivated;
	}

	public override void ExecuteLogic (CharacterManager target)
	{
		base.ExecuteLogic (target);

		if (SourceCharacter == null)
		{
			return;
		}

		// The text is shown immediately instead of waiting for a visual impact.
		SourceCharacter.ApplyHeal(this, Potency, QueuedTextTriggers.Immediate, false, "invigorate");
	}

	private void OnAbilityActivated(BattleAbility ability, CharacterManager target, ref bool ignoreEffects)
	{
		if (ability == null)
		{
			return;
		}

		if (ability.Type == AbilityTypes.NormalAttack)
		{
			return;
		}

		if (SourceCharacter == null)
		{
			return;
		}

		// The test compares team IDs only, so the owner's own abilities trigger the heal too, and
		// enemy abilities never do.
		if (this.TeamId != ability.TeamId)
		{
			return;
		}

		Activate(null, true, false);
	}
}

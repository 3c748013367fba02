/*
 * When its own caster is defeated, this effect once raises the caster team's
 * MaximumActiveCharacters by BaseValue, unless the player forfeited.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_Splinter : BattleAbilityEffect
{
	#region Methods
	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
	}

	/// <summary>
	/// The happened flag makes the bonus one-time. For example, a limit of 4 with BaseValue 2.0
	/// becomes 6, and a later defeat changes nothing.
	/// </summary>
	private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
	{
		if (SourceCharacter == null) return;

		if (SourceCharacter != character) return;

		if (BattleManager.Instance.PlayerForfeited)
			return;

		if (happened)
			return;

		happened = true;
		var model = BattleSystem.CurrentBattle.BattleData.GetAccountModel(SourceCharacter.TeamId).Team;
		Debug.Log(string.Format("Splinter Triggered! Adjusting Max Team Size from [{0}] to [{1}]",model.MaximumActiveCharacters,model.MaximumActiveCharacters+(int)BaseValue));
		model.MaximumActiveCharacters += (int)BaseValue;
	}
	#endregion
}

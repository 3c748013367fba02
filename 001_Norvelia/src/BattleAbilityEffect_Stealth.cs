/*
 * Puts the caster into Stealth, set to 10 through ExecuteLogic. Activation is triggered at battle
 * start in round 0, and again when the caster's own horde character is loaded.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_Stealth : BattleAbilityEffect
{
	#region Methods
	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		BattleEvents.OnBattleStartIn += OnBattleStartIn;
		BattleEvents.OnHordeCharacterLoaded += OnHordeCharacterLoaded;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnBattleStartIn -= OnBattleStartIn;
		BattleEvents.OnHordeCharacterLoaded -= OnHordeCharacterLoaded;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		if (SourceCharacter == null) return;

		SourceCharacter.ApplyEffect(this, EffectTypes.Stealth, 5088, 10, 0.0f);
	}

	private void OnBattleStartIn()
	{
		// The round check limits the battle-start trigger to the opening round, so later
		// battle-start events do not reapply stealth.
		if (BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber != 0) return;

		Activate(null);
	}

	private void OnHordeCharacterLoaded(CharacterManager character)
	{
		if (SourceCharacter == null) return;

		if (SourceCharacter != character) return;

		Activate(null);
	}
	#endregion
}

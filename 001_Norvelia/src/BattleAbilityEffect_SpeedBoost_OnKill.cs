/*
 * Rewards a kill made by this effect's own ability and caster. A qualifying defeat calls Activate,
 * and the next visual impact consumes the happened flag to give the caster a speed boost and, if
 * AP allows, one more use of the impacting ability this round. Init subscribes both handlers and
 * Remove detaches them.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class BattleAbilityEffect_SpeedBoost_OnKill : BattleAbilityEffect
{
	#region Methods

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
		BattleEvents.OnVisualImpact += OnVisualImpact;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
	}

	/// <summary>
	/// The defeat must come from an effect with the same ability and the same caster as this one. A
	/// kill by anything else is ignored, and so is any kill while the caster is dead.
	/// </summary>
	private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
	{
		if (source == null)
			return;

		if (SourceAbility == null) return;
		if (SourceAbility != source.SourceAbility) return;

		if (SourceCharacter == null) return;
		if (SourceCharacter != source.SourceCharacter) return;

		if (SourceCharacter.CachedCharacter.IsDead) return;

		if (character == null) return;
		if (!character.CachedCharacter.IsDead) return;

		Activate(null);
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (!happened)
			return;

		happened = false;

		if (BaseValue > 0.0f)
		{
			SourceCharacter.ApplyEffect(this, EffectTypes.SpeedBoost, 5116, (int)BaseValue, 0.0f);
			BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4799), QueuedTextTriggers.Immediate);
		}

		if (BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleEnded)
			return;

		// The ability here is whichever one raised the impact, not SourceAbility. Its AP cost is
		// checked against the current AP pool.
		if (ability.APCost > BattleManager.Instance.AP)
			return;

		// This caps the extra uses. A count of 0 or 1 passes and is incremented, while 2 or more
		// stops, so at most two are granted per round.
		if (ability.MaximumActivationsThisRound >= 2)
			return;

		ability.MaximumActivationsThisRound++;
		BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4851), QueuedTextTriggers.OnAbilityComplete);
	}

	#endregion
}

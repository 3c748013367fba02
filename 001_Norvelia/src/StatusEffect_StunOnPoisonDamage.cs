/// <summary>
/// At each round end, while the target still has an effect of the StatusEffect type, this rolls
/// against Potency and on success applies a BattleBehaviorStun effect to the target. Once no such
/// effect remains, it removes itself. A new application from the same source and ability replaces
/// it when its Potency is higher, and is cancelled otherwise. Defeat of the target also removes it.
/// </summary>
public class StatusEffect_StunOnPoisonDamage : StatusEffect
{
	public StatusEffect_StunOnPoisonDamage()
		: base()
	{
	}

	public override void Init()
	{
		base.Init();
		BattleEvents.OnRoundEndIn += this.OnRoundEndIn;
		BattleEvents.OnStatusEffectAdded += this.OnStatusEffectAdded;
		BattleEvents.OnCharacterDefeated += this.OnCharacterDefeated;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnRoundEndIn -= this.OnRoundEndIn;
		BattleEvents.OnStatusEffectAdded -= this.OnStatusEffectAdded;
		BattleEvents.OnCharacterDefeated -= this.OnCharacterDefeated;
	}

	protected override string IconId()
	{
		return "iS0";
	}

	private void OnRoundEndIn(int AccountRefID)
	{
		if (TargetCharacter == null)
		{
			return;
		}
		// Ends this effect at the first round end after the target has no effect of the
		// StatusEffect type left.
		if (!TargetCharacter.HasStatusEffect(TorlaNex.MightAndMayhem.Client.Models.EffectTypes.StatusEffect, 0))
		{
			TargetCharacter.RemoveEffect(this);
			return;
		}
		// The stun applies only when the roll is at most Potency. With Potency 0.25, a roll of 0.3
		// returns without stunning and a roll of 0.2 stuns.
		if (BattleManager.Instance.GetRandomFloat() > Potency)
		{
			return;
		}
		TargetCharacter.ApplyEffect(null, TorlaNex.MightAndMayhem.Client.Models.EffectTypes.BattleBehaviorStun, 5095, 2, 0f, true, true, true, string.Empty, string.Empty);
	}

	private void OnStatusEffectAdded(TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (model.Type != Data.Type)
		{
			return;
		}
		if (model.Target != Data.Target)
		{
			return;
		}
		if (model.Source != Data.Source)
		{
			return;
		}
		if (model.SourceAbility != Data.SourceAbility)
		{
			return;
		}
		// When the incoming Potency is higher, this instance is removed and cancelApplication
		// stays false, so the stronger one applies. Applications that differ in source or ability
		// reach no branch here, so several can coexist.
		if (model.Potency > Potency)
		{
			TargetCharacter.RemoveEffect(this);
			return;
		}
		cancelApplication = true;
	}

	private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
	{
		if (TargetCharacter == null)
		{
			return;
		}
		if (TargetCharacter != character)
		{
			return;
		}
		TargetCharacter.RemoveEffect(this);
	}
}

/*
 * Multiplies damage its target deals by (Potency + 1). It has no round countdown. It ends when a
 * new effect of the same type lands on the target, when the target is defeated, or when the
 * target's character is loaded.
 */
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Magnetism : StatusEffect
{
	public override void Init()
	{
		base.Init();

		BattleEvents.OnDamageAllocation += OnDamageAllocation;

		BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;

		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;

		BattleEvents.OnCharacterLoaded += OnCharacterLoaded;
	}

	public override void Activate()
	{
		base.Activate();
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnDamageAllocation -= OnDamageAllocation;

		BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;

		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;

		BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;
	}

	protected override string IconId()
	{
		return "iS48";
	}

	private void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float damage)
	{
		if (effect == null)
		{
			return;
		}

		if (TargetCharacter == null)
		{
			return;
		}

		// Only outgoing damage is scaled: 30 damage at Potency 0.5 becomes 45.
		if (TargetCharacter == effect.SourceCharacter)
		{
			damage = damage * (Potency + 1f);
		}
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (model.Type != Data.Type)
		{
			return;
		}

		if (model.Target != Data.Target)
		{
			return;
		}

		// The incoming copy is never cancelled, so the newest application replaces this one
		// whatever its potency or stacks.
		TargetCharacter.RemoveEffect(this);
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

	private void OnCharacterLoaded(CharacterManager character)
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

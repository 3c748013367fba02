/// <summary>
/// Reflects part of the damage the target takes back to the attacker. For damage allocated to the
/// target by an effect whose source character is on another team, the Potency fraction is taken off
/// the damage and dealt to that source character. Stacks count down at each round end, and the
/// effect removes itself at zero or on defeat. A repeat application refreshes the duration and
/// keeps whichever potency is higher. Its visual attaches at the origin bone and uses FXOverride
/// when that is set.
/// </summary>
public class StatusEffect_Thorns : StatusEffect
{
	public StatusEffect_Thorns()
		: base()
	{
	}

	public override void Init()
	{
		base.Init();
		BattleEvents.OnBattleStartIn += this.OnBattleStartIn;
		BattleEvents.OnRoundEndIn += this.OnRoundEndIn;
		BattleEvents.OnDamageAllocation += this.OnDamageAllocation;
		BattleEvents.OnStatusEffectAdded += this.OnStatusEffectAdded;
		BattleEvents.OnCharacterDefeated += this.OnCharacterDefeated;
		BattleEvents.OnCharacterLoaded += this.OnCharacterLoaded;
	}

	public override void Activate()
	{
		base.Activate();
		LoadFX();
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnBattleStartIn -= this.OnBattleStartIn;
		BattleEvents.OnRoundEndIn -= this.OnRoundEndIn;
		BattleEvents.OnDamageAllocation -= this.OnDamageAllocation;
		BattleEvents.OnStatusEffectAdded -= this.OnStatusEffectAdded;
		BattleEvents.OnCharacterDefeated -= this.OnCharacterDefeated;
		BattleEvents.OnCharacterLoaded -= this.OnCharacterLoaded;
		if (fx != null)
		{
			UnityEngine.Object.Destroy(fx);
		}
	}

	protected override string IconId()
	{
		return "iS17";
	}

	private void OnBattleStartIn()
	{
		if (!Data.HasActivated)
		{
			return;
		}
		LoadFX();
	}

	private void OnRoundEndIn(int activeTeamId)
	{
		Stacks--;
		if (Stacks > 0)
		{
			return;
		}
		if (TargetCharacter == null)
		{
			return;
		}
		TargetCharacter.RemoveEffect(this);
	}

	private void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float value)
	{
		if (effect == null)
		{
			return;
		}
		if (effect.SourceCharacter == null)
		{
			return;
		}
		if (target == null)
		{
			return;
		}
		if (target != TargetCharacter)
		{
			return;
		}
		// Damage from the target's own team is not reflected.
		if (TargetCharacter.TeamId == effect.TeamId)
		{
			return;
		}
		// With damage 100 and Potency 0.3, 30 is reflected to the attacker and the target takes
		// 70.
		float reflectedDamage = value * Data.Potency;
		value = value - reflectedDamage;
		// The reflected hit passes a null effect. If it reaches a thorns handler through
		// OnDamageAllocation, that handler returns at the first check, so the damage does not
		// bounce back again.
		effect.SourceCharacter.ApplyDamage(null, reflectedDamage, QueuedTextTriggers.OnVisualImpact, true, "thorns");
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
		// Stacks are raised before the potency comparison. With this effect at 0.3 and 2 stacks,
		// an incoming 0.2 with 4 stacks is cancelled and this effect keeps 4 stacks. An incoming
		// 0.5 instead removes this instance and the new one applies.
		Stacks = System.Math.Max(model.Stacks, Stacks);
		if (model.Potency <= Potency)
		{
			cancelApplication = true;
			return;
		}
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
		// The old effect is discarded and fx set to null, so LoadFX attaches a fresh one to the
		// reloaded model.
		if (fx != null)
		{
			UnityEngine.Object.Destroy(fx);
			fx = null;
		}
		LoadFX();
	}

	private void LoadFX()
	{
		if (TargetCharacter == null)
		{
			return;
		}
		if (TargetCharacter.GetWorldObject() == null)
		{
			return;
		}
		if (fx != null)
		{
			return;
		}
		// A non-empty FXOverride replaces the default "StoneSpikes" effect.
		fx = BattleManager.LoadFX((Data.FXOverride.Length <= 0) ? "StoneSpikes" : Data.FXOverride, TargetCharacter.GetWorldObject(), "b_Origin", string.Empty);
	}
}

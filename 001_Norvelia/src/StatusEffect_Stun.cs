/// <summary>
/// Stuns a character. While attached, it denies attacking in the encumbrance check and shows a stun
/// effect on the head bone. Reapplying the same type to the same target is cancelled, but Stacks
/// rises to the larger of the two counts. Stacks drop by one at each round end, and the effect
/// removes itself at zero, on defeat or at battle end. The effect visual is loaded on activation,
/// again at battle start once activated, and rebuilt whenever the character's model is reloaded.
/// </summary>
public class StatusEffect_Stun : StatusEffect
{
	public StatusEffect_Stun()
		: base()
	{
	}

	public override void Init()
	{
		base.Init();
		BattleEvents.OnBattleStartIn += this.OnBattleStartIn;
		BattleEvents.OnBattleEndIn += this.OnBattleEndIn;
		BattleEvents.OnRoundEndIn += this.OnRoundEndIn;
		BattleEvents.OnCharacterEncumberanceCheck += this.OnCharacterEncumberanceCheck;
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
		BattleEvents.OnBattleEndIn -= this.OnBattleEndIn;
		BattleEvents.OnRoundEndIn -= this.OnRoundEndIn;
		BattleEvents.OnCharacterEncumberanceCheck -= this.OnCharacterEncumberanceCheck;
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
		return "iS3";
	}

	private void OnBattleStartIn()
	{
		if (!Data.HasActivated)
		{
			return;
		}
		LoadFX();
	}

	private void OnBattleEndIn()
	{
		Remove();
	}

	private void OnRoundEndIn(int activeTeamId)
	{
		// Stacks is the number of round ends left. Every round end counts, whichever team is
		// active.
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

	private void OnCharacterEncumberanceCheck(CharacterManager character, ref bool canAttack)
	{
		if (TargetCharacter == null)
		{
			return;
		}
		if (TargetCharacter != character)
		{
			return;
		}
		canAttack = false;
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
		cancelApplication = true;
		// Refreshes the duration without stacking it. With 1 left and an incoming 3, Stacks
		// becomes 3. With 3 left and an incoming 1, it stays at 3.
		Stacks = System.Math.Max(model.Stacks, Stacks);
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
		if (fx != null)
		{
			UnityEngine.Object.Destroy(fx);
			// Setting fx to null is needed, because LoadFX returns early while fx is set and would
			// otherwise skip rebuilding the effect on the new model.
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
		// The null check above keeps repeated Activate or battle-start calls from spawning
		// duplicate effects.
		fx = BattleManager.LoadFX("Stun", TargetCharacter.GetWorldObject(), "b_Head", string.Empty);
	}
}

/// <summary>
/// Turns a character to stone for a number of rounds. While attached, it stops the character from
/// attacking, sets all damage allocated to it to zero, and cancels any second application of the
/// same effect type on the same target. Activation asks the target to remove its effects of the
/// StatusEffect type. LoadFX applies the stone shader, the entry effect and the frozen animator
/// when the character loads, or when it first plays Idle after activation. Stacks count down at
/// each round end, and the effect removes itself at zero, on defeat or at battle end. Remove undoes
/// the subscriptions and visuals and plays an exit effect.
/// </summary>
public class StatusEffect_Stone : StatusEffect
{
	/// <summary>
	/// Set by LoadFX so that the Idle handler loads the visuals only once. OnCharacterLoaded does
	/// not check it, so a reloaded character gets its shader and frozen animator applied again.
	/// </summary>
	private bool fxLoaded = false;

	public StatusEffect_Stone()
		: base()
	{
	}

	public override void Init()
	{
		base.Init();
		// Each subscription here is matched by one in Remove. A handler added here without its
		// removal would keep reacting after the effect is gone.
		BattleEvents.OnAnimationPlayed += this.OnAnimationPlayed;
		BattleEvents.OnBattleEndIn += this.OnBattleEndIn;
		BattleEvents.OnRoundEndIn += this.OnRoundEndIn;
		BattleEvents.OnStatusEffectAdded += this.OnStatusEffectAdded;
		BattleEvents.OnCharacterEncumberanceCheck += this.OnCharacterEncumberanceCheck;
		BattleEvents.OnDamageAllocation += this.OnDamageAllocation;
		BattleEvents.OnCharacterDefeated += this.OnCharacterDefeated;
		BattleEvents.OnCharacterLoaded += this.OnCharacterLoaded;
	}

	public override void Activate()
	{
		base.Activate();
		if (TargetCharacter == null)
		{
			return;
		}

		TargetCharacter.RemoveAllEffectsByType(TorlaNex.MightAndMayhem.Client.Models.EffectTypes.StatusEffect, null);
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnAnimationPlayed -= this.OnAnimationPlayed;
		BattleEvents.OnBattleEndIn -= this.OnBattleEndIn;
		BattleEvents.OnRoundEndIn -= this.OnRoundEndIn;
		BattleEvents.OnStatusEffectAdded -= this.OnStatusEffectAdded;
		BattleEvents.OnCharacterEncumberanceCheck -= this.OnCharacterEncumberanceCheck;
		BattleEvents.OnDamageAllocation -= this.OnDamageAllocation;
		BattleEvents.OnCharacterDefeated -= this.OnCharacterDefeated;
		BattleEvents.OnCharacterLoaded -= this.OnCharacterLoaded;
		if (fx != null)
		{
			UnityEngine.Object.Destroy(fx);
		}
		if (TargetCharacter == null)
		{
			return;
		}
		// The stone shader is reverted before the exit effect is spawned, so the statue look does
		// not outlast the effect.
		CharacterShaderSwap.Remove(TargetCharacter, ShaderSwapTypes.Stone);
		UnityEngine.GameObject worldObject = TargetCharacter.GetWorldObject();
		if (worldObject == null)
		{
			return;
		}
		// The exit prefab is placed at the character's position with the prefab's own rotation and
		// destroyed after 5 seconds.
		UnityEngine.GameObject prefab = (UnityEngine.GameObject)UnityEngine.Resources.Load("Cinematic/Prefabs/Statue_Exit");
		UnityEngine.GameObject exitFX = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(prefab, worldObject.transform.position, prefab.transform.rotation);
		UnityEngine.Object.Destroy(exitFX, 5f);
		UnityEngine.Animator animator = worldObject.GetComponentInChildren<UnityEngine.Animator>();
		if (animator != null)
		{
			// Undoes the near-zero animator speed set in LoadFX.
			animator.speed = 1f;
		}
	}

	protected override string IconId()
	{
		return "iS29";
	}

	private void OnAnimationPlayed(string animName, CharacterManager character, UnityEngine.AnimatorStateInfo stateInfo)
	{
		if (TargetCharacter == null)
		{
			return;
		}
		if (TargetCharacter != character)
		{
			return;
		}
		// Visuals load only when this target reaches Idle after the effect has activated, and only
		// if they are not already loaded.
		if (animName != "Idle")
		{
			return;
		}
		if (!Data.HasActivated)
		{
			return;
		}
		if (fxLoaded)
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
		// Stacks is the number of remaining rounds. With Stacks 2, the first round end leaves 1
		// and keeps the effect, and the second reaches 0 and removes it. Every round end counts,
		// whichever team is active.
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
		// A repeat application is cancelled outright, and its stack count is not merged into this
		// one.
		cancelApplication = true;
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

	private void OnDamageAllocation(BattleAbilityEffect source, CharacterManager target, string damageType, ref float damage)
	{
		if (TargetCharacter == null)
		{
			return;
		}
		if (TargetCharacter != target)
		{
			return;
		}
		damage = 0f;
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
		// The shader is set on every call, but the entry effect is created only while fx is null,
		// so reloads do not stack copies of it.
		CharacterShaderSwap.Set(TargetCharacter, ShaderSwapTypes.Stone);
		if (fx == null)
		{
			UnityEngine.GameObject original = (UnityEngine.GameObject)UnityEngine.Resources.Load("Cinematic/Prefabs/Statue_Enter");
			fx = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(original, TargetCharacter.GetWorldObject().transform.position, original.transform.rotation);
		}
		fxLoaded = true;
		UnityEngine.Animator animator = TargetCharacter.GetWorldObject().GetComponentInChildren<UnityEngine.Animator>();
		if (animator != null)
		{
			// A speed of 1E-13 leaves the Animator running but holds the pose still. Remove sets
			// the speed back to 1.
			animator.speed = 1E-13f;
		}
	}
}

/*
 * Keeps a Magnetism status on the owner whose strength depends on how many connected remote
 * accounts belong to other alliances. Init activates at once if a source exists. Activate is
 * repeated on the owner's character load, and on each turn start and each remote account update
 * while the owner lives. ExecuteLogic recomputes the count every time. Remove detaches all three
 * handlers and strips the owner's Magnetism effects.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class BattleAbilityEffect_Magnetism : BattleAbilityEffect
{
	public BattleAbilityEffect_Magnetism() : base()
	{
	}

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnRemotePlayerDataUpdated += new System.Action<RemoteAccountStatusModel>(this.OnRemoteAccountDataUpdated);
		BattleEvents.OnCharacterLoaded += new System.Action<CharacterManager>(this.OnCharacterLoaded);
		BattleEvents.OnTurnStartOut += new System.Action(this.OnTurnStartOut);
		if (this.SourceCharacter == null)
		{
			return;
		}
		this.Activate(null, true, false);
		return;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnRemotePlayerDataUpdated -= new System.Action<RemoteAccountStatusModel>(this.OnRemoteAccountDataUpdated);
		BattleEvents.OnCharacterLoaded -= new System.Action<CharacterManager>(this.OnCharacterLoaded);
		BattleEvents.OnTurnStartOut -= new System.Action(this.OnTurnStartOut);
		if (this.SourceCharacter == null)
		{
			return;
		}
		this.SourceCharacter.RemoveAllEffectsByType(EffectTypes.Magnetism, null);
		return;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		if (this.SourceCharacter == null)
		{
			return;
		}
		if (BattleManager.RemoteAccountData == null)
		{
			return;
		}
		// The count starts from BaseValue and loses one for each connected account in a different
		// alliance. BaseValue 3 with two such accounts leaves 1.
		int i = (int)this.BaseValue;
		foreach (RemoteAccountStatusModel current in BattleManager.RemoteAccountData.Values)
		{
			if (!current.IsConnected)
			{
				continue;
			}
			if (current.AccountData.AllyId == this.SourceCharacter.CachedAccount.AllyId)
			{
				continue;
			}
			i--;
		}
		// At zero or below, the status is removed instead of applied.
		if (i <= 0)
		{
			this.SourceCharacter.RemoveAllEffectsByType(EffectTypes.Magnetism, null);
			return;
		}
		// The stored value scales with the remaining count, so a count of 2 with a Multiplier of
		// 0.1 gives 0.2.
		this.SourceCharacter.ApplyEffect(this, EffectTypes.Magnetism, 5119, i, this.Multiplier * i, false, false, true, string.Empty, string.Empty);
		return;
	}

	private void OnCharacterLoaded(CharacterManager character)
	{
		if (this.SourceCharacter == null)
		{
			return;
		}
		if (this.SourceCharacter != character)
		{
			return;
		}
		this.Activate(null, true, false);
		return;
	}

	private void OnRemoteAccountDataUpdated(RemoteAccountStatusModel data)
	{
		if (this.SourceCharacter == null)
		{
			return;
		}
		if (this.SourceCharacter.CachedCharacter.IsDead)
		{
			return;
		}
		// This trigger, unlike the others, passes the owner as the target.
		this.Activate(this.SourceCharacter, true, false);
		return;
	}

	private void OnTurnStartOut()
	{
		if (this.SourceCharacter == null)
		{
			return;
		}
		if (this.SourceCharacter.CachedCharacter.IsDead)
		{
			return;
		}
		this.Activate(null, true, false);
		return;
	}
}

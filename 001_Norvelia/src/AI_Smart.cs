/*
 * Scores each available battle option and then picks one to run. ProcessOptions walks every
 * option's ability effects and sums a weight for each target, scaled by the effect's chance and
 * multiplier. It then scales the total by the acting character's power or the team rating, and
 * leaves Options holding only options whose ability has effect data, sorted highest score first.
 * PerformLogic relies on that order: it runs the first usable option, or asks for the round to end
 * when there is none, so ProcessOptions must run first for the choice to follow the scores.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class AI_Smart: AI
{
	private const int TYPE_FEMSHY_BUFF = 183;
	private const int TYPE_FEMSHY_DEBUFF = 184;
	private const int TYPE_FIRE_BUFF = 139;

	/// <summary>
	/// Checked in PerformLogic; when false, options with an empty SourceId are passed over.
	/// </summary>
	public bool UseBattleBoosts = true;

	public AI_Smart()
	{
	}

	public override void ProcessOptions()
	{
		//if the user is using this AI, they aren't supposed to be able to tell the AI to run
		//so the options should be valid if this method gets called
		if(Options == null || Options.Count < 1)
		{
			return;
		}

		// Collects the scored options and replaces Options at the end, so options skipped below
		// for missing effect data drop out of the list.
		List<BattleOption> prevOpts = new List<BattleOption>();

		//We need to know what CharacterManagers we're looking at
		foreach(BattleOption option in Options)
		{
			CharacterManager charManager = BattleManager.GetCharacterManager(option.SourceId);

			CharacterManager targetManager = BattleManager.GetCharacterManager(option.TargetId);

			// An empty SourceId marks a team battle boost rather than a character ability, so the
			// ability is looked up by team instead of by character.
			BattleAbility ability = option.SourceId == Guid.Empty ? BattleManager.GetBattleBoost(TeamId) : BattleManager.GetBattleAbility(BattleManager.GetCharacterManager(option.SourceId), option.AbilityId);

			//skip abilities without effect data
			if(ability == null || ability.BattleAbilityEffects == null || ability.BattleAbilityEffects.Count < 1 || ability.BattleAbilityEffects[0].EffectData == null)
			{
				continue;
			}

			float optionScore = 0f;

			// Base power for scaling: the acting character's current power, or the team power
			// rating when no character manager matches the source, as with a battle boost.
			int prevScore = charManager == null ? CachedAccount.Team.TeamPowerRating : charManager.CachedCharacter.CurrentPower;

			foreach(BattleAbilityEffect effect in ability.BattleAbilityEffects)
			{
				if(effect.EffectData == null)
				{
					continue;
				}

				if(effect.EffectType == EffectTypes.Flee)
				{
					// A Flee effect pins the score at 100000 and skips chance scoring; later
					// effects in the same ability can still add to it or overwrite it.
					optionScore = 100000f;
					continue;
				}

				List<CharacterManager> targets = ability.GetTargets(effect, targetManager, true);

				if(targets == null || targets.Count == 0)
				{
					continue;
				}

				// Chance is read against the option's chosen target and applied once per effect to
				// the summed target weights after the loop.
				float percentScore = effect.GetChance(targetManager) * effect.Multiplier;

				float charScore = 0f;

				foreach(CharacterManager targetManag in targets)
				{
					if(targetManag == null || targetManag.CachedCharacter == null)
					{
						continue;
					}

					// Retreat sets the whole option score directly instead of adding to charScore.
					// Retreating the source itself scores -100. Otherwise the score follows the
					// health-ratio gap: ratios 0.8 and 0.3 give 50, doubled to 100 for a nimble
					// target holding the higher ratio, then minus 1 gives 99.
					if(effect.EffectType == EffectTypes.Retreat)
					{
						if(targetManag.BattleCharacterGuid == option.SourceId)
						{
							optionScore = -100f;
							continue;
						}

						if(charManager != null)
						{
							optionScore = Mathf.Abs(targetManag.CachedCharacter.CurrentHealthRatio - charManager.CachedCharacter.CurrentHealthRatio) * 100f;

							if(targetManag.HasAbilityWithEffect(EffectTypes.NimbleFooted) && (targetManag.CachedCharacter.CurrentHealthRatio > charManager.CachedCharacter.CurrentHealthRatio))
							{
								optionScore *= 2f;
							}

							optionScore--;
						}

						continue;
					}

					if((int)effect.EffectType == TYPE_FEMSHY_BUFF && targetManag.HasStatusEffect(EffectTypes.BattleBoost) && targetManag.CachedCharacter.CharacterID == 4158)
					{
						optionScore = -100f;
						continue;
					}

					if((int)effect.EffectType == TYPE_FEMSHY_DEBUFF && targetManag.HasStatusEffect(EffectTypes.BattleBoost))
					{
						if(targetManag.CachedCharacter.CharacterID == 4156 || targetManag.CachedCharacter.CharacterID == 4157)
						{
							optionScore = -100f;
							continue;
						}
					}

					// Each target's weight is vitality times danger, with danger floored at 1 so a
					// zero or negative danger score cannot zero out or flip the weight; the
					// branches below only multiply it.
					float charBaseScore = (targetManag.CachedCharacter.VitalityScore * Math.Max(1, targetManag.CachedCharacter.DangerScore));
					
					//buff
					if(targetManag.TeamId == ability.TeamId)
					{
						//heals not needed if they're at full hp
						if(effect.EffectType == EffectTypes.Heal || effect.EffectType == EffectTypes.Revive || effect.EffectType == EffectTypes.ReviveAll)
						{
							// A heal on a target at 0.95 health or above that also has HealBlock
							// ends at 0.1 × 0.5 × 0.75 = 0.0375 of its weight.
							if(targetManag.CachedCharacter.CurrentHealthRatio >= 0.95f)
							{
								charBaseScore *= 0.1f;
							}

							if(targetManag.HasStatusEffect(EffectTypes.HealBlock))
							{
								charBaseScore *= 0.5f;
							}
							//don't over-prioritize healing
							charBaseScore *= 0.75f;
						}

						//increase score based on how many negative status effects it has
						if(effect.EffectType == EffectTypes.DispelAllPositive)
						{
							foreach(StatusEffect status in targetManag.ActiveEffects)
							{
								if(status.Data.IsNegative)
								{
									charBaseScore *= 1.1f;
								}
							}
						}

						if(effect.EffectType == EffectTypes.Prism)
						{
							// Prism, Enlarge, Protect and the fire buff weigh heavily when the
							// target lacks that status and lightly when it already has it, so the
							// same buff is not stacked.
							charBaseScore *= targetManag.CachedCharacter.HasStatusEffect(EffectTypes.Prism) ? 0.1f : 100f;
						}
						if(effect.EffectType == EffectTypes.Enlarge)
						{
							charBaseScore *= targetManag.CachedCharacter.HasStatusEffect(EffectTypes.Enlarge) ? 0.2f : 20f;
						}
						if(effect.EffectType == EffectTypes.Protect)
						{
							charBaseScore *= targetManag.CachedCharacter.HasStatusEffect(EffectTypes.Protect) ? 0.5f : 15f;
						}
						if((int)effect.EffectType == TYPE_FIRE_BUFF)
						{
							charBaseScore *= targetManag.CachedCharacter.HasStatusEffect((EffectTypes)TYPE_FIRE_BUFF) ? 0.1f : 15f;
						}
					}
					//debuff
					else
					{
						int damage = 0;

						//damages
						if(effect.EffectType == EffectTypes.Damage || effect.EffectType == EffectTypes.Poison)
						{
							// FloorToInt truncates power times chance times multiplier to a whole
							// damage estimate.
							damage += Mathf.FloorToInt(prevScore * effect.GetChance(targetManag) * effect.Multiplier);
						}
						else if(effect.EffectType == EffectTypes.HealthDamage)
						{
							// HealthDamage also scales with the current AP, so more AP gives a
							// larger damage estimate.
							damage += Mathf.FloorToInt(prevScore * BattleManager.Instance.AP * effect.GetChance(targetManag) * effect.Multiplier);
						}
						else if(effect.EffectType == EffectTypes.StackedHealDamage)
						{
							damage += Mathf.FloorToInt(prevScore * charManager.CachedCharacter.NumStatusEffect(EffectTypes.HealStack) * effect.GetChance(targetManag) * effect.Multiplier * 0.5f);
						}
						else if(effect.EffectType == EffectTypes.Regen)
						{
							// Regen floors only chance × multiplier × base value before
							// multiplying by power, so a product such as 0.5 × 1 × 1.5 = 0.75
							// floors to 0 and estimates no damage.
							damage += prevScore * Mathf.FloorToInt(effect.GetChance(targetManag) * effect.Multiplier * effect.BaseValue);
						}

						//if they're immune to the damage then avoid the hit
						if(targetManag.CachedCharacter.HasStatusEffect(EffectTypes.DamageShield))
						{
							damage = 0;
						}

						//if it kills them, high priority
						if(damage >= targetManag.CachedCharacter.CurrentHealth)
						{
							// A DamageShield has already forced damage to 0 here, so a shielded
							// target only counts as a kill when its current health is 0 or less.
							charBaseScore *= 100f;
						}

						//reverse heal damages healers who don't need it
						if(effect.EffectType == EffectTypes.ReverseHeal)
						{
							// Health ratio after the estimated hit: 40 of 100 health with 10
							// damage gives 0.3. At or below the effect's multiplier the weight
							// rises a hundredfold; otherwise it drops to 0.75.
							float postHealthRatio = (float)(targetManag.CachedCharacter.CurrentHealth - damage) / targetManag.CachedCharacter.Health;

							if(postHealthRatio <= effect.Multiplier)
							{
								charBaseScore *= 100f;
							}
							else
							{
								charBaseScore *= 0.75f;
							}
						}

						// Two separate halvings apply to single-target abilities, one for
						// Disappear or AntiTarget and one for Taunt or HandOfGod, so a target with
						// both kinds ends at a quarter.
						if(ability.IsSingleTarget)
						{
							if(targetManag.HasAbilityWithEffect(EffectTypes.Disappear) || targetManag.HasStatusEffect(EffectTypes.AntiTarget))
							{
								charBaseScore *= 0.5f;
							}
						}
						
						if(ability.IsSingleTarget)
						{
							if(targetManag.HasAbilityWithEffect(EffectTypes.Taunt) || targetManag.HasAbilityWithEffect(EffectTypes.HandOfGod))
							{
								charBaseScore *= 0.5f;
							}
						}

						//redirect doesn't matter if they have no buffs
						if(effect.EffectType == EffectTypes.Redirect)
						{
							// Each positive status raises the weight by 10%; with no positive
							// status and no estimated damage, the weight drops to a tenth.
							bool buffed = false;

							foreach(StatusEffect status in targetManag.ActiveEffects)
							{
								if(!status.Data.IsNegative)
								{
									charBaseScore *= 1.1f;

									buffed = true;
								}
							}

							if(!buffed && damage <= 0)
							{
								charBaseScore *= 0.1f;
							}
						}

						if(effect.EffectType == EffectTypes.Seal)
						{
							// Seal and Regen or Replenish discount each other; the break stops at
							// the first match, so the tenfold cut applies once however many
							// matching statuses exist.
							foreach(StatusEffect targetStatus in targetManag.ActiveEffects)
							{
								//they have a healing effect
								if(targetStatus.Data.Type == EffectTypes.Regen || targetStatus.Data.Type == EffectTypes.Replenish)
								{
									charBaseScore *= 0.1f;

									break;
								}
							}
						}

						//healing effects don't matter if they are already sealed
						if(effect.EffectType == EffectTypes.Regen || effect.EffectType == EffectTypes.Replenish)
						{
							foreach(StatusEffect targetStatus in targetManag.ActiveEffects)
							{
								//they have a seal effect
								if(targetStatus.Data.Type == EffectTypes.Seal)
								{
									charBaseScore *= 0.1f;
									break;
								}
							}
						}

						if(effect.EffectType == EffectTypes.Evade || effect.EffectType == EffectTypes.ControlIntimidate || effect.EffectType == EffectTypes.Seal)
						{
							if(targetManag.IsEncumbered())
							{
								charBaseScore *= 0.1f;
							}
						}
					
						if(effect.EffectType == EffectTypes.StackedHealDamage)
						{
							// Scales by the source's HealStack count, so with no stacks this
							// target's weight becomes zero.
							charBaseScore *= charManager.CachedCharacter.NumStatusEffect(EffectTypes.HealStack);
						}
						
						if(effect.EffectType == EffectTypes.StatusInterval || effect.EffectType == EffectTypes.PoisonInterval)
						{
							// Weight scales with the number of DoT statuses on the target; with
							// none, it becomes zero.
							charBaseScore *= targetManag.CachedCharacter.NumStatusEffect(EffectTypes.DoT);
						}

						if(effect.EffectType == EffectTypes.Link && !targetManag.HasStatusEffect(EffectTypes.Link) && !targetManag.HasAbilityWithEffect(EffectTypes.SidekickCanBeSelected) && !targetManag.HasAbilityWithEffect(EffectTypes.BoondoggleCanBeSelected))
						{
							charBaseScore *= 10f;
						}
										
						if(effect.EffectType == EffectTypes.SilverHammer && !targetManag.HasStatusEffect(EffectTypes.DamageShield) && !targetManag.HasAbilityWithEffect(EffectTypes.SidekickCanBeSelected))
						{
							charBaseScore *= 10f;
						}
					}

					charScore += charBaseScore;
				}

				// Each effect adds its chance-weighted sum of target weights to the option score.
				optionScore += percentScore * charScore;
			}
			
			if(charManager != null)
			{
				//if it has a growth, favour using its abilities
				if(charManager.HasAbilityWithEffect(EffectTypes.Growth))
				{
					optionScore *= 1.3f;
				}

				//if it has a boost that can be spent
				if(charManager.HasAbilityWithEffect(EffectTypes.BoostSpendable) && BattleManager.Instance.AP >= (ability.APCost * 2))
				{
					optionScore *= 1.3f;
				}
			}

			//focus on higher power characters before lower power characters
			if(prevScore > 0)
			{
				// Multiplying by power ranks stronger characters' actions higher; a power of 0 or
				// less leaves the score unscaled.
				optionScore *= prevScore;
			}

			//penalize battle boosts
			if(ability.IsBattleBoost)
			{
				optionScore *= 0.5f;
			}

			// The float score is truncated to an int and clamped at 0, so negative scores,
			// including the -100 markers, end up as 0.
			option.Score = Math.Max(0, (int)optionScore);

			if(option.Score >= 0)
			{
				prevOpts.Add(option);
			}
		}
						
		// Highest score first, because PerformLogic takes the first usable option in list order.
		prevOpts.Sort((x, y) => y.Score.CompareTo(x.Score));

		Options = prevOpts.ToList();
	}

	/// <summary>
	/// Runs the first option in list order that is non-null, has a score of 0 or more and, if it is
	/// a battle boost, is allowed; when nothing qualifies, the round is ended instead.
	/// </summary>
	public override void PerformLogic()
	{
		//same deal as ProcessOptions, they can't control it, it should always be valid
		if(Options == null || Options.Count < 1)
		{
			Debug.LogFormat("Ending Round due to no valid options...");

			BattleManager.RequestEndRound();
			return;
		}

		//chosen option
		BattleOption runOpt = null;

		for(int i = 0; i < Options.Count; i++)
		{
			BattleOption opt = Options[i];

			if(opt == null)
			{
				continue;
			}

			//score below 0 is not usable either
			if(opt.Score < 0)
			{
				continue;
			}

			if(opt.SourceId == Guid.Empty)
			{
				//battle boosts are only used when enabled and only by team 0
				if(!UseBattleBoosts || TeamId > 0)
				{
					continue;
				}
			}

			runOpt = opt;

			break;
		}

		if(runOpt == null)
		{
			//if we don't have a valid action, end the round automatically
			BattleManager.RequestEndRound();
			return;
		}

		ExecuteOption(runOpt);
	}
}

/// <summary>
/// Lets this effect's own ability be cast a second time in a round: if it has been activated at
/// most once, AP covers twice its cost and its cap is below 2, the cap goes up by one.
/// </summary>
public class BattleAbilityEffect_TimeWarp_Self : BattleAbilityEffect
{
	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		if (SourceAbility == null)
		{
			return;
		}
		if (SourceAbility.ActivationsThisRound > 1)
		{
			return;
		}
		if (BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleEnded)
		{
			return;
		}
		if (SourceAbility.APCost * 2 > BattleManager.Instance.AP)
		{
			return;
		}
		if (SourceAbility.MaximumActivationsThisRound >= 2)
		{
			return;
		}
		SourceAbility.MaximumActivationsThisRound++;
		BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4851), QueuedTextTriggers.OnAbilityComplete);
	}
}

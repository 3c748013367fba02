/// <summary>
/// Battle difficulty, numbered as BattleDataModel.Difficulty; Easy is the lowest.
/// </summary>
public enum DifficultyLevels
{
    Easy = 1
}

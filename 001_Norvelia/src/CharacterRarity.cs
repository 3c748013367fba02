/// <summary>
/// Values of Character.Rarity; legendary characters start at their second evolution.
/// </summary>
public static class CharacterRarity
{
    public const int Legendary = 3;
}

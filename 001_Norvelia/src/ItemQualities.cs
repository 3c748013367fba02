/// <summary>
/// Values of Item.Quality, lowest first. Exalted items have no upgrade path.
/// </summary>
public static class ItemQualities
{
    public const int COMMON = 1;
    public const int UNCOMMON = 2;
    public const int RARE = 3;
    public const int EPIC = 4;
    public const int LEGENDARY = 5;
    public const int EXALTED = 6;
}

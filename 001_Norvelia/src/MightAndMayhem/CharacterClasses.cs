namespace MightAndMayhem
{
    /// <summary>
    /// Character ids of the classes the game hands out by name.
    /// </summary>
    public enum CharacterClasses
    {
        Paladin = 1
    }
}

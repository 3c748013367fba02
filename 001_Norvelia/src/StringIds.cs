/// <summary>
/// Localized string ids the battle effects use by name: status effect names passed to
/// ApplyEffect and floating texts shown through Localization.GetString.
/// </summary>
public static class StringIds
{
    // Floating texts, as the Evade and Item_Execute effects show them by number.
    public const int Evade = 4829;
    public const int Execute = 4830;

    // Status effect names, in the block of status names (5078 and on) where no other effect
    // uses the id.
    public const int Dodging = 5103;
    public const int Dot = 5104;
    public const int FirstStrikeBoosted = 5107;
    public const int Freeze = 5108;
    public const int Glared = 5109;
    public const int GuardianTargettedBy = 5110;
    public const int Shielded = 5127;
    public const int AllyInBattle = 5128;
    public const int VoidTether = 5149;
}

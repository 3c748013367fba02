/// <summary>
/// Skin packages of a character; 1 is the skin every character starts with.
/// </summary>
public enum PlayerSkins
{
    Skin1 = 1
}

/// <summary>
/// Lists dialogue characters as implicit integer constants starting at zero, so inserting or
/// reordering entries renumbers every later one.
/// </summary>
public enum DialogueCharacters
{
    QuestBot,
    Lord_Bot,
    Big_Chief,
    Urmuk,
    Faceless_Knight,
    Banditron,
    King_Dragon,
    Lorcan,
    Realmcrush,
    SOLO,
    Infernus,
    Corrodus,
    Dragon_Cyborg,
    DragonoTron,
    Fat_Rat,
    Traakk,
    Shaman_Koh,
    Imp,
    Dragon,
    Shield_Keeper,
    Sorcerer,
    QuestMagBot,
    Bandit_Girl,
    Dracula,
    Knight_Errant,
    Black_Beard,
    Priestess,
    Gambles
}

/*
 * Holds one speaker's block of dialogue: who speaks, the lines they say, an alignment and the
 * title shown with them. One constructor looks the title up from the character through localized
 * strings and the other takes a caller-supplied title. Being serializable lets Unity store
 * instances in inspector fields alongside the public members.
 */
using UnityEngine;

[System.Serializable]
public class CharacterDialogue
{
    /// <summary>
    /// Starts as an empty array rather than null. Both constructors replace it with the caller's
    /// array as given, without copying or checking it.
    /// </summary>
    public string[] Phrases = new string[0];
    public DialogueCharacters Character;
    public Alignment Alignment;
    public string Title;
    /// <summary>
    /// Neither constructor sets this, so it stays 0 unless assigned after construction.
    /// </summary>
    public int targetButtonID;
    /// <summary>
    /// Use this overload when the speaker's standard localized name should be the title. For
    /// example, DialogueCharacters.Dracula gets the string with id 1187.
    /// </summary>
    public CharacterDialogue(DialogueCharacters character, string[] phrases, Alignment alignment)
    {
        Character = character;
        Phrases = phrases;
        Alignment = alignment;
        Title = GetNameForCharacter(character);
    }
    /// <summary>
    /// Use this overload to override the standard name. The title is stored as passed, so null or
    /// empty is kept as is.
    /// </summary>
    public CharacterDialogue(DialogueCharacters character, string title, string[] phrases, Alignment alignment)
    {
        Character = character;
        Phrases = phrases;
        Alignment = alignment;
        Title = title;
    }
    /// <summary>
    /// Maps each listed character to a fixed localization id and returns that localized string.
    /// </summary>
    private string GetNameForCharacter(DialogueCharacters character)
    {
        switch (character)
        {
            // Any character without its own case, including values added to the enum later, falls
            // through here. This returns the same string as Priestess (id 1340).
            default:
                return Localization.GetString(1340);
            case DialogueCharacters.Banditron:
                return Localization.GetString(1104);
            case DialogueCharacters.Big_Chief:
                return Localization.GetString(1107);
            case DialogueCharacters.King_Dragon:
                return Localization.GetString(1287);
            case DialogueCharacters.Lord_Bot:
                return Localization.GetString(1308);
            case DialogueCharacters.QuestBot:
                return Localization.GetString(5077);
            case DialogueCharacters.QuestMagBot:
                return Localization.GetString(4001);
            case DialogueCharacters.Bandit_Girl:
                return Localization.GetString(1100);
            case DialogueCharacters.Dracula:
                return Localization.GetString(1187);
            case DialogueCharacters.Black_Beard:
                return Localization.GetString(1112);
            case DialogueCharacters.Knight_Errant:
                return Localization.GetString(1289);
            case DialogueCharacters.Faceless_Knight:
                return Localization.GetString(1227);
            case DialogueCharacters.Urmuk:
                return Localization.GetString(1446);
            case DialogueCharacters.Lorcan:
                return Localization.GetString(1306);
            case DialogueCharacters.Corrodus:
                return Localization.GetString(1156);
            case DialogueCharacters.Dragon_Cyborg:
                return Localization.GetString(1189);
            case DialogueCharacters.DragonoTron:
                return Localization.GetString(1193);
            case DialogueCharacters.Dragon:
                return Localization.GetString(1188);
            case DialogueCharacters.Fat_Rat:
                return Localization.GetString(1229);
            case DialogueCharacters.Infernus:
                return Localization.GetString(1283);
            case DialogueCharacters.Realmcrush:
                return Localization.GetString(1355);
            case DialogueCharacters.Shaman_Koh:
                return Localization.GetString(1380);
            case DialogueCharacters.Shield_Keeper:
                return Localization.GetString(1382);
            case DialogueCharacters.SOLO:
                return Localization.GetString(1395);
            case DialogueCharacters.Sorcerer:
                return Localization.GetString(1397);
            case DialogueCharacters.Traakk:
                return Localization.GetString(1451);
            case DialogueCharacters.Priestess:
                return Localization.GetString(1340);
            case DialogueCharacters.Imp:
                return Localization.GetString(1276);
            // The last explicit mapping. A new character needs its own case here, or it will get
            // the default title.
            case DialogueCharacters.Gambles:
                return Localization.GetString(5429);
        }
    }
}

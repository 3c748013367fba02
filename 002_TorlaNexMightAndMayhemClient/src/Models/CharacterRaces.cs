/*
 * Races numbered from Undefined (1) to HellIsDark_Imp (19), where Undefined2 is 8 and Pirate is
 * 11.
 */
namespace TorlaNex.MightAndMayhem.Client.Models
{
    public enum CharacterRaces
    {
        Undefined = 1,
        Beast,
        Dragon,
        Orc,
        Robot,
        Human,
        Magical,
        Undefined2,
        Undefined3,
        Undefined4,
        Pirate,
        Undead,
        ELF,
        GOBLIN,
        Dwarf,
        HighWarden,
        Halfling,
        Gnome,
        HellIsDark_Imp,
    }
}

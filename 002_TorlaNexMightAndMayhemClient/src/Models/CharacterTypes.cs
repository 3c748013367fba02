/*
 * Character roles numbered from Tank (1) to Ranged (5).
 */
namespace TorlaNex.MightAndMayhem.Client.Models
{
    public enum CharacterTypes
    {
        Tank = 1,
        Speed,
        Melee,
        Heal,
        Ranged
    }
}

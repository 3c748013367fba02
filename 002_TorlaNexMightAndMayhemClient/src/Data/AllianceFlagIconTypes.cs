/*
 * Three flag icon slots, numbered 0 (Primary) through 2 (Tertiary).
 */
namespace TorlaNex.MightAndMayhem.Client.Data
{
    public enum AllianceFlagIconTypes
    {
        Primary = 0,
        Secondary,
        Tertiary
    }
}

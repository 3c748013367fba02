/*
 * Alliance ranks, numbered 0 to 2; Member is the default.
 */
namespace TorlaNex.MightAndMayhem.Client.Data
{
    public enum AllianceRanks
    {
        Member = 0,
        Captain,
        Leader
    }
}

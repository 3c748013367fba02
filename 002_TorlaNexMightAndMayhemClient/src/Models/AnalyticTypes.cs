/*
 * Two analytic kinds, where USER is 0 and SYSTEM is 1.
 */
namespace TorlaNex.MightAndMayhem.Client.Models
{
    public enum AnalyticTypes
    {
        USER,
        SYSTEM
    }
}

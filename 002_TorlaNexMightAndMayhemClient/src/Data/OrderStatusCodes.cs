/*
 * Order states numbered 0 to 5, where None is 0.
 */
namespace TorlaNex.MightAndMayhem.Client.Data
{
    public enum OrderStatusCodes
    {
        None = 0,
        Pending,
        Failed,
        Verified,
        Closed,
        Invalid
    }
}

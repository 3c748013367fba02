/*
 * Two transaction kinds; Purchase, as 0, is the default value.
 */
namespace TorlaNex.MightAndMayhem.Client.Data
{
    public enum AllianceTransactionTypes
    {
        Purchase = 0, //Spending
        Donation //Earning
    }
}

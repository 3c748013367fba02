/*
 * Currencies numbered from Orbs (1) to Trophies (10), where Gems is 3.
 */
namespace TorlaNex.MightAndMayhem.Client.Models
{
    public enum CurrencyTypes
    {
        Orbs = 1,
        Gold,
        Gems,
        Dust,
        Tokens,
        Tickets,
        Coins,
        Essence,
        Influence,
        Trophies,
    }
}

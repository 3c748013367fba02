/*
 * Gift kinds numbered 0 to 2, where Chest is the default.
 */
namespace TorlaNex.MightAndMayhem.Client.Models
{
    public enum DailyGiftTypes
    {
        Chest,
        AdminChest,
        DailyChest
    }
}

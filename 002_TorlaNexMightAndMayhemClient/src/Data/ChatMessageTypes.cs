/*
 * Chat message kinds numbered 0 to 4, where Unknown is 0.
 */
namespace TorlaNex.MightAndMayhem.Client.Data
{
    public enum ChatMessageTypes
    {
        Unknown = 0,
        Player,
        System,
        Itemlink,
        Characterlink
    }
}

namespace TorlaNex.Social.Models
{
    /// <summary>
    /// How another account stands to this one. Pending is a request this account sent,
    /// Requested one it received; Ignoring means this account ignores the other.
    /// </summary>
    public enum FriendshipTypes
    {
        Unknown = 0,
        Friend,
        SocialFriend,
        Pending,
        Requested,
        Ignoring,
        Following,
        System,
    }
}

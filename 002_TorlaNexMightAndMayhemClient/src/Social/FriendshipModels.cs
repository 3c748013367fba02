using ProtoBuf;

namespace TorlaNex.Social.Models
{
    /// <summary>
    /// The friend-list contracts below are listed in SerializationDummy; no file of the game reads
    /// or writes their fields, so they declare none.
    /// </summary>
    [ProtoContract]
    public class PostSocialFriendListRequest
    {
    }

    [ProtoContract]
    public class FriendshipManagementRequest
    {
    }

    [ProtoContract]
    public class FriendshipManagementResponse
    {
    }

    [ProtoContract]
    public class AccountFriendshipList
    {
    }

    [ProtoContract]
    public class AccountFriendship
    {
    }
}

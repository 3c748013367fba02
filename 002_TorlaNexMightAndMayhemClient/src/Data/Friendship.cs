using ProtoBuf;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Social.Models;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// One entry of an account's friend list: who, in what relation, online or not, and their
    /// latest stats.
    /// </summary>
    [ProtoContract]
    public class Friendship
    {
        [ProtoMember(1)]
        public int AccountID { get; set; }

        [ProtoMember(2)]
        public string DisplayName { get; set; }

        [ProtoMember(3)]
        public int DisplayNameLanguageId { get; set; }

        [ProtoMember(4)]
        public FriendshipTypes FriendshipType { get; set; }

        [ProtoMember(5)]
        public bool IsOnline { get; set; }

        [ProtoMember(6)]
        public FriendStatsInfo Stats { get; set; }
    }
}

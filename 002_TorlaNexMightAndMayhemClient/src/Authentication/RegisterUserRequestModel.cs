/*
 * Serialized as a protobuf message whose fields are identified on the wire by their ProtoMember
 * numbers, not by property names or declaration order.
 */
using System;
using ProtoBuf;
using TorlaNex.Social.Models;

namespace TorlaNex.Authentication.Client.Models
{
    /// <summary>
    /// Registration request: binds an email and password, or a social account, to the account
    /// the session already plays as.
    /// </summary>
    [ProtoContract]
    public class RegisterUserRequestModel
    {
        /// <summary>
        /// Renumbering a field means the other side no longer recognizes its value, so any added
        /// field needs a number not yet used here (12 and up).
        /// </summary>
        [ProtoMember(1)]
        public Guid ApplicationGuid { get; set; }

        [ProtoMember(2)]
        public Guid DeviceGuid { get; set; }

        [ProtoMember(3)]
        public Guid AccountGuid { get; set; }

        [ProtoMember(4)]
        public Guid SessionGuid { get; set; }

        [ProtoMember(5)]
        public string Email { get; set; }

        [ProtoMember(6)]
        public string Password { get; set; }

        [ProtoMember(7)]
        public string DisplayName { get; set; }

        [ProtoMember(8)]
        public int DisplayNameLanguageId { get; set; }

        [ProtoMember(9)]
        public SocialNetworkProviders SocialProvider { get; set; }

        [ProtoMember(10)]
        public string SocialAccountID { get; set; }

        [ProtoMember(11)]
        public string SocialToken { get; set; }
    }
}

/*
 * Declares the protobuf requests that bind a social network account to a game account and undo
 * that binding. Both use fields 1 and 2 for AccountGuid and Provider; only the bind carries the
 * social id, token and display name.
 */
using System;
using ProtoBuf;

namespace TorlaNex.Social.Models
{
    /// <summary>
    /// Binds a social account to the game account.
    /// </summary>
    [ProtoContract]
    public class BindSocialTokenRequest
    {
        [ProtoMember(1)]
        public Guid AccountGuid { get; set; }

        [ProtoMember(2)]
        public SocialNetworkProviders Provider { get; set; }

        [ProtoMember(3)]
        public string SocialAccountID { get; set; }

        [ProtoMember(4)]
        public string SocialToken { get; set; }

        [ProtoMember(5)]
        public string DisplayName { get; set; }

        [ProtoMember(6)]
        public int DisplayNameLanguageId { get; set; }
    }

    /// <summary>
    /// Removes the binding that BindSocialTokenRequest made.
    /// </summary>
    [ProtoContract]
    public class UnbindSocialTokenRequest
    {
        /// <summary>
        /// Unbind sends no social id or token: the account and provider alone select the binding.
        /// </summary>
        [ProtoMember(1)]
        public Guid AccountGuid { get; set; }

        [ProtoMember(2)]
        public SocialNetworkProviders Provider { get; set; }
    }
}

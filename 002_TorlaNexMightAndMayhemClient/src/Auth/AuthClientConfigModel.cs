using System;
using ProtoBuf;
using TorlaNex.Social.Models;
namespace TorlaNex.MightAndMayhem.Client.Auth
{
    /// <summary>
    /// The ProtoMember numbers are the field tags on the wire. Changing or reusing one breaks data
    /// saved or sent with the old tag.
    /// </summary>
    [ProtoContract]
    public class AuthClientConfigModel
    {
        /// <summary>
        /// The user's DeviceGuid
        /// </summary>
        [ProtoMember(1)]
        public Guid DeviceGuid { get; set; }
        /// <summary>
        /// The user's AccountGuid
        /// </summary>
        [ProtoMember(2)]
        public Guid AccountGuid { get; set; }
        /// <summary>
        /// The AccountModel.AccountSession SessionGuid
        /// </summary>
        [ProtoMember(3)]
        public Guid SessionGuid { get; set; }
        /// <summary>
        /// Player's DisplayName
        /// </summary>
        [ProtoMember(4)]
        public string DisplayName { get; set; }
        /// <summary>
        /// Whether the player has registered their device
        /// </summary>
        [ProtoMember(5)]
        public bool IsRegistered { get; set; }
        /// <summary>
        /// The Social Network provider for the SocialLoginToken
        /// </summary>
        [ProtoMember(6)]
        public SocialNetworkProviders SocialTokenProvider { get; set; }
        /// <summary>
        /// The user social network login token
        /// </summary>
        [ProtoMember(7)]
        public string SocialLoginToken { get; set; }
        /// <summary>
        /// The user social account ID
        /// </summary>
        [ProtoMember(8)]
        public string SocialAccountID { get; set; }
        /// <summary>
        /// The user's login email for the local database.
        /// </summary>
        [ProtoMember(9)]
        public string AccountEmail { get; set; }
        /// <summary>
        /// The user's account ID for the local database.
        /// </summary>
        [ProtoMember(10)]
        public int AccountID { get; set; }
        /// <summary>
        /// Indicates if the account uses a temporary password.
        /// </summary>
        [ProtoMember(11)]
        public bool IsTempPassword { get; set; }
        /// <summary>
        /// The user account role/privilegges on the server
        /// </summary>
        [ProtoMember(12)]
        public string Role { get; set; }
        /// <summary>
        /// Language ID of the player's display name. Preserved to account properly for DisplayName Language change.
        /// </summary>
        [ProtoMember(13)]
        public int DisplayNameLanguageId { get; set; }

        /// <summary>
        /// The constructor leaves SocialAccountID, AccountEmail and Role null, while DisplayName
        /// and SocialLoginToken start empty. AccountID starts at 0.
        /// </summary>
        public AuthClientConfigModel()
        {
            AccountGuid = SessionGuid = Guid.Empty;
            DeviceGuid = Guid.Empty;
            DisplayName = SocialLoginToken = string.Empty;
            // The language id starts at 1, not 0.
            DisplayNameLanguageId = 1;
            SocialTokenProvider = SocialNetworkProviders.TorlaNex;
            IsRegistered = false;
            IsTempPassword = false;
        }
    }
}

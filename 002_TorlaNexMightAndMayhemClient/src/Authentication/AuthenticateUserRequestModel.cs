using System;
using ProtoBuf;
using TorlaNex.Social.Models;

namespace TorlaNex.Authentication.Client.Models
{
    /// <summary>
    /// Login request. It carries either Email and Password, a social provider's account and
    /// token, or only the device and account guids for a device login.
    /// </summary>
    [ProtoContract]
    public class AuthenticateUserRequestModel
    {
        [ProtoMember(1)]
        public Guid ApplicationGuid { get; set; }

        [ProtoMember(2)]
        public Guid DeviceGuid { get; set; }

        [ProtoMember(3)]
        public Guid AccountGuid { get; set; }

        [ProtoMember(4)]
        public string Email { get; set; }

        [ProtoMember(5)]
        public string Password { get; set; }

        [ProtoMember(6)]
        public SocialNetworkProviders SocialProvider { get; set; }

        [ProtoMember(7)]
        public string SocialAccountID { get; set; }

        [ProtoMember(8)]
        public string SocialNetworkToken { get; set; }
    }
}

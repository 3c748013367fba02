using ProtoBuf;

namespace TorlaNex.Authentication.Client.Models
{
    /// <summary>
    /// Body of a failed login, registration or session validation.
    /// </summary>
    [ProtoContract]
    public class AuthErrorResponseModel
    {
        [ProtoMember(1)]
        public AccountServerResponseCode ErrorCode { get; set; }

        [ProtoMember(2)]
        public string ResponseMessage { get; set; }
    }
}

/*
 * A protobuf message holding only a session Guid, as field 1.
 */
using System;
using ProtoBuf;

namespace TorlaNex.Authentication.Client.Models
{
    [ProtoContract]
    public class ValidateSessionRequestModel
    {
        [ProtoMember(1)]
        public Guid SessionGuid { get; set; }
    }
}

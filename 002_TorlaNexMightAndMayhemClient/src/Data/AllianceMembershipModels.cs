/*
 * Protobuf messages for joining an alliance. The request model carries the target alliance id and
 * an applicant message with its language id. The acceptance model names the accepted account and
 * identifies the alliance by Guid, name and name language id.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Models;
using ProtoBuf;


namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class AllianceMembershipRequestModel
    {
        [ProtoMember(1)]
        public int AllianceId { get; set; }

        [ProtoMember(2)]
        public string Message { get; set; }

        [ProtoMember(3)]
        public int MessageLanguageId { get; set; }
    }

    [ProtoContract]
    public class AllianceMembershipAcceptanceModel
    {
        [ProtoMember(1)]
        public int AccountId { get; set; }

        [ProtoMember(2)]
        public Guid AllianceGuid { get; set; }

        [ProtoMember(3)]
        public string AllianceName { get; set; }

        [ProtoMember(4)]
        public int AllianceNameLanguageId { get; set; }
    }
}

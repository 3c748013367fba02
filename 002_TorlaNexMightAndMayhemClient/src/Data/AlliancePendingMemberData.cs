/*
 * A protobuf record for an applicant waiting to join an alliance, stored as a value in
 * AllianceData.PendingMembers. It holds the applicant's account id, name, message, trophy count,
 * flag id and request timestamp, with separate language ids for the name and the message.
 */
using System;
using ProtoBuf;


namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class AlliancePendingMemberData
    {
        #region Properties

        [ProtoMember(1)]
        public int AccountId { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }

        [ProtoMember(3)]
        public string Message { get; set; }

        [ProtoMember(4)]
        public int TrophyCount { get; set; }

        [ProtoMember(5)]
        public int FlagId { get; set; }

        [ProtoMember(6)]
        public DateTime Timestamp { get; set; }

        [ProtoMember(7)]
        public int NameLanguageId { get; set; }

        [ProtoMember(8)]
        public int MessageLanguageId { get; set; }

        #endregion
    }
}

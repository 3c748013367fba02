/*
 * Protobuf records for alliance history. AllianceLog is one timestamped entry in AllianceData's
 * activity and raid logs: it carries a Message string and a MessageId, plus lists of parameter
 * ids, names and name language ids. AllianceRaidEncounterLogData records one raid encounter run in
 * AllianceData.CompletedEncounters: its instance Guid, difficulty, victory flag, start and end
 * times, and per-member contribution and revive figures keyed by int.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;


namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class AllianceLog
    {
        [ProtoMember(1)]
        public DateTime Timestamp { get; set; }

        [ProtoMember(2)]
        public string Message { get; set; }

        [ProtoMember(3)]
        public int MessageId { get; set; }

        [ProtoMember(4)]
        public List<int> ParamIds { get; set; }

        [ProtoMember(5)]
        public List<string> Names { get; set; }

        [ProtoMember(6)]
        public List<int> NameLanguageIds { get; set; }
    }

	[ProtoContract]
	public class AllianceRaidEncounterLogData
	{
		[ProtoMember(1)]
		public Guid InstanceId { get; set; }
		
		[ProtoMember(2)]
		public int EncounterId { get; set; }
		
		[ProtoMember(3)]
		public int Difficulty { get; set; }

		[ProtoMember(4)]
		public bool Victory { get; set; }

		[ProtoMember(5)]
		public DateTime StartTime { get; set; }

		[ProtoMember(6)]
		public DateTime EndTime { get; set; }
		
		[ProtoMember(7)]
		public Dictionary<int, float> MemberContributions { get; set; }

		[ProtoMember(8)]
		public Dictionary<int, int> MemberRevives { get; set; }
	}

}

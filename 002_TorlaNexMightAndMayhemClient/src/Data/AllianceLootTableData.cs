/*
 * Protobuf-serialized record of one loot table entry: an id, a priority and a difficulty, as
 * listed by AllianceRaidEncounter.
 */
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
	[ProtoContract]
	public class AllianceLootTableData
	{
		[ProtoMember(1)]
		public int Id { get; set; }

		[ProtoMember(2)]
		public int Priority { get; set; }

		[ProtoMember(3)]
		public int Difficulty { get; set; }
	}
}

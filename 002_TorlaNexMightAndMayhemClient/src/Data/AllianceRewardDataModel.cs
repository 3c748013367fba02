/*
 * Protobuf contract pairing a reward's treasure chest and crate rewards with the int id of its
 * source.
 */
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class AllianceRewardDataModel
    {
        [ProtoMember(2)]
        public TreasureChest Chest { get; set; }

        [ProtoMember(3)]
        public int SourceId { get; set; }

		[ProtoMember(4)]
		public CrateRewardModel Crates { get; set; }
    }
}

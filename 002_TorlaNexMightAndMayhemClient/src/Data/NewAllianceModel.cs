/*
 * A protobuf message with what is needed to create an alliance: its name, the name's language id
 * and the chosen flag layers as AllianceFlagData.
 */
using ProtoBuf;


namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class NewAllianceModel
    {
        #region Proerties

        [ProtoMember(1)]
        public string Name { get; set; }

        [ProtoMember(2)]
        public AllianceFlagData Flag { get; set; }

        [ProtoMember(3)]
        public int NameLanguageId { get; set; }

        #endregion

    }
}

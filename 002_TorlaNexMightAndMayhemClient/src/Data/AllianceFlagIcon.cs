/*
 * Protobuf contracts for alliance flag artwork. AllianceFlagIcon describes one selectable icon by
 * its atlas id, icon id and AllianceFlagIconTypes value. AllianceFlagData stores the primary,
 * secondary and tertiary layers an alliance has chosen, each as an id paired with a float tint
 * array. AllianceData, AllianceListData and NewAllianceModel all reuse AllianceFlagData.
 */
using System;
using ProtoBuf;


namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class AllianceFlagIcon
    {
        #region Properties

        [ProtoMember(1)]
        public int Id { get; set; }

        [ProtoMember(2)]
        public int AtlasId { get; set; }

        [ProtoMember(3)]
        public int IconId { get; set; }

        [ProtoMember(4)]
        public AllianceFlagIconTypes Type { get; set; }

        #endregion
    }

    [ProtoContract]
    public class AllianceFlagData
    {
        #region Properties

        [ProtoMember(1)]
        public int TertiaryId { get; set; }

        [ProtoMember(3)]
        public float[] TertiaryTint { get; set; }

        [ProtoMember(4)]
        public int SecondaryId { get; set; }

        [ProtoMember(6)]
        public float[] SecondaryTint { get; set; }

        [ProtoMember(7)]
        public int PrimaryId { get; set; }

        [ProtoMember(9)]
        public float[] PrimaryTint { get; set; }

        #endregion
    }    
}

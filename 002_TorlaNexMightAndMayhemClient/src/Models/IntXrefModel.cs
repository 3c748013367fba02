/*
 * Protobuf message of four unnamed integers under tags 1 to 4. The constructor's zeroing matches
 * the int defaults, so a fresh instance reads all four as 0.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.Network.Models;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Models
{
    [ProtoContract]
    public class IntXrefModel
    {
        public IntXrefModel()
        {
            i1 = i2 = i3 = i4 = 0;
        }

        [ProtoMember(1)]
        public int i1 { get; set; }
        [ProtoMember(2)]
        public int i2 { get; set; }
        [ProtoMember(3)]
        public int i3 { get; set; }
        [ProtoMember(4)]
        public int i4 { get; set; }
    }
}

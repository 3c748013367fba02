/*
 * Protobuf message mapping a CurrencyTypes value (tag 1) to an integer NameId (tag 3); no member
 * carries tag 2.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.Network.Models;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Models
{
    [ProtoContract]
    public class CurrencyTypeModel
    {
        [ProtoMember(1)]
        public CurrencyTypes CurrencyType { get; set; }

        [ProtoMember(3)]
        public int NameId { get; set; }
    }
}

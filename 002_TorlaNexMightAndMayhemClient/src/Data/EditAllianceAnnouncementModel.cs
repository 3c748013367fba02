/*
 * Protobuf contract carrying the text of an edited alliance announcement and the int id of its
 * language.
 */
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class EditAllianceAnnouncementModel
    {
        [ProtoMember(1)]
        public string Message { get; set; }

        [ProtoMember(2)]
        public int MessageLanguageId { get; set; }
    }
}

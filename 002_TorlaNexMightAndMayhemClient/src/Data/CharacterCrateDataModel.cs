/*
 * Protobuf contracts for a crate reward that wraps one CharacterData with its crate type, a source
 * text and that text's language id, and for an upgrade reply listing the guids of removed items.
 */
using System;
using ProtoBuf;
using TorlaNex.MightAndMayhem.Client.Models;
using System.Collections.Generic;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class CharacterCrateDataModel
    {
        [ProtoMember(1)]
        public CharacterData Character { get; set; }
        [ProtoMember(2)]
        public CharacterCrateTypes Type { get; set; }
        [ProtoMember(3)]
        public string Source { get; set; }
        [ProtoMember(4)]
        public int SourceLanguageId { get; set; }

        public CharacterCrateDataModel()
        {

        }

        /// <summary>
        /// Sets only the character and the type; Source stays null and SourceLanguageId stays zero.
        /// </summary>
        public CharacterCrateDataModel(CharacterData data, CharacterCrateTypes type = CharacterCrateTypes.Standard)
        {
            Character = data;
            Type = type;
        }
    }

    [ProtoContract]
    public class CharacterUpgradeResponseModel
    {
        [ProtoMember(1)]
        public List<Guid> RemovedItems { get; set; }
    }
}

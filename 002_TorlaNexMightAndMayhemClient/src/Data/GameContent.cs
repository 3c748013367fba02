using System;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// An emote package; packages are looked up by id only.
    /// </summary>
    [ProtoContract]
    public class EmotePackage
    {
        [ProtoMember(1)]
        public int ID { get; set; }
    }

    /// <summary>
    /// An asset bundle of the manifest: its file, version and whether the game needs it before
    /// it starts.
    /// </summary>
    [ProtoContract]
    public class GameAssetInfo
    {
        [ProtoMember(1)]
        public int AssetID { get; set; }

        [ProtoMember(2)]
        public string Filename { get; set; }

        [ProtoMember(3)]
        public int Version { get; set; }

        [ProtoMember(4)]
        public bool Required { get; set; }
    }

    /// <summary>
    /// A language the game's texts come in. Hash identifies the current text data, so a stored
    /// copy can be checked against it.
    /// </summary>
    [ProtoContract]
    public class Language
    {
        [ProtoMember(1)]
        public int Id { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }

        /// <summary>
        /// The language's name in itself.
        /// </summary>
        [ProtoMember(3)]
        public string LocalizedName { get; set; }

        [ProtoMember(4)]
        public byte[] Hash { get; set; }
    }

    /// <summary>
    /// The text data of one language.
    /// </summary>
    [ProtoContract]
    public class LanguageData
    {
        [ProtoMember(1)]
        public int Id { get; set; }

        [ProtoMember(2)]
        public byte[] Data { get; set; }
    }

    [ProtoContract]
    public class ReferAFriendResponse
    {
        [ProtoMember(1)]
        public bool CodeWasValid { get; set; }

        /// <summary>
        /// Display name of the account that the code belongs to.
        /// </summary>
        [ProtoMember(2)]
        public string AccountName { get; set; }
    }
}

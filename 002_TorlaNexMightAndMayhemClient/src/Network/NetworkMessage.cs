using System;
using ProtoBuf;

namespace TorlaNex.Network.Models
{
    /// <summary>
    /// One frame on the game connection. Data holds the serialized body, whose kind MessageType
    /// names; Options tells whether that body is encrypted or compressed.
    /// </summary>
    [ProtoContract]
    public class NetworkMessage
    {
        [ProtoMember(1)]
        public NetworkMessageTypes MessageType { get; set; }

        [ProtoMember(2)]
        public NetworkMessageOptions Options { get; set; }

        [ProtoMember(3)]
        public NetworkAddress Source { get; set; }

        /// <summary>
        /// Initialization vector of an encrypted body; set when Options has EncryptionVector.
        /// </summary>
        [ProtoMember(4)]
        public byte[] IV { get; set; }

        [ProtoMember(5)]
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// The kind of body a NetworkMessage carries. The client sends its op requests as Client and
    /// the server answers with ServerOpMessage.
    /// </summary>
    public enum NetworkMessageTypes
    {
        Unknown = 0,
        ClientOpMessage = 1,
        ServerOpMessage = 2,
        /// <summary>
        /// The same value as ClientOpMessage.
        /// </summary>
        Client = ClientOpMessage,
    }

    /// <summary>
    /// Bit flags describing how a NetworkMessage body was transformed.
    /// </summary>
    [Flags]
    public enum NetworkMessageOptions
    {
        None = 0,
        Encrypted = 1,
        Compressed = 2,
        EncryptionVector = 4,
    }

    /// <summary>
    /// Who sent a message: the application and the client (account) guids.
    /// </summary>
    [ProtoContract]
    public class NetworkAddress
    {
        [ProtoMember(1)]
        public Guid Application { get; set; }

        [ProtoMember(2)]
        public Guid Client { get; set; }
    }
}

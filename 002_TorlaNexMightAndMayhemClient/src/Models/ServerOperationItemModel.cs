/*
 * Holds one server operation, with its GameServerOps code, a sequence number and an opaque byte
 * payload, serialized by protobuf-net.
 */
namespace TorlaNex.MightAndMayhem.Client.Models
{
    using System;
    using TorlaNex.Network.Models;
    using ProtoBuf;

    [ProtoContract]
    public class ServerOperationItemModel : INetworkOperation<GameServerOps>, INetworkOperation
    {
        #region Properties
        [ProtoMember(1)]
        public GameServerOps op { get; set; }

        [ProtoMember(2)]
        public long sequence { get; set; }
        
        [ProtoMember(3)]
        public byte[] data { get; set; }

        /// <summary>
        /// This explicit interface member exposes op as a plain Enum to code that works through
        /// INetworkOperation, and its setter casts the value back to GameServerOps.
        /// </summary>
        Enum INetworkOperation.op
        {
            get
            {
                return this.op;
            }

            set
            {
                this.op = (GameServerOps)value;
            }
        }
        
        /// <summary>
        /// Ignored by protobuf-net, so it is never serialized.
        /// </summary>
        [ProtoIgnore]
        public Guid destination { get; set; }

        #endregion
    }
}

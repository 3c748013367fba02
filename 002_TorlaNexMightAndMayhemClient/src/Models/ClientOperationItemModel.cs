namespace TorlaNex.MightAndMayhem.Client.Models
{
    using System;
    using TorlaNex.Network.Models;
    using ProtoBuf;

    /// <summary>
    /// Envelope for one client-to-server op. The payload in data is opaque bytes whose meaning is
    /// decided by op.
    /// </summary>
    [ProtoContract]
    public class ClientOperationItemModel : INetworkOperation<GameClientOps>, INetworkOperation
    {
        #region Properties

        /// <summary>
        /// Gets or sets the game client op.
        /// </summary>
	    [ProtoMember(1)]
	    public GameClientOps op { get; set; }

        /// <summary>
        /// Gets or sets a sequence number for the op to further differentiate packages of the same exact op
        /// </summary>
        [ProtoMember(2)]
	    public long sequence { get; set; }

        /// <summary>
        /// Gets or sets the priority mask for the op.
        /// </summary>
        [ProtoMember(3)]
	    public GameOpPriorities priority { get; set; }

        /// <summary>
        /// Gets or sets the op data.
        /// </summary>
        [ProtoMember(4)]
	    public byte[] data { get; set; }

        /// <summary>
        /// Gets or sets the Enum representation of the op.
        /// </summary>
	    Enum INetworkOperation.op
        {
            // Boxes the typed op so generic network code can read it without knowing
            // GameClientOps.
            get
            {
                return this.op;
            }

            set
            {
                // Direct cast; assigning an Enum of any type other than GameClientOps throws
                // InvalidCastException.
                this.op = (GameClientOps)value;
            }
        }

        /// <summary>
        /// Gets or sets the destination for the op.
        /// </summary>
        [ProtoIgnore]
	    public Guid destination { get; set; }

        #endregion
    }
}

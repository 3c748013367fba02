/*
 * Wraps a list of client operation items as a single protobuf message.
 */
namespace TorlaNex.MightAndMayhem.Client.Models
{
	using System.Collections.Generic;
	using TorlaNex.MightAndMayhem.Client;
	using TorlaNex.MightAndMayhem.Client.Data;
	using ProtoBuf;

	[ProtoContract]
	public class GameOpRequestModel
	{
        /// <summary>
        /// The empty list lets callers add ops right after construction.
        /// </summary>
        public GameOpRequestModel()
        {
            this.Ops = new List<ClientOperationItemModel>();
        }

		[ProtoMember(1)]
		public List<ClientOperationItemModel> Ops { get; set; }
	}
}

/*
 * Wraps a list of server operation items as a single protobuf message, matching the shape of
 * GameOpRequestModel.
 */
namespace TorlaNex.MightAndMayhem.Client.Models
{
    using System.Collections.Generic;
    using TorlaNex.MightAndMayhem.Client;
    using TorlaNex.MightAndMayhem.Client.Data;
    using ProtoBuf;

    [ProtoContract]
    public class ServerOpResponseModel
    {
        /// <summary>
        /// The empty list lets ops be added right after construction.
        /// </summary>
        public ServerOpResponseModel()
        {
            this.Ops = new List<ServerOperationItemModel>();
        }

        [ProtoMember(1)]
        public List<ServerOperationItemModel> Ops { get; set; }
    }
}

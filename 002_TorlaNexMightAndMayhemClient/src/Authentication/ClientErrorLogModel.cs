/*
 * Carries one client error report as a protobuf message: application, device and account Guids, a
 * time, and the message with its stack trace. The ProtoMember numbers identify fields on the wire
 * and must stay fixed.
 */
using System;
using ProtoBuf;

namespace TorlaNex.Authentication.Client.Models
{
    /// <summary>
    /// An error the client reports to the server's log.
    /// </summary>
    [ProtoContract]
    public class ClientErrorLogModel
    {
        [ProtoMember(1)]
        public Guid ApplicationGuid { get; set; }

        [ProtoMember(2)]
        public Guid DeviceGuid { get; set; }

        [ProtoMember(3)]
        public Guid AccountGuid { get; set; }

        [ProtoMember(4)]
        public DateTime TimeStamp { get; set; }

        [ProtoMember(5)]
        public string ErrorMessage { get; set; }

        [ProtoMember(6)]
        public string StackTrace { get; set; }
    }
}

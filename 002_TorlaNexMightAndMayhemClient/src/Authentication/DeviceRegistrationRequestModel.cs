using System;
using ProtoBuf;

namespace TorlaNex.Authentication.Client.Models
{
    [ProtoContract]
    public class DeviceRegistrationRequestModel
    {
        [ProtoMember(1)]
        public Guid ApplicationGuid { get; set; }

        [ProtoMember(2)]
        public Guid DeviceGuid { get; set; }

        [ProtoMember(3)]
        public SelrolinDeviceTypes DeviceTypeID { get; set; }

        /// <summary>
        /// Free text describing the device (model, OS, processor, memory).
        /// </summary>
        [ProtoMember(4)]
        public string DeviceInfo { get; set; }
    }

    /// <summary>
    /// Login with a registered device only.
    /// </summary>
    [ProtoContract]
    public class DeviceLoginRequestModel
    {
        [ProtoMember(1)]
        public Guid ApplicationGuid { get; set; }

        [ProtoMember(2)]
        public Guid DeviceGuid { get; set; }
    }
}

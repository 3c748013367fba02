/*
 * Pairs a device type with an application Guid in a protobuf message used for game validation.
 */
namespace TorlaNex.MightAndMayhem.Client.Models
{
	using System;
	using TorlaNex.Authentication.Client.Models;
	using ProtoBuf;

	[ProtoContract]
	public class ValidateGameRequestModel
	{
		[ProtoMember(1)]
        public SelrolinDeviceTypes DeviceTypeID { get; set; }

		[ProtoMember(2)]
        public Guid ApplicationGuid { get; set; }
	}
}

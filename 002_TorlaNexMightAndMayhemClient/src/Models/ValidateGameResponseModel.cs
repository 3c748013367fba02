/*
 * Reports game, metadata and server build numbers, a raw metadata hash and a system-offline flag
 * in one protobuf message.
 */
namespace TorlaNex.MightAndMayhem.Client.Models
{
	using ProtoBuf;

	[ProtoContract]
	public class ValidateGameResponseModel
	{
		[ProtoMember(1)]
		public int GameVersion { get; set; }

		[ProtoMember(2)]
		public int MetadataVersion { get; set; }

		[ProtoMember(3)]
		public int ServerBuild { get; set; }

		/// <summary>
		/// Kept as raw bytes, and nothing here computes or checks it.
		/// </summary>
		[ProtoMember(4)]
		public byte[] MetadataHash { get; set; }

		[ProtoMember(5)]
		public bool SystemOffline { get; set; }
	}
}

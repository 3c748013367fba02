/*
 * Carries an announcement's title, body text and link string as a protobuf message.
 */
namespace TorlaNex.MightAndMayhem.Client.Models
{
	using ProtoBuf;

	[ProtoContract]
	public class SystemAnnouncement
	{
		[ProtoMember(1)]
		public string Title { get; set; }

		[ProtoMember(2)]
		public string Body { get; set; }

		[ProtoMember(3)]
		public string Link { get; set; }
	}
}

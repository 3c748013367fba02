/*
 * Pairs an amount with a currency type as public fields serialized by protobuf-net.
 */
namespace TorlaNex.MightAndMayhem.Client.Models
{
	using ProtoBuf;

	[ProtoContract]
	public class CurrencyPurchase
	{
		[ProtoMember(1)]
		public int Amount;
		[ProtoMember(2)]
		public CurrencyTypes CurrencyType;
	}
}

/*
 * Holds the fields of one purchase receipt, serialized by protobuf as strings plus a quantity and
 * a state enum. Data enters through fromJson, which cuts a flat key-value text into a dictionary,
 * and through the dictionary constructor, which copies each known snake_case key into its
 * property. ToString writes every field on its own line. The parameterless constructor serves
 * protobuf-net and fromJson's early returns; it leaves every string null, quantity 0 and
 * purchaseState at Purchased, the enum's 0 value.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
	[ProtoContract]
	public class ApplePurchase
	{
		#region Members

		[ProtoMember (1)]
		public string productId { get; set; }
		[ProtoMember (2)]
		public int quantity { get; set; }
		[ProtoMember (3)]
		public string itemId { get; set; }
		[ProtoMember (4)]
		public string binaryId { get; set; }
		[ProtoMember (5)]
		public string binaryVersion { get; set; }
		[ProtoMember (6)]
		public string uniqueIdentifier { get; set; }
		[ProtoMember (7)]
		public string uniqueVendorIdentifier { get; set; }
		[ProtoMember (8)]
		public string transactionId { get; set; }
		[ProtoMember (9)]
		public string originalTransactionId { get; set; }
		[ProtoMember (10)]
		public string purchaseDate { get; set; }
		[ProtoMember (11)]
		public string purchaseDatePST { get; set; }
		[ProtoMember (12)]
		public string purchaseDateMS { get; set; }
		[ProtoMember (13)]
		public string originalPurchaseDate { get; set; }
		[ProtoMember (14)]
		public string originalPurchaseDatePST { get; set; }
		[ProtoMember (15)]
		public string originalPurchaseDateMS { get; set; }
		[ProtoMember (16)]
		public ApplePurchaseState purchaseState { get; set; }
		[ProtoMember (17)]
		public string developerPayload { get; set; }

		#endregion

	

		#region Constructors
		
		public ApplePurchase ()
		{
		}
		/// <summary>
		/// Copies only the keys the dictionary has, so absent ones keep null or 0. purchaseState
		/// and developerPayload are not read here and keep their defaults. int.Parse throws
		/// FormatException when the quantity text is not a whole number.
		/// </summary>
		public ApplePurchase(Dictionary<string,string> dict)
		{
			if(dict.ContainsKey ("product_id"))
				productId = dict["product_id"];
			if(dict.ContainsKey ("quantity"))
				quantity = int.Parse (dict["quantity"]);
			if(dict.ContainsKey ("item_id"))
				itemId = dict["item_id"];
			if(dict.ContainsKey ("bid"))
				binaryId = dict["bid"];
			if(dict.ContainsKey ("bvrs"))
				binaryVersion = dict["bvrs"];
			if(dict.ContainsKey ("unique_identifier"))
				uniqueIdentifier = dict["unique_identifier"];
			if(dict.ContainsKey ("unique_vendor_identifier"))
				uniqueVendorIdentifier = dict["unique_vendor_identifier"];
			if(dict.ContainsKey ("transaction_id"))
				transactionId = dict["transaction_id"];
			if(dict.ContainsKey ("original_transaction_id"))
				originalTransactionId = dict["original_transaction_id"];
			if(dict.ContainsKey ("purchase_date"))
				purchaseDate = dict["purchase_date"];
			if(dict.ContainsKey ("purchase_date_pst"))
				purchaseDatePST = dict["purchase_date_pst"];
			if(dict.ContainsKey ("purchase_date_ms"))
				purchaseDateMS = dict["purchase_date_ms"];
			if(dict.ContainsKey ("original_purchase_date"))
				originalPurchaseDate = dict["original_purchase_date"];
			if(dict.ContainsKey ("original_purchase_date_pst"))
				originalPurchaseDatePST = dict["original_purchase_date_pst"];
			if(dict.ContainsKey ("original_purchase_date_ms"))
				originalPurchaseDateMS = dict["original_purchase_date_ms"];

		}
		/// <summary>
		/// Reads only the text between the first '{' and the next '}', and every key and value must
		/// be in double quotes. For example, {"product_id" = "gems"; "quantity" = "2";} splits on
		/// quotes into "", product_id, " = ", gems, "; ", quantity, " = ", 2 and ";", which places
		/// the pairs at indexes 1/3 and 5/7.
		/// </summary>
		public static ApplePurchase fromJson(string json)
		{
			// Without a '{' the split yields a single piece and an empty purchase is returned. The
			// checks below do the same for a missing '}' or for text with no quotes.
			string[] splits = json.Split(new Char [] {'{'});
			if(splits.Length < 2)
				return new ApplePurchase();
			splits = splits[1].Split(new Char [] {'}'});
			if(splits.Length < 2)
				return new ApplePurchase();
			splits = splits[0].Split(new Char [] {'\"'});
			if(splits.Length < 2)
				return new ApplePurchase();
			Dictionary<string,string> dict = new Dictionary<string, string>();
			// The loop steps by four because each pair leaves a key, a separator, a value and a
			// trailing separator. The i + 2 bound stops before a key that has no value. A repeated
			// key makes Dictionary.Add throw ArgumentException.
			for(int i = 1; i + 2 < splits.Length; i+=4)
			{
				dict.Add(splits[i],splits[i+2]);
			}
			return new ApplePurchase(dict);
 		}
		#endregion

		#region Public
		//------------------------------------------------------------
		#region Functions

		public override string ToString() 
		{
			return string.Format("<ApplePurchase> \r\nproductId: {0}, \r\nquantity: {1}, \r\nitemId: {2}, \r\nbinaryId: {3}, \r\nbinaryVersion: {4}, \r\nuniqueIdentifier: {5}, \r\nuniqueVendorIdentifier: {6}, \r\ntransactionId: {7}, \r\noriginalTransactionId: {8}, \r\npurchaseDate: {9}, \r\npurchaseDatePST: {10}, \r\npurchaseDateMS: {11}, \r\noriginalPurchaseDate: {12}, \r\noriginalPurchaseDatePST: {13}, \r\noriginalPurchaseDateMS: {14}, \r\npurchaseState: {15}, \r\ndeveloperPayload: {16}",
			                     productId,quantity,itemId,binaryId,binaryVersion,uniqueIdentifier,uniqueVendorIdentifier,transactionId,originalTransactionId,purchaseDate,purchaseDatePST,purchaseDateMS,originalPurchaseDate,originalPurchaseDatePST,originalPurchaseDateMS,purchaseState,developerPayload);
		}
		
		#endregion
		

		#region Enums 
		
		/// <summary>
		/// Protobuf stores these values as their numbers, so the existing numbers must keep their
		/// meaning.
		/// </summary>
		public enum ApplePurchaseState
		{
			Purchased = 0,
			Canceled = 1, 
			Refunded = 2
		}

	
		
		#endregion
		
		#endregion
	}
}

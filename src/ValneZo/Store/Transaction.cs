/*
 * Store transaction record that writes its two identifiers plus receipt and store fields to a JSON
 * dictionary and reads them back.
 */
using System;

namespace ValneZo.Store
{
	[Serializable]
	public class Transaction : ValneZo.JSON.ISerializeJSON
	{
		public string productIdentifier;
		public string transactionIdentifier;
		
		/// <summary>
		/// Transactions built in code rather than deserialized keep "NA" here, as those from
		/// DebugStoreManager and CreateTransaction do.
		/// </summary>
		public string encodedReceipt = "NA";
		public string storeIdentifier = "NA";
		
		/// <summary>
		/// The original transaction coming from the store SDK. i.e. MonoBilling transaction, UnityEngine.Transaction, or some such.
		/// </summary>
		public object originalTransaction {get; set;}
		
		/// <summary>
		/// originalTransaction is not written, so it is lost on a round trip through
		/// TransactionRegistry's files.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, object> Serialize ()
		{
			return new System.Collections.Generic.Dictionary<string, object>()
			{
				{"productIdentifier", productIdentifier},
				{"transactionIdentifier", transactionIdentifier},
				{"encodedReceipt", encodedReceipt},
				{"storeIdentifier", storeIdentifier},
			};
		}
		
		public void Deserialize (DictionaryReader reader)
		{
			productIdentifier = reader.GetString("productIdentifier");
			transactionIdentifier = reader.GetString("transactionIdentifier");
			encodedReceipt = reader.GetString("encodedReceipt");
			storeIdentifier = reader.GetString("storeIdentifier");
		}
		
		/// <summary>
		/// Maps transactionIdentifier to "token" and productIdentifier to "sku"; the receipt and
		/// store fields are omitted.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, object> SerializeAsAmazonReceipt()
		{
			var serializedReceipt = new System.Collections.Generic.Dictionary<string, object>();
			serializedReceipt.Add("type", "NA");
			serializedReceipt.Add("token", transactionIdentifier);
			serializedReceipt.Add("sku", productIdentifier);
			return serializedReceipt;
		}
	}
}

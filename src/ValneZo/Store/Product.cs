/*
 * Store product record that writes its four strings to a JSON dictionary and reads them back. It
 * can also emit an alternate dictionary layout in which the price is cut down to its first word.
 */
using System.Collections.Generic;
using System;
using ValneZo.JSON;
using UnityEngine;

namespace ValneZo.Store
{
	[Serializable]
	public class Product : ISerializeJSON
	{
		public string productIdentifier;
		public string title;
		public string description;
		public string price;
		
		/// <summary>
		/// The original product coming from the store SDK. i.e. MonoBilling product, UnityEngine.Product, or some such.
		/// </summary>
		public object originalProduct {get; set;}
		
		/// <summary>
		/// originalProduct is left out, so it does not survive a round trip.
		/// </summary>
		public Dictionary<string, object> Serialize ()
		{
			return new Dictionary<string, object>()
			{
				{"productIdentifier", productIdentifier},
				{"title", title},
				{"description", description},
				{"price", price},
			};
		}
		
		public void Deserialize (DictionaryReader reader)
		{
			// Logs the incoming dictionary as JSON before reading it.
			Debug.Log(" Product:  " + JSONSerializer.Serialize(reader, true));
			productIdentifier = reader.GetString("productIdentifier");
			title = reader.GetString("title");
			description = reader.GetString("description");
			price = reader.GetString("price");
		}
		
		public Dictionary<string, object> SerializeAsAmazonProduct()
		{
			var serialized = new Dictionary<string, object>();
			serialized.Add("description", description);
			serialized.Add("type", "NA");
			// Exactly two space-separated parts keep only the first, e.g. "0.99 USD" becomes
			// "0.99". Any other count, such as "1 234 USD", keeps the whole string.
			string[] valuePricePair = price.Split(' ');
			if (valuePricePair.Length == 2)
			{
				serialized.Add("price", valuePricePair[0]);
			}
			else
			{
				serialized.Add("price", price);
			}
			serialized.Add("sku", productIdentifier);
			serialized.Add("smallIconUrl", "http://");
			serialized.Add("title", title);
			return serialized;
		}
		
		public override string ToString ()
		{
			return productIdentifier + " (" + title + ") - [" + price + "]";
		}
	}
}

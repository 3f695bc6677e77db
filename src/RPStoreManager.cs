/*
 * Relays store results to listeners: the singleton's Fire methods raise static events, and each
 * checks for null first, so an event with no subscribers is skipped. ValneZoProduct and
 * ValneZoTransaction are JSON-serializable records that convert into the store's Product and
 * Transaction types.
 */
using ValneZo.JSON;
using ValneZo.Store;
using System;
using System.Collections.Generic;

public class RPStoreManager : SingletonSpawnBehaviour<RPStoreManager>
{
	/// <summary>
	/// Static events belong to the type, so handlers stay registered until removed, and calling the
	/// Fire method on any instance reaches them.
	/// </summary>
	public static event Action<ValneZoTransaction> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<List<ValneZoProduct>> requestProductListSucceeded;
	public static event Action<string> requestProductListFailed;
	public static event Action<List<ValneZoTransaction>> requestTransactionListSucceeded;
	public static event Action<string> requestTransactionListFailed;
	
	public void FireRequestProductListSucceeded(List<ValneZoProduct> products)
	{
		if (requestProductListSucceeded != null) requestProductListSucceeded(products);
	}
	
	public void FireRequestProductListFailed(string error)
	{
		if (requestProductListFailed != null) requestProductListFailed(error);
	}
	
	public void FireRequestTransactionListSucceeded(List<ValneZoTransaction> transactions)
	{
		if (requestTransactionListSucceeded != null) requestTransactionListSucceeded(transactions);
	}
	
	public void FireRequestTransactionListFailed(string error)
	{
		if (requestTransactionListFailed != null) requestTransactionListFailed(error);
	}
	
	public void FirePurchaseProductSuccess(ValneZoTransaction transaction)
	{
		if (purchaseSucceededEvent != null) purchaseSucceededEvent(transaction);
	}
	
	public void FirePurchaseProductFailed(string error)
	{
		if (purchaseFailedEvent != null) purchaseFailedEvent(error);
	}	
}

public class ValneZoProduct : ISerializeJSON
{
	/// <summary>
	/// The setters are private, so outside this class Deserialize is the only way these fields get
	/// values.
	/// </summary>
	public string productIdentifier { get; private set; }
	public string title { get; private set; }
	public string description { get; private set; }
	public string price { get; private set; }
	
	/// <summary>
	/// Uses the same keys that Deserialize reads.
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
		productIdentifier = reader.GetString("productIdentifier");
		title = reader.GetString("title");
		description = reader.GetString("description");
		price = reader.GetString("price");
	}
	
	/// <summary>
	/// Copies the four strings into a new Product; originalProduct is left unset.
	/// </summary>
	public Product CreateProduct()
	{
		return new Product()
		{
			productIdentifier = productIdentifier,
			title = title,
			description = description,
			price = price
		};
	}
}

public class ValneZoTransaction : ISerializeJSON
{
	public string productIdentifier;
	public string transactionIdentifier;

	/// <summary>
	/// Holds only the two identifiers; Transaction's receipt and store fields are not part of this
	/// format.
	/// </summary>
	public Dictionary<string, object> Serialize ()
	{
		return new Dictionary<string, object>()
		{
			{"productIdentifier", productIdentifier},
			{"transactionIdentifier", transactionIdentifier}
		};
	}

	public void Deserialize (DictionaryReader reader)
	{
		productIdentifier = reader.GetString("productIdentifier");
		transactionIdentifier = reader.GetString("transactionIdentifier");
	}

	/// <summary>
	/// The resulting Transaction keeps its "NA" defaults for encodedReceipt and storeIdentifier,
	/// because only the two identifiers are copied.
	/// </summary>
	public Transaction CreateTransaction()
	{
		return new Transaction()
		{
			productIdentifier = productIdentifier,
			transactionIdentifier = transactionIdentifier
		};
	}
}

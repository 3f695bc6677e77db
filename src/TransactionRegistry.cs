using ValneZo.Store;
using System.Collections.Generic;
using ValneZo.JSON;
using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Stores each transaction as one JSON .txt file, optionally under a per-user subfolder.
/// </summary>
public static class TransactionRegistry
{
	/// <summary>
	/// Evaluated once at static initialisation, which touches Unity's persistentDataPath.
	/// </summary>
	public static string transactionsPath = Application.persistentDataPath + "/Transactions";
	
	/// <summary>
	/// Gets the transactions path for the optional user id.
	/// </summary>
	/// <returns>The transactions path.</returns>
	/// <param name="userId">User identifier.</param>
	public static string GetTransactionsPath(string userId = null)
	{
		if (string.IsNullOrEmpty(userId))
		{
			return transactionsPath;
		}
		else
		{
			// The user id is used unchanged as a folder name, e.g. "abc" gives
			// ".../Transactions/abc".
			return transactionsPath + "/" + userId;
		}
	}
	
	/// <summary>
	/// Saves the transaction in the ValneZo transactions folder. Optionally specify a userId to indicate that the Transaction
	/// should be saved to a folder specific to that user.
	/// </summary>
	/// <param name="transaction">Transaction.</param>
	/// <param name="userId">User identifier.</param>
	public static bool SaveTransaction (Transaction transaction, string userId = null)
	{
		EnsureTransactionDirectoryExists(userId);
		
		// Filename is the transaction identifier, so a second save with the same identifier
		// replaces the first.
		var path = GetTransactionsPath(userId) + "/" + transaction.transactionIdentifier + ".txt";
		
		// Ensure the file doesn't exist anymore (so we can overwrite it)
		if (File.Exists(path))
		{
			// Deleting happens outside the try, so IO errors here propagate instead of returning
			// false.
			File.Delete(path);
		}
		
		try
		{
			Debug.Log("Transaction Registry: Saving transaction to " + path);
			var serialValue = ValneZo.JSON.JSONSerializer.Serialize(transaction, true);
			File.WriteAllText(path, serialValue);
		   	return true;
		}
		catch (Exception exception)
		{
			Debug.LogError(exception.Message);
		}
		return false;
	}
	
	/// <summary>
	/// Ensures the transaction directory exists.
	/// </summary>
	private static void EnsureTransactionDirectoryExists(string userId = null)
	{
		if (!Directory.Exists(GetTransactionsPath(userId)))
		{
			Directory.CreateDirectory(GetTransactionsPath(userId));
		}
	}
	
	/// <summary>
	/// Loads the transactions in the ValneZo transactions folder.  Optionally specify a user ID to load from a specific
	/// user sub-folder.
	/// </summary>
	/// <param name="userId">User identifier.</param>
	public static List<Transaction> LoadTransactions(string userId = null)
	{
		Debug.Log("Transaction Registry: Loading Transactions...");
		var transactions = new List<Transaction>();
		
		EnsureTransactionDirectoryExists(userId);
		//get directory of saved transactions
		string[] files = Directory.GetFiles(GetTransactionsPath(userId), "*.txt");
		for (int i = 0; i < files.Length; i++)
		{
			string file = files[i];
			// A file that cannot be parsed as JSON may throw here and stop the whole load.
			var transaction = LoadTransaction(file);
			if (transaction != null)
			{
				transactions.Add(transaction);
			}
		}
		return transactions;
	}
	
	/// <summary>
	/// Finds the transaction matching the productIdentifier in the ValneZo transactions folder.  Optionally specify 
	/// a user ID to load from a specific user sub-folder.
	/// </summary>
	/// <returns>The transaction.</returns>
	/// <param name="productIdentifier">Product identifier.</param>
	/// <param name="userId">User identifier.</param>
	public static Transaction FindTransaction(string productIdentifier, string userId = null)
	{
		var trans = LoadTransactions(userId);
		// Returns the first match in file order; a stored entry with a null product id throws.
		return trans.Find(trans1 => trans1.productIdentifier.Equals(productIdentifier, StringComparison.InvariantCultureIgnoreCase));
	}
	
	public static Transaction LoadTransaction(string path)
	{
		if (File.Exists(path))
		{
			var fileContents = File.ReadAllText(path);
			if (!string.IsNullOrEmpty(fileContents))
			{
				var dictionary = JSONSerializer.DeserializeObject(fileContents);
				if (dictionary != null)
				{
					var trans = new Transaction();
					trans.Deserialize(new DictionaryReader(dictionary));
					Debug.Log("Transaction Registry: Loading Transaction: " + trans.productIdentifier);
					return trans;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Delete the transactions directory and its files.  Optionally choose a user id to delete the transactions sub-folder
	/// for that user only.
	/// </summary>
	/// <param name="userId">User identifier.</param>
	public static bool DeleteTransactions(string userId = null)
	{
		Debug.Log("Transaction Registry: Deleting Transactions...");
		var path = GetTransactionsPath(userId);
		if (Directory.Exists(path))
		{
			// Recursive delete; with no user id this also removes every user's subfolder.
			Directory.Delete(path, true);
			return true;
		}
		return false;
	}
}

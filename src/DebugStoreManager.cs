/*
 * Simulates a store backend for StoreManager. Init reads the debug store settings through the
 * manager and at once fires initialized, then payment-supported or payment-support-failed. Product
 * and transaction list requests run as coroutines on the manager and report their results after a
 * configured delay, while purchases succeed immediately. Init must run first, because the request
 * and purchase methods reach the settings and callbacks through _manager.
 */
using System.Collections;
using System.Collections.Generic;
using ValneZo;
using ValneZo.Store;
using System;
using System.Linq;
using UnityEngine;

public class DebugStoreManager : IStoreManager
{
	private StoreManager _manager;
	private bool _isPayingSupported;
	private bool _isRestoreTransactionsAvailable;
	/// <summary>
	/// Prefix for generated transaction identifiers. Init replaces this default with the configured
	/// identifier.
	/// </summary>
	private string _identifier = "STORE";

	#region IStoreManager implementation

	public bool autoConfirmTransactions { get; set; }

	public void RestoreTransactions ()
	{
		Debug.LogWarning("Debug Store restore transactions.");
	}
	
	/// <summary>
	/// Init overwrites any value set here with the configured one.
	/// </summary>
	public bool isRestoreTransactionsAvailable {
		get {
			return _isRestoreTransactionsAvailable;
		}
		set {
			_isRestoreTransactionsAvailable = value;
		}
	}
	
	public bool isPayingSupported {
		get {
			return _isPayingSupported;
		}
	}
	
	/// <summary>
	/// Init fires initialized, then payment-supported or payment-support-failed as the configured
	/// isPayingSupported says.
	/// </summary>
	public void Init (StoreManager manager)
	{
		_manager = manager;
		Debug.Log("Debug Store: initialized with id: " + _manager.settings.debugStoreSettings.identifier, _manager);
		_identifier = _manager.settings.debugStoreSettings.identifier;
		_isPayingSupported = _manager.settings.debugStoreSettings.isPayingSupported;
		_isRestoreTransactionsAvailable = _manager.settings.debugStoreSettings.isRestoreTransactionsAvailable;
		_manager.FireInitialized();
		if (_isPayingSupported) _manager.FirePaymentSupported();
		else _manager.FirePaymentSupportFailed("Debug Store: paying is not supported.");
	}
	
	public void RequestProductList (List<string> productIdentifiers)
	{
		Debug.Log("Debug Store: Requesting product list for " + productIdentifiers.DebugLog(10, true), _manager);
		// Runs on the manager's MonoBehaviour, so the caller is not blocked; the result arrives
		// later through ProductListReceived.
		_manager.StartCoroutine(WaitAndFireProductListReceived(_manager.settings.debugStoreSettings.waitTimeBeforeProducts, productIdentifiers));
	}

	private IEnumerator WaitAndFireProductListReceived(float seconds, List<string> productIdentifiers)
	{
		Debug.Log("Debug Store: Waiting for " + seconds + "s.", _manager);
		yield return new WaitForSeconds(seconds);
		var settings = _manager.settings.debugStoreSettings;
		// Products are matched without regard to case and come back in request order. Unknown
		// identifiers are skipped, and a repeated identifier yields its product twice. With no
		// configured product list the loop stops at once and an empty list is reported. Example:
		// requesting "Gems" and "x" against a configured "gems" returns one product.
		var products = new List<Product>(productIdentifiers.Count);
		for (int i = 0; i < productIdentifiers.Count; i++)
		{
			var productIdentifier = productIdentifiers[i];
			if (settings.products != null)
			{
				var product = settings.products.Find(prod => prod.productIdentifier.Equals(productIdentifier, StringComparison.CurrentCultureIgnoreCase));
				if (product != null) products.Add(product);
			}
			else
			{
				break;
			}
		}
		Debug.Log("Debug Store: Firing " + products.Count + " products received.", _manager);
		_manager.ProductListReceived(products);
	}
	
	public void RequestTransactionList (List<string> productIdentifiers)
	{
		Debug.Log("Debug Store: Requesting transaction list for " + productIdentifiers.DebugLog(10, true), _manager);
		_manager.StartCoroutine(
			WaitAndFireTransactionListReceived(_manager.settings.debugStoreSettings.waitTimeBeforeTransactions, productIdentifiers)
		);
	}
	
	private IEnumerator WaitAndFireTransactionListReceived(float seconds, List<string> productIdentifiers)
	{
		Debug.Log("Debug Store: Waiting for " + seconds + "s.", _manager);
		yield return new WaitForSeconds(seconds);
		var settings = _manager.settings.debugStoreSettings;
		// Makes one transaction for each requested identifier found in purchasedProducts, ignoring
		// case and keeping the caller's spelling. Its id is built exactly as in PurchaseProduct,
		// so both paths agree.
		var transactions = new List<Transaction>();
		for (int i = 0; i < productIdentifiers.Count; i++)
		{
			var productIdentifier = productIdentifiers[i];
			var isPurchased = settings.purchasedProducts.Any(id => id.Equals(productIdentifier, StringComparison.CurrentCultureIgnoreCase));
			if (isPurchased)
			{
				var transaction = new Transaction();
				transaction.productIdentifier = productIdentifier;
				transaction.transactionIdentifier = _identifier + productIdentifier;
				transactions.Add(transaction);
			}
		}
		Debug.Log("Debug Store: Firing " + transactions.Count + " transactions received.", _manager);
		_manager.TransactionListReceived(transactions);
	}
	
	public void PurchaseProduct (string productIdentifier)
	{		
		var newTransaction = new Transaction();
		newTransaction.productIdentifier = productIdentifier;
		// Succeeds synchronously without consulting settings. The id joins prefix and product,
		// e.g. prefix "DBG" and "gems" give "DBGgems", so buying the same product twice yields the
		// same id.
		newTransaction.transactionIdentifier = _identifier + productIdentifier;
		_manager.PurchaseSucceeded(newTransaction);
		Debug.Log("Debug Store purchasing product: " + productIdentifier, _manager);
	}
	#endregion
}

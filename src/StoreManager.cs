using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using ValneZo.Store;

/// <summary>
/// Front for the active IStoreManager; backend callbacks come back through the public
/// Fire/Received/Failed methods and are forwarded to the delegate fields.
/// </summary>
public class StoreManager : SingletonSpawnBehaviour<StoreManager>
{
	public bool autoConfirmTransactions
	{
		get
		{
			// Before Init there is no backend, so the locally cached value is returned.
			if (_storeManager != null)
			{
				return _storeManager.autoConfirmTransactions;
			}
			else
			{
				return _autoConfirmTransactions;
			}
		}
		set
		{
			// Cached so the value survives until Init and is then pushed to the backend.
			_autoConfirmTransactions = value;
			if (_storeManager != null)
			{
				_storeManager.autoConfirmTransactions = value;
			}
		}
	}
	
	public bool isRestoreTransactionsAvailable
	{
		get
		{
			if (_storeManager != null)
			{
				return _storeManager.isRestoreTransactionsAvailable;
			}
			else
			{
				// Restore is reported unavailable until Init has chosen a backend.
				return false;
			}
		}
	}
	
	//event delegates
	public Action onInitialized;
	public Action<string> onInitializeFailed;
	public Action onPaymentSupported;
	public Action<string> onPaymentSupportFailed;
	public Action<List<Product>> onProductsReceived;
	public Action<string> onProductsReceivedFailed;
	public Action<List<Transaction>> onTransactionsReceived;
	public Action<string> onTransactionsReceivedFailed;
	public Action<Transaction> onProductPurchased;
	public Action<string> onProductPurchasedFailed;
	public Action<List<Transaction>> onTransactionsRestored;
	public Action<string> onTransactionsRestoredFailed;
	
	public bool isInitialized { get; private set; }
	public bool isPaymentSupported { get; private set; }
	public StoreSettings settings { get; private set; }
	
	private IStoreManager _storeManager;
	private bool _autoConfirmTransactions;
	
	/// <summary>
	/// Awake this instance. This GameObject is marked with DontDestroyOnLoad so it exists across all scenes.
	/// </summary>
	public void Awake()
	{
		//just set this to not be destroyed on load since it will exist in all scenes
		DontDestroyOnLoad(gameObject);
		this.name = "_StoreManager";
	}
	
	/// <summary>
	/// Init the Store using the specified storeManager.
	/// </summary>
	/// <param name="storeManager">Store manager.</param>
	public void Init(IStoreManager storeManager = null)
	{
		//reset status
		isInitialized = false;
		isPaymentSupported = false;
		// Settings must be set before the backend's Init, since backends read them during Init.
		settings = StoreDownloader.Instance.settings;
		
		//create a debug store manager if none is specified
		if (storeManager == null)
			_storeManager = new DebugStoreManager();
		else
			_storeManager = storeManager;
		
		// Backends may fire initialized or payment-supported synchronously inside Init, so the
		// status reset has to happen first.
		_storeManager.Init(this);
		// Applied after Init, so any value the backend set during its own Init is overwritten.
		_storeManager.autoConfirmTransactions = _autoConfirmTransactions;
		
	}
	
	#region universal methods

	public void FireInitialized()
	{
		isInitialized = true;
		if (onInitialized != null) onInitialized();
	}
	
	public void FireInitializeFailed(string error)
	{
		isInitialized = false;
		if (onInitializeFailed != null) onInitializeFailed(error);
	}
	
	public void FirePaymentSupported()
	{
		isPaymentSupported = true;
		if (onPaymentSupported != null) onPaymentSupported();
	}
	
	public void FirePaymentSupportFailed(string error)
	{
		isPaymentSupported = false;
		if (onPaymentSupportFailed != null) onPaymentSupportFailed(error);
	}
	
	/// <summary>
	/// Request a list of Products from the store. This will fire onProductsReceived if the store receives it.
	/// </summary>
	/// <param name="productIdentifiers">A list of product identifiers to request.</param>
	public void RequestProductList(List<string> productIdentifiers)
	{
		// Throws if called before Init, because there is no backend yet.
		_storeManager.RequestProductList(productIdentifiers);
	}
	
	public void ProductListReceived(List<Product> products)
	{
		FireProductListReceived(products);
	}
	
	private void FireProductListReceived(List<Product> products)
	{
		if (onProductsReceived != null) onProductsReceived(products);
	}
	
	public void ProductListFailed(string error)
	{
		Debug.LogError("Store: Product List Request Failed: " + error);
		if (onProductsReceivedFailed != null) onProductsReceivedFailed(error);
	}
	
	/// <summary>
	/// Purchase a Product from the store. This will fire onProductPurchased if successful.
	/// </summary>
	/// <param name="productIdentifier">Product to purchase.</param>
	public void PurchaseProduct(string productIdentifier)
	{
		// Fails locally without reaching the backend when payment support has not been reported.
		if (isPaymentSupported)
			_storeManager.PurchaseProduct(productIdentifier);
		else
			ProductPurchaseFailed("Could not purchase product " + productIdentifier + " because paying is not supported.");
	}
	
	public void PurchaseSucceeded(Transaction transaction)
	{
		// Throws on a null transaction before any callback runs.
		Debug.Log("Store: Purchase succeeded for " + transaction.productIdentifier, this);
		//fire callback for success
		if (onProductPurchased != null) onProductPurchased(transaction);
	}
	
	public void ProductPurchaseFailed(string error)
	{
		Debug.LogError("Store: Product Purchase Failed: " + error, this);
		if (onProductPurchasedFailed != null) onProductPurchasedFailed(error);
	}
	
	/// <summary>
	/// Request a list of Transactions from the store. This will fire onTransactionsReceived if the store receives it.
	/// </summary>
	/// <param name="productIdentifiers">List of productIdentifiers to request.</param>
	public void RequestTransactionList(List<string> productIdentifiers)
	{
		_storeManager.RequestTransactionList(productIdentifiers);
	}
	
	public void TransactionListReceived(List<Transaction> transactions)
	{
		FireTransactionsReceived(transactions);
	}
	
	private void FireTransactionsReceived(List<Transaction> transactions)
	{
		if (onTransactionsReceived != null) onTransactionsReceived(transactions);
	}
	
	public void TransactionListFailed(string error)
	{
		Debug.LogError("Store: Transaction List Request Failed: " + error, this);
		if (onTransactionsReceivedFailed != null) onTransactionsReceivedFailed(error);
	}
	
	public void RestoreTransactions()
	{
		// Results come back through RestoreTransactionsSucceeded or RestoreTransactionsFailed;
		// some backends may call neither.
		_storeManager.RestoreTransactions();
	}
	
	public void RestoreTransactionsFailed(string error)
	{
		Debug.LogError("Store: Restoring Transactions Failed: " + error, this);
		if (onTransactionsRestoredFailed != null) onTransactionsRestoredFailed(error);
	}
	
	public void RestoreTransactionsSucceeded(List<Transaction> transactions)
	{
		if (onTransactionsRestored != null) onTransactionsRestored(transactions);
	}
	
	#endregion
}

// The store: StoreManager on its debug back-end with the shipped StoreSettings (it owns no product),
// the transaction files, the store relay and the store's data classes.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using ValneZo.Store;
using ValneZo.Store.Metro;
using Xunit;

/// <summary>
/// Each test calls Program.Start and then reaches the store and the relay through their Instance
/// properties, so any settings a test changes are made on those instances.
/// </summary>
public class StoreTests : HostTest
{
	/// <summary>
	/// Sets the debug store's paying flag on StoreDownloader's settings before Init runs, so Init
	/// sees the chosen value; only the registry test passes true, because it needs a purchase to go
	/// through.
	/// </summary>
	static StoreManager InitStore(bool isPayingSupported = false)
	{
		Program.Start();
		var store = StoreManager.Instance;
		StoreDownloader.Instance.settings.debugStoreSettings.isPayingSupported = isPayingSupported;
		store.Init();
		return store;
	}

	[Fact]
	public void InitPicksTheDebugStoreAndFiresInitializedAndPaymentUnsupported()
	{
		Program.Start();
		var store = StoreManager.Instance;
		// The list records which callbacks fired and in what order: with paying unsupported,
		// "initialized" comes first, then the failure message, and no "payment" entry appears.
		var fired = new List<string>();
		store.onInitialized = () => fired.Add("initialized");
		store.onPaymentSupported = () => fired.Add("payment");
		store.onPaymentSupportFailed = error => fired.Add(error);

		// Init is called only after all three handlers are assigned, so every callback it fires is
		// captured.
		store.Init();

		Assert.Equal(new[] { "initialized", "Debug Store: paying is not supported." }, fired);
		Assert.True(store.isInitialized && !store.isPaymentSupported);
		// DEBUG_STORE_ is the identifier that later prefixes each debug transaction identifier, as
		// in DEBUG_STORE_remove_ads.
		Assert.Equal("_StoreManager", store.name);
		Assert.Equal("DEBUG_STORE_", store.settings.debugStoreSettings.identifier);
		Assert.False(store.isRestoreTransactionsAvailable);
	}

	[Fact]
	public void ProductListAnswersAfterTheWaitWithTheMatchingProductsAndTransactionListWithOwnedOnes()
	{
		var store = InitStore();
		List<Product> received = null;
		store.onProductsReceived = products => received = products;

		// Three ids go in: one in upper case and one unknown. The answer holds only the two known
		// products, with REMOVE_ADS matched as remove_ads.
		store.RequestProductList(new List<string> { "REMOVE_ADS", "no_such_product", "unlock_all" });
		// Running 50 frames yields no reply, so the answer is delayed; RunUntil then waits for it
		// within a limit of 30.
		Engine.Run(50);
		Assert.Null(received);
		Assert.True(Engine.RunUntil(() => received != null, 30));

		Assert.Equal(new[] { "remove_ads", "unlock_all" }, received.Select(p => p.productIdentifier));
		Assert.Equal("Remove ads", received[0].title);

		// The transaction list answers with owned products only; the shipped store owns nothing (the billing side answers unpaid).
		List<Transaction> owned = null;
		store.onTransactionsReceived = transactions => owned = transactions;
		var ids = new List<string> { "unlock_all", "remove_ads" };
		store.RequestTransactionList(ids);
		// The transaction list gets a larger limit of 90 to answer; an empty list, not a missing
		// one, means nothing is owned.
		Assert.True(Engine.RunUntil(() => owned != null, 90));
		Assert.Empty(owned);

		owned = null;
		// Adding Remove_Ads in mixed case is enough for the next request to report it, so the
		// match ignores case; the transaction id is DEBUG_STORE_ plus the lowercased id.
		store.settings.debugStoreSettings.purchasedProducts.Add("Remove_Ads");
		store.RequestTransactionList(ids);
		Assert.True(Engine.RunUntil(() => owned != null, 90));
		// Only remove_ads comes back; unlock_all was requested too but is still not in
		// purchasedProducts.
		var transaction = Assert.Single(owned);
		Assert.Equal("remove_ads", transaction.productIdentifier);
		Assert.Equal("DEBUG_STORE_remove_ads", transaction.transactionIdentifier);
	}

	[Fact]
	public void PurchaseFailsWhilePaymentIsUnsupportedAndRunsTheDebugStoreFlowOnceSupported()
	{
		var store = InitStore();
		string failed = null;
		Transaction purchased = null;
		store.onProductPurchased = transaction => purchased = transaction;
		store.onProductPurchasedFailed = error => failed = error;

		// With paying unsupported the failure arrives before PurchaseProduct returns, naming the
		// product in its message, and no transaction is reported.
		store.PurchaseProduct("unlock_all");

		Assert.Null(purchased);
		Assert.Equal("Could not purchase product unlock_all because paying is not supported.", failed);

		// Setting the flag and calling Init again makes the next purchase succeed at once;
		// snowball_pack, which no earlier request named, still yields a transaction.
		store.settings.debugStoreSettings.isPayingSupported = true;
		store.Init();
		store.PurchaseProduct("snowball_pack");

		Assert.Equal("snowball_pack", purchased.productIdentifier);
		Assert.Equal("DEBUG_STORE_snowball_pack", purchased.transactionIdentifier);
		// With the success callback cleared, this purchase must still complete without throwing;
		// nothing is asserted after it.
		store.onProductPurchased = null;
		store.PurchaseProduct("remove_ads");
	}

	[Fact]
	public void RestoreOnTheDebugStoreOnlyWarnsAndAnswersNothing()
	{
		var store = InitStore();
		var answers = 0;
		// Success and failure both bump one counter, so any answer at all would be caught.
		store.onTransactionsRestored = transactions => answers++;
		store.onTransactionsRestoredFailed = error => answers++;
		var warnings = new List<string>();
		// Only warnings are collected, and the callback is removed right after the run so later
		// log output is not captured here.
		Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Warning) warnings.Add(text); });

		store.RestoreTransactions();
		// 120 frames leave time for a delayed answer; the test expects none, only the warning.
		Engine.Run(120);
		Application.RegisterLogCallback(null);

		Assert.Equal(0, answers);
		Assert.Contains("Debug Store restore transactions.", warnings);
	}

	[Fact]
	public void TransactionRegistryKeepsTransactionsPerUserAsFiles()
	{
		// The path is set before anything is saved, so every file below lands under
		// DataPath/Transactions.
		TransactionRegistry.transactionsPath = DataPath + "/Transactions";
		var store = InitStore(true);
		// Saving with a user puts the file in a folder named for that user, named after the
		// transaction identifier plus .txt.
		store.onProductPurchased = transaction => TransactionRegistry.SaveTransaction(transaction, "player1");
		store.PurchaseProduct("remove_ads");
		// Saved without a user: later only the user-less FindTransaction finds it, not the lookup
		// under player1.
		TransactionRegistry.SaveTransaction(new Transaction() { productIdentifier = "unlock_all", transactionIdentifier = "T1" });

		Assert.True(File.Exists(DataPath + "/Transactions/player1/DEBUG_STORE_remove_ads.txt"));
		// The lookup by product id ignores case, and the debug purchase carries the receipt NA.
		var found = TransactionRegistry.FindTransaction("REMOVE_ADS", "player1");
		Assert.Equal("DEBUG_STORE_remove_ads", found.transactionIdentifier);
		Assert.Equal("NA", found.encodedReceipt);
		Assert.Null(TransactionRegistry.FindTransaction("unlock_all", "player1"));
		Assert.Single(TransactionRegistry.LoadTransactions("player1"));

		// DeleteTransactions returns true when it removed the user's transactions and false on the
		// repeat call; the user-less T1 survives both.
		Assert.True(TransactionRegistry.DeleteTransactions("player1"));
		Assert.False(TransactionRegistry.DeleteTransactions("player1"));
		Assert.Empty(TransactionRegistry.LoadTransactions("player1"));
		Assert.Equal("T1", TransactionRegistry.FindTransaction("unlock_all").transactionIdentifier);
	}

	[Fact]
	public void RelayPassesEachResultToItsListeners()
	{
		var heard = new List<object>();
		// Every static event adds what it receives to one list, so the list's order shows which
		// event each Fire call raised, and the very objects passed are expected back.
		RPStoreManager.purchaseSucceededEvent += t => heard.Add(t);
		RPStoreManager.purchaseFailedEvent += e => heard.Add(e);
		RPStoreManager.requestProductListSucceeded += p => heard.Add(p);
		RPStoreManager.requestProductListFailed += e => heard.Add(e);
		RPStoreManager.requestTransactionListSucceeded += t => heard.Add(t);
		RPStoreManager.requestTransactionListFailed += e => heard.Add(e);
		var relay = RPStoreManager.Instance;
		var transaction = new ValneZoTransaction();
		var products = new List<ValneZoProduct>();
		var transactions = new List<ValneZoTransaction>();

		relay.FirePurchaseProductSuccess(transaction);
		relay.FirePurchaseProductFailed("purchase failed");
		relay.FireRequestProductListSucceeded(products);
		relay.FireRequestProductListFailed("products failed");
		relay.FireRequestTransactionListSucceeded(transactions);
		relay.FireRequestTransactionListFailed("transactions failed");

		Assert.Equal(new object[] { transaction, "purchase failed", products, "products failed", transactions, "transactions failed" }, heard);
	}

	[Fact]
	public void ValneZoProductAndTransactionReadTheirJsonAndConvert()
	{
		var product = new ValneZoProduct();
		// The transaction JSON has no receipt or store identifier; CreateTransaction fills both
		// with NA.
		product.Deserialize(DictionaryReader.GetReader("{\"productIdentifier\":\"unlock_all\",\"title\":\"Unlock\",\"description\":\"All games\",\"price\":\"0.99 USD\"}"));
		var transaction = new ValneZoTransaction();
		transaction.Deserialize(DictionaryReader.GetReader("{\"productIdentifier\":\"unlock_all\",\"transactionIdentifier\":\"T9\"}"));

		// ToString joins id, title in parentheses and price in brackets; description is kept apart
		// and checked on its own.
		Assert.Equal("unlock_all (Unlock) - [0.99 USD]", product.CreateProduct().ToString());
		Assert.Equal("All games", product.CreateProduct().description);
		var converted = transaction.CreateTransaction();
		Assert.Equal(new[] { "unlock_all", "T9", "NA", "NA" }, new[] { converted.productIdentifier, converted.transactionIdentifier, converted.encodedReceipt, converted.storeIdentifier });
	}

	[Fact]
	public void ProductAndTransactionSerializeAndDeserialize()
	{
		var product = new Product() { productIdentifier = "remove_ads", title = "Remove ads", description = "No ads", price = "1.99 USD" };
		var transaction = new Transaction() { productIdentifier = "remove_ads", transactionIdentifier = "T2", encodedReceipt = "receipt" };

		var productCopy = new Product();
		// The product is serialized with true and the transaction with false as second argument;
		// both round trips through DictionaryReader must restore the fields.
		productCopy.Deserialize(DictionaryReader.GetReader(ValneZo.JSON.JSONSerializer.Serialize(product, true)));
		var transactionCopy = new Transaction();
		transactionCopy.Deserialize(DictionaryReader.GetReader(ValneZo.JSON.JSONSerializer.Serialize(transaction, false)));

		Assert.Equal(product.ToString(), productCopy.ToString());
		Assert.Equal("No ads", productCopy.description);
		// storeIdentifier was never set and comes back NA, while the explicit receipt survives.
		Assert.Equal(new[] { "remove_ads", "T2", "receipt", "NA" }, new[] { transactionCopy.productIdentifier, transactionCopy.transactionIdentifier, transactionCopy.encodedReceipt, transactionCopy.storeIdentifier });
		// The Amazon form keeps only the amount: price 1.99 USD becomes "1.99".
		Assert.Equal("1.99", product.SerializeAsAmazonProduct()["price"]);
	}

	[Fact]
	public void MetroCreateTestingXmlBuildsTheSimulatorXml()
	{
		var testing = new TestingXML();
		testing.listingInformation = new ListingInformation() { app = new ListingInformationApp(), products = new List<ListingInformationProduct>() };
		testing.listingInformation.app.marketData.name = "Winter Games";
		testing.listingInformation.app.marketData.price = 2.5f;
		testing.listingInformation.products.Add(new ListingInformationProduct() { productId = "unlock_all", licenseDuration = 0, marketData = new ProductMarketData() { name = "Unlock" } });
		testing.licenseInformation = new LicenseInformation() { app = new LicenseInformationApp() { isActive = true }, products = new List<LicenseInformationProduct>() };
		testing.licenseInformation.products.Add(new LicenseInformationProduct() { productId = "unlock_all", isActive = false });

		// CreateTestingXML returns XML text; its root holds the ListingInformation and
		// LicenseInformation sections read below.
		var xml = XDocument.Parse(ValneZo.Store.Metro.Settings.CreateTestingXML(testing)).Root;

		var app = xml.Element("ListingInformation").Element("App");
		// AgeRating 12 and the product price 10 were never set here, so they come from
		// CreateTestingXML or the classes' defaults.
		Assert.Equal("12", app.Element("AgeRating").Value);
		// The float 2.5 is written with two decimals as "2.50", and the booleans below as True and
		// False.
		Assert.Equal("2.50", app.Element("MarketData").Element("Price").Value);
		var product = xml.Element("ListingInformation").Element("Product");
		Assert.Equal("unlock_all", product.Attribute("ProductId").Value);
		Assert.Equal("10", product.Element("MarketData").Element("Price").Value);
		Assert.Equal("True", xml.Element("LicenseInformation").Element("App").Element("IsActive").Value);
		Assert.Equal("False", xml.Element("LicenseInformation").Element("Product").Element("IsActive").Value);
	}
}

// The engine's part of the store: the StoreSettings asset the StoreDownloader loads by Resources path.
// Only the debug store is set up, and it stands in for the billing service: it owns no product (it answers unpaid).
using System.Collections.Generic;
using UnityEngine;
using ValneZo.Store;

public static partial class Levels
{
	/// Resources/StoreSettings: the debug store's identifier, its products and no product already bought.
	static partial void RegisterStorePrefabs()
	{
		Resources.Register(StoreSettings.ID, () =>
		{
			var settings = ScriptableObject.CreateInstance<StoreSettings>();
			settings.name = StoreSettings.ID;
			settings.debugStoreSettings = new ValneZo.Store.DebugStore.Settings();
			settings.debugStoreSettings.identifier = "DEBUG_STORE_";
			settings.debugStoreSettings.waitTimeBeforeProducts = 1f;
			settings.debugStoreSettings.waitTimeBeforeTransactions = 1f;
			settings.debugStoreSettings.products = new List<Product>()
			{
				StoreProduct("unlock_all", "Unlock all games", "Play every winter game.", "0.99 USD"),
				StoreProduct("remove_ads", "Remove ads", "No more ads between rounds.", "1.99 USD"),
				StoreProduct("snowball_pack", "Snowball pack", "Extra snowballs for the snowball fight.", "0.99 USD"),
			};
			settings.debugStoreSettings.purchasedProducts = new List<string>();
			return settings;
		});
	}

	static Product StoreProduct(string productIdentifier, string title, string description, string price)
	{
		var product = new Product();
		product.productIdentifier = productIdentifier;
		product.title = title;
		product.description = description;
		product.price = price;
		return product;
	}
}

/*
 * Asset holding one settings group per store backend. ID equals the resource name StoreDownloader
 * loads, and DebugStoreManager reads debugStoreSettings.
 */
using System;
using ValneZo.Store;
using UnityEngine;

namespace ValneZo.Store { 
	[Serializable]
	public class StoreSettings : ScriptableObject
	{
		public const string ID = "StoreSettings";
		public ValneZoStore.Settings valneZoStoreSettings;
		public StoreKit.Settings storeKitStoreSettings;
		public Google.Settings googleStoreSettings;
		public Amazon.Settings amazonStoreSettings;
		public Metro.Settings metroStoreSettings;
		public DebugStore.Settings debugStoreSettings;
	}
}

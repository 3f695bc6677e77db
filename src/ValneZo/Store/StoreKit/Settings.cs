/*
 * Serializable settings group holding a single prefix string field.
 */
using System;

namespace ValneZo.Store.StoreKit
{
	[Serializable]
	public class Settings
	{	
		public string macAppStorePrefix;
	}
}

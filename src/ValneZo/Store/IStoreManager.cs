/*
 * A store backend. Init receives the owning StoreManager. The other methods request product or
 * transaction lists by identifier, purchase one product, or restore transactions, with a flag for
 * auto-confirming transactions.
 */
using System.Collections.Generic;

using UnityEngine;

namespace ValneZo.Store
{
	public interface IStoreManager
	{
		bool autoConfirmTransactions { get; set; }
		bool isRestoreTransactionsAvailable { get; }

		void Init(StoreManager manager);

		void RequestProductList( List<string> productIdentifiers );
		
		void RequestTransactionList( List<string> productIdentifiers );

		void PurchaseProduct( string productIdentifier );
		
		void RestoreTransactions();
	}
}

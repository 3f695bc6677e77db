/*
 * Serializable settings for a debug store: an identifier, flags for paying and restoring, two wait
 * times, the offered products and the ids already purchased.
 */
using System;
using System.Collections.Generic;

namespace ValneZo.Store.DebugStore
{
    [Serializable]
    public class Settings
    {
        public string identifier;
        public bool isPayingSupported = false;
        public bool isRestoreTransactionsAvailable;
        public Single waitTimeBeforeProducts;
        public Single waitTimeBeforeTransactions;
        public List<Product> products;
        public List<String> purchasedProducts;
    }
}

/*
 * Serializable store settings: a debug user id, four debug API settings objects, and a list of
 * currencies, each pairing a SystemLanguage with a short form and a symbol.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ValneZo.Store.Amazon
{
    [Serializable]
    public class Settings
    {
        public string debugUserId;
        public DebugPurchaseAPI debugPurchaseApi;
        public DebugPurchaseUpdatesAPI debugPurchaseUpdatesApi;
        public DebugItemDataAPI debugItemDataApi;
        public DebugUserAPI debugUserApi;

        public List<Currency> currencies = new List<Currency>();
    }

    public class Currency
    {
        public SystemLanguage language;
        public string shortForm;
        public string symbol;
    }
}

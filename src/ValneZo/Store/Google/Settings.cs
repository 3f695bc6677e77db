/*
 * Serializable store settings holding only an identifier string.
 */
using System;

namespace ValneZo.Store.Google
{
    [Serializable]
    public class Settings
    {
        public string identifier;
    }
}

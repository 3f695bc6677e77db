/*
 * Adds upsert, get-or-create, add-to-counter and position-based lookups to Dictionary. Position
 * lookups follow the dictionary's enumeration order, not key order, and return a default pair when
 * nothing matches.
 */
using System;
using System.Collections.Generic;

namespace ValneZo {
    public static class DictionaryExtension {
        /// <summary>
        /// Same effect as dictionary[key] = value, written as two branches; a null key throws in
        /// either.
        /// </summary>
        public static void TryToSetValueOrAdd<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value) {
            if (dictionary.ContainsKey(key)) {
                dictionary[key] = value;
            } else {
                dictionary.Add(key, value);
            }
        }

        public static TValue TryToGetValueOrCreate<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key) where TValue : new() {
            TValue value;
            if (!dictionary.TryGetValue(key, out value)) {
                // For reference types default(TValue) is null, so a fresh instance is created; for
                // value types the default itself is stored, e.g. 0 for int.
                value = default(TValue) == null ? Activator.CreateInstance<TValue>() : default(TValue);
                dictionary.Add(key, value);
            }

            return value;
        }

        public static TValue TryToGetValueOrCreate<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue) {
            TValue value;
            if (!dictionary.TryGetValue(key, out value)) {
                dictionary.Add(key, defaultValue);
                value = defaultValue;
            }

            return value;
        }

        /// <summary>
        /// Returns the value before the addition, not the new total: with {a: 5}, adding 3 stores 8
        /// and returns 5; for an absent key it stores toAdd and returns 0.
        /// </summary>
        public static int TryToAddToValueOrCreate<TKey>(this Dictionary<TKey, int> dictionary, TKey key, int toAdd) {
            int value = 0;
            if (dictionary.TryGetValue(key, out value)) {
                dictionary[key] = value + toAdd;
            } else {
                dictionary.Add(key, toAdd);
            }

            return value;
        }

        public static float TryToAddToValueOrCreate<TKey>(this Dictionary<TKey, float> dictionary, TKey key, float toAdd) {
            float value = 0;
            if (dictionary.TryGetValue(key, out value)) {
                dictionary[key] = value + toAdd;
            } else {
                dictionary.Add(key, toAdd);
            }

            return value;
        }

        public static KeyValuePair<TKey, TValue> FindFirst<TKey, TValue>(this Dictionary<TKey, TValue> dictionary) {
            return dictionary.FindIndex(0);
        }

        public static KeyValuePair<TKey, TValue> FindLast<TKey, TValue>(this Dictionary<TKey, TValue> dictionary) {
            // On an empty dictionary the index is -1, which matches nothing, so a default pair is
            // returned.
            return dictionary.FindIndex(dictionary.Count - 1);
        }

        /// <summary>
        /// Walks from the start on each call, so the cost grows with index; an index past the end
        /// gives a pair with default key and value.
        /// </summary>
        public static KeyValuePair<TKey, TValue> FindIndex<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, int index) {
            int i = 0;
            foreach (KeyValuePair<TKey, TValue> pair in dictionary) {
                if (i == index) {
                    return pair;
                }

                i++;
            }

            return default(KeyValuePair<TKey, TValue>);
        }
    }
}

/*
 * Adds helpers to non-generic collections, lists and arrays: a bounded text dump for logging, a
 * null-or-empty test, a bounds-checked list read and two element-wise equality tests. The dump
 * uses only Count and enumeration, so it works for any ICollection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

namespace ValneZo {
    public static class CollectionExtension {
        /// <summary>
        /// Prints at most count + 1 items, because the break test runs after i is incremented. With
        /// 15 items and count 10, eleven items are written, then "... 4 more". Null items show
        /// their zero-based index as "i: (null)"; other items show only their ToString().
        /// </summary>
        public static string DebugLog(this ICollection collection, int count = 10, bool isIncludeCollectionCount = true) {
            StringBuilder sb = new StringBuilder(isIncludeCollectionCount ? "Count: " + collection.Count + ":\n" : string.Empty);
            int i = 0;
            foreach (object obj in collection) {
                if (obj != null) {
                    sb.Append(obj.ToString());
                } else {
                    sb.Append(i + ": (null)");
                }

                i++;

                // The separator is skipped after the collection's last item, so a full dump does
                // not end with a comma.
                if(i < collection.Count) {
                    sb.AppendLine(",");
                }

                if (i > count) {
                    sb.AppendLine("... " + (collection.Count - i) + " more");
                    break;
                }

            }

            return sb.ToString();
        }

        public static bool IsNullOrEmpty(this ICollection collection) {
            return collection == null || collection.Count == 0;
        }

        /// <summary>
        /// Returns null for negative or past-the-end indexes instead of throwing.
        /// </summary>
        public static T TryGetValue<T>(this List<T> collection, int index) where T : class {
            if (index >= 0 && collection.Count > index) {
                return collection[index];
            }

            return default(T);
        }

        public static bool Equal<T>(this List<T> collection, List<T> thatCollection) {
            if (object.ReferenceEquals(collection, thatCollection)) {
                return true;
            }
            if ((collection == null) || (thatCollection == null)) {
                return false;
            }
            if (collection.Count != thatCollection.Count) {
                return false;
            }
            for (int i = 0; i < collection.Count; ++i) {
                // Compares with the element's own Equals, so a null element in the first list
                // throws NullReferenceException; the array overload below uses
                // EqualityComparer<T>.Default and accepts nulls.
                if (!collection[i].Equals(thatCollection[i])) {
                    return false;
                }
            }
            return true;
        }

        public static bool Equal<T>(this T[] array, T[] other) {
            if (object.ReferenceEquals(array, other)) {
                return true;
            }
            if ((array == null) || (other == null)) {
                return false;
            }
            if (array.Length != other.Length) {
                return false;
            }
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            for (int i = 0; i < array.Length; ++i) {
                if (!comparer.Equals(array[i], other[i])) {
                    return false;
                }
            }
            return true;
        }
    }
}

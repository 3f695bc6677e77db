/*
 * Drains enumerators into a typed list or into a text dump headed by the enumerator's runtime type
 * name, one item per line. Each call advances the enumerator to its end without resetting it, so a
 * second call on the same enumerator gets nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

namespace ValneZo {
    public static class IEnumerableExtension {
        public static List<T> ToList<T>(this IEnumerator enumerator) {
            List<T> list = new List<T>();
            while (enumerator.MoveNext()) {
                // Each Current is cast to T, so an item of another type throws
                // InvalidCastException.
                list.Add((T)enumerator.Current);
            }

            return list;
        }

        public static string ToListString<T>(this IEnumerator<T> enumerator) {
            StringBuilder sb = new StringBuilder(enumerator.GetType() + ":\n");
            while (enumerator.MoveNext()) {
                sb.Append(enumerator.Current + "\n");
            }

            return sb.ToString();
        }

        public static string ToListString(this IEnumerator enumerator) {
            StringBuilder sb = new StringBuilder(enumerator.GetType() + ":\n");
            while (enumerator.MoveNext()) {
                sb.Append(enumerator.Current + "\n");
            }

            return sb.ToString();
        }

        /// <summary>
        /// An instance call enumerable.ToString() binds to object.ToString, so this runs only when
        /// called as IEnumerableExtension.ToString(enumerable).
        /// </summary>
        public static string ToString(this IEnumerable enumerator) {
            return enumerator.GetEnumerator().ToListString();
        }
    }
}

/*
 * Supplies generic clamping for any IComparable<T> type and a deep copy made by a BinaryFormatter
 * round trip through a MemoryStream.
 */
using System;

using UnityEngine;

namespace ValneZo {
    public static class Extension {
        /// <summary>
        /// The minimum is tested first, so if minimum exceeds maximum every value below minimum
        /// becomes minimum and all others become maximum.
        /// </summary>
        public static T Clamp<T>(this T value, T minimum, T maximum) where T : IComparable<T> {
            if (value.CompareTo(minimum) < 0) {
                value = minimum;
            } else if (value.CompareTo(maximum) > 0) {
                value = maximum;
            }

            return value;
        }

        /// <summary>
        /// Differs from Clamp only at the bounds: a value that compares equal to a bound is
        /// replaced by that bound instance.
        /// </summary>
        public static T ClampOrEqual<T>(this T value, T minimum, T maximum) where T : IComparable<T> {
            if (value.CompareTo(minimum) <= 0) {
                value = minimum;
            } else if (value.CompareTo(maximum) >= 0) {
                value = maximum;
            }

            return value;
        }

        // Makes a deep copy from the source object passed to it
        public static T Clone<T>(this T source) {
            // The check uses the static type T and runs before the null test, so even a null
            // source throws when T is not marked serializable; every object reachable from source
            // must be serializable as well.
            if (!typeof(T).IsSerializable) {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            // Don't serialize a <null> object, simply return the default for that object
            if (object.ReferenceEquals(source, null)) {
                return default(T);
            }

            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (System.IO.Stream stream = new System.IO.MemoryStream()) {
                formatter.Serialize(stream, source);
                // Rewinds the stream so Deserialize reads from the first written byte.
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}

/*
 * Turns a bool into a sign: ToInt gives 1 for true and -1 for false, ToIntReverse the opposite,
 * and neither gives 0.
 */
using UnityEngine;

namespace ValneZo {
    public static class BoolExtension {
        public static int ToInt(this bool toggle) {
            return toggle ? 1 : -1;
        }

        public static int ToIntReverse(this bool toggle) {
            return toggle ? -1 : 1;
        }
    }
}

/*
 * Sets a light's color to Color.Lerp(from, to, time); Color.Lerp clamps time to 0..1.
 */
using UnityEngine;

namespace ValneZo {
    public static class LightExtension {
        public static void LerpColor(this Light value, Color from, Color to, float time) {
            value.color = Color.Lerp(from, to, time);
        }
    }
}

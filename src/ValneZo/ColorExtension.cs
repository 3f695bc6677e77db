/*
 * Adds value-style helpers to Color: a formatted debug string, alpha replacement, per-channel
 * clamping and hex conversion both ways. Color is a struct, so each setter edits the copy it
 * receives and returns it, and the caller's variable changes only if the result is assigned back.
 */
using UnityEngine;

namespace ValneZo {
    public static class ColorExtension {
        /// <summary>
        /// Channels are joined by ". " and each is printed with four decimals by float.DebugLog,
        /// e.g. opaque red gives Color(1.0000. 0.0000. 0.0000. a: 1.0000).
        /// </summary>
        private const string DebugText = "Color({0}. {1}. {2}. a: {3})";
        public static string DebugLog(this Color value) {
            return string.Format(DebugText, value.r.DebugLog(), value.g.DebugLog(), value.b.DebugLog(), value.a.DebugLog());
        }
        
        public static Color SetAlpha(this Color value, float alpha) {
            value.a = alpha;
            return value;
        }
        
        /// <summary>
        /// The float.MinValue and float.MaxValue defaults leave a bound open, so color.ClampR(0.5f)
        /// only raises a red channel below 0.5.
        /// </summary>
        public static Color ClampR(this Color value, float minimum = float.MinValue, float maximum = float.MaxValue) {
            value.r = value.r.Clamp(minimum, maximum);
            return value;
        }
        
        public static Color ClampG(this Color value, float minimum = float.MinValue, float maximum = float.MaxValue) {
            value.g = value.g.Clamp(minimum, maximum);
            return value;
        }
        
        public static Color ClampB(this Color value, float minimum = float.MinValue, float maximum = float.MaxValue) {
            value.b = value.b.Clamp(minimum, maximum);
            return value;
        }
        
        public static Color ClampA(this Color value, float minimum = float.MinValue, float maximum = float.MaxValue) {
            value.a = value.a.Clamp(minimum, maximum);
            return value;
        }
        
        public static string ToHex(this Color value, bool includeHashSymbol = false) {
            return ColorUtility.ColorToHex(value, includeHashSymbol);
        }
        
        public static Color ToColor(this string value) {
            return ColorUtility.HexToColor(value);
        }
    }
}

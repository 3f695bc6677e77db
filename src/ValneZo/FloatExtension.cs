/*
 * Adds float helpers for four-decimal debug text, wrapping and clamping into ranges, NaN-aware
 * sign and range tests, degree stepping, approximate comparison and interpolation. The sign and
 * range tests return false for NaN, and the clamps reuse the generic Clamp from Extension.
 */
using System;

using UnityEngine;

namespace ValneZo {
    public static class FloatExtension {
        private const string DebugText = "{0:0.0000}";
        public static string DebugLog(this float value) {
            return string.Format(DebugText, value);
        }

        public static float Wrap(this float value, float start = 0, float end = 1) {
            // A zero-width range would leave the loops below stepping by zero forever, so start is
            // returned instead.
            if (System.Math.Abs(start - end) < float.Epsilon) {
                return start;
            }

            // Steps by the range width end - start: 2.5 wraps to 0.5 with the default 0..1.
            for (; value > end; value -= end - start) ;
            // The loops stop on reaching a bound, so both ends are kept: with 0..1, 1.0 and 0.0
            // come back unchanged, unlike the int Wrap.
            for (; value < start; value += end - start) ;

            return value;
        }

        public static bool IsNaN(this float value) {
            return float.IsNaN(value);
        }

        /// <summary>
        /// float.Epsilon is the smallest positive float, so only 0 and -0 count as zero; use Approx
        /// for a tolerance.
        /// </summary>
        public static bool IsZero(this float value) {
            if (!value.IsNaN()) {
                return Mathf.Abs(value) < float.Epsilon;
            }

            return false;
        }

        public static bool IsNegative(this float value) {
            if (!value.IsNaN()) {
                return value < 0.0f;
            }

            return false;
        }

        public static bool IsPositive(this float value) {
            if (!value.IsNaN()) {
                return value > 0.0f;
            }

            return false;
        }

        /// <summary>
        /// Both bounds are exclusive here and inclusive in IsEqualOrBetween: 1.0 is not between 0
        /// and 1 but is equal-or-between.
        /// </summary>
        public static bool IsBetween(this float value, float minimum, float maximum) {
            if (!value.IsNaN()) {
                return value < maximum && value > minimum;
            }

            return false;
        }
        
        public static bool IsEqualOrBetween(this float value, float minimum, float maximum) {
            if (!value.IsNaN()) {
                return value <= maximum && value >= minimum;
            }

            return false;
        }

        public static bool IsBetween0And1(this float value) {
            return value.IsBetween(0.0f, 1.0f);
        }

        public static bool IsEqualOrBetween0And1(this float value) {
            return value.IsEqualOrBetween(0.0f, 1.0f);
        }

        public static float ClampBetween0And1(this float value) {
            return value.Clamp(0.0f, 1.0f);
        }

        /// <summary>
        /// Clamps rather than wraps: 370 becomes 360 and -10 becomes 0; the WithWrap variant below
        /// keeps the angle.
        /// </summary>
        public static float ClampBetween0And360(this float value) {
            return value.Clamp(0.0f, 360.0f);
        }

        /// <summary>
        /// 360 itself is kept while 720 becomes 360 and -30 becomes 330, since the loops stop on
        /// reaching the bounds.
        /// </summary>
        public static float ClampBetween0And360WithWrap(this float value) {
            for (; value > 360; value -= 360) ;
            for (; value < 0; value += 360) ;

            return value;
        }

        /// <summary>
        /// Only one correction of 360 is made: 350 + 20 gives 10, but 10 + 800 gives 450, so
        /// increments should stay within one turn.
        /// </summary>
        public static float IncrementDegrees(this float value, float increment) {
            value += increment;
            if (value < 0) {
                value += 360;
            } else if (value > 360) {
                value -= 360;
            }

            return value;
        }

        /// <summary>
        /// True only when the gap is strictly less than range, so a range of 0 never matches.
        /// </summary>
        public static bool Approx(this float value, float about, float range) {
            return Mathf.Abs(value - about) < range;
        }

        public static float Lerp(this float value, float to, float time) {
            return Math.Lerp(value, to, time);
        }

    }
}

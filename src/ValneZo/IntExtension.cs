/*
 * Mirrors the float helpers for int: debug text, sign and range tests, wrapping, clamping and
 * stepping of degrees, absolute value and sign forcing, interpolation to a float, and splitting
 * into decimal digits.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace ValneZo {
    public static class IntExtension {
        private const string DebugText = "{0}";
        public static string DebugLog(this int value) {
            return string.Format(DebugText, value);
        }

        /// <summary>
        /// Casting an int to float never yields NaN, so the guard always passes and these tests
        /// reduce to plain integer comparisons.
        /// </summary>
        public static bool IsZero(this int value) {
            if (!((float)value).IsNaN()) {
                return value == 0;
            }

            return false;
        }

        public static bool IsNegative(this int value) {
            if (!((float)value).IsNaN()) {
                return value < 0;
            }

            return false;
        }

        public static bool IsPositive(this int value) {
            if (!((float)value).IsNaN()) {
                return value > 0;
            }

            return false;
        }

        public static bool IsBetween(this int value, int minimum, int maximum) {
            if (!((float)value).IsNaN()) {
                return value < maximum && value > minimum;
            }

            return false;
        }

        public static bool IsEqualOrBetween(this int value, int minimum, int maximum) {
            if (!((float)value).IsNaN()) {
                return value <= maximum && value >= minimum;
            }

            return false;
        }

        /// <summary>
        /// Steps by the range width end - start; unlike the float version,
        /// end is excluded: 7.Wrap(0, 3) gives 1.
        /// </summary>
        public static int Wrap(this int value, int start = 0, int end = 1) {
            if (start == end) {
                return start;
            }

            for (; value >= end; value -= end - start) ;
            for (; value < start; value += end - start) ;

            return value;
        }

        public static int ClampBetween0And360(this int value) {
            return value.Clamp(0, 360);
        }

        /// <summary>
        /// 360 is kept, 725 becomes 5 and -30 becomes 330.
        /// </summary>
        public static int ClampBetween0And360WithWrap(this int value) {
            for (; value > 360; value -= 360) ;
            for (; value < 0; value += 360) ;

            return value;
        }

        public static int Abs(this int value) {
            return Mathf.Abs(value);
        }

        public static int Positive(this int value) {
            return Mathf.Abs(value);
        }

        /// <summary>
        /// Forces the sign negative: 5 and -5 both give -5.
        /// </summary>
        public static int Negative(this int value) {
            return -value.Positive();
        }

        /// <summary>
        /// As with the float version, a single 360 correction is applied, so 350 + 20 gives 10 and
        /// 360 itself is kept.
        /// </summary>
        public static int IncrementDegrees(this int value, int increment) {
            value += increment;
            if (value < 0) {
                value += 360;
            } else if (value > 360) {
                value -= 360;
            }

            return value;
        }

        /// <summary>
        /// The int is widened to float before Math.Lerp, so the result is a float.
        /// </summary>
        public static float Lerp(this int value, float to, float time) {
            return Math.Lerp(value, to, time);
        }

        /// <summary>
        /// Fills the caller's list, cleared first, with digits from least significant: 4071 gives
        /// [1, 7, 0, 4]. Zero and negative numbers leave the list empty, and the same list is
        /// returned for chaining.
        /// </summary>
        public static List<int> GetDigits(this int number, List<int> digits) {
            digits.Clear();
            while (number > 0) {
                digits.Add(number % 10);
                number /= 10;

            }

            return digits;
        }
    }
}

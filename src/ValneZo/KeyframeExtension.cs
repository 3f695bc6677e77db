/*
 * Formats a Keyframe's time, value and tangents with four decimals each through float.DebugLog;
 * tangentMode is printed as its plain integer, and the out tangent comes before the in tangent.
 */
using UnityEngine;

namespace ValneZo {
    public static class KeyframeExtension {
        private const string DebugText = "Keyframe(time: {0}, value: {1}, tangentMode: {2}, outTangent: {3}, inTangent: {4})";
        public static string DebugLog(this Keyframe frame) {
            return string.Format(DebugText, frame.time.DebugLog(),frame.value.DebugLog(), frame.tangentMode, frame.outTangent.DebugLog(), frame.inTangent.DebugLog());
        }
    }
}

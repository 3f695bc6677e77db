/*
 * Serializable Vector3 endpoints with one TweenType per direction. TweenTransformTo runs min to
 * max with toTween, and TweenTransformFrom runs max to min with fromTween.
 */
using UnityEngine;

namespace ValneZo {
    [System.Serializable]
    public class Vector3Tween {
        public TweenType fromTween;
        public TweenType toTween;
        public Vector3 min = Vector3.zero;
        public Vector3 max = Vector3.one;
        /// <summary>
        /// Chains to the full constructor, so the defaults are zero to one with EaseStart and
        /// EaseEnd.
        /// </summary>
        public Vector3Tween() : this(Vector3.zero, Vector3.one, TweenType.EaseStart, TweenType.EaseEnd) {
        }

        public Vector3Tween(Vector3 min, Vector3 max, TweenType fromTween = TweenType.EaseStart, TweenType toTween = TweenType.EaseEnd) {
            this.min = min;
            this.max = max;
            this.fromTween = fromTween;
            this.toTween = toTween;
        }
    }
}

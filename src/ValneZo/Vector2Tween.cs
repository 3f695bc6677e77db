/*
 * Serializable pair of 2D endpoints with separate TweenTypes for the forward (toTween) and reverse
 * (fromTween) directions, defaulting to EaseStart and EaseEnd.
 */
using System;
using UnityEngine;

namespace ValneZo {

    [Serializable]
    public class Vector2Tween {
        public TweenType fromTween;
        public TweenType toTween;
        public Vector2 min;
        public Vector2 max;

        public Vector2Tween(Vector2 min, Vector2 max, TweenType fromTween = TweenType.EaseStart, TweenType toTween = TweenType.EaseEnd) {
            this.min = min;
            this.max = max;
            this.fromTween = fromTween;
            this.toTween = toTween;
        }
    }
}

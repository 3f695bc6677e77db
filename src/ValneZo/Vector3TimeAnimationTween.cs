/*
 * Serializable settings for a Vector3 tween shaped by an AnimationCurve over time seconds, with a
 * runtime-only isTweening flag.
 */
using System;
using UnityEngine;

namespace ValneZo {

    [Serializable]
    public class Vector3TimeAnimationTween {

        public AnimationCurve tween;

        public Vector3 min = Vector3.zero;
        public Vector3 max = Vector3.one;

        public float time = 1;

        public Vector3TimeAnimationTween() {
        }

        public bool isTweening { get; set; }
    }
}

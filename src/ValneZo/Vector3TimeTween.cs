/*
 * Serializable Vector3 endpoints, TweenType and duration read by TweenUtility's local position and
 * scale coroutines.
 */
using System;
using UnityEngine;

namespace ValneZo {

    [Serializable]
    public class Vector3TimeTween {

        public TweenType tween;

        public Vector3 min = Vector3.zero;
        public Vector3 max = Vector3.one;

        public float time = 1;

        public Vector3TimeTween() {
        }

        public bool isTweening { get; set; }
    }
}

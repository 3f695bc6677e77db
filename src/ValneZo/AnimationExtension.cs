/*
 * Declares a PlayAnimationBackwards extension on Animation whose body is empty, so calling it has
 * no effect.
 */
using UnityEngine;

namespace ValneZo {
    public static class AnimationExtension {
        public static void PlayAnimationBackwards(this Animation animation) {
        }
    }
}

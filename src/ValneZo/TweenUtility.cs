/*
 * Unity coroutines that animate one value over time: saturation, audio volume, colors, alpha,
 * local or world transform values, camera field of view and size. They share one pattern. Progress
 * i starts at 0, and each frame the coroutine yields, then adds Time.deltaTime / time and applies
 * Math.Tween or a transform tween extension at that progress. This repeats until i reaches 1 or
 * the given length. Most overloads then snap to the end value, unless the type is CosWave or
 * SinWave or shouldBreak stopped the loop.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace ValneZo {
    public class TweenUtility {
        /// <summary>
        /// With time 0.5, rate is 2, so at 60 fps i grows by about 0.033 per frame and the fade
        /// lasts about 30 frames. A time of 0 makes rate infinite under float division, so the loop
        /// ends after its first frame.
        /// </summary>
        public static IEnumerator TweenSaturation(Material material, float start, float end, float time = 1, TweenType type = TweenType.Lerp) {
            var i = 0.0f;
            var rate = 1 / time;
            while (i < 1.0f) {
                // Yielding before each step means the first change appears one frame after the
                // coroutine starts.
                yield return null;

                i += Time.deltaTime * rate;

                // The last step usually overshoots 1 and is passed to Math.Tween unclamped; for
                // non-wave types the snap below then sets the exact end value.
                material.SetFloat("_Saturation", Math.Tween(start, end, i, type));
            }

            // Wave types are left at their last sampled value rather than forced to end.
            if (type != TweenType.CosWave && type != TweenType.SinWave) {
                material.SetFloat("_Saturation", end);
            }
        }

        public static IEnumerator TweenAudioVolume(AudioSource source, float start, float end, float time = 1, TweenType type = TweenType.Lerp, System.Action<AudioSource> done = null) {
            var i = 0.0f;
            var rate = 1 / time;
            while (i < 1.0f) {
                yield return null;

                i += Time.deltaTime * rate;
                source.volume = Math.Tween(start, end, i, type);
            }

            if (type != TweenType.CosWave && type != TweenType.SinWave) {
                source.volume = end;
            }

            // done runs after the final volume is set and receives the same AudioSource.
            if (done != null) {
                done(source);
            }
        }

        /// <summary>
        /// Tweens the color.
        /// </summary>
        /// <returns>The color.</returns>
        /// <param name="images">Images.</param>
        /// <param name="start">Start.</param>
        /// <param name="end">End.</param>
        /// <param name="time">Time.</param>
        /// <param name="type">Type.</param>
        /// <param name="length">Length.</param>
        public static IEnumerator TweenColor(IColorable[] images, Color start, Color end, float time, TweenType type, float length = 1) {
            var i = 0.0f;
            var rate = 1 / time;
            while (i < length) {
                yield return null;

                i += Time.deltaTime * rate;

                // Every element gets the same color each frame; with an empty array the coroutine
                // only waits.
                for (int j = 0; j < images.Length; j++) {
                    images[j].color = Math.Tween(start, end, i.Wrap(0, 1), type);
                }
            }

            if (type != TweenType.CosWave && type != TweenType.SinWave) {
                for (int j = 0; j < images.Length; j++) {
                    images[j].color = end;
                }
            }
        }

        /// <summary>
        /// Single-target form of the array overload, with the same length and Wrap handling.
        /// </summary>
        public static IEnumerator TweenColor(IColorable image, Color start, Color end, float time, TweenType type, float length = 1) {
            var i = 0.0f;
            var rate = 1 / time;
            while (i < length) {
                yield return null;

                i += Time.deltaTime * rate;

                image.color = Math.Tween(start, end, i.Wrap(0, 1), type);
            }

            if (type != TweenType.CosWave && type != TweenType.SinWave) {
                image.color = end;
            }
        }

        /// <summary>
        /// Tweens the color alpha.
        /// </summary>
        /// <returns>The color alpha.</returns>
        /// <param name="images">Images.</param>
        /// <param name="start">Start.</param>
        /// <param name="end">End.</param>
        /// <param name="time">Time.</param>
        /// <param name="type">Type.</param>
        public static IEnumerator TweenColorAlpha(IColorable[] images, float start, float end, float time, TweenType type, System.Func<bool> shouldBreak = null) {
            var i = 0.0f;
            var rate = 1 / time;
            var isBroken = false;
            while (i < 1.0f) {
                yield return null;

                // Checked after the yield and before progress advances. A break leaves the last
                // written alpha and, through isBroken, skips the final snap.
                if (shouldBreak != null && shouldBreak()) {
                    isBroken = true;
                    break;
                }

                i += Time.deltaTime * rate;

                for (int j = 0; j < images.Length; j++) {
                    images[j].color = images[j].color.SetAlpha(Math.Tween(start, end, i.Wrap(0, 1), type));
                }
            }

            if (type != TweenType.CosWave && type != TweenType.SinWave && !isBroken) {
                for (int j = 0; j < images.Length; j++) {
                    images[j].color = images[j].color.SetAlpha(end);
                }
            }
        }

        /// <summary>
        /// Collects the IColorable components under the GameObject once, so components added later
        /// are not touched. Start colors are captured here and only their alpha is rewritten, so
        /// the captured RGB is written back every frame.
        /// </summary>
        public static IEnumerator TweenColorAlpha(GameObject colorable, FloatTimeTween tween, float length = 1) {
            var colorables = colorable.GetInterfaceComponentsInChildren<IColorable>();
            // isTweening is cleared only on the last line, so it stays true if the coroutine is
            // stopped before finishing.
            tween.isTweening = true;

            var i = 0.0f;
            var rate = 1 / tween.time;

            var startColors = new Color[colorables.Length];
            for (int j = 0; j < colorables.Length; j++) {
                startColors[j] = colorables[j].color;
            }
            while (i < length) {
                yield return null;

                i += Time.deltaTime * rate;

                for (int j = 0; j < colorables.Length; j++) {
                    // Alpha runs from tween.min to tween.max, and the final snap uses tween.max.
                    startColors[j].a = Math.Tween(tween.min, tween.max, i.Wrap(0, 1), tween.tween);
                    colorables[j].color = startColors[j];
                }
            }
            if (tween.tween != TweenType.CosWave && tween.tween != TweenType.SinWave) {
                for (int j = 0; j < colorables.Length; j++) {
                    startColors[j].a = tween.max;
                    colorables[j].color = startColors[j];
                }
            }

            tween.isTweening = false;
        }

        /// <summary>
        /// Like the GameObject overload, but for one colorable whose color is captured once at
        /// start.
        /// </summary>
        public static IEnumerator TweenColorAlpha(IColorable colorable, FloatTimeTween tween, float length = 1) {
            tween.isTweening = true;

            var i = 0f;
            var rate = 1 / tween.time;

            var startColor = colorable.color;
            while (i < length) {
                yield return null;
                i += Time.deltaTime * rate;

                startColor.a = Math.Tween(tween.min, tween.max, i.Wrap(0, 1), tween.tween);
                colorable.color = startColor;
            }

            if (tween.tween != TweenType.CosWave && tween.tween != TweenType.SinWave) {
                startColor.a = tween.max;
                colorable.color = startColor;
            }

            tween.isTweening = false;
        }

        /// <summary>
        /// Unlike the GameObject overloads, this reads each current color every frame and replaces
        /// only alpha. onDone runs after isTweening is cleared.
        /// </summary>
        public static IEnumerator TweenColorAlpha(IColorable[] images, FloatTimeTween tween, float length = 1, System.Action<IColorable[]> onDone = null) {
            tween.isTweening = true;

            var i = 0.0f;
            var rate = 1 / tween.time;
            while (i < length) {
                yield return null;

                i += Time.deltaTime * rate;

                for (int j = 0; j < images.Length; j++) {
                    images[j].color = images[j].color.SetAlpha(Math.Tween(tween.min, tween.max, i.Wrap(0, 1), tween.tween));
                }
            }

            if (tween.tween != TweenType.CosWave && tween.tween != TweenType.SinWave) {
                for (int j = 0; j < images.Length; j++) {
                    images[j].color = images[j].color.SetAlpha(tween.max);
                }
            }

            tween.isTweening = false;

            if (onDone != null) {
                onDone(images);
            }
        }

        /// <summary>
        /// Captures the whole text's color once and writes it, with the tweened alpha, to the
        /// single slot at index. Progress is not wrapped, and a shouldBreak stop skips the final
        /// snap.
        /// </summary>
        public static IEnumerator TweenBitmapTextColorAlpha(BitmapText text, int index, float start, float end, float time, TweenType type, System.Func<bool> shouldBreak = null) {
            var i = 0.0f;
            var rate = 1 / time;
            var startColor = text.color;
            var isBroken = false;
            while (i < 1.0f) {
                yield return null;

                if (shouldBreak != null && shouldBreak()) {
                    isBroken = true;
                    break;
                }

                i += Time.deltaTime * rate;

                startColor.a = Math.Tween(start, end, i, type);
                text.SetColorAtIndex(index, startColor);
            }

            if (type != TweenType.CosWave && type != TweenType.SinWave && !isBroken) {
                text.SetColorAtIndex(index, startColor.SetAlpha(end));
            }
        }

        /// <summary>
        /// RGB comes from the color captured at start, so RGB changes made elsewhere during the
        /// fade are overwritten each frame.
        /// </summary>
        public static IEnumerator TweenColorAlpha(IColorable colorable, float start, float end, float time, TweenType type, System.Func<bool> shouldBreak = null) {
            var i = 0.0f;
            var rate = 1 / time;
            var startColor = colorable.color;
            var isBroken = false;
            while (i < 1.0f) {
                yield return null;

                if (shouldBreak != null && shouldBreak()) {
                    isBroken = true;
                    break;
                }

                i += Time.deltaTime * rate;

                startColor.a = Math.Tween(start, end, i, type);
                colorable.color = startColor;
            }

            if (type != TweenType.CosWave && type != TweenType.SinWave && !isBroken) {
                colorable.color = startColor.SetAlpha(end);
            }
        }

        /// <summary>
        /// Tweens the color alpha.
        /// </summary>
        /// <returns>The color alpha.</returns>
        /// <param name="colorable">Colorable.</param>
        /// <param name="min">Minimum.</param>
        /// <param name="max">Max.</param>
        /// <param name="time">Time.</param>
        /// <param name="tween">Tween.</param>
        /// <param name="length">Length.</param>
        public static IEnumerator TweenColorAlpha(GameObject colorable, float min, float max, float time, TweenType tween, float length = 1) {
            var colorables = colorable.GetInterfaceComponentsInChildren<IColorable>();
            var i = 0.0f;
            var rate = 1 / time;

            var startColors = new Color[colorables.Length];
            for (int j = 0; j < colorables.Length; j++) {
                startColors[j] = colorables[j].color;
            }
            while (i < length) {
                yield return null;

                i += Time.deltaTime * rate;

                for (int j = 0; j < colorables.Length; j++) {
                    startColors[j].a = Math.Tween(min, max, i.Wrap(0, 1), tween);
                    colorables[j].color = startColors[j];
                }
            }
            if (tween != TweenType.CosWave && tween != TweenType.SinWave) {
                for (int j = 0; j < colorables.Length; j++) {
                    startColors[j].a = max;
                    colorables[j].color = startColors[j];
                }
            }
        }

        /// <summary>
        /// Tween the specified transform, start, end and time.
        /// </summary>
        /// <param name="transform">Transform.</param>
        /// <param name="start">Start.</param>
        /// <param name="end">End.</param>
        /// <param name="time">Time.</param>
        public static IEnumerator TweenPosition(Transform transform, Vector3 start, Vector3 end, float time, TweenType type, System.Func<bool> shouldBreak = null) {
            // Jumps to start before the first yield, so the object sits at start on the frame the
            // coroutine begins.
            transform.position = start;

            var i = 0.0f;
            var rate = 1 / time;
            var isBreak = false;
            while (i < 1.0f) {
                yield return null;

                if (shouldBreak != null && shouldBreak()) {
                    isBreak = true;
                    break;
                }

                i += Time.deltaTime * rate;

                // Moves in world space through the Transform extension, which receives the raw,
                // possibly overshooting, progress.
                transform.TweenPosition(start, end, i, type);
            }

            if (type != TweenType.CosWave && type != TweenType.SinWave && !isBreak) {
                transform.position = end;
            }
        }

        /// <summary>
        /// Tweens the local position.
        /// </summary>
        /// <returns>The local position.</returns>
        /// <param name="transform">Transform.</param>
        /// <param name="tween">Tween.</param>
        /// <param name="shouldBreak">Should break.</param>
        /// <param name="done">Done.</param>
        public static IEnumerator TweenLocalPosition(Transform transform, Vector3TimeTween tween, System.Func<bool> shouldBreak = null, System.Action<Transform> done = null) {
            // Runs from tween.min to tween.max in local space without touching isTweening. done is
            // called even when shouldBreak stopped the tween.
            transform.localPosition = tween.min;

            var i = 0.0f;
            var rate = 1 / tween.time;
            var isBreak = false;
            while (i < 1.0f) {
                yield return null;

                if (shouldBreak != null && shouldBreak()) {
                    isBreak = true;
                    break;
                }

                i += Time.deltaTime * rate;

                transform.TweenLocalPosition(tween.min, tween.max, i, tween.tween);
            }

            if (tween.tween != TweenType.CosWave && tween.tween != TweenType.SinWave && !isBreak) {
                transform.localPosition = tween.max;
            }

            if (done != null) {
                done(transform);
            }
        }

        public static IEnumerator TweenLocalPosition(Transform transform, Vector3 start, Vector3 end, float time, TweenType type, System.Func<bool> shouldBreak = null, System.Action<Transform> done = null) {
            transform.localPosition = start;

            var i = 0.0f;
            var rate = 1 / time;
            var isBreak = false;
            while (i < 1.0f) {
                yield return null;

                if (shouldBreak != null && shouldBreak()) {
                    isBreak = true;
                    break;
                }

                i += Time.deltaTime * rate;

                transform.TweenLocalPosition(start, end, i, type);
            }

            if (type != TweenType.CosWave && type != TweenType.SinWave && !isBreak) {
                transform.localPosition = end;
            }

            if (done != null) {
                done(transform);
            }
        }

        /// <summary>
        /// The loop samples the curve, but the last line sets end in every case, even after a
        /// shouldBreak stop and whatever the curve's final value.
        /// </summary>
        public static IEnumerator TweenLocalPosition(Transform transform, Vector3 start, Vector3 end, float time, AnimationCurve curve, System.Func<bool> shouldBreak = null) {
            transform.localPosition = start;

            var i = 0.0f;
            var rate = 1 / time;
            while (i < 1.0f) {
                yield return null;

                if (shouldBreak != null && shouldBreak()) {
                    break;
                }

                i += Time.deltaTime * rate;

                transform.TweenLocalPosition(start, end, i, curve);
            }

            transform.localPosition = end;
        }

        /// <summary>
        /// Starts from the current scale rather than start, and never snaps afterwards. Clamping
        /// progress to 0..1 makes the last frame sample the curve at exactly 1.
        /// </summary>
        public static IEnumerator TweenLocalScale(Transform transform, Vector3 start, Vector3 end, float time, AnimationCurve curve, System.Func<bool> shouldBreak = null) {
            var i = 0.0f;
            var rate = 1 / time;

            while (i < 1.0f) {
                yield return null;

                if (shouldBreak != null && shouldBreak()) {
                    break;
                }

                i += Time.deltaTime * rate;

                transform.TweenLocalScale(start, end, i.ClampBetween0And1(), curve);
            }
        }

        /// <summary>
        /// Tweens the local scale.
        /// </summary>
        /// <returns>The local scale.</returns>
        /// <param name="transform">Transform.</param>
        /// <param name="start">Start.</param>
        /// <param name="end">End.</param>
        /// <param name="time">Time.</param>
        /// <param name="type">Type.</param>
        public static IEnumerator TweenLocalScale(Transform transform, Vector3 start, Vector3 end, float time, TweenType type) {
            transform.localScale = start;

            var i = 0.0f;
            var rate = 1 / time;
            while (i < 1.0f) {
                yield return null;

                i += Time.deltaTime * rate;

                transform.TweenLocalScale(start, end, i, type);
            }

            if (type != TweenType.CosWave && type != TweenType.SinWave) {
                transform.localScale = end;
            }
        }

        /// <summary>
        /// Tweens the local rotation.
        /// </summary>
        /// <returns>The local rotation.</returns>
        /// <param name="transform">Transform.</param>
        /// <param name="start">Start.</param>
        /// <param name="end">End.</param>
        /// <param name="time">Time.</param>
        /// <param name="type">Type.</param>
        /// <param name="shouldBreak">Should break.</param>
        public static IEnumerator TweenLocalRotation(Transform transform, Vector3 start, Vector3 end, float time, TweenType type, System.Func<bool> shouldBreak = null, System.Action<Transform> done = null) {
            transform.localEulerAngles = start;

            var i = 0.0f;
            var rate = 1 / time;
            while (i < 1.0f) {
                yield return null;

                if (shouldBreak != null && shouldBreak()) {
                    break;
                }

                i += Time.deltaTime * rate;

                transform.TweenLocalRotation(start, end, i, type);
            }

            if (type != TweenType.CosWave && type != TweenType.SinWave) {
                transform.localEulerAngles = end;
            }

            if (done != null) {
                done(transform);
            }
        }

        /// <summary>
        /// Quaternion form with no break callback; the tween extension receives raw progress.
        /// </summary>
        public static IEnumerator TweenLocalRotation(Transform transform, Quaternion start, Quaternion end, float time, TweenType type) {
            transform.localRotation = start;

            var i = 0.0f;
            var rate = 1 / time;
            while (i < 1.0f) {
                yield return null;

                i += Time.deltaTime * rate;

                transform.TweenLocalRotation(start, end, i, type);
            }

            if (type != TweenType.CosWave && type != TweenType.SinWave) {
                transform.localRotation = end;
            }
        }

        /// <summary>
        /// Tweens the transform to a target location.
        /// </summary>
        /// <returns>The transform.</returns>
        /// <param name="transform">Transform.</param>
        /// <param name="position">Position.</param>
        /// <param name="rotation">Rotation.</param>
        /// <param name="scale">Scale.</param>
        /// <param name="time">Time.</param>
        public static IEnumerator TweenTransformLocallyTo(Transform transform, Vector3 position, Quaternion rotation, Vector3 scale, float time, TweenType type) {
            var startPosition = transform.localPosition;
            var startRotation = transform.localRotation;
            var startScale = transform.localScale;

            var i = 0.0f;
            var rate = 1 / time;
            while (i < 1.0f) {
                yield return null;

                i += Time.deltaTime * rate;

                transform.TweenLocalPosition(startPosition, position, i, type);
                transform.TweenLocalRotation(startRotation, rotation, i, type);
                transform.TweenLocalScale(startScale, scale, i, type);
            }
        }

        /// <summary>
        /// Each Vector3Tween drives its component from min to max with its toTween, and a null
        /// argument leaves that component untouched. Rotation uses the Vector3 rotation extension.
        /// There is no final snap.
        /// </summary>
        public static IEnumerator TweenTransformTo(Transform transform, Vector3Tween position, Vector3Tween rotation, Vector3Tween scale, float time) {
            var i = 0.0f;
            var rate = 1 / time;
            while (i < 1.0f) {
                yield return null;

                i += Time.deltaTime * rate;

                if (position != null) {
                    transform.TweenLocalPosition(position.min, position.max, i, position.toTween);
                }
                if (rotation != null) {
                    transform.TweenLocalRotation(rotation.min, rotation.max, i, rotation.toTween);
                }
                if (scale != null) {
                    transform.TweenLocalScale(scale.min, scale.max, i, scale.toTween);
                }
            }
        }

        /// <summary>
        /// Mirror of TweenTransformTo: each component runs from max back to min using fromTween.
        /// </summary>
        public static IEnumerator TweenTransformFrom(Transform transform, Vector3Tween position, Vector3Tween rotation, Vector3Tween scale, float time) {
            var i = 0.0f;
            var rate = 1 / time;
            while (i < 1.0f) {
                yield return null;

                i += Time.deltaTime * rate;

                if (position != null) {
                    transform.TweenLocalPosition(position.max, position.min, i, position.fromTween);
                }
                if (rotation != null) {
                    transform.TweenLocalRotation(rotation.max, rotation.min, i, rotation.fromTween);
                }
                if (scale != null) {
                    transform.TweenLocalScale(scale.max, scale.min, i, scale.fromTween);
                }
            }
        }

        /// <summary>
        /// Tweens the local scale.
        /// </summary>
        /// <returns>The local scale.</returns>
        /// <param name="transform">Transform.</param>
        /// <param name="tweenLocalScale">Tween local scale.</param>
        /// <param name="length">Length.</param>
        public static IEnumerator TweenLocalScale(Transform transform, Vector3TimeTween tweenLocalScale, float length = 1) {
            tweenLocalScale.isTweening = true;

            transform.localScale = tweenLocalScale.min;
            var i = 0.0f;
            var rate = 1 / tweenLocalScale.time;

            while (i < length) {
                yield return null;

                i += Time.deltaTime * rate;

                transform.TweenLocalScale(tweenLocalScale.min, tweenLocalScale.max, i.Wrap(0, 1), tweenLocalScale.tween);
            }

            if (tweenLocalScale.tween != TweenType.CosWave && tweenLocalScale.tween != TweenType.SinWave) {
                transform.localScale = tweenLocalScale.max;
            }

            tweenLocalScale.isTweening = false;
        }

        /// <summary>
        /// Tweens the camera fov.
        /// </summary>
        /// <returns>The camera fov.</returns>
        /// <param name="camera">Camera.</param>
        /// <param name="start">Start.</param>
        /// <param name="end">End.</param>
        /// <param name="time">Time.</param>
        /// <param name="type">Type.</param>
        /// <param name="shouldBreak">Should break.</param>
        public static IEnumerator TweenCameraFov(Camera camera, float start, float end, float time, TweenType type, System.Func<bool> shouldBreak = null) {
            var i = 0.0f;
            var rate = 1 / time;
            var isBroken = false;
            while (i < 1) {
                yield return null;

                if (shouldBreak != null && shouldBreak()) {
                    isBroken = true;
                    break;
                }

                i += Time.deltaTime * rate;

                camera.fieldOfView = Math.Tween(start, end, i, type);
            }

            if (type != TweenType.CosWave && type != TweenType.SinWave && !isBroken) {
                camera.fieldOfView = end;
            }
        }

        /// <summary>
        /// Tweens the local rotation.
        /// </summary>
        /// <returns>The local rotation.</returns>
        /// <param name="transform">Transform.</param>
        /// <param name="start">Start.</param>
        /// <param name="end">End.</param>
        /// <param name="time">Time.</param>
        /// <param name="curve">Curve.</param>
        /// <param name="shouldBreak">Should break.</param>
        public static IEnumerator TweenLocalRotation(Transform transform, Vector3 start, Vector3 end, float time, AnimationCurve curve, System.Func<bool> shouldBreak = null) {
            var i = 0.0f;
            var rate = 1 / time;
            while (i < 1.0f) {
                yield return null;

                if (shouldBreak != null && shouldBreak()) {
                    break;
                }

                i += Time.deltaTime * rate;

                transform.TweenLocalRotation(start, end, i.ClampBetween0And1(), curve);
            }
        }

        /// <summary>
        /// Tweens sizable.size from the first vector to the second with raw progress and no final
        /// snap, so the last value is sampled at the overshooting step.
        /// </summary>
        public static IEnumerator TweenSize(ISizable sizable, Vector2 size, Vector2 vector2, float time, TweenType type, System.Func<bool> shouldBreak = null) {
            var i = 0.0f;
            var rate = 1 / time;

            while (i < 1.0f) {
                yield return null;

                if (shouldBreak != null && shouldBreak()) {
                    break;
                }

                i += Time.deltaTime * rate;

                sizable.size = Math.Tween(size, vector2, i, type);
            }
        }

    }
}

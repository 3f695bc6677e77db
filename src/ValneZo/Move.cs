/*
 * Coroutines that move a CharacterController, Transform or Rigidbody from a start position to an
 * end position over a given time, each through a different interpolation extension method. Every
 * one adds Time.deltaTime divided by time to a fraction each frame, passes start, end and that
 * fraction to its helper, then yields until the next frame. They only advance when run with
 * StartCoroutine. BerpTransforms moves several transforms at once toward end points derived from
 * an angle and a distance.
 */
namespace ValneZo {
  using System.Collections;
  using UnityEngine;

  public static class Move {
    public static IEnumerator LerpCharacterController(CharacterController character, Vector3 startPosition, Vector3 endPosition, float time) {
      // Logs start minus end, which is the reverse of the direction of travel.
      Debug.Log("Move (" + (startPosition - endPosition) + ") over time: " + time);
      var i = 0f;
      // For example, time 2 with deltaTime 0.02 adds 0.01 per frame, about 100 frames in all. A
      // time of 0 makes the rate infinite, so the loop ends after a single step.
      var rate = 1f / time;
      // The fraction is applied before the loop test, so the last call receives the first value at
      // or above 1, which can be slightly over, such as 1.005.
      while (i < 1.0f) {
        i += Time.deltaTime * rate;
        character.LerpPosition(startPosition, endPosition, i);
        // Yielding null resumes on the next frame, which is where deltaTime is measured again.
        yield return null;
      }
    }

    /// <summary>
    /// Uses the same frame loop as the CharacterController version, but moves a Transform through
    /// LerpPosition.
    /// </summary>
    public static IEnumerator LerpTransform(Transform transformToMove, Vector3 startPosition, Vector3 endPosition, float time) {
      var i = 0f;
      var rate = 1f / time;
      while (i < 1.0f) {
        i += Time.deltaTime * rate;
        transformToMove.LerpPosition(startPosition, endPosition, i);
        yield return null;
      }
    }

    /// <summary>
    /// Same frame-driven fraction as LerpTransform; only the helper receiving it differs.
    /// </summary>
    public static IEnumerator HermiteTransform(Transform transformToMove, Vector3 startPosition, Vector3 endPosition, float time) {
      var i = 0f;
      var rate = 1f / time;
      while (i < 1.0f) {
        i += Time.deltaTime * rate;
        transformToMove.HermitePosition(startPosition, endPosition, i);
        yield return null;
      }
    }

    /// <summary>
    /// Same loop as LerpTransform, using SinerpPosition for the fraction.
    /// </summary>
    public static IEnumerator SinerpTransform(Transform transformToMove, Vector3 startPosition, Vector3 endPosition, float time) {
      var i = 0f;
      var rate = 1f / time;
      while (i < 1.0f) {
        i += Time.deltaTime * rate;
        transformToMove.SinerpPosition(startPosition, endPosition, i);
        yield return null;
      }
    }

    /// <summary>
    /// Same loop as LerpTransform, using CoserpPosition for the fraction.
    /// </summary>
    public static IEnumerator CoserpTransform(Transform transformToMove, Vector3 startPosition, Vector3 endPosition, float time) {
      var i = 0f;
      var rate = 1f / time;
      while (i < 1.0f) {
        i += Time.deltaTime * rate;
        transformToMove.CoserpPosition(startPosition, endPosition, i);
        yield return null;
      }
    }

    /// <summary>
    /// Same loop as LerpTransform, using BerpPosition for the fraction.
    /// </summary>
    public static IEnumerator BerpTransform(Transform transformToMove, Vector3 startPosition, Vector3 endPosition, float time) {
      var i = 0f;
      var rate = 1f / time;
      while (i < 1.0f) {
        i += Time.deltaTime * rate;
        transformToMove.BerpPosition(startPosition, endPosition, i);
        yield return null;
      }
    }

    public static IEnumerator BerpTransforms(float angle, float distance, float time, params Transform[] transformsToMove) {
      var i = 0f;
      var rate = 1f / time;
      var transformCount = transformsToMove.Length;
      var startPositions = new Vector3[transformCount];
      var endPositions = new Vector3[transformCount];
      // Start and end points are captured once, before the first frame; each end point comes from
      // that transform's TransformAngleDistance, so the path is fixed for the whole move.
      for (var index = 0; index < transformCount; index++) {
        startPositions[index] = transformsToMove[index].localPosition;
        endPositions[index] = transformsToMove[index].TransformAngleDistance(angle, distance);
      }
      while (i < 1.0f) {
        i += Time.deltaTime * rate;
        // All transforms share one fraction, so they start and arrive on the same frames.
        for (var transIndex = 0; transIndex < transformCount; transIndex++)
          transformsToMove[transIndex].BerpPosition(startPositions[transIndex], endPositions[transIndex], i);
        yield return null;
      }
    }

    /// <summary>
    /// Same loop as LerpTransform, using ClerpPosition for the fraction.
    /// </summary>
    public static IEnumerator ClerpTransform(Transform transformToMove, Vector3 startPosition, Vector3 endPosition, float time) {
      var i = 0f;
      var rate = 1f / time;
      while (i < 1.0f) {
        i += Time.deltaTime * rate;
        transformToMove.ClerpPosition(startPosition, endPosition, i);
        yield return null;
      }
    }

    /// <summary>
    /// Same loop as LerpTransform, using SmoothStepPosition for the fraction.
    /// </summary>
    public static IEnumerator SmoothStepTransform(Transform transformToMove, Vector3 startPosition, Vector3 endPosition, float time) {
      var i = 0f;
      var rate = 1f / time;
      while (i < 1.0f) {
        i += Time.deltaTime * rate;
        transformToMove.SmoothStepPosition(startPosition, endPosition, i);
        yield return null;
      }
    }

    /// <summary>
    /// The Rigidbody variants step on Time.deltaTime once per yielded frame, exactly like the
    /// Transform ones.
    /// </summary>
    public static IEnumerator LerpRigidbody(Rigidbody rigidbodyToMove, Vector3 startPosition, Vector3 endPosition, float time) {
      var i = 0f;
      var rate = 1f / time;
      while (i < 1.0f) {
        i += Time.deltaTime * rate;
        rigidbodyToMove.LerpMovePosition(startPosition, endPosition, i);
        yield return null;
      }
    }

    /// <summary>
    /// Same Rigidbody loop, using HermiteMovePosition.
    /// </summary>
    public static IEnumerator HermiteRigidbody(Rigidbody rigidbodyToMove, Vector3 startPosition, Vector3 endPosition, float time) {
      var i = 0f;
      var rate = 1f / time;
      while (i < 1.0f) {
        i += Time.deltaTime * rate;
        rigidbodyToMove.HermiteMovePosition(startPosition, endPosition, i);
        yield return null;
      }
    }

    /// <summary>
    /// Same Rigidbody loop, using SinerpMovePosition.
    /// </summary>
    public static IEnumerator SinerpRigidbody(Rigidbody rigidbodyToMove, Vector3 startPosition, Vector3 endPosition, float time) {
      var i = 0f;
      var rate = 1f / time;
      while (i < 1.0f) {
        i += Time.deltaTime * rate;
        rigidbodyToMove.SinerpMovePosition(startPosition, endPosition, i);
        yield return null;
      }
    }

    /// <summary>
    /// Same Rigidbody loop, using CoserpMovePosition.
    /// </summary>
    public static IEnumerator CoserpRigidbody(Rigidbody rigidbodyToMove, Vector3 startPosition, Vector3 endPosition, float time) {
      var i = 0f;
      var rate = 1f / time;
      while (i < 1.0f) {
        i += Time.deltaTime * rate;
        rigidbodyToMove.CoserpMovePosition(startPosition, endPosition, i);
        yield return null;
      }
    }

    /// <summary>
    /// Same Rigidbody loop, using BerpMovePosition.
    /// </summary>
    public static IEnumerator BerpRigidbody(Rigidbody rigidbodyToMove, Vector3 startPosition, Vector3 endPosition, float time) {
      var i = 0f;
      var rate = 1f / time;
      while (i < 1.0f) {
        i += Time.deltaTime * rate;
        rigidbodyToMove.BerpMovePosition(startPosition, endPosition, i);
        yield return null;
      }
    }

    /// <summary>
    /// Same Rigidbody loop, using ClerpMovePosition.
    /// </summary>
    public static IEnumerator ClerpRigidbody(Rigidbody rigidbodyToMove, Vector3 startPosition, Vector3 endPosition, float time) {
      var i = 0f;
      var rate = 1f / time;
      while (i < 1.0f) {
        i += Time.deltaTime * rate;
        rigidbodyToMove.ClerpMovePosition(startPosition, endPosition, i);
        yield return null;
      }
    }

    /// <summary>
    /// Same Rigidbody loop, using SmoothStepMovePosition.
    /// </summary>
    public static IEnumerator SmoothStepRigidbody(Rigidbody rigidbodyToMove, Vector3 startPosition, Vector3 endPosition, float time) {
      var i = 0f;
      var rate = 1f / time;
      while (i < 1.0f) {
        i += Time.deltaTime * rate;
        rigidbodyToMove.SmoothStepMovePosition(startPosition, endPosition, i);
        yield return null;
      }
    }
  }
}

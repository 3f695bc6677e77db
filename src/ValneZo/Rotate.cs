/*
 * Coroutines that turn a Transform or Rigidbody from a start rotation to an end rotation over a
 * given time, with Quaternion and Vector3 overloads. Each one advances a parameter i by
 * Time.deltaTime divided by time every frame. It passes i to an extension method on the target,
 * then yields until the next frame.
 */
using UnityEngine;
using System.Collections;

namespace ValneZo
{
    public static class Rotate
    {
        /// <summary>
        /// Must run as a coroutine, for example through StartCoroutine. The first step happens on
        /// the first frame, so i is never 0 when passed. With time 0.5 and frames of 0.2 seconds, i
        /// goes 0.4, 0.8, 1.2, and the loop stops after the step with 1.2.
        /// </summary>
        public static IEnumerator LerpTransform(Transform transformToRotate, Quaternion startRotation, Quaternion endRotation, float time)
        {
            float i = 0.0f;
            float rate = 1.0f / time;
            while (i < 1.0)
            {
                i += Time.deltaTime * rate;
                transformToRotate.LerpRotation(startRotation, endRotation, i);
                yield return null;
            }
        }

        public static IEnumerator HermiteTransform(Transform transformToRotate, 
													      Quaternion startRotation, 
													      Quaternion endRotation, 
													      float time)
        {
            float i = 0.0f;
            float rate = 1.0f / time;
            while (i < 1.0)
            {
                i += Time.deltaTime * rate;
                transformToRotate.HermiteRotation(startRotation, endRotation, i);
                yield return null;
            }
        }
		
		/// <summary>
		/// Same frame loop as the Quaternion version, taking the rotations as Vector3 values.
		/// </summary>
		public static IEnumerator LerpTransform(Transform transformToRotate, Vector3 startRotation, Vector3 endRotation, float time)
		{
			float i = 0.0f;
			float rate = 1.0f / time;
			while (i < 1.0)
			{
				i += Time.deltaTime * rate;
				transformToRotate.LerpRotation(startRotation, endRotation, i);
				yield return null;
			}
		}
		
		public static IEnumerator HermiteTransform(Transform transformToRotate, 
													      Vector3 startRotation, 
													      Vector3 endRotation, 
													      float time)
		{
			float i = 0.0f;
			float rate = 1.0f / time;
			while (i < 1.0)
			{
				i += Time.deltaTime * rate;
				transformToRotate.HermiteRotation(startRotation, endRotation, i);
				yield return null;
			}
		}
		
		/// <summary>
		/// Calls LerpMoveRotation on the Rigidbody each frame instead of changing a Transform; the
		/// frame stepping matches the other methods.
		/// </summary>
		public static IEnumerator LerpRigidbody(Rigidbody rigidbodyToRotate, 
													  Vector3 startRotation, 
													  Vector3 endRotation, 
													  float time)
		{
			float i = 0.0f;
			float rate = 1.0f / time;
			while (i < 1.0)
			{
				i += Time.deltaTime * rate;
				rigidbodyToRotate.LerpMoveRotation(startRotation, endRotation, i);
				yield return null;
			}
		}

        public static IEnumerator LerpRigidbody(Rigidbody rigidbodyToRotate,
                                                      Quaternion startRotation,
                                                      Quaternion endRotation,
                                                      float time)
        {
            float i = 0.0f;
            float rate = 1.0f / time;
            while (i < 1.0)
            {
                i += Time.deltaTime * rate;
                rigidbodyToRotate.LerpMoveRotation(startRotation, endRotation, i);
                yield return null;
            }
        }
    }
}

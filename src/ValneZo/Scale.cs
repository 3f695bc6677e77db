/*
 * Coroutines that step a Transform's scale from a start to an end value over time, passing a
 * growing parameter i to LerpScale or BerpLocalScale once per frame. Despite the parameter names,
 * the vectors are scales.
 */
using UnityEngine;
using System.Collections;

namespace ValneZo
{
    public static class Scale
    {
        public static IEnumerator LerpTransform(Transform transformToMove, Vector3 startPosition, Vector3 endPosition, float time)
        {
            float i = 0.0f;
            float rate = 1.0f / time;
            while (i < 1.0f)
            {
                i += Time.deltaTime * rate;
                transformToMove.LerpScale(startPosition, endPosition, i);
                yield return null;
            }
        }
		public static IEnumerator BerpTransform(Transform transformToMove, Vector3 startPosition, Vector3 endPosition, float time)
		{
			float i = 0.0f;
			float rate = 1.0f / time;
			while (i < 1.0f)
			{
				i += Time.deltaTime * rate;
				transformToMove.BerpLocalScale(startPosition, endPosition, i);
				yield return null;
			}
		}
    }
}

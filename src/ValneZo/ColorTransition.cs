/*
 * Coroutines that fade a colour, one target each: ambient light, fog, a material, a light, or mesh
 * vertex colours. Each coroutine adds Time.deltaTime / time to a progress value i every frame. It
 * applies Math.ColorLerp(from, to, i) and yields until i reaches 1. For example, with time 2 at 60
 * fps, i grows by about 0.0083 per frame, so the fade takes about 120 frames. On the last step i
 * can exceed 1.0.
 */
using UnityEngine;
using System.Collections;

namespace ValneZo
{
	/// <summary>
	/// A class for use color transition fading.
	/// </summary>
	public static class ColorTransition
	{
		public static IEnumerator LerpAmbientLight(Color from, Color to, float time)
		{
			float i = 0.0f;
			float rate = 1.0f / time;
			while (i < 1.0f) {
				i += Time.deltaTime * rate;
				RenderSettings.ambientLight = Math.ColorLerp (from, to, i);
				yield return null;
			}
		}

		public static IEnumerator LerpFogColor(Color from, Color to, float time)
		{
			float i = 0.0f;
			float rate = 1.0f / time;
			while (i < 1.0f) {
				i += Time.deltaTime * rate;
				RenderSettings.fogColor = Math.ColorLerp (from, to, i);
				yield return null;
			}
		}

		public static IEnumerator LerpMaterialColor(Material material, Color from, Color to, float time)
		{
			float i = 0.0f;
			float rate = 1.0f / time;
			while (i < 1.0f) {
				i += Time.deltaTime * rate;
				material.color = Math.ColorLerp (from, to, i);
				yield return null;
			}
		}

		public static IEnumerator LerpLightColor(Light light, Color from, Color to, float time)
		{
			float i = 0.0f;
			float rate = 1.0f / time;
			while (i < 1.0f) {
				i += Time.deltaTime * rate;
				light.LerpColor (from, to, i);
				yield return null;
			}
		}

		public static IEnumerator LerpMeshColors(Mesh mesh, Color[] fromColors, Color[] toColors, float time)
		{
			float i = 0.0f;
			float rate = 1.0f / time;
			while (i < 1.0f) {
				i += Time.deltaTime * rate;
				// Mesh.colors returns a copy, so the array is edited and assigned back. fromColors
				// and toColors must each be at least as long as the mesh's colour array.
				Color[] colors = mesh.colors;
				for (int colorCount = 0; colorCount < colors.Length; colorCount++) {
					colors [colorCount] = Math.ColorLerp (fromColors [colorCount], toColors[colorCount], i);
				}
				mesh.colors = colors;
				yield return null;
			}
		}
	}
}

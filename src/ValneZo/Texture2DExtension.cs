/*
 * Builds a one-line debug description of a texture and gives its pixel size as a Vector2.
 */
using UnityEngine;

namespace ValneZo {
    public static class Texture2DExtension {
        private const string DebugText = "Texture2D(name: {0}, size: {1}x{2}, format: {3})";

        /// <summary>
        /// A 64 by 32 RGBA32 texture named icon gives "Texture2D(name: icon, size: 64x32, format:
        /// RGBA32)".
        /// </summary>
        public static string DebugLog(this Texture2D texture) {
            return string.Format(DebugText, texture.name, texture.width, texture.height, texture.format);
        }

        /// <summary>
        /// Width and height in pixels.
        /// </summary>
        public static Vector2 GetSize(this Texture2D texture) {
            return new Vector2(texture.width, texture.height);
        }
    }
}

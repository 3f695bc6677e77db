/*
 * Builds four-corner UV arrays for quads. They either stretch the whole texture or crop it so
 * content scaled to fill maxSize keeps its aspect, anchored at a corner or the center. Each
 * clipped variant gets per-axis offsets from CalculateDifference and shifts only the sides away
 * from its anchor. Corners follow the order of CreateStretchedUV: (0,0), (0,1), (1,1), (1,0).
 */
using UnityEngine;

namespace ValneZo {
    public static class UVUtility {
        /// <summary>
        /// Anchors the top-left: with difference (-0.2, -0.2), u spans 0 to 0.8 and v spans 0.2 to
        /// 1.
        /// </summary>
        public static Vector2[] CreateTopLeftClippedUV(Vector2 sizeToClip, Vector2 maxSize) {
            var difference = CalculateDifference(sizeToClip, maxSize);

            return new Vector2[] {
                new Vector2(0, -difference.y),
                new Vector2(0, 1),
                new Vector2(1 + difference.x, 1),
                new Vector2(1 + difference.x, -difference.y)
            };
        }

        public static Vector2[] CreateTopRightClippedUV(Vector2 sizeToClip, Vector2 maxSize) {
            var difference = CalculateDifference(sizeToClip, maxSize);

            return new Vector2[] {
                new Vector2(-difference.x, -difference.y),
                new Vector2(-difference.x, 1),
                new Vector2(1, 1),
                new Vector2(1, -difference.y)
            };
        }

        public static Vector2[] CreateBottomLeftClippedUV(Vector2 sizeToClip, Vector2 maxSize) {
            var difference = CalculateDifference(sizeToClip, maxSize);

            return new Vector2[] {
                new Vector2(0, 0),
                new Vector2(0, 1 + difference.y),
                new Vector2(1 + difference.x, 1 + difference.y),
                new Vector2(1 + difference.x, 0)
            };
        }

        public static Vector2[] CreateBottomRightClippedUV(Vector2 sizeToClip, Vector2 maxSize) {
            var difference = CalculateDifference(sizeToClip, maxSize);

            return new Vector2[] {
                new Vector2(-difference.x, 0),
                new Vector2(-difference.x, 1 + difference.y),
                new Vector2(1, 1 + difference.y),
                new Vector2(1, 0)
            };
        }

        public static Vector2[] CreateCenterClippedUV(Vector2 sizeToClip, Vector2 maxSize) {
            // Halving splits the offset between opposite sides: a difference.x of -0.2 becomes
            // -0.1, giving u from 0.1 to 0.9.
            var difference = CalculateDifference(sizeToClip, maxSize) / 2;

            return new Vector2[] {
                new Vector2(-difference.x, -difference.y),
                new Vector2(-difference.x, 1 + difference.y),
                new Vector2(1 + difference.x, 1 + difference.y),
                new Vector2(1 + difference.x, -difference.y)
            };
        }

        /// <summary>
        /// Scales sizeToClip uniformly to fill maxSize, then subtracts 1 from the per-axis
        /// percentage. An axis whose percentage is 1 gets 0 and keeps the full 0..1 range.
        /// </summary>
        private static Vector2 CalculateDifference(Vector2 sizeToClip, Vector2 maxSize) {
            sizeToClip = sizeToClip.ScaleUniformlyToFill(maxSize);

            var difference = maxSize.GetSizeDifferenceAsPercentage(sizeToClip);
            return new Vector2(difference.x - 1, difference.y - 1);
        }

        public static Vector2[] CreateStretchedUV() {
            return new Vector2[] {
                new Vector2(0, 0),
                new Vector2(0, 1),
                new Vector2(1, 1),
                new Vector2(1, 0)
            };
        }

        /// <summary>
        /// Divides each UV by size in place and returns the same array: (50, 25) with size (100,
        /// 50) becomes (0.5, 0.5). A zero size component gives an infinite result on that axis.
        /// </summary>
        public static Vector2[] NormalizeUVs(Vector2[] uvs, Vector2 size) {
            for (int i = 0; i < uvs.Length; i++) {
                var uv = uvs[i];
                uv.Scale(new Vector2(1 / size.x, 1 / size.y));
                uvs[i] = uv;
            }

            return uvs;
        }
    }
}

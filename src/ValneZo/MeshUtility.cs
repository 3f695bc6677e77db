using UnityEngine;

namespace ValneZo {
    /// <summary>
    /// Builds meshes. The quads are centred on the origin in the XY plane, with vertices in the
    /// UVUtility order bottom-left, top-left, top-right, bottom-right.
    /// </summary>
    public static class MeshUtility {
        private static readonly int[] QuadTriangles = { 0, 1, 2, 0, 2, 3 };

        public static Mesh CreateMesh(string name) {
            var mesh = new Mesh();
            mesh.name = name;
            return mesh;
        }

        /// <summary>
        /// The texture keeps its aspect ratio and is scaled up or down to fit inside size; the
        /// whole texture is shown.
        /// </summary>
        public static Mesh CreateCenteredScaledMesh(Vector2 size, Vector2 textureSize, string name) {
            var ratio = Mathf.Min(size.x / textureSize.x, size.y / textureSize.y);

            return CreateCenteredQuad(textureSize * ratio, UVUtility.CreateStretchedUV(), name);
        }

        /// <summary>
        /// The quad is exactly size; the texture is scaled to cover it and the overflow is cut
        /// equally from both sides.
        /// </summary>
        public static Mesh CreateCenteredClippedMesh(Vector2 size, Vector2 textureSize, string name) {
            return CreateCenteredQuad(size, UVUtility.CreateCenterClippedUV(textureSize, size), name);
        }

        private static Mesh CreateCenteredQuad(Vector2 size, Vector2[] uv, string name) {
            var half = size / 2;

            var mesh = CreateMesh(name);
            mesh.vertices = new Vector3[] {
                new Vector3(-half.x, -half.y, 0),
                new Vector3(-half.x, half.y, 0),
                new Vector3(half.x, half.y, 0),
                new Vector3(half.x, -half.y, 0)
            };
            mesh.uv = uv;
            mesh.triangles = (int[])QuadTriangles.Clone();
            mesh.RecalculateBounds();

            return mesh;
        }
    }
}

using UnityEngine;
using System.Collections.Generic;

using ValneZo;

/// <summary>
/// Shared implementation of mesh for editor and non editor.
/// </summary>
[System.Serializable]
public class MeshData {



    /// <summary>
    /// Mesh triangles.
    /// </summary>
    public List<int> triangles = new List<int>();
    

    /// <summary>
    /// Mesh vertices.
    /// </summary>
	public List<Vector3> vertices = new List<Vector3>();


    /// <summary>
    /// Mesh UVs.
    /// </summary>
    public List<Vector2> uvs = new List<Vector2>();

    


    /// <summary>
    /// Creates a copy.
    /// </summary>
    public MeshData CreateCopy() {

        // The lists are new, so changes to the copy do not affect this instance.
        return new MeshData() {

            triangles = new List<int>(triangles), 
            vertices = new List<Vector3>(vertices), 
            uvs = new List<Vector2>(uvs)

        };
    }

    


    /// <summary>
    /// Adds mesh to this one.
    /// </summary>
    /// <returns>The index of the first vertex added.</returns>
    public int Append(MeshData __meshData) {

        // Appended triangle indices are offset by the current vertex count so they point at the
        // new vertices.
        int startIndex = vertices.Count;

        // The uvs are appended unchecked; both meshes need one uv per vertex for them to stay
        // aligned.
        vertices.AddRange(__meshData.vertices);
        uvs.AddRange(__meshData.uvs);

        for (int i = 0; i < __meshData.triangles.Count; i++) {
            triangles.Add(__meshData.triangles[i] + startIndex);
        }

        return startIndex;

    }



    /// <summary>
    /// Normalizes the vertices by the specified size.
    /// </summary>
    public void NormalizeVertices(int __width, int __height) {

        for (int i = 0; i < vertices.Count; i++) {

            Vector3 scaled = vertices[i];
            // Only x and y are divided; z is kept. A zero width or height produces infinities.
            scaled.Scale(new Vector3(1.0f / __width, 1.0f / __height, 1));

            vertices[i] = scaled;

        }
    }




    /// <summary>
    /// Scales the vertices without adding matrix transform.
    /// </summary>
    public void ScaleVertices(float __scale) {

        for (int i = 0; i < vertices.Count; i++) {

            Vector3 scaled = vertices[i];
            // z is left unscaled because this is flat 2D geometry.
            scaled.Scale(new Vector3(__scale, __scale, 1));

            vertices[i] = scaled;

        }

    }


    /// <summary>
    /// Normalizes the UVs from pixel coordinates (X:0-width, Y:0-height) to the standard 0-1 texture space.
    /// </summary>
    public void NormalizeUVs(int __width, int __height) {

        for (int i = 0; i < uvs.Count; i++) {

            Vector2 scaled = uvs[i];
            scaled.Scale(new Vector2(1.0f / __width, 1.0f / __height));

            uvs[i] = scaled;
        }
    }



    /// <summary>
    /// Lerps the UV space between min and max values.
    /// </summary>
    public void LerpUVs(Rect __area) {

        for (int i = 0; i < uvs.Count; i++) {

            Vector2 uv = uvs[i];
            // The uvs are expected in 0-1 already; Mathf.Lerp clamps, so values outside are pinned
            // to the rect edges.
            uv.x = Mathf.Lerp(__area.xMin, __area.xMax, uv.x);
            uv.y = Mathf.Lerp(__area.yMin, __area.yMax, uv.y);

            uvs[i] = uv;

        }

    }



    /// <summary>
    /// Builds a runtime mesh object from the specified data.
    /// </summary>
	public GameObject BuildMeshObject(string __name, float __scale) {

		// An empty mesh returns null and creates no GameObject, so callers must handle null.
		if(triangles.Count == 0) {
			return null;
		}


        GameObject meshObject = new GameObject(__name);



        // To be safe, we duplicate the arrays.
        Mesh mesh = MeshUtility.CreateMesh("MeshData " + __name);
		Vector3[] verts = new Vector3[vertices.Count];
        Color[] colors = new Color[vertices.Count];

        for (int i = 0; i < verts.Length; i++) {
            // All normals face Vector3.back, toward a camera looking down +z.
            verts[i] = Vector3.back;
            colors[i] = Color.white;
        }


		mesh.vertices = vertices.ToArray();
        mesh.uv = uvs.ToArray();
		mesh.normals = verts;
        mesh.colors = colors;	
		mesh.triangles = triangles.ToArray();

        meshObject.AddComponent<MeshRenderer>();
        MeshFilter mf = meshObject.AddComponent<MeshFilter>();
        mf.sharedMesh = mesh;

        // The scale is applied to the transform here, not to the vertex data.
        meshObject.transform.localScale = Vector3.one * __scale;


		return meshObject;

    }



    /// <summary>
    /// Creates mesh from data.
    /// </summary>
    public Mesh CreateMesh() {

        Mesh result = MeshUtility.CreateMesh("MeshData " + triangles.Count + " triangles");
        result.vertices = vertices.ToArray();
        result.uv = uvs.ToArray();
        result.triangles = triangles.ToArray();
        result.colors = CreateColors(vertices.Count);

        return result;

    }


    /// <summary>
    /// Copies the data to mesh.
    /// </summary>
    public void CopyToMesh(Mesh __target) {

        // Clearing first prevents the assigned triangles from being checked against the old vertex
        // count.
        __target.Clear();
        __target.vertices = vertices.ToArray();
        __target.uv = uvs.ToArray();
        __target.triangles = triangles.ToArray();
        __target.colors = CreateColors(vertices.Count);

    }


    /// <summary>
    /// Creates colors white color array with the specified count.
    /// </summary>
    static Color[] CreateColors(int count) {

        Color[] result = new Color[count];

        for (int i = 0; i < result.Length; i++) {
            result[i] = Color.white;
        }

        return result;

    }


}

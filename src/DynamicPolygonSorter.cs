/*
 * Re-sorts the triangles of a skinned mesh every frame by their average world-space coordinate on
 * one axis, so their draw order follows depth. Start copies the renderer's mesh, caches its
 * vertices, bind poses, bone weights, bones and indices, builds the Triangle list and gives the
 * copy back to the renderer. Each LateUpdate runs UpdateDeformedVertices to estimate world vertex
 * positions, then SortMesh to compute depths, sort the list and rewrite the copy's index buffer.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicPolygonSorter : MonoBehaviour 
{
  public enum Axis
  {
    X,
    Y,
    Z
  }
  
  
  public Axis worldSpaceSortAxis    = Axis.Z;
  
  /// <summary>
  /// When false, the sorted order is reversed, so the triangle with the highest average coordinate
  /// comes first in the index buffer.
  /// </summary>
  public bool ascending             = false;

  private Mesh _mesh                = null;
  private Vector3[] _vertices       = null; 
  private Vector3[] _deformedVertices = null;
  private Matrix4x4[] _bindPoses    = null;
  private BoneWeight[] _boneWeights = null;
  private Transform[] _bones        = null;
  private int[] _indices            = null;
  
  /// <summary>
  /// Holds one entry per triangle, with its three vertex indices and last depth; the entries are
  /// reordered in place on each sort.
  /// </summary>
  private List<Triangle> _triangles = new List<Triangle>();

  #region SETUP
  
  [System.Serializable]
  class Triangle
  {
    public int v0;
    public int v1;
    public int v2;
    public float depth;
    
    /// <summary>
    /// Maps corners 0 to 2 onto v0 to v2 so loops can address them by number. Any other index logs
    /// an error, and get returns -1.
    /// </summary>
    public int this[int vertex]
    {
      get {
        switch(vertex)
        {
          case 0: return v0;
          case 1: return v1;
          case 2: return v2;
        }
        Debug.LogError("Get vertex: Invalid vertex index: " + vertex);
        return -1;
      }
      set {
        switch(vertex)
        {
            case 0: v0 = value; break;
            case 1: v1 = value; break;
            case 2: v2 = value; break;
            default: Debug.LogError("Set vertex: Invalid vertex index: " + vertex); break;
        }
      }
    }
  }
  
  protected void Start()
  {
    MeshFilter mf = GetComponent<MeshFilter>();
    
    // A MeshFilter marks the object as unskinned, so the component removes itself and leaves every
    // cache null.
    if (mf != null)
    {
      Debug.LogError("This mesh is not skinned, use PolygonSorter instead!", gameObject);
      Destroy(this);
      return;
    }
    
    SkinnedMeshRenderer smr = GetComponent<SkinnedMeshRenderer>();
    
    if (smr != null)
    {
        // Works on a copy, so rewriting the triangle order does not change the source mesh.
        _mesh = CreateMeshCopy(smr.sharedMesh);
        _vertices = _mesh.vertices;
        _bindPoses = _mesh.bindposes;
        _boneWeights = _mesh.boneWeights;
        _bones = smr.bones;
        _indices = _mesh.triangles;
        
        // Starts as the undeformed vertices; UpdateDeformedVertices overwrites every entry before
        // each sort.
        _deformedVertices = new Vector3[_vertices.Length];
        for (int i = 0; i < _deformedVertices.Length; i++)
            _deformedVertices[i] = _vertices[i];
        
        _triangles = new List<Triangle>();
        // The index array is a flat list of triples. For example, indices {0,1,2,2,1,3} become two
        // triangles.
        for (int i = 0; i < _indices.Length; i+= 3)
        {
            Triangle t = new Triangle();
            t[0] = _indices[i + 0];
            t[1] = _indices[i + 1];
            t[2] = _indices[i + 2];
            _triangles.Add(t);
        }
        
        // From here on the renderer draws the copy whose index order SortMesh rewrites.
        smr.sharedMesh = _mesh;
        
        SortPolygons();
    }
  }
  
  private static Mesh CreateMeshCopy(Mesh source)
  {
    Mesh mesh = new Mesh(); 
            
    mesh.vertices = source.vertices;
    mesh.normals = source.normals;
    mesh.tangents = source.tangents;
    mesh.uv = source.uv;
    mesh.uv2 = source.uv2;
    mesh.colors = source.colors;
    mesh.boneWeights = source.boneWeights;
    mesh.bindposes = source.bindposes;
    mesh.triangles = source.triangles;
    return mesh;
  }
  
  #endregion
  

  private void LateUpdate()
  {
    SortPolygons();
  }

  public void SortPolygons()
  {
    UpdateDeformedVertices();
    SortMesh();
  }
  
  #region SORTING
  
  private void SortMesh()
  {
    //calculate depths
    for (int i = 0; i < _triangles.Count; i++)
    {
      Triangle t = _triangles[i];
      t.depth = 0;
      for (int j = 0; j < 3; j++)
      {
        switch(worldSpaceSortAxis)
        {
          case Axis.X: t.depth += _deformedVertices[t[j]].x; break;
          case Axis.Y: t.depth += _deformedVertices[t[j]].y; break;
          case Axis.Z: t.depth += _deformedVertices[t[j]].z; break;
        }
      }
      // Averages the three corner coordinates; for example, z values 1, 2 and 6 give a depth of 3.
      t.depth /= 3;
    }

    // List.Sort is not stable, so triangles with equal depth may swap places between frames.
    _triangles.Sort(delegate(Triangle a, Triangle b)
    {
      return a.depth.CompareTo(b.depth); 
    });
    
    if (!ascending) 
      _triangles.Reverse();

    //apply to indices buffer
    for (int i = 0; i < _triangles.Count; i++)
    {
      for (int v = 0; v < 3; v++)
      {
        // Triangle i fills slots 3i to 3i+2; for example, triangle 2 writes slots 6, 7 and 8.
        _indices[i * 3 + v] = _triangles[i][v];
      }
    }
    
    //update mesh
    _mesh.triangles = _indices;
  }
  
  /// <summary>
  /// Each vertex follows only the bone in boneIndex0, with full weight. The bind pose maps the
  /// vertex into that bone's space, and TransformPoint then takes it to world space. Other bone
  /// weights are ignored.
  /// </summary>
  private void UpdateDeformedVertices()
  {
    for (int i = 0; i < _vertices.Length; i++)
    {
      int boneIndex = _boneWeights[i].boneIndex0;
      Transform t = _bones[boneIndex];
      Vector3 deformedVertex = _bindPoses[boneIndex].MultiplyPoint3x4(_vertices[i]);
      _deformedVertices[i] = t.TransformPoint(deformedVertex);
    }
  }
  #endregion

  private void OnDrawGizmos()
  {
    if (_mesh == null)
      return;

    Gizmos.color = new Color(1f, 1f, 1f, 0.1f);

    // Recomputes the positions so the faint white edges drawn for each triangle follow the current
    // pose in the editor.
    UpdateDeformedVertices();

    for (int i = 0; i < _indices.Length; i+= 3)
    {
        Gizmos.DrawLine(_deformedVertices[_indices[i + 0]], _deformedVertices[_indices[i + 1]]);
        Gizmos.DrawLine(_deformedVertices[_indices[i + 0]], _deformedVertices[_indices[i + 2]]);
        Gizmos.DrawLine(_deformedVertices[_indices[i + 1]], _deformedVertices[_indices[i + 2]]);
    }

  }
}

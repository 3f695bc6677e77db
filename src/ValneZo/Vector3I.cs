namespace ValneZo {
  using System;
  using UnityEngine;

  /// <summary>
  /// Integer 3D vector. Conversions to and from MinMax2I live in MinMax2I.
  /// </summary>
  [Serializable]
  public struct Vector3I {
    public int x;
    public int y;
    public int z;

    public Vector3I(int x, int y, int z) {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    /// <summary>
    /// Integer square root truncates, as in MinMax2I.
    /// </summary>
    public int magnitude {
      get { return (int)Mathf.Sqrt(x * x + y * y + z * z); }
    }

    public static Vector3I operator +(Vector3I a, Vector3I b) {
      return new Vector3I(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static Vector3I operator -(Vector3I a, Vector3I b) {
      return new Vector3I(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    /// <summary>
    /// Rotates as a float vector, then rounds each component to the nearest integer.
    /// </summary>
    public static Vector3I operator *(Quaternion rotation, Vector3I point) {
      Vector3 rotated = rotation * new Vector3(point.x, point.y, point.z);
      return new Vector3I(Mathf.RoundToInt(rotated.x), Mathf.RoundToInt(rotated.y), Mathf.RoundToInt(rotated.z));
    }
  }
}

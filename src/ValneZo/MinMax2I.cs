/*
 * Holds an integer pair named min and max that behaves like a 2D integer vector. It converts
 * implicitly to and from Vector2I, Vector3I, Vector2 and Vector3, and supports scaling, integer
 * division, equality and normalizing. Conversions from float vectors truncate with an int cast,
 * and conversions to 3D vectors put 0 in z.
 */
namespace ValneZo {
  using System;
  using UnityEngine;

  [Serializable]
  public struct MinMax2I {
    public int min;
    public int max;

    /// <summary>
    /// Both arguments default to 0, so MinMax2I(5) gives (5,0).
    /// </summary>
    public MinMax2I(int min = 0, int max = 0) {
      this.min = min;
      this.max = max;
    }

    /// <summary>
    /// The casts truncate toward zero, so (1.9, -1.9) becomes (1, -1).
    /// </summary>
    public MinMax2I(Vector2 vector) : this((int)vector.x, (int)vector.y) {}

    public MinMax2I(Vector2I vector) : this(vector.x, vector.y) {}

    public MinMax2I(Vector3 vector) : this((int)vector.x, (int)vector.y) {}

    public MinMax2I(Vector3I vector) : this(vector.x, vector.y) {}

    public static MinMax2I zero {
      get { return new MinMax2I(0, 0); }
    }

    public static MinMax2I one {
      get { return new MinMax2I(1, 1); }
    }

    public MinMax2I normalized {
      get {
        MinMax2I vector = new MinMax2I(this.min, this.max);
        vector.Normalize();
        return vector;
      }
    }

    public int magnitude {
      // The length is truncated to int: (3,4) gives 5 and (1,1) gives 1.
      get { return (int)Mathf.Sqrt(min * min + max * max); }
    }

    public float sqrMagnitude {
      // Computed in int arithmetic, then widened to float.
      get { return min * min + max * max; }
    }

    public void Scale(Vector2I scale) {
      min *= scale.x;
      max *= scale.y;
    }

    /// <summary>
    /// Uses integer division by the truncated magnitude, so (5,0) becomes (1,0), (3,4) becomes
    /// (0,0) and (1,1) stays (1,1); a zero pair becomes zero.
    /// </summary>
    public void Normalize() {
      if (magnitude != 0)
        this /= magnitude;
      else
        this = Vector2I.zero;
    }

    public override string ToString() {
      return min + "," + max;
    }

    public override bool Equals(object obj) {
      // Unboxes obj, so obj must hold a MinMax2I; both fields are then compared.
      return this == (MinMax2I)obj;
    }

    public override int GetHashCode() {
      // Swapped pairs share a hash: (1,2) and (2,1) both give 3.
      return (min ^ max);
    }

    public static implicit operator MinMax2I(Vector2I v) {
      return new MinMax2I(v.x, v.y);
    }

    public static implicit operator Vector2I(MinMax2I v) {
      return new Vector2I(v.min, v.max);
    }

    public static implicit operator MinMax2I(Vector2 v) {
      return new MinMax2I((int)v.x, (int)v.y);
    }

    public static implicit operator Vector2(MinMax2I v) {
      return new Vector2I(v.min, v.max);
    }

    public static implicit operator MinMax2I(Vector3I v) {
      return new MinMax2I(v.x, v.y);
    }

    public static implicit operator Vector3I(MinMax2I v) {
      return new Vector3I(v.min, v.max, 0);
    }

    public static implicit operator MinMax2I(Vector3 v) {
      return new MinMax2I((int)v.x, (int)v.y);
    }

    public static implicit operator Vector3(MinMax2I v) {
      // The two-argument Vector3 constructor leaves z at 0.
      return new Vector3(v.min, v.max);
    }

    public static bool operator ==(MinMax2I lhs, MinMax2I rhs) {
      return (lhs.min == rhs.min) && (lhs.max == rhs.max);
    }

    public static bool operator !=(MinMax2I lhs, MinMax2I rhs) {
      return (lhs.min != rhs.min) || lhs.max != rhs.max;
    }

    public static MinMax2I operator *(MinMax2I a, int d) {
      return new MinMax2I(a.min * d, a.max * d);
    }

    public static MinMax2I operator *(int d, MinMax2I a) {
      return new MinMax2I(a.min * d, a.max * d);
    }

    public static MinMax2I operator /(MinMax2I a, int d) {
      return new MinMax2I(a.min / d, a.max / d);
    }
  }
}

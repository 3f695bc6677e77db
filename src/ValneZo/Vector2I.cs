namespace ValneZo {
  using System;
  using UnityEngine;

  /// <summary>
  /// Integer 2D vector; widens implicitly to Vector2. Conversions to and from MinMax2I live in
  /// MinMax2I.
  /// </summary>
  [Serializable]
  public struct Vector2I {
    public int x;
    public int y;

    public Vector2I(int x, int y) {
      this.x = x;
      this.y = y;
    }

    public static Vector2I zero {
      get { return new Vector2I(0, 0); }
    }

    /// <summary>
    /// Integer square root truncates, as in MinMax2I: (3, 4) gives 5, (1, 1) gives 1.
    /// </summary>
    public int magnitude {
      get { return (int)Mathf.Sqrt(x * x + y * y); }
    }

    public static implicit operator Vector2(Vector2I v) {
      return new Vector2(v.x, v.y);
    }
  }
}

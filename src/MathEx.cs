using UnityEngine;

using ValneZo;


/// <summary>
/// Static geometry helpers for 2D work; all inputs are value types, so no method mutates its
/// arguments.
/// </summary>
public class MathEx {


    /// <summary>
    /// Returns very small value used for epsilon comparisons.
    /// </summary>
    public static float Epsilon {
        get { return 0.00001f; }
    }


    /// <summary>
    /// Returns the normal for the specified line.
    /// </summary>
    public static Vector2 LineNormal(Vector2 __p0, Vector2 __p1) {

        // The normal is rotated 90 degrees counter-clockwise from p0 to p1, e.g. (0,0)->(1,0)
        // gives (0,1).
        Vector2 diff = __p1 - __p0;
        return LineNormal(diff);
         
    }


    /// <summary>
    /// Calculates the normal.
    /// </summary>
    public static Vector2 LineNormal(Vector2 __line) {

        Vector2 result;
        result.x = -__line.y;
        result.y = __line.x;

        // A zero-length line stays zero, because normalizing a zero vector returns zero rather
        // than NaN.
        return result.normalized;

    }


    /// <summary>
    /// Gets intersection of two line segments.
    /// </summary>
    public static bool LineIntersection(Vector2 __p1_start, Vector2 __p1_end, Vector2 __p2_start, Vector2 __p2_end) {

        Vector2 temp = Vector2.zero;
        return LineIntersection(__p1_start, __p1_end, __p2_start, __p2_end, ref temp);

    }


    /// <summary>
    /// Gets intersection of two line segments.
    /// </summary>
    public static bool LineIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, ref Vector2 intersection) {


        float minX;
        float maxX;

        // Get the segments' parameters.
        float dx12 = p2.x - p1.x;
        // dx34 and dy34 run from p4 to p3, opposite to dx12, which flips the determinant terms
        // below.
        float dx34 = p3.x - p4.x;

        if (dx12 < 0) {
            minX = p2.x;
            maxX = p1.x;
        }
        else {
            minX = p1.x;
            maxX = p2.x;
        }

        // The bounding-box rejection on x and y is cheap and returns early before any products are
        // computed.
        if (dx34 > 0) {
            if (maxX < p4.x || p3.x < minX) {
                return false;
            }
        }
        else {
            if (maxX < p3.x || p4.x < minX) {
                return false;
            }
        }

        float minY;
        float maxY;

        float dy12 = p2.y - p1.y;
        float dy34 = p3.y - p4.y;

        if (dy12 < 0) {
            minY = p2.y;
            maxY = p1.y;
        }
        else {
            maxY = p2.y;
            minY = p1.y;
        }

        if (dy34 > 0) {
            if (maxY < p4.y || p3.y < minY) {
                return false;
            }
        }
        else {
            if (maxY < p3.y || p4.y < minY) {
                return false;
            }
        }

        // Convert line segments to the form:  a1x + b1y = c1 and a2x + b2y = c2
        // Intentionally reversing the b's, since we'll solve using determinants.

        float dx13 = p1.x - p3.x;
        float dy13 = p1.y - p3.y;

        // c1 over det is the parameter along the first segment; it must lie in [0, det] (or [det,
        // 0] when det is negative) for a hit.
        float c1 = dy34 * dx13 - dx34 * dy13;
        float det = dy12 * dx34 - dx12 * dy34;

        if (det > 0) {
            if (c1 < 0 || c1 > det) {
                return false;
            }
        }
        else {
            if (c1 > 0 || c1 < det) {
                return false;
            }
        }

        // c2 over det is the parameter along the second segment, checked the same way.
        float c2 = dx12 * dy13 - dy12 * dx13;

        if (det > 0) {
            if (c2 < 0 || c2 > det) {
                return false;
            }
        }
        else {
            if (c2 > 0 || c2 < det) {
                return false;
            }
        }


        // Parallel or collinear segments give det 0; the earlier range checks compare against det
        // directly, so they can pass here and need this rejection before dividing.
        if (det == 0) {
            return false;
        }

        float num = 0;

        // Find intersection point.
        num = c1 * dx12;
        // The point is p1 plus the fraction c1/det of the first segment, e.g. c1/det = 0.5 gives
        // the segment midpoint.
        intersection.x = p1.x + num / det;
        num = c1 * dy12;
        intersection.y = p1.y + num / det;


        return true;

    }


    /// <summary>
    /// Calculates intersection point of two lines. Returns -1 if they do not intersect.
    /// </summary>
    public static float LineSegmentRayIntersection(Vector2 __startPoint, Vector2 __endPoint, Vector2 __rayOrigin, Vector2 __rayDirection) {

        float v1x = __endPoint.x - __startPoint.x;
        float v1y = __endPoint.y - __startPoint.y;

        float v2x = __rayDirection.x;
        float v2y = __rayDirection.y;

        // d is zero when the segment and ray are parallel, and then -1 is returned.
        float d = v1x * v2y - v1y * v2x;

        if (d == 0.0f) {
            return -1;
        }

        float v3x = __rayOrigin.x - __startPoint.x;
        float v3y = __rayOrigin.y - __startPoint.y;

        // t1 is the fraction along the segment, not along the ray; a hit behind the ray origin is
        // not rejected.
        float t1 = (v3x * v2y - v3y * v2x) / d;

        // Only 0 to 1 is a valid fraction, so -1 can never be confused with a hit.
        if (t1 < 0.0f || t1 > 1.0f) {
            return -1;
        }

        return t1;

    }



    /// <summary>
    /// Returns the intersection point between two 2D raycasts. 
    /// </summary>
    public static bool RayIntersection(Vector2 __origin1, Vector2 __direction1, Vector2 __origin2, Vector2 __direction2, 
        ref Vector2 __intersection) {


        float v3x = __origin2.x - __origin1.x;
        float v3y = __origin2.y - __origin1.y;

        float denominator = __direction2.x * __direction1.y - __direction2.y * __direction1.x;
        // A near-zero denominator means the directions are parallel; the limit matches the Epsilon
        // value above.
        if (Mathf.Abs(denominator) <= 0.00001f) {
            return false;
        }

        // s is the distance along direction1 in units of its length and may be negative, so these
        // act as infinite lines.
        float s = (v3y * __direction2.x - v3x * __direction2.y) / denominator;
        __intersection = __origin1 + __direction1 * s;

        return true;

    }



    /// <summary>
    /// Calculates distance of point from line.
    /// </summary>
    public static float InfLinePointDistance(Vector2 __l1, Vector2 __l2, Vector2 __point) {

        return Line2.InfLinePointDistance(new Line2(__l1, __l2), __point);

    }


    /// <summary>
    /// Calculates squared distance of point from line.
    /// </summary>
    public static float InfLinePointSqrDistance(Vector2 __l1, Vector2 __l2, Vector2 __point) {

        return Line2.InfLinePointSqrDistance(new Line2(__l1, __l2), __point);

    }

    
    /// <summary>
    /// Creates vector2 scaled by specified vector2.
    /// </summary>
    public static Vector2 Vec2(float __x, float __y, Vector2 __scale) {

        Vector2 result = new Vector2(__x, __y);
        result.Scale(__scale);

        return result;

    }


    /// <summary>
    /// Scales specified vector with custom scale.
    /// </summary>
    public static Vector2 Vec2Scale(Vector2 __vec, Vector2 __scale) {

        __vec.x *= __scale.x;
        __vec.y *= __scale.y;

        return __vec;

    }



    public static Matrix4x4 CreatePerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far) {
        // This fills a right-handed OpenGL-style off-center projection with a clip depth of -1 to
        // 1; equal left/right, top/bottom or near/far divide by zero.
        float x = (2.0f * near) / (right - left);
        float y = (2.0f * near) / (top - bottom);
        float a = (right + left) / (right - left);
        float b = (top + bottom) / (top - bottom);
        float c = -(far + near) / (far - near);
        float d = -(2.0f * far * near) / (far - near);
        float e = -1.0f;


        Matrix4x4 m = new Matrix4x4();
        m[0, 0] = x; m[0, 1] = 0; m[0, 2] = a; m[0, 3] = 0;
        m[1, 0] = 0; m[1, 1] = y; m[1, 2] = b; m[1, 3] = 0;
        m[2, 0] = 0; m[2, 1] = 0; m[2, 2] = c; m[2, 3] = d;
        m[3, 0] = 0; m[3, 1] = 0; m[3, 2] = e; m[3, 3] = 0;

        return m;
    }



    /// <summary>
    /// Calculates the angle between two vectors that is signed (obeys winding order).
    /// </summary>
    public static float SignedAngle(Vector2 __v0, Vector2 __v1) {

		float angle = Vector2.Angle(__v0, __v1);

		// The Vector2 values are widened to Vector3 with z = 0, so only the z of the cross product
		// is non-zero, and positive means counter-clockwise.
		if(Vector3.Cross(__v0, __v1).z < 0) {

			angle = -angle;
		}

		return angle;

    }



    /// <summary>
    /// Calculates hermite value for vectors.
    /// </summary>
    public static Vector2 Hermite(Vector2 __from, Vector2 __to, Vector2 __entryTangent, Vector2 __exitTangent, float __time) {

        // The cubic Hermite basis gives from at time 0 and to at time 1; the tangents shape the
        // curve in between.
        float t1 = __time * __time * __time;
        float t2 = __time * __time;
        float t3 = __time;

        Vector2 result = new Vector2((2.0f * t1 - 3.0f * t2 + 1.0f) * __from.x + (t1 - 2.0f * t2 + t3) * __entryTangent.x +
            (-2.0f * t1 + 3.0f * t2) * __to.x + (t1 - t2) * __exitTangent.x,

        (2f * t1 - 3.0f * t2 + 1.0f) * __from.y + (t1 - 2.0f * t2 + t3) * __entryTangent.y +
            (-2.0f * t1 + 3.0f * t2) * __to.y + (t1 - t2) * __exitTangent.y);

        return result;

    }


    /// <summary>
    /// Calculates hermite value for vectors.
    /// </summary>
    public static Vector3 Hermite3(Vector3 __from, Vector3 __to, Vector3 __entryTangent, Vector3 __exitTangent, float __time) {

        float t1 = __time * __time * __time;
        float t2 = __time * __time;
        float t3 = __time;


        Vector3 result = new Vector3((2.0f * t1 - 3.0f * t2 + 1.0f) * __from.x + (t1 - 2.0f * t2 + t3) * __entryTangent.x +
            (-2.0f * t1 + 3.0f * t2) * __to.x + (t1 - t2) * __exitTangent.x,

        (2f * t1 - 3.0f * t2 + 1.0f) * __from.y + (t1 - 2.0f * t2 + t3) * __entryTangent.y +
            (-2.0f * t1 + 3.0f * t2) * __to.y + (t1 - t2) * __exitTangent.y, 

        (2f * t1 - 3.0f * t2 + 1.0f) * __from.z + (t1 - 2.0f * t2 + t3) * __entryTangent.z + 
            (-2.0f * t1 + 3.0f * t2) * __to.z + (t1 - t2) * __exitTangent.z);

         
        return result;

    }



    public static float Mod(float x, float y) {

        // A zero divisor returns x unchanged instead of NaN.
        if (y == 0) {
            return x; 
        }

        // The result takes the sign of y, unlike the % operator, e.g. Mod(-30, 360) = 330.
        return x - y * Mathf.Floor(x / y);
    }


    public static float WrapAngle360(float angle) {
        return Mod(angle, 360f);
    }



    /// <summary>
    /// Returns the side of the line the coordinate lies on, as -1 or 1.
    /// </summary>
    public static int GetSideOfLine(Vector2 __lineStart, Vector2 __lineEnd, Vector2 __coord) {

        // A point on the line gives a sign of 1, not 0, because Mathf.Sign(0) returns 1.
        return (Mathf.RoundToInt(Mathf.Sign(Vector3.Cross(__lineEnd - __lineStart, 
            new Vector2(__coord.x, __coord.y) - __lineStart).z)));

    }



    /// <summary>
    /// Snaps the value to the nearest multiple of the snap value, e.g. 22.2 with a snap of 5 return 20.
    /// </summary>
    public static float SnapValue(float val, float snap) {
        // Halfway values round to even, e.g. 7.5 with a snap of 5 gives 10, but 12.5 gives 10 as
        // well; a snap of 0 yields NaN.
        return Mathf.Round(val / snap) * snap;
    }

}

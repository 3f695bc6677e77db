/*
 * Static helpers for a Unity project: layout offsets, object and component lookup, bounds, path
 * smoothing with cubic Bézier curves, mesh vertex merging, grid snapping, render-texture readback,
 * text round-trips, file-name splitting, bit flags and PlayerPrefs string lists. The type is a
 * struct with only static members, so no instance or shared state is ever used. The
 * Vector3ToString, QuaternionToString and ColorToString writers emit invariant-culture,
 * space-separated numbers that the matching StringTo* parsers read back. AppendMesh is the shared
 * worker behind the Transform-array BuildMergedMeshData, and the merge dictionary and lists passed
 * to it must belong to the same merge. Most other methods stand alone and neither call nor depend
 * on each other.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

using UnityEngine;
using ValneZo;

/// <summary>
/// Collection of generic support functions
/// </summary>
public struct Support
{
    /// <summary>
    /// Computes where content of the given size starts relative to its anchor. Left and Bottom add
    /// nothing, Center subtracts half the extent and Right/Top subtract the whole extent. For
    /// example, size (4, 2) with Center/Center and offset (1, 1) gives (-2, -1) + (1, 1) = (-1, 0).
    /// z comes only from offset.
    /// </summary>
    public static Vector3 GetActualOffset(Vector3 size, Vector3 offset, VerticalAlignment verticalAlignment, HorizontalAlignment horizontalAlignment)
    {
        Vector3 calcOffset = Vector3.zero;

        switch(horizontalAlignment)
        {
            case HorizontalAlignment.Left:
                calcOffset.x = 0.0f;
                break;

            case HorizontalAlignment.Center:
                calcOffset.x = -size.x/2.0f;
                break;

            case HorizontalAlignment.Right:
                calcOffset.x = -size.x;
                break;
        }

        // Vertical anchors mirror the horizontal ones: Top moves the origin down by the full
        // height, because y grows upward from the bottom edge.
        switch(verticalAlignment)
        {
            case VerticalAlignment.Top:
                calcOffset.y = -size.y;
                break;

            case VerticalAlignment.Center:
                calcOffset.y = -size.y/2.0f;
                break;

            case VerticalAlignment.Bottom:
                calcOffset.y = 0.0f;
                break;
        }

        // The caller's offset is applied after alignment, so it shifts the aligned position rather
        // than replacing it.
        calcOffset += offset;

        return calcOffset;
    }

    /// <summary>
    /// Loads every asset under the Resources folder path that Unity reports as type T. Entries that
    /// fail the reference cast are dropped, so the list may be shorter than the raw result.
    /// </summary>
    public static List<T> LoadAllResources<T>(string folderName) where T : class
    {
        UnityEngine.Object[] resources = Resources.LoadAll(folderName, typeof(T));
        List<T> returnList = new List<T>();
        foreach (UnityEngine.Object res in resources)
        {
            // T is constrained to class so that the 'as' cast can yield null instead of throwing
            // on a mismatch.
            T loadedResource = res as T;

            if (loadedResource != null)
            returnList.Add(loadedResource);
        }
        return returnList;
    }

    /// <summary>
    /// Tests only the four corners of inside against rect. It returns true as soon as any corner
    /// lies in rect, so a rectangle that only partly overlaps rect still counts.
    /// </summary>
    public static bool IsInsideRect(Rect rect, Rect inside)
    {
        // Check the corners of 'inside'
        Vector2 topLeft = new Vector2(inside.xMin, inside.yMax);
        Vector2 bottomLeft = new Vector2(inside.xMin, inside.yMin);
        Vector2 topRight = new Vector2(inside.xMax, inside.yMax);
        Vector2 bottomRight = new Vector2(inside.xMax, inside.yMin);

        return rect.Contains(topLeft) || rect.Contains(bottomLeft) || rect.Contains(topRight) || rect.Contains(bottomRight);
    }

    /// <summary>
    /// Same corner idea for a transform with a size: the pivot is tried first, then four corners
    /// built from sizable's size and offset. The first point found inside rect ends the search.
    /// </summary>
    public static bool IsInsideRect(Rect rect, Transform item, ISizable sizable)
    {
        /////// Check the corners of 'item' ///////
        // 1) the middle
        if (rect.Contains(item.position))
        return true;

        // 2) top left
        Vector2 topLeft = item.TopLeftPosition(sizable.size, sizable.offset);
        if (rect.Contains(topLeft))
        return true;

        // 3) bottom left
        Vector2 bottomLeft = item.BottomLeftPosition(sizable.offset);
        // The bottom-left helper takes only the offset, since that corner needs no size to place
        // it.
        if (rect.Contains(bottomLeft))
        return true;

        // 4) top right
        Vector2 topRight = item.TopRightPosition(sizable.size, sizable.offset);
        if (rect.Contains(topRight))
        return true;

        // 5) bottom right
        Vector2 bottomRight = item.BottomRightPosition(sizable.size, sizable.offset);
        if(rect.Contains(bottomRight))
        return true;

        // Reached only when the pivot and all four corners lie outside rect.
        return false;
    }

    /// <summary>
    /// Returns concatenated name, includes parents if any
    /// </summary>
    public static string BuildFullName(GameObject go, string separator = "/")
    {
        // A null object yields an empty string rather than throwing, matching the Component
        // overload.
        if (go == null)
        return string.Empty;

        // A Transform is a Component, so the GameObject overload simply forwards to the hierarchy
        // walk below.
        return BuildFullName (go.transform, separator);
    }

    /// <summary>
    /// Builds the hierarchy path from the root down to this component's object. Each step inserts
    /// at the front, so a leaf under Root/Arm gives "Root/Arm/Leaf" with the default separator.
    /// </summary>
    public static string BuildFullName(Component component, string separator = "/")
    {
        if (component == null)
        return string.Empty;

        StringBuilder builder = new StringBuilder ();
        Transform current = component.transform;
        // Stops at the root, whose name is added without a leading separator.
        while (current.parent != null)
        {
            builder.Insert (0, current.name);
            builder.Insert (0, separator);

            current = current.parent;
        }
        builder.Insert (0, current.name);

        return builder.ToString ();
    }

    /// <summary>
    /// Changes the layer only on objects that carry a Renderer. Objects in the hierarchy without
    /// one keep their layer, which differs from SetLayerRecursively. Inactive children are skipped
    /// unless includeInactive is true.
    /// </summary>
    public static void SetLayerInChildren(GameObject go, int __layerid, bool includeInactive = false)
    {
        Renderer[] renderers = go.GetComponentsInChildren<Renderer>(includeInactive);
        for (int i = 0; i < renderers.Length; ++i)
        renderers[i].gameObject.layer = __layerid;
    }


    /// <summary>
    /// World-space bounds that enclose every Renderer under each given root, including the roots
    /// themselves.
    /// </summary>
    public static Bounds CalculateBounds(Transform[] __transforms)
    {
        Bounds bounds = new Bounds();
        // The first renderer seeds the bounds so that the default zero-sized box at the origin is
        // not folded in. With no renderers at all, the default Bounds (centre zero, size zero) is
        // returned.
        bool firstMesh = true;

        // Expand the bounding box from all meshes
        for(int rootIndex = 0; rootIndex < __transforms.Length; rootIndex++)
        {
            Renderer[] renderers = __transforms[rootIndex].GetComponentsInChildren<Renderer>();
            for(int rendererIndex = 0; rendererIndex < renderers.Length; rendererIndex++)
            {
                if (firstMesh)
                {
                    firstMesh = false;
                    bounds = renderers[rendererIndex].bounds;
                }
                else
                {
                    bounds.Encapsulate(renderers[rendererIndex].bounds);
                }
            }
        }

        return bounds;
    }

    /// <summary>
    /// Same accumulation as the Transform overload, only driven by GameObjects.
    /// </summary>
    public static Bounds CalculateBounds(GameObject[] __gos)
    {
        Bounds bounds = new Bounds();
        bool firstMesh = true;

        // Expand the bounding box from all meshes
        for(int rootIndex = 0; rootIndex < __gos.Length; rootIndex++)
        {
            Renderer[] renderers = __gos[rootIndex].GetComponentsInChildren<Renderer>();
            for(int rendererIndex = 0; rendererIndex < renderers.Length; rendererIndex++)
            {
                if (firstMesh)
                {
                    bounds = renderers[rendererIndex].bounds;
                    firstMesh = false;
                }
                else
                {
                    bounds.Encapsulate(renderers[rendererIndex].bounds);
                }
            }
        }

        return bounds;
    }

    /// <summary>
    /// Clamps each axis on its own, so the result always lies in the box from __min to __max when
    /// every __min component is no larger than the matching __max component.
    /// </summary>
    public static Vector3 ClampVector(Vector3 __source, Vector3 __min, Vector3 __max)
    {
        Vector3 __result = Vector3.zero;

        __result.x = Mathf.Clamp(__source.x, __min.x, __max.x);
        __result.y = Mathf.Clamp(__source.y, __min.y, __max.y);
        __result.z = Mathf.Clamp(__source.z, __min.z, __max.z);

        return __result;
    }

    /// <summary>
    /// Horizontal difference vector, not normalized. Its magnitude is the distance on the XZ plane.
    /// </summary>
    public static Vector3 DirectionXZ(Vector3 __from, Vector3 __to)
    {
        Vector3 direction = __to - __from;
        direction.y = 0.0f;

        return direction;
    }

    /// <summary>
    /// Unpacks normals stored with X in alpha and Y in green into a plain RGB normal map. Z is
    /// rebuilt from unit length. For example, a = 0.5 and g = 0.5 give x = 0 and y = 0, so z = 1
    /// and the pixel becomes (0.5, 0.5, 1, 1).
    /// </summary>
    public static void NormalMapToInternal(Color[] pixels)
    {
        for (int index = 0; index < pixels.Length; index++)
        {
            Color color = pixels[index];
            Vector3 normal = Vector3.zero;

            // Maps each stored channel from the 0..1 range back to -1..1.
            normal.x = color.a * 2.0f - 1.0f;
            normal.y = color.g * 2.0f - 1.0f;
            normal.z = Mathf.Sqrt(1.0f - normal.x * normal.x - normal.y * normal.y);

            // Remaps back to 0..1 for storage. Alpha is fixed at 1 because it no longer carries
            // data.
            pixels[index] = new Color(normal.x * 0.5f + 0.5f, normal.y * 0.5f + 0.5f, normal.z * 0.5f + 0.5f, 1);
        }
    }

    /// <summary>
    /// Packs an RGB normal map into the layout read by NormalMapToInternal: green is copied into R,
    /// G and B, and red moves into alpha. After a round trip through both methods, green and alpha
    /// match their starting values.
    /// </summary>
    public static void NormalMapFromInternal(Color[] pixels)
    {
        for (int index = 0; index < pixels.Length; index++)
        {
            Color color = pixels[index];
            Color output = new Color();

            output.r = color.g;
            output.g = color.g;
            output.b = color.g;
            output.a = color.r;

            pixels[index] = output;
        }
    }

    /// <summary>
    /// Creates a new GameObject named after T's full type name and returns the added component. The
    /// object is placed in the active scene by Unity.
    /// </summary>
    public static T CreateObject<T>() where T : Component
    {
        GameObject newGameObject = new GameObject(typeof(T).ToString());
        return newGameObject.AddComponent<T>();
    }

    /// <summary>
    /// Same as above, but with the name chosen by the caller.
    /// </summary>
    public static T CreateObject<T>(string __name) where T : Component
    {
        GameObject newGameObject = new GameObject(__name);
        return newGameObject.AddComponent<T>();
    }

    /// <summary>
    /// Collects T from every collider whose volume overlaps the sphere. An object with several
    /// colliders can appear several times, and colliders without T are skipped.
    /// </summary>
    public static List<T> FindObjectsOfTypeWithinRadius<T>(Vector3 __position, float __radius) where T : Component
    {
        Collider[] hitColliders = Physics.OverlapSphere(__position, __radius);
        List<T> components = new List<T>();

        for(int i = 0; i < hitColliders.Length; i++)
        {
            // GetComponent looks only on the collider's own GameObject, not on its parents or
            // children.
            T component = hitColliders[i].GetComponent<T>();
            if (component != null)
            {
                components.Add(component);
            }
        }

        return components;
    }

    /// <summary>
    /// Wraps the non-generic search and casts each result to T. Inactive objects are not returned
    /// by this Unity call.
    /// </summary>
    public static T[] FindObjectsOfType<T>() where T : Component
    {
        UnityEngine.Object[] objs = UnityEngine.Object.FindObjectsOfType(typeof(T));

        return Array.ConvertAll (objs, o => o as T);
    }

    public static T FindObjectOfType<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
    }

    /// <summary>
    /// Returns the first loaded T whose GameObject name matches exactly, or null when none does.
    /// The order follows what FindObjectsOfType returns.
    /// </summary>
    public static T FindObjectOfType<T> (string name) where T : Component
    {
        UnityEngine.Object[] objs = UnityEngine.Object.FindObjectsOfType(typeof(T));
        for(int i = 0; i < objs.Length; ++i)
        {
            if (objs[i].name == name)
            {
                return objs[i] as T;
            }
        }

        return(T)null;
    }

    /// <summary>
    /// GameObject.Find accepts a plain name or a slash-separated hierarchy path and sees only
    /// active objects. A missing object gives null before GetComponent is tried.
    /// </summary>
    public static T Find<T>(string path) where T : Component
    {
        GameObject go = GameObject.Find(path);
        if ( go == null ) return (T)null;

        return go.GetComponent<T>();
    }

    /// <summary>
    /// Resolves both layer names through LayerMask.NameToLayer, so the names must exist in the
    /// project's layer settings.
    /// </summary>
    public static void IgnoreLayerCollision(string layer1, string layer2)
    {
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer(layer1), LayerMask.NameToLayer(layer2));
    }

    /// <summary>
    /// Strict comparisons: a point lying exactly on a face of the box counts as outside.
    /// </summary>
    public static bool InsideBox(Vector3 __min, Vector3 __max, Vector3 __point)
    {
        if (__point.x > __min.x && __point.x < __max.x && __point.y > __min.y && __point.y < __max.y && __point.z > __min.z && __point.z < __max.z)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Flips y between GUI space (origin top-left) and screen space (origin bottom-left). For
    /// example, GUI y = 100 on a 1080-pixel-high screen becomes 980.
    /// </summary>
    public static Vector3 GUIToScreenPoint(Vector3 __guiPoint)
    {
        Vector3 screenPoint = __guiPoint;
        screenPoint.y = Screen.height - screenPoint.y;

        return screenPoint;
    }

    /// <summary>
    /// Build a color out of a string in format "r g b a"
    /// </summary>
    public static Color StringToColor(string __colorString)
    {
        // Components missing from the string stay 0, including alpha, so "1 0 0" yields a fully
        // transparent red.
        Color color = new Color();

        // An empty separator array makes Split break on whitespace. Runs of spaces produce empty
        // entries that still take a slot, so "1  0.5" fills r = 1, g = 0 and b = 0.5.
        string[] splits = __colorString.Trim().Split(new char[]{});
        if (splits.Length > 0)
        {
            // TryParse writes 0 into the field when parsing fails. Invariant culture means '.' is
            // always the decimal point, whatever the system locale.
            Single.TryParse(splits[0].Trim(), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out color.r);
        }
        if (splits.Length > 1)
        {
            Single.TryParse(splits[1].Trim(), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out color.g);
        }
        if (splits.Length > 2)
        {
            Single.TryParse(splits[2].Trim(), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out color.b);
        }
        if (splits.Length > 3)
        {
            Single.TryParse(splits[3].Trim(), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out color.a);
        }

        return color;
    }

    /// <summary>
    /// Build a quaternion out of a string in format "x y z w"
    /// </summary>
    public static Quaternion StringToQuaternion(string __quaternionString)
    {
        // Starts from an all-zero quaternion, not identity. Input with fewer than four numbers
        // therefore leaves w at 0.
        Quaternion quaternion = new Quaternion();

        // Same whitespace splitting and per-field TryParse rules as StringToColor.
        string[] splits = __quaternionString.Trim().Split(new char[]{});
        if (splits.Length > 0)
        {
            Single.TryParse( splits[0].Trim(), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out quaternion.x);
        }
        if (splits.Length > 1)
        {
            Single.TryParse( splits[1].Trim(), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out quaternion.y);
        }
        if (splits.Length > 2)
        {
            Single.TryParse( splits[2].Trim(), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out quaternion.z);
        }
        if (splits.Length > 3)
        {
            Single.TryParse( splits[3].Trim(), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out quaternion.w);
        }

        return quaternion;
    }

    /// <summary>
    /// Build a vector3 out of a string in format "x y z"
    /// </summary>
    public static Vector3 StringToVector3(string __vectorString)
    {
        // Reads up to three numbers. Extra numbers are ignored, and missing or unparsable ones
        // stay 0.
        Vector3 vector = Vector3.zero;

        string[] splits = __vectorString.Trim().Split(new char[]{});
        if (splits.Length > 0)
        {
            Single.TryParse( splits[0].Trim(), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out vector.x);
        }
        if (splits.Length > 1)
        {
            Single.TryParse( splits[1].Trim(), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out vector.y);
        }
        if (splits.Length > 2)
        {
            Single.TryParse( splits[2].Trim(), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out vector.z);
        }

        return vector;
    }

    public static Vector2I StringToVector2I(string __vectorString)
    {
        // Integer counterpart of StringToVector2. Each of x and y is filled through
        // Int32.TryParse.
        Vector2I vector = Vector2I.zero;

        string[] splits = __vectorString.Trim().Split(new char[]{});
        if (splits.Length > 0)
        {
            // NumberStyles.Integer rejects decimals, so a token like "1.5" fails to parse and the
            // field stays 0.
            Int32.TryParse(splits[0].Trim(), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out vector.x);
        }
        if (splits.Length > 1)
        {
            Int32.TryParse(splits[1].Trim(), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out vector.y);
        }

        return vector;
    }

    public static Vector2 StringToVector2(string __vectorString)
    {
        // Reads up to two floats with the same rules as StringToVector3.
        Vector2 vector = Vector2.zero;

        string[] splits = __vectorString.Trim().Split(new char[]{});
        if (splits.Length > 0)
        {
            Single.TryParse( splits[0].Trim(), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out vector.x);
        }
        if (splits.Length > 1)
        {
            Single.TryParse( splits[1].Trim(), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out vector.y);
        }

        return vector;
    }

    /// <summary>
    /// Formats seconds as minutes:seconds:hundredths with two digits each, every part rounded down.
    /// For example, 125.5 gives 2 minutes, 5 seconds and 50 hundredths, so "02:05:50". Minutes past
    /// 99 print with more digits.
    /// </summary>
    public static string FormatTime(float __time)
    {
        int minutes = Mathf.FloorToInt(__time / 60.0f);
        int seconds = Mathf.FloorToInt(__time - minutes * 60);
        // Hundredths come from the fraction left after removing whole minutes and seconds.
        int hundredths = Mathf.FloorToInt((__time - (seconds + (minutes * 60))) * 100.0f);

        string formattedTime = System.String.Format("{0:D2}:{1:D2}:{2:D2}", minutes, seconds, hundredths);

        return formattedTime;
    }

    /// <summary>
    /// Writes all four components in invariant culture with spaces between them, the format
    /// StringToQuaternion reads.
    /// </summary>
    public static string QuaternionToString(Quaternion __quaternion)
    {
        return __quaternion.x.ToString(CultureInfo.InvariantCulture) + " " + __quaternion.y.ToString(CultureInfo.InvariantCulture) + " " + __quaternion.z.ToString(CultureInfo.InvariantCulture) + " " + __quaternion.w.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// "F" plus the count fixes the number of decimals. For example, 2 writes 0.5 as "0.50".
    /// </summary>
    public static string QuaternionToString(Quaternion __quaternion, int __decimals)
    {
        return __quaternion.x.ToString("F" + __decimals, CultureInfo.InvariantCulture) + " " + __quaternion.y.ToString("F" + __decimals, CultureInfo.InvariantCulture) + " " + __quaternion.z.ToString("F" + __decimals, CultureInfo.InvariantCulture) + " " + __quaternion.w.ToString("F" + __decimals, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Stores only the tick count, so the DateTime Kind is not kept.
    /// </summary>
    public static string DateTimeToString(System.DateTime dateTime)
    {
        return dateTime.Ticks.ToString();
    }

    /// <summary>
    /// Int64.Parse throws on text that is not an integer. The rebuilt value has an Unspecified
    /// Kind.
    /// </summary>
    public static System.DateTime StringToDateTime(string source)
    {
        return new System.DateTime(System.Int64.Parse(source));
    }

    /// <summary>
    /// Same "r g b a" layout that StringToColor reads, with a fixed number of decimals.
    /// </summary>
    public static string ColorToString(Color __color, int __decimals)
    {
        return __color.r.ToString("F" + __decimals, CultureInfo.InvariantCulture) + " " + __color.g.ToString("F" + __decimals, CultureInfo.InvariantCulture) + " " + __color.b.ToString("F" + __decimals, CultureInfo.InvariantCulture) + " " + __color.a.ToString("F" + __decimals, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Same "x y z" layout that StringToVector3 parses back.
    /// </summary>
    public static string Vector3ToString(Vector3 __vector)
    {
        return __vector.x.ToString(CultureInfo.InvariantCulture) + " " + __vector.y.ToString(CultureInfo.InvariantCulture) + " " + __vector.z.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Also used as the merge key in the mesh helpers, where the decimal count decides which
    /// vertices count as equal.
    /// </summary>
    public static string Vector3ToString(Vector3 __vector, int __decimals)
    {
        return __vector.x.ToString("F" + __decimals, CultureInfo.InvariantCulture) + " " + __vector.y.ToString("F" + __decimals, CultureInfo.InvariantCulture) + " " + __vector.z.ToString("F" + __decimals, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Same "x y" layout that StringToVector2 parses back.
    /// </summary>
    public static string Vector2ToString(Vector2 __vector)
    {
        return __vector.x.ToString(CultureInfo.InvariantCulture) + " " + __vector.y.ToString(CultureInfo.InvariantCulture);
    }

    public static string Vector2ToString(Vector2 __vector, int __decimals)
    {
        return __vector.x.ToString("F" + __decimals, CultureInfo.InvariantCulture) + " " + __vector.y.ToString("F" + __decimals, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Pushes transforms apart on the XZ plane until pairs are at least __minDistance apart. Each
    /// pass visits every unordered pair once, and more passes settle chains of overlaps. Heights
    /// are never changed.
    /// </summary>
    public static void Relax(Transform[] __transforms, float __minDistance, int __iterations)
    {
        // Iterate the complete relaxation process
        for(int iteration = 0; iteration < __iterations; iteration++)
        {
            // Iterate all transforms
            for(int index1 = 0; index1 < __transforms.Length; index1++)
            {
                // Select a transform
                Transform transform1 = __transforms[index1];

                // Process it against all the other transforms
                for(int index2 = index1+1; index2 < __transforms.Length; index2++)
                {
                    // Select a transform for processing distance
                    Transform transform2 = __transforms[index2];
                    // y is zeroed so that only horizontal separation is measured and corrected.
                    Vector3 diff = transform2.position - transform1.position;
                    diff.y = 0.0f;

                    // Squared lengths avoid a square root for pairs that are already far enough
                    // apart.
                    if (diff.sqrMagnitude < __minDistance * __minDistance)
                    {
                        // Get a random direction
                        float length = diff.magnitude;
                        // Each side moves half the shortfall. For example, with minDistance 2 and
                        // distance 1.2, each moves 0.4 away from the other, so the pair ends
                        // exactly 2 apart.
                        float overlapping = (__minDistance-length) / 2.0f;
                        // Fallback direction for transforms at the same XZ spot: a random point in
                        // the unit circle, moved from XY into XZ. Its length is below 1, so that
                        // push can be shorter than the overlap.
                        Vector3 randomShift = UnityEngine.Random.insideUnitCircle;
                        randomShift.z = randomShift.y;
                        randomShift.y = 0.0f;

                        // When the pair is not coincident, the normalized separation direction
                        // replaces the random one.
                        if (length > 0.0f)
                        {
                            randomShift = diff / length;
                        }

                        // transform1 moves against the direction and transform2 along it, which
                        // increases their distance.
                        transform1.position -= randomShift * overlapping;
                        transform2.position += randomShift * overlapping;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same pairwise XZ relaxation as Relax, but each transform is also snapped onto whatever
    /// collider lies beneath it. Moves can lift an object off the ground, and the snap puts it back
    /// down.
    /// </summary>
    public static void RelaxXZ(Transform[] __transforms, float __minDistance, int __iterations)
    {
        // Iterate the complete relaxation process
        for(int iteration = 0; iteration < __iterations; iteration++)
        {
            // Iterate all transforms
            for(int index1 = 0; index1 < __transforms.Length; index1++)
            {
                // Select a transform
                Transform transform1 = __transforms[index1];

                // Process it against all the other transforms
                for(int index2 = index1+1; index2 < __transforms.Length; index2++)
                {
                    // Select a transform for processing distance
                    Transform transform2 = __transforms[index2];
                    // As in Relax, only horizontal separation is measured.
                    Vector3 diff = transform2.position - transform1.position;
                    diff.y = 0.0f;

                    if (diff.sqrMagnitude < __minDistance * __minDistance)
                    {
                        // Get a random direction
                        float length = diff.magnitude;
                        float overlapping = (__minDistance-length) / 2.0f;
                        // Random XZ direction, used only when the pair shares the same horizontal
                        // spot.
                        Vector3 randomShift = UnityEngine.Random.insideUnitCircle;
                        randomShift.z = randomShift.y;
                        randomShift.y = 0.0f;

                        if (length > 0.0f)
                        {
                            randomShift = diff / length;
                        }

                        // Both members of the pair move, but a later index is grounded on its own
                        // turn in the loop.
                        transform1.position -= randomShift * overlapping;
                        transform2.position += randomShift * overlapping;
                    }
                }

                // Raycast to ensure it stays on the ground
                Vector3 rayStart = __transforms[index1].position + Vector3.up;
                // The ray starts one unit above the transform so that ground slightly above the
                // current height is still found.
                Ray ray = new Ray(rayStart, Vector3.down);
                RaycastHit hit;

                // The cast reaches 300 units. With no hit, the transform keeps its height.
                if (Physics.Raycast(ray, out hit, 300.0f))
                {
                    // Only y is taken from the hit. x and z stay as set by the relaxation step.
                    rayStart.y = hit.point.y;
                    __transforms[index1].position = rayStart;
                }
            }
        }
    }

    /// <summary>
    /// Drops each transform onto the first collider along __direction. The ray starts __offset
    /// units along that direction from the transform, so a negative offset starts it behind the
    /// object.
    /// </summary>
    public static void Ground(Transform[] __transforms, Vector3 __direction, float __offset)
    {
        // Normalizing makes __offset a distance in world units whatever the length of the given
        // direction.
        __direction.Normalize();

        for(int index = 0; index < __transforms.Length; index++)
        {
            Transform transform = __transforms[index];

            Ray ray = new Ray(transform.position + __direction * __offset, __direction);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                // The whole position jumps to the hit point, so any sideways start offset is lost
                // as well.
                transform.position = hit.point;
            }
        }
    }

    /// <summary>
    /// GetComponentsInChildren also covers __go itself and active children only, so the root can
    /// match too.
    /// </summary>
    public static T[] GetChildrenWithName<T>(GameObject __go, string __name) where T : Component
    {
        List<T> childrenWithName = new List<T>();

        T[] childComponents = __go.GetComponentsInChildren<T>();
        for(int index = 0; index < childComponents.Length; index++)
        {
            if (childComponents[index].name == __name)
            {
                childrenWithName.Add(childComponents[index]);
            }
        }

        return childrenWithName.ToArray();
    }

    /// <summary>
    /// Non-generic lookup by System.Type, cast element-wise to T.
    /// </summary>
    public static T[] GetComponentsInChildren<T>(GameObject __go) where T : Component
    {
        Component[] objs = __go.GetComponentsInChildren(typeof(T));

        T[] resultArray = Array.ConvertAll(objs, o => o as T);

        return resultArray;
    }

    /// <summary>
    /// Searches strictly above __go, starting at its parent. A component on __go itself is never
    /// returned.
    /// </summary>
    public static T GetComponentInParents<T>(GameObject __go) where T : Component
    {
        Transform currentTransform = __go.transform.parent;
        while(currentTransform != null)
        {
            T checkT = currentTransform.GetComponent<T>();
            if (checkT != null)
            {
                return checkT;
            }

            currentTransform = currentTransform.parent;
        }
        return(T)null;
    }

    /// <summary>
    /// Like GetComponentInParents, but __go's own components are checked first.
    /// </summary>
    public static T GetComponentInParentsOrSelf<T>(GameObject __go) where T : Component
    {
        Transform currentTransform = __go.transform;
        while(currentTransform != null)
        {
            T checkT = currentTransform.GetComponent<T>();
            if (checkT != null)
            {
                return checkT;
            }

            currentTransform = currentTransform.parent;
        }
        return(T)null;
    }

    /// <summary>
    /// Treats the points as cubic Bézier segments that share endpoints: indices 0-3, then 3-6, and
    /// so on. Points left over after the last full group of four are ignored. For example, 7 points
    /// give 2 segments and 5 points give 1.
    /// </summary>
    public static Vector3[] BuildBezier(Vector3[] __controlPoints)
    {
        if (__controlPoints.Length < 4)
        {
            return new Vector3[0];
        }

        List<Vector3> bezierPoints = new List<Vector3>();

        // The index advances by 3, so the last point of one segment is the first point of the
        // next.
        for(int index = 0; index <= __controlPoints.Length - 4; index += 3)
        {
            Vector3 p0 = __controlPoints[index];
            Vector3 p1 = __controlPoints[index+1];
            Vector3 p2 = __controlPoints[index+2];
            Vector3 p3 = __controlPoints[index+3];

            // Put in a new part
            // The 1.01f is here because on some GPU's this loop doesn't quite runs till 1.0f
            for(float t = 0; t <= 1.01f; t += 0.02f)
            {
                // Cubic Bernstein form. At t = 0 the point equals p0 and at t = 1 it equals p3.
                // The 0.02 step gives 51 samples per segment, and the shared endpoint appears
                // twice in the output.
                Vector3 p = (1-t)*(1-t)*(1-t)*p0;
                p += 3*(1-t)*(1-t)*t*p1;
                p += 3*(1-t)*t*t*p2;
                p += t*t*t*p3;
                bezierPoints.Add(p);
            }
        }

        return bezierPoints.ToArray();
    }

    /// <summary>
    /// Evaluates one cubic Bézier at __samplePos, with the same formula as BuildBezier. Values
    /// outside 0..1 extrapolate past the end points.
    /// </summary>
    public static Vector3 SampleBezierSegment(Vector3 __p0, Vector3 __p1, Vector3 __p2, Vector3 __p3, float __samplePos)
    {
        float t = __samplePos;
        Vector3 p = (1-t)*(1-t)*(1-t)*__p0;
        p += 3*(1-t)*(1-t)*t*__p1;
        p += 3*(1-t)*t*t*__p2;
        p += t*t*t*__p3;

        return p;
    }

    /// <summary>
    /// Turns a polyline into a smooth curve that passes through every path point. Each segment is a
    /// cubic whose inner control points sit along tangents whose length is the segment length times
    /// __smoothness. Fewer than two points give an empty result.
    /// </summary>
    public static Vector3[] BuildBezierFromPath(Vector3[] __pathPoints, Vector3 __startTangent, Vector3 __endTangent, float __smoothness)
    {
        if (__pathPoints.Length < 2)
        {
            return new Vector3[0];
        }

        List<Vector3> bezierPoints = new List<Vector3>();

        // Copy the start tangent
        Vector3 previousOutTangent = __startTangent;

        // Go through each path segment
        for(int index = 0; index < __pathPoints.Length-1; index++)
        {
            Vector3 p0 = __pathPoints[index];
            Vector3 p1 = __pathPoints[index+1];

            // Get the referencePath/segment related information
            Vector3 pathSegment = p1 - p0;
            // For example, a segment of length 10 with smoothness 0.3 gets tangent handles 3 units
            // long.
            float tangentLength = pathSegment.magnitude * __smoothness;

            // Build the tangents
            if (previousOutTangent.sqrMagnitude > 0.0001f)
            {
                // The incoming tangent is rescaled to this segment's handle length, since it was
                // sized for the previous segment. A near-zero start tangent is left as is, so the
                // first control point then equals p0.
                previousOutTangent = previousOutTangent.normalized * tangentLength;
            }

            // First inner control point: leave p0 along the previous outgoing direction.
            Vector3 p1Tangent = p0 + previousOutTangent;

            // Check if we are at the last point
            Vector3 nextOutTangent = __endTangent;

            // For every segment except the last, the tangent at p1 is the average of this
            // segment's direction and the next one's, which keeps the joint smooth.
            if ( index + 2 < __pathPoints.Length)
            {
                nextOutTangent = __pathPoints[index+2] - p1;
                // The sum of the two unit directions is normalized again and then scaled to this
                // segment's handle length.
                nextOutTangent = (nextOutTangent.normalized + pathSegment.normalized).normalized * tangentLength;
            }

            // Second inner control point: approach p1 from behind its tangent.
            Vector3 p2Tangent = p1 - nextOutTangent;
            // The tangent at p1 is carried forward so that the next segment leaves p1 in the same
            // direction, keeping the joint continuous.
            previousOutTangent = nextOutTangent;

            // Build the points
            // The 1.01f is here because on some GPU's this loop doesn't quite runs till 1.0f
            for(float t = 0; t <= 1.01f; t += 0.02f)
            {
                Vector3 p = (1-t)*(1-t)*(1-t)*p0;
                p += 3*(1-t)*(1-t)*t*p1Tangent;
                p += 3*(1-t)*t*t*p2Tangent;
                p += t*t*t*p1;

                bezierPoints.Add(p);
            }
        }

        return bezierPoints.ToArray();
    }

    /// <summary>
    /// Merges the vertices of one mesh that share a position to five decimals, in the mesh's local
    /// space, and rewrites the triangle indices to point into the merged list. Normals, UVs and
    /// other attributes are not carried over.
    /// </summary>
    public static void BuildMergedMeshData(Mesh __mesh, out Vector3[] __vertices, out int[] __triangles)
    {
        Vector3[] vertices = __mesh.vertices;
        int[] triangles = __mesh.triangles;

        // Five decimals means positions that differ only past the fifth decimal place share one
        // merged vertex.
        int decimals = 5;

        Dictionary<string, int> vertexIndexMap = new Dictionary<string, int>();
        List<Vector3> mergedVertices = new List<Vector3>();

        // Build the merged list of vertices and their indexes
        for(int index = 0; index < vertices.Length; index++)
        {
            // The formatted string is the key, so equal text means the same merged vertex. The
            // first occurrence keeps its index and original position.
            string hashString = Vector3ToString(vertices[index], decimals);
            if (!vertexIndexMap.ContainsKey(hashString))
            {
                vertexIndexMap.Add(hashString, mergedVertices.Count);
                mergedVertices.Add(vertices[index]);
            }
        }

        // Remap the triangle indexes
        int[] remappedTriangleIndices = new int[triangles.Length];
        for(int index = 0; index < triangles.Length; index++)
        {
            // Rebuilds the same key from the original vertex, so the lookup always finds an entry
            // added in the first loop.
            string hashString = Vector3ToString(vertices[triangles[index]], decimals);
            remappedTriangleIndices[index] = vertexIndexMap[hashString];
        }

        __vertices = mergedVertices.ToArray();
        __triangles = remappedTriangleIndices;
    }

    /// <summary>
    /// Merges every MeshFilter and SkinnedMeshRenderer mesh under the given roots into one
    /// vertex/triangle set in world space. Vertices of different meshes that coincide are shared.
    /// Returns how many meshes went in.
    /// </summary>
    public static int BuildMergedMeshData(Transform[] __transforms, out Vector3[] __vertices, out int[] __triangles)
    {
        // The number of mesh objects in this merge
        int meshCount = 0;

        // The number of decimals to take into account when matching two vertices
        int decimals = 5;

        // Dictionary to map a vertex string to its index in the merged vertices list
        Dictionary<string,int> vertexIndexMap = new Dictionary<string, int>();

        // Merged list of vertices
        List<Vector3> mergedVertices = new List<Vector3>();

        // Merged list of remapped triangle indices
        List<int> remappedTriangleIndices = new List<int>();

        // Iterate all transforms
        for(int index = 0; index < __transforms.Length; index++)
        {
            // Go through the mesh filters first
            MeshFilter[] meshFilters = __transforms[index].GetComponentsInChildren<MeshFilter>();
            // MeshFilters come first, so their vertices take the lower merged indices.
            for(int filterIndex = 0; filterIndex < meshFilters.Length; filterIndex++)
            {
                if (meshFilters[filterIndex].sharedMesh != null)
                {
                    AppendMesh(meshFilters[filterIndex].sharedMesh, meshFilters[filterIndex].transform, vertexIndexMap, mergedVertices, remappedTriangleIndices, decimals);
                    // Only meshes that are actually present are counted. Objects whose component
                    // has no mesh are skipped.
                    meshCount++;
                }
            }

            // Go through the skinned mesh renderers
            SkinnedMeshRenderer[] skinnedMeshRenderers = __transforms[index].GetComponentsInChildren<SkinnedMeshRenderer>();
            // Skinned meshes use their shared mesh as stored, not the current animated pose.
            for(int skinnedIndex = 0; skinnedIndex < skinnedMeshRenderers.Length; skinnedIndex++)
            {
                if (skinnedMeshRenderers[skinnedIndex].sharedMesh != null)
                {
                    AppendMesh(skinnedMeshRenderers[skinnedIndex].sharedMesh, skinnedMeshRenderers[skinnedIndex].transform, vertexIndexMap, mergedVertices, remappedTriangleIndices, decimals);
                    meshCount++;
                }
            }
        }

        // Actually build results
        __vertices = mergedVertices.ToArray();
        __triangles = remappedTriangleIndices.ToArray();

        // Counts mesh components, not distinct meshes: a mesh shared by several objects is counted
        // once per object.
        return meshCount;
    }

    /// <summary>
    /// Adds one mesh, transformed to world space, to a merge in progress. The dictionary maps
    /// position keys to indices in __mergedVertices. Both must come from the same merge and be
    /// passed together on every call, or the indices stop matching.
    /// </summary>
    public static void AppendMesh(Mesh __mesh, Transform __transform, Dictionary<string,int> __vertexIndexMap, List<Vector3> __mergedVertices, List<int> __remappedTriangleIndices, int __decimals)
    {
        Vector3[] vertices = __mesh.vertices;
        int[] triangles = __mesh.triangles;

        // Merge the vertices, remap the indices
        for(int meshVertexIndex = 0; meshVertexIndex < vertices.Length; meshVertexIndex++)
        {
            // TransformPoint applies the full position, rotation and scale, so instances of the
            // same mesh at different places stay apart.
            Vector3 worldVertex = __transform.TransformPoint(vertices[meshVertexIndex]);
            string vertexHash = Vector3ToString(worldVertex, __decimals);

            // A vertex already added by this mesh or an earlier one reuses its index.
            if (__vertexIndexMap.ContainsKey(vertexHash) == false)
            {
                __vertexIndexMap.Add(vertexHash, __mergedVertices.Count);
                __mergedVertices.Add(worldVertex);
            }
        }

        // Triangle indices are appended in order, three per triangle, so each mesh's triangles
        // follow the previous mesh's.
        for (int triangleIndex = 0; triangleIndex < triangles.Length; triangleIndex++)
        {
            // The key is recomputed with the same transform and decimals as above, so it always
            // matches an existing entry.
            string vertexHash = Vector3ToString(__transform.TransformPoint(vertices[triangles[triangleIndex]]), __decimals);
            __remappedTriangleIndices.Add(__vertexIndexMap[vertexHash]);
        }
    }

    /// <summary>
    /// Convenience overload for callers that do not need the owning transform.
    /// </summary>
    public static Mesh FindSharedMesh(Transform __transform)
    {
        Transform owner;
        return FindSharedMesh(__transform, out owner);
    }

    /// <summary>
    /// Returns the first mesh found on or under __transform together with the transform that holds
    /// it. MeshFilter takes priority over SkinnedMeshRenderer. A null input or no mesh gives null
    /// with __owner null.
    /// </summary>
    public static Mesh FindSharedMesh(Transform __transform, out Transform __owner)
    {
        __owner = null;

        if (__transform == null)
        return null;

        // GetComponentInChildren checks the object itself before its children and skips inactive
        // ones by default.
        MeshFilter meshFilter = __transform.GetComponentInChildren<MeshFilter>();
        if (meshFilter && meshFilter.sharedMesh != null)
        {
            __owner = meshFilter.transform;
            return meshFilter.sharedMesh;
        }

        // Reached only when no MeshFilter with a mesh was found.
        SkinnedMeshRenderer skinnedMeshRenderer = __transform.GetComponentInChildren<SkinnedMeshRenderer>();
        if (skinnedMeshRenderer && skinnedMeshRenderer.sharedMesh != null)
        {
            __owner = skinnedMeshRenderer.transform;
            return skinnedMeshRenderer.sharedMesh;
        }
        return null;
    }

    /// <summary>
    /// Gathers every non-null shared mesh from MeshFilters, then SkinnedMeshRenderers, under each
    /// root. A mesh used by several objects appears once per use.
    /// </summary>
    public static Mesh[] FindSharedMeshes(Transform[] __transforms)
    {
        List<Mesh> sharedMeshes = new List<Mesh>();

        // A null array yields an empty array rather than null.
        if (__transforms == null)
        return sharedMeshes.ToArray();

        // Iterate all transforms
        for(int transformIndex = 0; transformIndex < __transforms.Length; transformIndex++)
        {
            MeshFilter[] meshFilters = __transforms[transformIndex].GetComponentsInChildren<MeshFilter>();
            for(int filterIndex = 0; filterIndex < meshFilters.Length; filterIndex++)
            {
                if (meshFilters[filterIndex].sharedMesh != null)
                {
                    sharedMeshes.Add(meshFilters[filterIndex].sharedMesh);
                }
            }

            SkinnedMeshRenderer[] skinnedMeshRenderers = __transforms[transformIndex].GetComponentsInChildren<SkinnedMeshRenderer>();
            for(int rendererIndex = 0; rendererIndex < skinnedMeshRenderers.Length; rendererIndex++)
            {
                if (skinnedMeshRenderers[rendererIndex].sharedMesh != null)
                {
                    sharedMeshes.Add(skinnedMeshRenderers[rendererIndex].sharedMesh);
                }
            }
        }

        return sharedMeshes.ToArray();
    }

    /// <summary>
    /// Returns the distance between two components
    /// </summary>
    public static float Distance(Component __c1, Component __c2)
    {
        // World-space distance between the two components' transforms.
        return Vector3.Distance(__c1.transform.position, __c2.transform.position);
    }

    /// <summary>
    /// Constant version of Vector3.Slerp
    /// </summary>
    public static Vector3 ConstantSlerp(Vector3 __from, Vector3 to, float angle)
    {
        // Make sure angle/time is never greater then 1
        float ratio = Mathf.Min(1, angle/Vector3.Angle(__from, to));

        // Rotates __from toward 'to' by at most 'angle' degrees per call. For example, vectors 90°
        // apart with angle 30 give ratio 1/3, a 30° turn. Once the remaining gap is smaller than
        // angle, the ratio is 1 and the result is 'to'.
        return Vector3.Slerp(__from, to, ratio);
    }

    /// <summary>
    /// Projects a vector on a plane
    /// </summary>
    public static Vector3 ProjectOntoPlane(Vector3 v, Vector3 normal)
    {
        // Subtracting the part along the normal leaves the component that lies in the plane
        // through the origin.
        return v - Vector3.Project(v, normal);
    }

    /// <summary>
    /// Check if the two lines intersect
    /// </summary>
    public static bool LineIntersection(Vector2 __p1_start, Vector2 __p1_end, Vector2 __p2_start, Vector2 __p2_end)
    {
        // Overload for callers that need only the yes/no answer.
        Vector2 __point;
        return LineIntersection(__p1_start, __p1_end, __p2_start, __p2_end, out __point);
    }

    /// <summary>
    /// Check if the two lines intersect and return the intersection point
    /// </summary>
    public static bool LineIntersection(Vector2 __p1_start, Vector2 __p1_end, Vector2 __p2_start, Vector2 __p2_end, out Vector2 __point)
    {
        // Both segments are written as start plus a parameter times a direction. They intersect
        // when pStart + tp*p = qStart + tu*q with both tp and tu in 0..1.
        Vector2 p = __p1_end - __p1_start;
        Vector2 q = __p2_end - __p2_start;
        Vector2 pStart = __p1_start;
        Vector2 qStart = __p2_start;

        // Null check
        if (p.sqrMagnitude < Epsilon || q.sqrMagnitude < Epsilon)
        {
            // A segment whose squared length is below Epsilon is treated as having no direction,
            // so no intersection is reported.
            __point = Vector2.zero;
            return false;
        }

        // Prepare parts
        float tu = -1.0f;
        // -1 is outside 0..1, so if neither branch below runs, the range checks fail and false is
        // returned.
        float tp = -1.0f;

        // Store default value
        __point = Vector2.zero;

        // Account for axis aligned direction vectors
        if (Mathf.Abs(p.x) > Epsilon)
        {
            // Solves for tu by eliminating tp, dividing by p.x. For example, (0,0)-(2,0) against
            // (1,-1)-(1,1) gives tu = (-2)/(-4) = 0.5, then tp = 1/2 = 0.5, so the point is (1,
            // 0).
            tu = ((qStart.y-pStart.y)*p.x - (qStart.x*p.y - pStart.x*p.y))/(q.x*p.y - q.y*p.x);
            tp = (qStart.x + tu*q.x - pStart.x)/p.x;

            // The point is set from the first segment even when the range checks below reject it.
            __point = pStart + p * tp;
        }
        else if (Mathf.Abs(p.y) > Epsilon)
        {
            // Used when p is close to vertical: the same solve with the x and y roles swapped,
            // dividing by p.y instead.
            tu = ((qStart.x-pStart.x)*p.y - (qStart.y*p.x - pStart.y*p.x))/(q.y*p.x - q.x*p.y);
            tp = (qStart.y + tu*q.y - pStart.y)/p.y;

            __point = pStart + p * tp;
        }

        // Check if the intersection resides within both line segments
        if (!(tp >= 0.0f && tp <= 1.0f))
        {
            // tp outside 0..1 means the meeting point lies on the first line but past one end of
            // its segment.
            return false;
        }

        // Both parameters must lie in range, which makes this a segment test rather than an
        // infinite-line test.
        if (!(tu >= 0.0f && tu <= 1.0f))
        {
            return false;
        }

        return true;
    }

    #region Math
    /// <summary>
    /// Shared tolerance used by LineIntersection for degenerate segments and near-zero direction
    /// components.
    /// </summary>
    public static float Epsilon
    {
        get { return 0.00001f; }
    }
    #endregion Math

    #region Projection
    /// <summary>
    /// Drops y and keeps x and z as the 2D coordinates.
    /// </summary>
    public static Vector2 ProjectXZ(Vector3 __point)
    {
        return new Vector2(__point.x, __point.z);
    }
    #endregion Projection

    #region Strings
    /// <summary>
    /// Parses "name=value" pairs that follow the first __parameterBeginToken. For example,
    /// "cmd?a=1&amp;B=Two" with '?' and '&amp;' gives {a: "1", B: "two"}. Values are lowercased and
    /// names are not. A repeated name keeps its last value.
    /// </summary>
    public static Dictionary<string,string> BuildNameValuePairs(string __parameterString, char __parameterBeginToken, char __parameterSeparator)
    {
        // Build the actual dictionary
        Dictionary<string,string> dictionary = new Dictionary<string, string>();

        // When the begin token is missing, IndexOf gives -1, so parsing starts at index 0 and
        // covers the whole string.
        int paramStart = __parameterString.IndexOf(__parameterBeginToken) + 1;
        // A token at the very end leaves nothing to parse, so the dictionary comes back empty.
        if (paramStart >= __parameterString.Length) return dictionary;

        // Remove 'source' from the beginning, it's definitely there
        string paramString = __parameterString.Substring(paramStart);

        // Split by the separator
        char[] seps2 = { __parameterSeparator };
        // RemoveEmptyEntries drops the blanks produced by doubled or trailing separators.
        string[] paramSplit = paramString.Split(seps2, StringSplitOptions.RemoveEmptyEntries);

        // Go through the defined parameters
        for(int i = 0; i < paramSplit.Length; ++i)
        {
            // Only the first '=' separates name from value. Text after a second '=' is discarded,
            // so "a=b=c" gives "b".
            string[] nameValue = paramSplit[i].Split(new char[]{'='});

            if (nameValue.Length > 0)
            {
                // Pieces whose name is blank after trimming are skipped.
                string parameterName = nameValue[0].Trim();
                if (parameterName.Length == 0)
                    continue;

                string parameterValue = string.Empty;
                // A name without '=' is stored with an empty value.
                if (nameValue.Length > 1)
                    parameterValue = nameValue[1].Trim();

                // Assigning over an existing key keeps the last occurrence instead of throwing on
                // a duplicate.
                if (dictionary.ContainsKey(parameterName) == true)
                    dictionary[parameterName] = parameterValue.ToLower();
                else
                    dictionary.Add(parameterName, parameterValue.ToLower());
            }
        }

        return dictionary;
    }

    public static string IncreaseNumber(string __source)
    {
        Debug.LogWarning("TODO: Support.IncreaseNumber not implemented!");

        string test = __source;
        Debug.LogWarning(test);

        return null;
    }
    #endregion Strings

    #region Grid

    /// <summary>
    /// Moves the transform down to the grid cell corner on every axis. Floor rounds toward negative
    /// infinity, so with grid 1, x = -0.5 becomes -1. Grid sizes below 0.0001 leave the transform
    /// untouched.
    /// </summary>
    public static void Snap(Transform __transform, float __gridSize)
    {
        if (__gridSize < 0.0001f)
        {
            return;
        }

        Vector3 position = __transform.position;

        // Dividing by the grid, flooring and multiplying back gives the largest grid multiple not
        // above the value. For example, 7.3 on grid 2 gives floor(3.65) * 2 = 6.
        position.x = Mathf.Floor(position.x / __gridSize) * __gridSize;
        position.y = Mathf.Floor(position.y / __gridSize) * __gridSize;
        position.z = Mathf.Floor(position.z / __gridSize) * __gridSize;

        __transform.position = position;
    }

    /// <summary>
    /// Scalar version of the floor snap. A grid of 0.0001 or less returns the value unchanged.
    /// </summary>
    public static float Snap(float __toSnap, float __gridSize)
    {
        if (__gridSize > 0.0001f)
        {
            __toSnap = Mathf.Floor(__toSnap / __gridSize) * __gridSize;
        }

        return __toSnap;
    }

    /// <summary>
    /// Snaps each axis with its own grid size, in place. An axis whose grid is 0.0001 or less is
    /// left alone, so passing 0 for y snaps only x and z.
    /// </summary>
    public static void Snap(ref Vector3 __toSnap, float __gridX, float __gridY, float __gridZ)
    {
        if (__gridX > 0.0001f)
        {
            __toSnap.x = Mathf.Floor(__toSnap.x / __gridX) * __gridX;
        }

        if (__gridY > 0.0001f)
        {
            __toSnap.y = Mathf.Floor(__toSnap.y / __gridY) * __gridY;
        }

        if (__gridZ > 0.0001f)
        {
            __toSnap.z = Mathf.Floor(__toSnap.z / __gridZ) * __gridZ;
        }
    }

    /// <summary>
    /// Value-returning form of the per-axis floor snap above.
    /// </summary>
    public static Vector3 Snap(Vector3 __toSnap, float __gridX, float __gridY, float __gridZ)
    {
        if (__gridX > 0.0001f)
        {
            __toSnap.x = Mathf.Floor(__toSnap.x / __gridX) * __gridX;
        }

        if (__gridY > 0.0001f)
        {
            __toSnap.y = Mathf.Floor(__toSnap.y / __gridY) * __gridY;
        }

        if (__gridZ > 0.0001f)
        {
            __toSnap.z = Mathf.Floor(__toSnap.z / __gridZ) * __gridZ;
        }

        return __toSnap;
    }

    /// <summary>
    /// Snaps to the nearest grid line instead of the one below. Mathf.Round sends halves to the
    /// even multiple, so 2.5 on grid 1 becomes 2, while 3.5 becomes 4.
    /// </summary>
    public static Vector3 SnapRound(Vector3 __toSnap, float __gridX, float __gridY, float __gridZ)
    {
        if (__gridX > 0.0001f)
        {
            __toSnap.x = Mathf.Round(__toSnap.x / __gridX) * __gridX;
        }

        if (__gridY > 0.0001f)
        {
            __toSnap.y = Mathf.Round(__toSnap.y / __gridY) * __gridY;
        }

        if (__gridZ > 0.0001f)
        {
            __toSnap.z = Mathf.Round(__toSnap.z / __gridZ) * __gridZ;
        }

        return __toSnap;
    }

    /// <summary>
    /// In-place per-axis floor snap for 2D vectors.
    /// </summary>
    public static void Snap(ref Vector2 __toSnap, float __gridX, float __gridY)
    {
        if (__gridX > 0.0001f)
        {
            __toSnap.x = Mathf.Floor(__toSnap.x / __gridX) * __gridX;
        }

        if (__gridY > 0.0001f)
        {
            __toSnap.y = Mathf.Floor(__toSnap.y / __gridY) * __gridY;
        }
    }

    /// <summary>
    /// Value-returning per-axis floor snap for 2D vectors.
    /// </summary>
    public static Vector2 Snap(Vector2 __toSnap, float __gridX, float __gridY)
    {
        if (__gridX > 0.0001f)
        {
            __toSnap.x = Mathf.Floor(__toSnap.x / __gridX) * __gridX;
        }

        if (__gridY > 0.0001f)
        {
            __toSnap.y = Mathf.Floor(__toSnap.y / __gridY) * __gridY;
        }

        return __toSnap;
    }

    #endregion Grid
    #region Math
    /// <summary>
    /// Returns the maximum component distance
    /// </summary>
    public static float MaxComponentDistance(Vector2 __vec1, Vector2 __vec2)
    {
        // Largest absolute difference on any axis (Chebyshev distance). For example, (1, 5) and
        // (4, 3) give max(3, 2) = 3.
        float distance = 0.0f;
        distance = Mathf.Max(Mathf.Abs(__vec1.x - __vec2.x), distance);
        distance = Mathf.Max(Mathf.Abs(__vec1.y - __vec2.y), distance);

        return distance;
    }

    /// <summary>
    /// Three-axis form of the same per-axis maximum.
    /// </summary>
    public static float MaxComponentDistance(Vector3 __vec1, Vector3 __vec2)
    {
        float distance = 0.0f;
        distance = Mathf.Max(Mathf.Abs(__vec1.x - __vec2.x), distance);
        distance = Mathf.Max(Mathf.Abs(__vec1.y - __vec2.y), distance);
        distance = Mathf.Max(Mathf.Abs(__vec1.z - __vec2.z), distance);

        return distance;
    }
    #endregion Math

    #region Components
    /// <summary>
    /// Sets the layer on the object and every descendant, whatever components they carry.
    /// </summary>
    public static void SetLayerRecursively(GameObject __gameObject, int __layer)
    {
        SetLayerRecursively(__gameObject.transform, __layer);
    }

    /// <summary>
    /// Depth-first recursion through the hierarchy. Enumerating a Transform also yields inactive
    /// children.
    /// </summary>
    public static void SetLayerRecursively(Transform __transform, int __layer)
    {
        __transform.gameObject.layer = __layer;

        foreach (Transform child in __transform)
        {
            SetLayerRecursively(child, __layer);
        }
    }

    /// <summary>
    /// Sets the flags on both the GameObject and its Transform at every level, since Unity keeps
    /// separate flags on each object.
    /// </summary>
    public static void SetHideFlagsRecursively(Transform __transform, HideFlags __flags)
    {
        __transform.gameObject.hideFlags = __flags;
        __transform.hideFlags = __flags;

        foreach (Transform child in __transform)
        {
            SetHideFlagsRecursively(child, __flags);
        }
    }
    #endregion Components

    #region Files
    /// <summary>
    /// Separates file path in path and filename
    /// </summary>
    public static void SeparatePathAndFileName(string __source, out string __path, out string __file)
    {
        // Find the last '/'
        int slashPos = __source.LastIndexOf('/');

        // Check for results
        if (slashPos < 0)
        {
            // Not found, define everything as filename
            __path = string.Empty;
            __file = __source;
        }
        else if (slashPos + 1 < __source.Length)
        {
            // Found it, split
            __path = __source.Substring(0, slashPos + 1);
            // The slash stays on the path part. For example, "Assets/Tex/a.png" gives path
            // "Assets/Tex/" and file "a.png". Only '/' is recognised, not '\'.
            __file = __source.Substring(slashPos + 1);
        }
        else
        {
            // Found it, but it's the last character
            __path = __source;
            // A trailing slash means the whole input is a folder and the file name is empty.
            __file = string.Empty;
        }
    }

    /// <summary>
    /// Separates file name in name and extension
    /// </summary>
    public static void SeparateFileNameAndExtension(string __source, out string __filename, out string __extension)
    {
        // Find the last '.'
        int dotPos = __source.LastIndexOf('.');
        // Only the last dot counts. For example, "archive.tar.gz" gives "archive.tar" and "gz",
        // and ".hidden" gives an empty name with extension "hidden".
        if (dotPos < 0)
        {
            // No extension
            __filename = __source;
            __extension = string.Empty;
            return;
        }
        // The dot itself belongs to neither part.
        __filename = __source.Substring(0, dotPos);
        __extension = __source.Substring(dotPos + 1);
    }

    /// <summary>
    /// Chains the two splitters: folder (with trailing '/'), then name and extension of what
    /// remains.
    /// </summary>
    public static void SplitPath(string __source, out string __folder, out string __filename, out string __extension)
    {
        string file;
        Support.SeparatePathAndFileName( __source, out __folder, out file );
        Support.SeparateFileNameAndExtension( file, out __filename, out __extension );
    }
    #endregion Files

    #region Transform
    /// <summary>
    /// Finds a camera, tries all parents first until a camera is found
    /// </summary>
    public static Camera FindCameraInParents(Transform __transform, Camera __default)
    {
        // Starts at the parent, so a camera on __transform itself is not returned. Falls back to
        // __default when no ancestor has one.
        Transform transformWalker = __transform.parent;
        while (transformWalker != null)
        {
            // Uses the Component.camera shortcut on each ancestor.
            if (transformWalker.camera != null)
            {
                return transformWalker.camera;
            }

            transformWalker = transformWalker.parent;
        }

        return __default;
    }
    #endregion Transform

    #region Camera to Texture
    /// <summary>
    /// Copies a render texture's pixels into a managed Color array through a temporary Texture2D.
    /// </summary>
    public static Color[] ReadPixels(RenderTexture __renderTexture)
    {
        Texture2D tex = new Texture2D(__renderTexture.width, __renderTexture.height);

        // ReadPixels reads from whatever RenderTexture is active, so the current one is saved and
        // restored afterwards. Callers rendering elsewhere keep their target.
        RenderTexture oldActive = RenderTexture.active;

        RenderTexture.active = __renderTexture;
        tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
        tex.Apply(false);

        RenderTexture.active = oldActive;

        Color[] pixels = tex.GetPixels();
        // The temporary texture is destroyed at once, because only the copied Color array is
        // returned.
        UnityEngine.Object.DestroyImmediate(tex);

        return pixels;
    }

    /// <summary>
    /// Like ReadPixels above, but the Texture2D itself is returned. The caller holds it and
    /// destroys it when done.
    /// </summary>
    public static Texture2D CreateTextureFromRenderTexture(RenderTexture __renderTexture)
    {
        Texture2D tex = new Texture2D(__renderTexture.width, __renderTexture.height);

        RenderTexture oldActive = RenderTexture.active;

        RenderTexture.active = __renderTexture;
        tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
        tex.Apply(false);

        RenderTexture.active = oldActive;

        return tex;
    }

    /// <summary>
    /// Format and mip chain are chosen by the caller. Apply(__mipMap) rebuilds the mip levels only
    /// when a mip chain was requested.
    /// </summary>
    public static Texture2D CreateTextureFromRenderTexture(RenderTexture __renderTexture, TextureFormat __format, bool __mipMap)
    {
        Texture2D tex = new Texture2D(__renderTexture.width, __renderTexture.height, __format, __mipMap);

        RenderTexture oldActive = RenderTexture.active;

        RenderTexture.active = __renderTexture;
        tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
        tex.Apply(__mipMap);

        RenderTexture.active = oldActive;

        return tex;
    }

    /// <summary>
    /// Reads a __width by __height window starting at the given offset.
    /// </summary>
    public static Texture2D CreateTextureFromRenderTexture(int __offsetX, int __offsetY, int __width, int __height, RenderTexture __renderTexture)
    {
        Texture2D tex = new Texture2D(__width, __height);

        RenderTexture oldActive = RenderTexture.active;
        RenderTexture.active = __renderTexture;
        // On Windows and macOS editor and player builds, the y offset is counted from the opposite
        // edge of the render texture.
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
        {
            // For example, a 512-pixel-high render texture, a 100-pixel window and offset 10 read
            // from y = 402.
            __offsetY = __renderTexture.height - tex.height - __offsetY;
        }

        // The window must fit inside the render texture for the read to cover real pixels.
        tex.ReadPixels(new Rect(__offsetX, __offsetY, tex.width, tex.height), 0, 0);
        tex.Apply(false);

        RenderTexture.active = oldActive;


        return tex;
    }
    #endregion Camera to Texture

    #region FixedUpdate

    /// <summary>
    /// Returns how far along the current frame is relative to the last FixedUpdate.
    /// </summary>
    public static float FixedTimeLerp()
    {
        // We can be certain that time > lastFixedTime since this is called in Update
        float fixedTimeLerp = (Time.time - Time.fixedTime) / Time.fixedDeltaTime;

        // For example, Time.time 1.05, last fixed step at 1.04 and a fixed step of 0.02 give 0.5,
        // halfway to the next fixed update.
        return fixedTimeLerp;
    }
    #endregion FixedUpdate
    #region PersistentDataStorage
    /// <summary>
    /// Sets a list of strings persistent
    /// </summary>
    public static void SetPersistentStringList(string __name, List<string> __source)
    {
        // Joins the entries with ':' into one PlayerPrefs string. An entry that itself contains
        // ':' is read back by GetPersistentStringList as several entries.
        StringBuilder builder = new StringBuilder();

        for(int index = 0; index < __source.Count; index++)
        {
            // The separator goes only between entries, so ["a", "b"] is stored as "a:b".
            if (index > 0)
            builder.Append(':');
            builder.Append(__source[index]);
        }

        // Stored under __name. Writing to disk follows PlayerPrefs' own save rules.
        PlayerPrefs.SetString(__name, builder.ToString());
    }

    public static List<string> GetPersistentStringList(string __name)
    {
        // A missing key reads as empty and gives an empty list.
        string stringList = PlayerPrefs.GetString(__name, string.Empty);

        List<string> source = new List<string>();

        // Both an empty list and a list holding one empty string are stored as "", so both come
        // back as an empty list.
        if ( string.IsNullOrEmpty(stringList) )
        return source;

        // Plain Split keeps empty entries, so "a::b" comes back as three items with an empty
        // middle one.
        string[] elements = stringList.Split(new char[]{ ':' });
        for(int index = 0; index < elements.Length; index++)
        {
            source.Add(elements[index]);
        }

        return source;
    }
    #endregion PersistentDataStorage

    /// <summary>
    /// Creates a new Vector3 as a copy of __vec but with the specified value
    /// </summary>
    public static Vector3 Vec3X(Vector3 __vec, float __val)
    {
        Vector3 result = __vec;
        result.x = __val;

        return result;
    }

    /// <summary>
    /// Creates a new Vector3 as a copy of __vec but with the specified value
    /// </summary>
    public static Vector3 Vec3Y(Vector3 __vec, float __val)
    {
        Vector3 result = __vec;
        result.y = __val;

        return result;
    }

    /// <summary>
    /// Creates a new Vector3 as a copy of __vec but with the specified value
    /// </summary>
    public static Vector3 Vec3Z(Vector3 __vec, float __val)
    {
        Vector3 result = __vec;
        result.z = __val;

        return result;
    }

    /// <summary>
    /// Rotates counter-clockwise by angle degrees using the standard 2D rotation matrix. For
    /// example, (1, 0) rotated by 90 gives about (0, 1).
    /// </summary>
    public static Vector2 RotateVector2(Vector2 vector, float angle)
    {
        // Convert the angle to radians
        angle = angle * (Mathf.PI / 180.0f);

        // Get the rotated x and y
        float cosAngle = Mathf.Cos(angle);
        float sinAngle = Mathf.Sin(angle);

        // x' = x·cos − y·sin and y' = x·sin + y·cos, with the angle already in radians.
        float x = vector.x * cosAngle - vector.y * sinAngle;
        float y = vector.x * sinAngle + vector.y * cosAngle;

        // Return the rotated vector with the new coordinates
        return new Vector2(x, y);
    }

    /// <summary>
    /// Fisher-Yates shuffle method
    /// </summary>
    public static List<T> ShuffleList<T>(List<T> list)
    {
        // Shuffles the list in place and returns the same instance, not a copy.
        int n = list.Count;
        while (n > 1)
        {
            n--;
            // The int overload of Random.Range excludes its upper bound, so k runs from 0 to n and
            // an element may swap with itself, as Fisher–Yates requires.
            int k = UnityEngine.Random.Range(0, n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }

        return list;
    }

    /// <summary>
    /// Calculates the closest point on a line defined by its start and end points, from a given point. If segmentClamp is set to true, the closest point on the line segment will be returned
    /// </summary>
    public static Vector2 GetClosestPointOnLine(Vector2 lineStart, Vector2 lineEnd, Vector2 point, bool segmentClamp)
    {
        // Projects point onto the line through lineStart and lineEnd. The ratio is the
        // projection's position along the segment: 0 at lineStart and 1 at lineEnd. lineStart and
        // lineEnd must differ, since the ratio divides by the squared length.
        Vector2 u = point - lineStart;
        Vector2 v = lineEnd - lineStart;

        float squareLength = v.x * v.x + v.y * v.y; // NOTE: Can also use magnitude squared method if we make the above vectors into Vector3s
        float dotProduct = u.x * v.x + u.y * v.y;

        // For example, start (0,0), end (4,0) and point (6,3) give 24/16 = 1.5: beyond the end on
        // the infinite line, and clamped to 1, the end point, when segmentClamp is set.
        float ratio = dotProduct / squareLength;
        if (segmentClamp)
        {
            ratio = ratio < 0f ? 0f : ratio;
            ratio = ratio > 1f ? 1f : ratio;
        }

        Vector2 closestPoint = lineStart + v * ratio;
        return closestPoint;
    }

    /// <summary>
    /// Calculates the closest point on a line segment (not an infinite line like getClosestPointOnLine) defined by its start and end points, from a given point.
    /// </summary>
    public static Vector3 GetClosestPointOnLineSegment(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
    {
        // 3D segment version that returns an endpoint as soon as the projection falls outside it,
        // instead of clamping the ratio.
        Vector3 u = point - lineStart;
        Vector3 v = lineEnd - lineStart;

        // Dot divided by squared length places the projection. Below 0 is before lineStart and
        // above 1 is past lineEnd.
        float ratio = Vector3.Dot(u, v) / v.sqrMagnitude;

        if (ratio < 0f)
        {
            return lineStart;
        }
        if (ratio > 1f)
        {
            return lineEnd;
        }
        return lineStart + v * ratio;
    }

    /// <summary>
    /// Calculates the closest point on a line segment (not an infinite line like getClosestPointOnLine) defined by its start and end points, from a given point.
    /// </summary>
    public static Vector2 GetClosestPointOnLineSegment2D(Vector2 lineStart, Vector2 lineEnd, Vector2 point)
    {
        // 2D counterpart of GetClosestPointOnLineSegment with the same endpoint rules.
        Vector2 u = point - lineStart;
        Vector2 v = lineEnd - lineStart;

        float ratio = Vector2.Dot(u, v) / v.sqrMagnitude;

        if (ratio < 0f)
        {
            return lineStart;
        }
        if (ratio > 1f)
        {
            return lineEnd;
        }
        return lineStart + v * ratio;
    }

    //Get the distance from a point to a line segment, defined by its end points
    public static float GetPointLineSegmentDistance(Vector2 lineStart, Vector2 lineEnd, Vector2 point)
    {
        // Distance from point to the nearest point on the segment: the distance to an endpoint
        // when the projection falls outside, otherwise the distance to the projection.
        Vector2 u = point - lineStart;
        Vector2 v = lineEnd - lineStart;

        // The Vector2s are widened to Vector3 with z = 0, so the dot product is the same as in 2D.
        float ratio = Vector3.Dot(u, v) / v.sqrMagnitude;

        if (ratio < 0f)
        {
            //Distance from line start
            return (point - lineStart).magnitude;
        }

        if (ratio > 1f)
        {
            //Distance from line end
            return (point - lineEnd).magnitude;
        }

        //Distance from line
        return (point - (lineStart + v * ratio)).magnitude;
    }

    //Get the angle in the range 0-360
    public static float ClampEulerAngle(float angle, float min, float max)
    {
        //Circle the angle/min/max around to a 0-360 space
        angle = Mathf.Repeat(angle, 360);
        // Angle, min and max are first wrapped into 0..360. When the angle lies near 0° (below 90
        // or above 270), values above 180 are shifted to negatives so the clamp range can cross
        // 0°. For example, angle 350, min -20 and max 20 become -10, -20 and 20, clamp leaves -10,
        // and the result is 350.
        min = Mathf.Repeat(min, 360);
        max = Mathf.Repeat(max, 360);

        //These next bits sotre the angle and the min and max as if they are measured from zero.
        //AKA, if the angle is 270, and min and max are 260/280, this says that they are really 90/90.
        if (angle < 90 || angle > 270)
        {
            if (angle > 180)
            {
                angle -= 360;
            }

            if (max > 180)
            {
                max -= 360;
            }

            if (min > 180)
            {
                min -= 360;
            }
        }

        //Calculate the real clamped angle, and put it back into a 0-360 range for future calculations
        angle = Mathf.Clamp(angle, min, max);
        // A negative clamped result is brought back into 0..360.
        if (angle < 0)
        {
            angle += 360;
        }

        return angle;
    }

    /// <summary>
    /// Collects __go and every descendant on __layer, in depth-first order with parents before
    /// their children. Inactive objects are included.
    /// </summary>
    public static GameObject[] FindChildrenWithLayer(GameObject __go, int __layer)
    {
        List<GameObject> goList = new List<GameObject>();

        AddObjectsWithLayer(__go, __layer, goList);

        return goList.ToArray();
    }

    /// <summary>
    /// Recursive worker that appends matches to the shared list passed down from
    /// FindChildrenWithLayer.
    /// </summary>
    private static void AddObjectsWithLayer(GameObject __go, int __layer, List<GameObject> __gos)
    {
        // The object itself is tested before its children, which gives the pre-order result.
        if (__go.layer == __layer)
        {
            __gos.Add(__go);
        }

        //--- Iterate the game object children ---
        foreach (Transform child in __go.transform)
        {
            AddObjectsWithLayer(child.gameObject, __layer, __gos);
        }
    }

    /// <summary>
    /// Creates a texture 2D from a color array
    /// </summary>
    public static Texture2D CreateTexture2D(Color[] pixels, int width, int height)
    {
        // pixels should hold width × height colours in Texture2D's row order. Apply uploads them
        // so the texture can be rendered.
        Texture2D newTexture = new Texture2D(width, height);
        newTexture.SetPixels(pixels);
        newTexture.Apply();

        return newTexture;
    }

    /// <summary>
    /// Computes a point in world space on the specified plane from screen space
    /// </summary>
    public static bool ScreenPointToWorldPlane(Camera __camera, Vector2 __screenPoint, Plane __worldPlane, out Vector3 __worldPlanePos)
    {
        // The output stays at zero when the ray misses the plane.
        __worldPlanePos = Vector3.zero;

        //--- This is temporary while we do not know the depth ---
        Ray ray = __camera.ScreenPointToRay(__screenPoint);
        float rayCastDistance;

        // Plane.Raycast gives false when the ray is parallel to the plane or the plane lies behind
        // the camera. Otherwise the hit is the ray origin plus the returned distance along the
        // direction.
        if (__worldPlane.Raycast(ray, out rayCastDistance))
        {
            __worldPlanePos = ray.origin + ray.direction * rayCastDistance;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Builds the single-bit mask for the object's layer and tests whether that bit is set in
    /// layerMask.
    /// </summary>
    public static bool IsInLayerMask(GameObject obj, LayerMask layerMask)
    {
        //--- Get the layer bit mask of the game object ---
        int objLayerMask = (1 << obj.layer);

        if ((layerMask.value & objLayerMask) > 0)  // Extra round brackets required!
        return true;

        return false;
    }

    /// <summary>
    /// Returns the lowest layer whose bit is set. For example, a mask with bits 3 and 5 gives 3.
    /// </summary>
    public static int LayerMaskToLayer(LayerMask layerMask)
    {
        for(int layer = 0; layer < 32; layer++)
        {
            // Shift binds tighter than '&', so each pass tests one bit of the mask's value.
            if ((layerMask & 1 << layer) != 0)
            return layer;
        }

        //Should never get here...
        return layerMask.value;
    }
    #region BitMasksAndMasks
    /// <summary>
    /// Boolean test if a single bit is flagged
    /// </summary>
    public static bool BitSet(byte __bitmask, int __bit)
    {
        // For example, mask 0b0100 with bit 2 gives true. Bits 0 to 7 are meaningful for a byte.
        return (__bitmask & (1 << __bit)) != 0;
    }

    public static bool BitSet(ushort __bitmask, int __bit)
    {
        return (__bitmask & (1 << __bit)) != 0;
    }

    public static bool BitSet(uint __bitmask, int __bit)
    {
        return (__bitmask & (1 << __bit)) != 0;
    }

    /// <summary>
    /// Flags a single bit
    /// </summary>
    public static byte SetBit(byte __bitmask, int __bit)
    {
        // The cast back to byte drops bits above 7, so only bits 0 to 7 change a byte mask.
        return (byte)(__bitmask |(1 << __bit));
    }

    public static ushort SetBit(ushort __bitmask, int __bit)
    {
        return (ushort)(__bitmask |(1 << __bit));
    }

    public static uint SetBit(uint __bitmask, int __bit)
    {
        // 1u keeps the shift in unsigned arithmetic, so bit 31 sets the top bit of the uint.
        return (__bitmask |(1u << __bit));
    }

    /// <summary>
    /// Sets a single bit
    /// </summary>
    public static byte SetBit(byte __bitmask, int __bit, bool __on)
    {
        // Clears the bit with AND NOT when __on is false, and every other bit is kept.
        if (__on)
        return (byte)(__bitmask |(byte)(1 << __bit));
        else
        return (byte)(__bitmask &~(byte)(1 << __bit));
    }

    public static ushort SetBit(ushort __bitmask, int __bit, bool __on)
    {
        if (__on)
        return (ushort)(__bitmask |(ushort)(1 << __bit));
        else
        return (ushort)(__bitmask &~(ushort)(1 << __bit));
    }

    public static uint SetBit(uint __bitmask, int __bit, bool __on)
    {
        if (__on)
        return(__bitmask |(1u << __bit));
        else
        return(__bitmask &~(1u << __bit));
    }

    /// <summary>
    /// Logs the bitmask in a 32 bit string
    /// </summary>
    public static void PrintBitMask(int __bitmask, string __tag = "")
    {
        // Logs the mask as 32 characters, most significant bit first, optionally followed by a
        // tag.
        string full = string.Empty;

        for(int bit = 31; bit >= 0; bit--)
        {
            // Walks from bit 31 down to 0, so the rightmost character is bit 0.
            full += ((1 << (bit&31)) & __bitmask) != 0 ? "1" : "0";
        }

        if (!string.IsNullOrEmpty(__tag))
        {
            full += " " + __tag;
        }

        Debug.Log(full);
    }

    #endregion BitMasksAndMasks

    #region Directory
    /// <summary>
    /// Returns the last folder name and the file name. For example, "a/b/c.png" gives "b/c.png".
    /// The path needs at least one '/' for both parts to exist.
    /// </summary>
    public static string GetLastDirectoryAndFilename(string file)
    {
        string[] pathParts = file.Split(new char[]{'/'});
        // Uses the last two pieces of the split, which need the path to contain at least one '/'.
        return pathParts[pathParts.Length-2] + "/" + pathParts[pathParts.Length-1];
    }

    /// <summary>
    /// Hashes the UTF-8 bytes of the string with MD5 and returns the digest as lowercase
    /// hexadecimal.
    /// </summary>
    public static string MD5Sum(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);


        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        // MD5 always yields 16 bytes, whatever the input length.
        byte[] hashBytes = md5.ComputeHash(bytes);


        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each byte becomes two hex digits. PadLeft keeps a leading zero, so 0x0A is written
            // "0a".
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        // Sixteen bytes at two digits each already give 32 characters, so the padding adds nothing
        // here.
        return hashString.PadLeft(32, '0');
    }
    #endregion
}

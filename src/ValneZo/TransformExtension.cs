/*
 * Extension methods on Unity's Transform that convert points between screen, world and local space
 * and work with a rectangle in a transform's local space, given by a size and a bottom-left
 * offset. Hit tests bring a screen or world point into local coordinates and compare it with that
 * rectangle or with a circle drawn from it. Anchor helpers come in local, world and screen forms,
 * each passing the local point through TransformPoint and then SpriteCamera. Other helpers create
 * children, walk the hierarchy, and write interpolated position, rotation or scale values without
 * keeping any state.
 */
namespace ValneZo
{
    using System.Collections.Generic;
    using System.Text;

    using UnityEngine;

    public static class TransformExtension
    {
        /// <summary>
        /// Composite format with four slots: name, tag, and the position and Euler angles, which
        /// are each turned into text by their own DebugLog extension before formatting.
        /// </summary>
        private const string DebugText = "Transform(name: {0}, tag: {1}, position: ({2}), rotation: ({3}))";

        /// <summary>
        /// Builds a one-line description from the world position and world Euler angles, laid out
        /// by DebugText.
        /// </summary>
        public static string DebugLog(this Transform transform)
        {
            return string.Format(
                TransformExtension.DebugText,
                transform.name,
                transform.tag,
                transform.position.DebugLog(),
                transform.eulerAngles.DebugLog());

        }

        /// <summary>
        /// Maps the screen point into this transform's local space and returns its squared length,
        /// the squared distance from the local origin in local units, with no square root taken. A
        /// point landing at local (3, 4) gives 25, so callers must compare the result against
        /// squared thresholds.
        /// </summary>
        public static float DistanceToScreenPoint(this Transform transform, Vector2 point)
        {
            point = transform.ScreenToLocalPoint(point);
            return point.sqrMagnitude;
        }

        /// <summary>
        /// Reads the rectangle from an ISizable found on the same transform and delegates to the
        /// explicit-size overload; without one, every point counts as outside.
        /// </summary>
        public static bool IsScreenPointInsideSquare(this Transform transform, Vector2 point)
        {
            var sizable = transform.GetInterfaceComponent<ISizable>();
            if (sizable == null)
            {
                return false;
            }

            var size = sizable.size;
            var offset = sizable.actualOffset;

            return transform.IsScreenPointInsideSquare(size, offset, point);
        }

        /// <summary>
        /// Returns true as soon as any of five points of the sizable lies inside this transform's
        /// rectangle: the sizable transform's pivot, then its four corners in world space. It is an
        /// any-point test, so a sizable that spans the rectangle on all sides with neither pivot
        /// nor corner inside yields false. Each corner comes from the sizable's own size and
        /// actualOffset in its own transform, then is tested in this transform's local space.
        /// </summary>
        public static bool IsSizableInsideSquare(
            this Transform transform,
            Vector2 size,
            Vector2 offset,
            ISizable sizable,
            Transform sizableTransform)
        {
            // A zero local x or y scale collapses the local space, so no world point maps back
            // into it uniquely; such a transform is treated as containing nothing.
            if (Mathf.Abs(transform.localScale.x) < float.Epsilon || Mathf.Abs(transform.localScale.y) < float.Epsilon)
            {
                return false;
            }

            // The pivot is tested first and without the offset, so it can hit even when the offset
            // moves the rectangle away from the pivot.
            if (transform.IsWorldPointInsideSquare(size, offset, sizableTransform.position))
            {
                return true;
            }


            // The bottom-left corner needs only the offset; the other three corners also use the
            // size.
            if (transform.IsWorldPointInsideSquare(size, offset, sizableTransform.BottomLeftPosition(sizable.actualOffset)))
            {
                return true;
            }


            if (transform.IsWorldPointInsideSquare(size, offset, sizableTransform.TopLeftPosition(sizable.size, sizable.actualOffset)))
            {
                return true;
            }


            if (transform.IsWorldPointInsideSquare(size, offset, sizableTransform.BottomRightPosition(sizable.size, sizable.actualOffset)))
            {
                return true;
            }


            if (transform.IsWorldPointInsideSquare(size, offset, sizableTransform.TopRightPosition(sizable.size, sizable.actualOffset)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tests a world point against the rectangle from offset to offset + size in local space,
        /// edges included. The Vector2 parameter drops the world z and the local result is cut back
        /// to x and y, so depth never matters. Example: size (4, 2) with offset (-2, -1) accepts
        /// local x in [-2, 2] and y in [-1, 1]; local (2, 0.5) is inside.
        /// </summary>
        public static bool IsWorldPointInsideSquare(this Transform transform, Vector2 size, Vector2 offset, Vector2 worldPoint)
        {
            if (Mathf.Abs(transform.localScale.x) < float.Epsilon || Mathf.Abs(transform.localScale.y) < float.Epsilon)
            {
                return false;
            }

            worldPoint = transform.WorldToLocalPosition(worldPoint);

            if (worldPoint.x < offset.x || worldPoint.y < offset.y || worldPoint.x > size.x + offset.x || worldPoint.y > size.y + offset.y)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same inclusive rectangle test as the world-point version, but the input is a screen
        /// point carried into local space by ScreenToLocalPoint.
        /// </summary>
        public static bool IsScreenPointInsideSquare(this Transform transform, Vector2 size, Vector2 offset, Vector2 point)
        {
            if (Mathf.Abs(transform.localScale.x) < float.Epsilon || Mathf.Abs(transform.localScale.y) < float.Epsilon)
            {
                return false;
            }

            point = transform.ScreenToLocalPoint(point);

            if (point.x < offset.x || point.y < offset.y || point.x > size.x + offset.x || point.y >size.y + offset.y)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Circle counterpart of the ISizable-driven square test; returns false when no ISizable is
        /// found.
        /// </summary>
        public static bool IsScreenPointInsideCircle(this Transform transform, Vector2 point)
        {
            var sizable = transform.GetInterfaceComponent<ISizable>();
            if (sizable == null)
            {
                return false;
            }

            var size = sizable.size;
            var offset = sizable.actualOffset;

            return transform.IsScreenPointInsideCircle(size, offset, point);
        }

        /// <summary>
        /// The circle is centred on the rectangle's middle, offset + size / 2, with a radius of
        /// half the larger side, so for a non-square size it reaches past the shorter sides. The
        /// test is strict and on squared lengths. Example: size (4, 2), offset (0, 0) gives centre
        /// (2, 1) and radius 2; local (2, 3) sits at squared distance 4, not below 4, so it is
        /// outside.
        /// </summary>
        public static bool IsScreenPointInsideCircle(this Transform transform, Vector3 size, Vector3 offset, Vector2 point)
        {

            if (Mathf.Abs(transform.localScale.x) < float.Epsilon || Mathf.Abs(transform.localScale.y) < float.Epsilon)
            {
                return false;
            }

            point = transform.ScreenToLocalPoint(point);

            float radius = Mathf.Max(size.x, size.y) * 0.5f;
            // The cast to Vector2 drops the z of size and offset so only the x-y plane is
            // compared.
            return (point - (Vector2)(size *0.5f + offset)).sqrMagnitude < radius * radius;
        }

        /// <summary>
        /// The anchor helpers below share one layout: the LocalPosition form computes a point of
        /// the rectangle from offset (its bottom-left) and size, the Position form maps it to world
        /// space with TransformPoint, and the ScreenPoint form sends that world point through
        /// SpriteCamera.WorldToScreenPoint. Bottom-left is the offset itself, so it takes no size.
        /// </summary>
        public static Vector3 BottomLeftPosition(this Transform transform, Vector3 offset = new Vector3())
        {
            return transform.LocalToWorldPosition(BottomLeftLocalPosition(offset));
        }

        public static Vector3 BottomLeftLocalPosition(Vector3 offset = new Vector3())
        {
            return offset;
        }

        public static Vector3 BottomLeftScreenPoint(this Transform transform, Vector3 offset = new Vector3())
        {
            return SpriteCamera.WorldToScreenPoint(transform.BottomLeftPosition(offset));
        }

        public static Vector3 BottomCenterPosition(this Transform transform, Vector3 size, Vector3 offset = new Vector3())
        {
            return transform.LocalToWorldPosition(BottomCenterLocalPosition(size, offset));
        }

        /// <summary>
        /// Half the width to the right of the offset: size (4, 2) with offset (1, 0) gives (3, 0,
        /// 0); offset's z is kept and size's z is unused.
        /// </summary>
        public static Vector3 BottomCenterLocalPosition(Vector3 size, Vector3 offset = new Vector3())
        {
            return offset + Vector3.right * size.x / 2;
        }


        public static Vector3 BottomCenterScreenPoint(this Transform transform, Vector3 size, Vector3 offset = new Vector3())
        {
            return SpriteCamera.WorldToScreenPoint(transform.BottomCenterPosition(size, offset));
        }

        public static Vector3 BottomRightPosition(this Transform transform, Vector3 size, Vector3 offset = new Vector3())
        {
            return transform.LocalToWorldPosition(BottomRightLocalPosition(size, offset));
        }

        public static Vector3 BottomRightLocalPosition(Vector3 size, Vector3 offset = new Vector3())
        {
            // Full width to the right of the offset: size (4, 2), offset (1, 0) gives (5, 0, 0).
            return offset + Vector3.right * size.x;
        }

        public static Vector3 BottomRightScreenPoint(this Transform transform, Vector3 size, Vector3 offset = new Vector3())
        {
            return SpriteCamera.WorldToScreenPoint(transform.BottomRightPosition(size, offset));
        }

        public static Vector3 TopLeftPosition(this Transform transform, Vector3 size, Vector3 offset = new Vector3())
        {
            return transform.LocalToWorldPosition(TopLeftLocalPosition(size, offset));
        }

        public static Vector3 TopLeftLocalPosition(Vector3 size, Vector3 offset = new Vector3())
        {
            // Full height above the offset: size (4, 2), offset (1, 0) gives (1, 2, 0).
            return offset + Vector3.up * size.y;
        }

        public static Vector3 TopLeftScreenPoint(this Transform transform, Vector3 size, Vector3 offset = new Vector3())
        {
            return SpriteCamera.WorldToScreenPoint(transform.TopLeftPosition(size, offset));
        }

        public static Vector3 TopCenterPosition(this Transform transform, Vector3 size, Vector3 offset = new Vector3())
        {
            return transform.LocalToWorldPosition(TopCenterLocalPosition(size, offset));
        }

        public static Vector3 TopCenterLocalPosition(Vector3 size, Vector3 offset = new Vector3())
        {
            // The added vector has z = 0, so only the offset contributes depth; size (4, 2),
            // offset (1, 0) gives (3, 2, 0).
            return offset + new Vector3(size.x / 2f, size.y);
        }

        public static Vector3 TopCenterScreenPoint(this Transform transform, Vector3 size, Vector3 offset = new Vector3())
        {
            return SpriteCamera.WorldToScreenPoint(transform.TopCenterPosition(size, offset));
        }

        public static Vector3 TopRightPosition(this Transform transform, Vector3 size, Vector3 offset = new Vector3())
        {
            return transform.LocalToWorldPosition(TopRightLocalPosition(size, offset));
        }

        public static Vector3 TopRightLocalPosition(Vector3 size, Vector3 offset = new Vector3())
        {
            // Corner opposite the offset: size (4, 2), offset (1, 0) gives (5, 2, 0).
            return offset + new Vector3(size.x, size.y);
        }

        public static Vector3 TopRightScreenPoint(this Transform transform, Vector3 size, Vector3 offset = new Vector3())
        {
            return SpriteCamera.WorldToScreenPoint(transform.TopRightPosition(size, offset));
        }

        public static Vector3 CenterLeftPosition(this Transform transform, Vector3 size, Vector3 offset = new Vector3())
        {
            return transform.LocalToWorldPosition(CenterLeftLocalPosition(size, offset));
        }

        public static Vector3 CenterLeftLocalPosition(Vector3 size, Vector3 offset = new Vector3())
        {
            // Half the height above the offset: size (4, 2), offset (1, 0) gives (1, 1, 0).
            return offset + Vector3.up * size.y / 2;
        }

        public static Vector3 CenterLeftScreenPoint(this Transform transform, Vector3 size, Vector3 offset = new Vector3())
        {
            return SpriteCamera.WorldToScreenPoint(transform.CenterLeftPosition(size, offset));
        }

        /// <summary>
        /// Subtracts the local centre offset straight from the given point, without applying this
        /// transform's rotation or scale to it. Example: centre (10, 5, 0), size (4, 2, 0) and a
        /// zero offset give (8, 4, 0).
        /// </summary>
        public static Vector3 CenterPositionToWorld(this Transform transform, Vector3 size, Vector3 offset, Vector3 center)
        {
            return center - transform.CenterLocalPosition(size, offset);
        }

        public static Vector3 CenterPositionToLocal(this Transform transform, Vector3 size, Vector3 offset, Vector3 center)
        {
            // Same subtraction as CenterPositionToWorld, after which the result is mapped into
            // local space with InverseTransformPoint.
            return transform.WorldToLocalPosition(center - transform.CenterLocalPosition(size, offset));
        }

        public static Vector3 CenterPosition(this Transform transform, Vector3 size, Vector3 offset = new Vector3())
        {
            return transform.LocalToWorldPosition(CenterLocalPosition(size, offset));
        }

        /// <summary>
        /// Ignores the transform and forwards to the static overload, so the centre can also be
        /// reached in extension form.
        /// </summary>
        public static Vector3 CenterLocalPosition(this Transform transform, Vector3 size, Vector3 offset = new Vector3())
        {
            return CenterLocalPosition(size, offset);
        }

        public static Vector3 CenterLocalPosition(Vector3 size, Vector3 offset = new Vector3())
        {
            // Unlike the edge helpers, this halves the whole size vector, so size.z / 2 is added
            // to the depth as well.
            return offset + size / 2;
        }

        public static Vector3 CenterScreenPoint(this Transform transform, Vector3 size, Vector3 offset = new Vector3())
        {
            return SpriteCamera.WorldToScreenPoint(transform.CenterPosition(size, offset));
        }

        public static Vector3 CenterRightPosition(this Transform transform, Vector3 size, Vector3 offset = new Vector3())
        {
            return transform.LocalToWorldPosition(CenterRightLocalPosition(size, offset));
        }

        public static Vector3 CenterRightLocalPosition(Vector3 size, Vector3 offset = new Vector3())
        {
            // Full width and half height above the offset: size (4, 2), offset (1, 0) gives (5, 1,
            // 0).
            return offset + new Vector3(size.x, size.y / 2f);
        }

        public static Vector3 CenterRightScreenPoint(this Transform transform, Vector3 size, Vector3 offset = new Vector3())
        {
            return SpriteCamera.WorldToScreenPoint(transform.CenterRightPosition(size, offset));
        }

        /// <summary>
        /// Picks one of nine world-space anchors from the vertical and horizontal alignment. An
        /// enum value outside the handled cases breaks out and returns Vector3.zero, which cannot
        /// be told apart from an anchor that truly lies at the world origin.
        /// </summary>
        public static Vector3 AlignedPosition(this Transform transform, Vector3 size, Vector3 offset, VerticalAlignment verticalAlignment,
                                              HorizontalAlignment horizontalAlignment)
        {
            switch (verticalAlignment)
            {
                case VerticalAlignment.Bottom:
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            return transform.BottomLeftPosition(offset);
                        case HorizontalAlignment.Center:
                            return transform.BottomCenterPosition(size, offset);
                        case HorizontalAlignment.Right:
                            return transform.BottomRightPosition(size, offset);
                    }
                    break;


                case VerticalAlignment.Center:
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            return transform.CenterLeftPosition(size, offset);
                        case HorizontalAlignment.Center:
                            return transform.CenterPosition(size, offset);
                        case HorizontalAlignment.Right:
                            return transform.CenterRightPosition(size, offset);
                    }
                    break;


                case VerticalAlignment.Top:
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            return transform.TopLeftPosition(size, offset);
                        case HorizontalAlignment.Center:
                            return transform.TopCenterPosition(size, offset);
                        case HorizontalAlignment.Right:
                            return transform.TopRightPosition(size, offset);
                    }
                    break;
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Local-space twin of AlignedPosition with the same nine cases and the same Vector3.zero
        /// fallback; the transform itself is not used.
        /// </summary>
        public static Vector3 AlignedLocalPosition(this Transform transform, Vector3 size, Vector3 offset, VerticalAlignment verticalAlignment,
                                              HorizontalAlignment horizontalAlignment)
        {
            switch (verticalAlignment)
            {
                case VerticalAlignment.Bottom:
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            return BottomLeftLocalPosition(offset);
                        case HorizontalAlignment.Center:
                            return BottomCenterLocalPosition(size, offset);
                        case HorizontalAlignment.Right:
                            return BottomRightLocalPosition(size, offset);
                    }
                    break;


                case VerticalAlignment.Center:
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            return CenterLeftLocalPosition(size, offset);
                        case HorizontalAlignment.Center:
                            return CenterLocalPosition(size, offset);
                        case HorizontalAlignment.Right:
                            return CenterRightLocalPosition(size, offset);
                    }
                    break;


                case VerticalAlignment.Top:
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                            return TopLeftLocalPosition(size, offset);
                        case HorizontalAlignment.Center:
                            return TopCenterLocalPosition(size, offset);
                        case HorizontalAlignment.Right:
                            return TopRightLocalPosition(size, offset);
                    }
                    break;
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Screen to world through SpriteCamera, then world to local with InverseTransformPoint;
        /// LocalToScreenPoint runs the same two steps in reverse order. A Vector2 argument arrives
        /// here with z = 0.
        /// </summary>
        public static Vector3 ScreenToLocalPoint(this Transform transform, Vector3 screenPosition)
        {
            var position = SpriteCamera.ScreenToWorldPoint(screenPosition);
            var localPosition = transform.WorldToLocalPosition(position);
            return localPosition;
        }

        public static Vector3 LocalToScreenPoint(this Transform transform, Vector3 localPosition)
        {
            var position = transform.LocalToWorldPosition(localPosition);
            var screenPosition = SpriteCamera.WorldToScreenPoint(position);
            return screenPosition;
        }

        public static Vector3 WorldToLocalPosition(this Transform transform, Vector3 worldPosition)
        {
            return transform.InverseTransformPoint(worldPosition);
        }

        public static Vector3 LocalToWorldPosition(this Transform transform, Vector3 localPosition)
        {
            return transform.TransformPoint(localPosition);
        }

        /// <summary>
        /// Creates a GameObject carrying the given component types and parents it under this
        /// transform in one object initializer. Assigning Transform.parent keeps the object's world
        /// placement, so localScale is then set to one to undo any scale picked up under a scaled
        /// parent; position and rotation stay as the parenting left them.
        /// </summary>
        public static GameObject CreateChild(this Transform transform, string name = "Created Gameobject", params System.Type[] components)
        {
            return new GameObject(name, components)
                       {
                           transform =
                               {
                                   parent = transform,
                                   localScale = Vector3.one
                               }
                       };
        }

        public static GameObject CreateChild(this Transform transform, Vector3 localPosition, Quaternion rotation, Vector3 scale,
                                             int layer = -1, string name = "Created Gameobject", params System.Type[] components)
        {
            var go = transform.CreateChild(name, components);

            // A layer of -1 means keep the layer the new object already has.
            if (layer != -1)
            {
                go.SetLayerRecursively(layer);
            }

            // Local values are written after parenting, so they are relative to this transform
            // rather than to world space.
            go.transform.localPosition = localPosition;
            go.transform.localRotation = rotation;
            go.transform.localScale = scale;
            return go;
        }

        /// <summary>
        /// Clones the prefab, parents it, then sets local position, rotation and scale and, when
        /// not -1, the layer. The clone is cast to GameObject, so a prefab given as any other
        /// object type yields null; that case is logged as an error with the prefab as context, and
        /// null is returned.
        /// </summary>
        public static GameObject InstantiateChild(this Transform transform, Object childPrefab, Vector3 localPosition, Quaternion rotation, Vector3 scale,
                                                  int layer = -1)
        {
            var go = Object.Instantiate(childPrefab) as GameObject;
            if (go != null)
            {
                // Parenting comes before the local values; in the other order, assigning parent
                // would recompute them to keep the world placement and they would no longer match
                // the arguments.
                go.transform.parent = transform;

                go.transform.localPosition = localPosition;
                go.transform.localRotation = rotation;
                go.transform.localScale = scale;

                if (layer != -1)
                {
                    go.SetLayerRecursively(layer);
                }
            }
            else
            {
                Debug.LogError("could not instantiate " + childPrefab + " at " + localPosition, childPrefab);
            }

            return go;
        }


        /// <summary>
        /// The clone is first placed at localPosition and rotation as world values, then parented,
        /// and the same values are written again as local ones, so the final placement is local.
        /// The layer is set before parenting here. When the clone cannot be cast to TComponentType,
        /// null is returned and, unlike the GameObject overload, nothing is logged.
        /// </summary>
        public static TComponentType InstantiateChild<TComponentType>(this Transform transform, Object childPrefab, Vector3 localPosition, Quaternion rotation, Vector3 scale, int layer = -1) where TComponentType: Component
        {
            var instance = Object.Instantiate(childPrefab, localPosition, rotation) as TComponentType;
            if(instance != null)
            {
                if(layer != -1)
                {
                    instance.gameObject.SetLayerRecursively(layer);
                }

                instance.transform.parent = transform;
                instance.transform.localPosition = localPosition;
                instance.transform.localRotation = rotation;
                instance.transform.localScale = scale;
            }

            return instance;
        }

        /// <summary>
        /// Builds the slash-separated hierarchy path from the root down: Child under Parent under
        /// Root gives "Root/Parent/Child", and a root transform yields just its own name.
        /// </summary>
        public static string GetPath(this Transform transform)
        {
            var builder = new StringBuilder(transform.name);
            InsertParentName(transform, builder);
            return builder.ToString();
        }

        /// <summary>
        /// Goes up one parent per call and inserts that parent's name at the front, so names end up
        /// root first; recursion stops at the root, whose parent is null.
        /// </summary>
        private static void InsertParentName(Transform transform, StringBuilder builder)
        {
            if (transform.parent != null)
            {
                builder.Insert(0, transform.parent.name + "/");
                InsertParentName(transform.parent, builder);
            }
        }


        /// <summary>
        /// Hands the world position to the Vector3 TransformAngleDistance extension; the local
        /// variant below hands over localPosition instead.
        /// </summary>
        public static Vector3 TransformAngleDistance(this Transform transform, float angle, float distance)
        {
            return transform.position.TransformAngleDistance(angle, distance);
        }

        public static Vector3 TransformLocalAngleDistance(this Transform transform, float angle, float distance)
        {
            return transform.localPosition.TransformAngleDistance(angle, distance);
        }

        /// <summary>
        /// Returns the horizontal bearing of target in degrees as seen from this transform: Atan2
        /// of local x over local z gives 0 straight ahead, positive to the right, negative to the
        /// left, up to ±180 behind. Local height is ignored. Example: target at local (1, 0, 1)
        /// gives 45.
        /// </summary>
        public static float Angle(this Transform transform, Transform target)
        {
            Vector3 localPos = transform.InverseTransformPoint(target.position);
            return Mathf.Atan2(localPos.x, localPos.z) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Reads as "this is in front of other": this position is measured in the other's local
        /// space, and only a strictly positive z counts, so a point on the other's pivot plane is
        /// not in front.
        /// </summary>
        public static bool IsInfrontOf(this Transform transform, Transform other)
        {
            Vector3 localPos = other.InverseTransformPoint(transform.position);
            return localPos.z > 0;
        }

        /// <summary>
        /// Steps from the given current value, not from the transform's position, by at most
        /// maxDelta toward positionTo without overshooting. Example: current (0, 0, 0), target (10,
        /// 0, 0), maxDelta 3 sets (3, 0, 0).
        /// </summary>
        public static void MoveTowards(this Transform transform, Vector3 current, Vector3 positionTo, float maxDelta)
        {
            transform.position = Vector3.MoveTowards(current, positionTo, maxDelta);
        }

        /// <summary>
        /// Vector3.RotateTowards turns current toward target by at most maxRadiansDelta in
        /// direction and maxMagnitudeDelta in length; the resulting vector is written to
        /// eulerAngles as is.
        /// </summary>
        public static void RotateTowards(this Transform transform, Vector3 current, Vector3 target,
		                                 float maxRadiansDelta, float maxMagnitudeDelta)
        {
            transform.eulerAngles = Vector3.RotateTowards(current, target, maxRadiansDelta, maxMagnitudeDelta);
        }

        /// <summary>
        /// Returns a new list on each call with the direct children in sibling order; grandchildren
        /// are not included, and an empty list comes back when there are none. Later reparenting
        /// does not change a list already returned.
        /// </summary>
        public static List<Transform> GetChildren(this Transform transform)
        {
            var count = transform.childCount;
            var children = new List<Transform>();
            for (int i = 0; i < count; i++)
            {
                children.Add(transform.GetChild(i));
            }

            return children;
        }

        /// <summary>
        /// null when there are no children, otherwise the child at sibling index 0.
        /// </summary>
        public static Transform GetFirstChild(this Transform transform)
        {
            if (transform.IsParent())
            {
                return transform.GetChild(0);
            }

            return null;
        }

        /// <summary>
        /// null when there are no children, otherwise the child at the last sibling index.
        /// </summary>
        public static Transform GetLastChild(this Transform transform)
        {
            var count = transform.childCount;

            if (count > 0)
            {
                return transform.GetChild(count - 1);
            }

            return null;
        }

        public static bool IsParent(this Transform __transform)
        {
            return __transform.childCount > 0;
        }

        /// <summary>
        /// The Tween methods write one value from Math.Tween, picked by a TweenType or an
        /// AnimationCurve, onto the matching property, and keep no state; the caller passes start,
        /// end and time on every call. The null check uses Unity's overloaded comparison, so a
        /// destroyed transform is skipped as well as a missing one.
        /// </summary>
        public static void TweenPosition(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time, TweenType type)
		{
		    if (transform != null)
		    {
		        transform.position = Math.Tween(positionFrom, positionTo, time, type);
		    }
		}

        public static void TweenLocalPosition(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time, AnimationCurve curve)
		{
		    if (transform != null)
		    {
		        transform.localPosition = Math.Tween(positionFrom, positionTo, time, curve);
		    }
		}

        public static void TweenLocalPosition(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time, TweenType type)
		{
		    if (transform != null)
		    {
		        transform.localPosition = Math.Tween(positionFrom, positionTo, time, type);
		    }
		}

		public static void TweenLocalScale(this Transform transform, Vector3 scaleFrom, Vector3 scaleTo, float time, TweenType type)
		{
		    if (transform != null)
		    {
		        transform.localScale = Math.Tween(scaleFrom, scaleTo, time, type);
		    }
		}

        public static void TweenLocalScale(this Transform transform, Vector3 scaleFrom, Vector3 scaleTo, float time, AnimationCurve curve)
		{
		    if (transform != null)
		    {
		        transform.localScale = Math.Tween(scaleFrom, scaleTo, time, curve);
		    }
		}

		/// <summary>
		/// Vector3 overloads treat the values as Euler angles and write eulerAngles or
		/// localEulerAngles; the Quaternion overloads below write rotation or localRotation
		/// directly.
		/// </summary>
		public static void TweenRotation(this Transform transform, Vector3 rotationFrom, Vector3 rotationTo, float time, TweenType type)
		{
		    if (transform != null)
		    {
		        transform.eulerAngles = Math.Tween(rotationFrom, rotationTo, time, type);
		    }
		}

		public static void TweenLocalRotation(this Transform transform, Vector3 rotationFrom, Vector3 rotationTo, float time, TweenType type)
		{
		    if(transform!=null)
		    {
                transform.localEulerAngles = Math.Tween(rotationFrom, rotationTo, time, type);
            }
		}

        public static void TweenLocalRotation(this Transform transform, Vector3 rotationFrom, Vector3 rotationTo, float time, AnimationCurve curve)
        {
            if (transform != null)
            {
                transform.localEulerAngles = Math.Tween(rotationFrom, rotationTo, time, curve);
            }
        }

        public static void TweenRotation(this Transform transform, Quaternion rotationFrom, Quaternion rotationTo, float time, TweenType type)
		{
		    if (transform != null)
		    {
		        transform.rotation = Math.Tween(rotationFrom, rotationTo, time, type);
		    }
		}

		public static void TweenLocalRotation(this Transform transform, Quaternion rotationFrom, Quaternion rotationTo, float time, TweenType type)
		{
		    if (transform != null)
		    {
		        transform.localRotation = Math.Tween(rotationFrom, rotationTo, time, type);
		    }
		}

		/// <summary>
		/// From here on the helpers have no null check, so they need a live transform. Each writes
		/// whatever the named Math function returns for the given time.
		/// </summary>
		public static void LerpPosition(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time)
		{
			transform.position = Math.Vector3Lerp(positionFrom, positionTo, time);
		}

		public static void LerpLocalPosition(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time)
		{
			transform.localPosition = Math.Vector3Lerp(positionFrom, positionTo, time);
		}

		public static void LerpScale(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time)
		{
			transform.localScale = Math.Vector3Lerp(positionFrom, positionTo, time);
		}

		public static void LerpRotation(this Transform transform, Quaternion positionFrom, Quaternion rotationTo, float time)
		{
			// Quaternion.Lerp clamps time to [0, 1] and returns a normalized rotation.
			transform.rotation = Quaternion.Lerp(positionFrom, rotationTo, time);
		}

		public static void LerpRotation(this Transform transform, Vector3 positionFrom, Vector3 rotationTo, float time)
		{
			// Euler-angle overloads interpolate the three angles as a Vector3 and turn the result
			// into a rotation with Quaternion.Euler.
			transform.rotation = Quaternion.Euler(Math.Vector3Lerp(positionFrom, rotationTo, time));
		}

		public static void HermitePosition(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time)
		{
			transform.position = Math.Vector3Hermite(positionFrom, positionTo, time);
		}

		public static void HermiteRotation(this Transform transform, Quaternion positionFrom, Quaternion rotationTo, float time)
		{
			// Quaternion inputs are first turned into Euler angles, then interpolated as vectors
			// just like the Vector3 overload.
			transform.rotation = Quaternion.Euler(Math.Vector3Hermite(positionFrom.eulerAngles, rotationTo.eulerAngles, time));
		}

		public static void HermiteRotation(this Transform transform, Vector3 positionFrom, Vector3 rotationTo, float time)
		{
			transform.rotation = Quaternion.Euler(Math.Vector3Hermite(positionFrom, rotationTo, time));
		}

		/// <summary>
		/// Sinerp helpers mirror the Lerp layout: position forms write position or localPosition,
		/// the scale form localScale, and both rotation forms go through Euler angles.
		/// </summary>
		public static void SinerpPosition(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time)
		{
			transform.position = Math.Vector3Sinerp(positionFrom, positionTo, time);
		}

		public static void SinerpLocalPosition(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time)
		{
			transform.localPosition = Math.Vector3Sinerp(positionFrom, positionTo, time);
		}

		public static void SinerpRotation(this Transform transform, Quaternion positionFrom, Quaternion rotationTo, float time)
		{
			transform.rotation = Quaternion.Euler(Math.Vector3Sinerp(positionFrom.eulerAngles, rotationTo.eulerAngles, time));
		}

		public static void SinerpRotation(this Transform transform, Vector3 positionFrom, Vector3 rotationTo, float time)
		{
			transform.rotation = Quaternion.Euler(Math.Vector3Sinerp(positionFrom, rotationTo, time));
		}

		public static void SinerpLocalScale(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time)
		{
			transform.localScale = Math.Vector3Sinerp(positionFrom, positionTo, time);
		}

		/// <summary>
		/// Coserp helpers follow the same layout for world position and rotation only.
		/// </summary>
		public static void CoserpPosition(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time)
		{
			transform.position = Math.Vector3Coserp(positionFrom, positionTo, time);
		}

		public static void CoserpRotation(this Transform transform, Quaternion positionFrom, Quaternion rotationTo, float time)
		{
			transform.rotation = Quaternion.Euler(Math.Vector3Coserp(positionFrom.eulerAngles, rotationTo.eulerAngles, time));
		}

		public static void CoserpRotation(this Transform transform, Vector3 positionFrom, Vector3 rotationTo, float time)
		{
			transform.rotation = Quaternion.Euler(Math.Vector3Coserp(positionFrom, rotationTo, time));
		}

		/// <summary>
		/// Berp helpers cover world and local position, local scale and both rotation forms.
		/// </summary>
		public static void BerpPosition(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time)
		{
			transform.position = Math.Vector3Berp(positionFrom, positionTo, time);
		}

		public static void BerpLocalPosition(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time)
		{
			transform.localPosition = Math.Vector3Berp(positionFrom, positionTo, time);
		}

		public static void BerpLocalScale(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time)
		{
			transform.localScale = Math.Vector3Berp(positionFrom, positionTo, time);
		}

		public static void BerpRotation(this Transform transform, Quaternion positionFrom, Quaternion rotationTo, float time)
		{
			transform.rotation = Quaternion.Euler(Math.Vector3Berp(positionFrom.eulerAngles, rotationTo.eulerAngles, time));
		}

		public static void BerpRotation(this Transform transform, Vector3 positionFrom, Vector3 rotationTo, float time)
		{
			transform.rotation = Quaternion.Euler(Math.Vector3Berp(positionFrom, rotationTo, time));
		}

		/// <summary>
		/// Clerp helpers cover world position and both rotation forms; Quaternion inputs again pass
		/// through eulerAngles first.
		/// </summary>
		public static void ClerpPosition(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time)
		{
			transform.position = Math.Vector3Clerp(positionFrom, positionTo, time);
		}

		public static void ClerpRotation(this Transform transform, Quaternion positionFrom, Quaternion rotationTo, float time)
		{
			transform.rotation = Quaternion.Euler(Math.Vector3Clerp(positionFrom.eulerAngles, rotationTo.eulerAngles, time));
		}

		public static void ClerpRotation(this Transform transform, Vector3 positionFrom, Vector3 rotationTo, float time)
		{
			transform.rotation = Quaternion.Euler(Math.Vector3Clerp(positionFrom, rotationTo, time));
		}

		/// <summary>
		/// SmoothStep helpers cover world position and both rotation forms, with the same Euler
		/// conversion for rotations.
		/// </summary>
		public static void SmoothStepPosition(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time)
		{
			transform.position = Math.Vector3SmoothStep(positionFrom, positionTo, time);
		}

		public static void SmoothStepRotation(this Transform transform, Quaternion positionFrom, Quaternion rotationTo, float time)
		{
			transform.rotation = Quaternion.Euler(Math.Vector3SmoothStep(positionFrom.eulerAngles, rotationTo.eulerAngles, time));
		}

		public static void SmoothStepRotation(this Transform transform, Vector3 positionFrom, Vector3 rotationTo, float time)
		{
			transform.rotation = Quaternion.Euler(Math.Vector3SmoothStep(positionFrom, rotationTo, time));
		}
    }

}

/*
 * Moves a gizmo along a line out from its handler: an angle and a distance tween give its closed
 * and opened local positions. Copies carry both values along with the base settings, and in the
 * scene view the gizmo draws the line between the two distances.
 */
using UnityEngine;

namespace ValneZo
{
    [System.Serializable]
    public class DistanceGizmo : AbstractGizmo
    {
        // Distance for min to max
        public float angle;
        /// <summary>
        /// min is the closed distance and max the opened one; fromTween and toTween drive the
        /// movement while opening and closing.
        /// </summary>
        public FloatTween distance;

        public DistanceGizmo()
            : base()
        {
            angle = 0f;
            distance = new FloatTween(0f, 300f, TweenType.Bounce, TweenType.EaseEnd);
        }

        public DistanceGizmo(GameObject gizmo, DistanceGizmo prefab)
            : base(gizmo, prefab)
        {
        }

        public override void Copy(IGizmo gizmo)
        {
            DistanceGizmo other = gizmo as DistanceGizmo;
            if (other != null)
            {
                angle = other.angle;
                // Own fields are copied first, then the base settings; a source that is not a
                // DistanceGizmo leaves this gizmo's angle and distance unchanged.
                distance = other.distance;
            }

            base.Copy(gizmo);
        }

        #region Abstract Implementation
        public override IGizmo CreateCopy(GameObject gameObject)
        {
            return new DistanceGizmo(gameObject, this);
        }

        public override Vector3 MinimumPosition()
        {
            return Vector3.up.TransformAngleDistance(angle, distance.min);
        }

        public override Vector3 MaximumPosition()
        {
            return Vector3.up.TransformAngleDistance(angle, distance.max);
        }

        protected override TweenType LocalPositionFromTween()
        {
            return distance.fromTween;
        }

        protected override TweenType LocalPositionToTween()
        {
            return distance.toTween;
        }

        public override void DrawGizmos(Transform transform)
        {
            // Uses the given transform's TransformLocalAngleDistance, so the drawn line follows
            // that transform's placement rather than the gizmo object.
            Vector3 start = transform.position + transform.TransformLocalAngleDistance(angle, distance.min);
            Vector3 end = transform.position + transform.TransformLocalAngleDistance(angle, distance.max);
            Gizmos.DrawLine(start, end);
        }
        #endregion
    }
}

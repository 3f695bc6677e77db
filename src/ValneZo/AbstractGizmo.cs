/*
 * Gives every gizmo its shared state and its open and close animation. A gizmo wraps a spawned
 * GameObject, tracks open, opening and closing flags, and moves that object between a minimum and
 * a maximum pose of position, rotation and scale. When the total time is zero, Open and Close set
 * the end pose at once. Otherwise they run a coroutine on the given MonoBehaviour that tweens
 * after a delay, then snap the position and notify the handler. Each animation aborts once the
 * other one starts, because each watches the other's flag. Subclasses supply positions, position
 * tween types, copying and scene drawing.
 */
using UnityEngine;
using System.Collections;

namespace ValneZo
{
    public abstract class AbstractGizmo : IGizmo
    {
        [SerializeField] GameObject _gizmo;
        [SerializeField] int _id;
        [SerializeField]
        bool _isSnapPosition = true;
        [SerializeField]
        float _depth;

        /// <summary>
        /// min gives the closed scale and max the opened one; fromTween is used while opening and
        /// toTween while closing.
        /// </summary>
        public Vector3Tween scale;
        public Vector3Tween rotation;

        public float openTime = 0.25f;
        public float openDelay;

        public float closeTime = 0.25f;
        public float closeDelay;

        /// <summary>
        /// When false, rotation is neither tweened nor set on open or close, and UpdateRotation
        /// resets world rotation instead.
        /// </summary>
        public bool isAllowRotation = true;

        public AbstractGizmo()
        {
            scale = new Vector3Tween(Vector3.zero, Vector3.one, TweenType.Bounce, TweenType.EaseEnd);
            rotation = new Vector3Tween(Vector3.zero, Vector3.zero, TweenType.Lerp, TweenType.Lerp);

            openDelay = 0f;
            openTime = 0.25f;

            closeDelay = 0f;
            closeTime = 0.25f;
        }

        /// <summary>
        /// Used by CreateCopy: binds the new object, then takes its settings from prefab. This
        /// constructor does not chain to the default one, so a prefab that is not an AbstractGizmo
        /// leaves scale and rotation unset.
        /// </summary>
        public AbstractGizmo(GameObject gameObject, IGizmo prefab)
        {
            gizmo = gameObject;
            Copy(prefab);
        }

        public GameObject gizmo
        {
            get { return _gizmo; }
            set { _gizmo = value; }
        }

        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

        public bool isSnapPosition
        {
            get { return _isSnapPosition; }
            set { _isSnapPosition = value; }
        }

        public float depth
        {
            get { return _depth; }
            set { _depth = value; }
        }

        public bool isOpen { get; set; }
        /// <summary>
        /// Only the inverse of isOpen, so a gizmo that is opening or closing reports closed.
        /// </summary>
        public bool isClosed { get { return !isOpen; } set { isOpen = !value; } }

        public bool isOpening { get; set; }
        public bool isClosing { get; set; }

        public float totalOpenTime
        {
            // Example: openDelay 0 and openTime 0.25 give 0.25, which is above zero, so Open
            // animates.
            get { return openDelay + openTime; }
        }
        public float totalCloseTime
        {
            get { return closeDelay + closeTime; }
        }

        public virtual void Copy(IGizmo gizmo)
        {
            // The GameObject is not copied, so a clone keeps the object it was given.
            AbstractGizmo other = gizmo as AbstractGizmo;
            if (other == null) { return; }

            id = other.id;
            depth = other.depth;
            isSnapPosition = other.isSnapPosition;

            scale = other.scale;
            rotation = other.rotation;

            openDelay = other.openDelay;
            openTime = other.openTime;

            closeDelay = other.closeDelay;
            closeTime = other.closeTime;

            isAllowRotation = other.isAllowRotation;
        }

        public void UpdatePosition()
        {
            Vector3 position = MaximumPosition();
            // Replaces z with depth, so the gizmo sits on its own layer at the opened spot.
            position.z = depth;

            gizmo.transform.localPosition = position;
        }

        public void UpdateRotation()
        {
            if (isAllowRotation)
            {
                Vector3 newRotation = MaximumRotation();
                gizmo.transform.localEulerAngles = newRotation;
            }
            else
            {
                // Sets world rotation, so the gizmo stays unrotated whatever its parent does.
                gizmo.transform.rotation = Quaternion.identity;
            }
        }

        #region Position, Scale and Rotation

        public Vector3 MinimumScale() { return scale.min; }
        public Vector3 MaximumScale() { return scale.max; }

        public Vector3 MinimumRotation() { return rotation.min; }
        public Vector3 MaximumRotation() { return rotation.max; }

        public bool MoveDelta(Vector3 delta)
        {
            if (gizmo != null)
            {
                // Moves in the parent's local space; the method returns false when no object is
                // bound.
                gizmo.transform.localPosition += delta;

                return true;
            }

            return false;
        }

        #endregion

        #region Open
        private void SetOpenClose(bool isOpen, bool isOpening, bool isClosing)
        {
            this.isOpen = isOpen;
            this.isOpening = isOpening;
            this.isClosing = isClosing;
        }

        public void Open(
            MonoBehaviour behaviour,
            IGizmoHandler gizmoHandler
            )
        {
            // Clearing isClosing here is what stops a running close coroutine at its next frame.
            SetOpenClose(false, true, false);
            if (totalOpenTime > 0f)
            {
                // The coroutine runs on behaviour, so it stops if that behaviour's object is
                // disabled or destroyed.
                behaviour.StartCoroutine(OpenOverTime(gizmoHandler));
            }
            else
            {
                Transform transform = gizmo.transform;
                // With zero total time, the end pose is applied at once, with z taken from depth.
                transform.localPosition = ((Vector2)MaximumPosition()).Vector3XY(depth);
                if (isAllowRotation)
                    transform.localEulerAngles = MaximumRotation();
                transform.localScale = MaximumScale();

                EndOpening(gizmoHandler);
            }
        }

        private void EndOpening(IGizmoHandler gizmoHandler)
        {
            // Without an object it returns early, leaving isOpening set and notifying no one.
            if (gizmo == null) { return; }

            Transform transform = gizmo.transform;

            // Snaps the final world position through Support.Snap with 2f for each axis.
            if ((isSnapPosition) && (transform != null))
                transform.position = Support.Snap(transform.position, 2f, 2f, 2f);

            SetOpenClose(true, false, false);

            // gizmoHandler must not be null here, unlike in EndClosing, which checks.
            gizmoHandler.OnGizmoOpened(this);
        }

        private IEnumerator OpenOverTime(IGizmoHandler gizmoHandler)
        {
            Transform gizmoTransform = gizmo.transform;
            // Start and end are captured before the delay, so pose changes made during the delay
            // are not picked up.
            Vector3 startPosition = ((Vector2)MinimumPosition()).Vector3XY(depth);
            Vector3 endPosition = ((Vector2)MaximumPosition()).Vector3XY(depth);

            // The target is snapped in local coordinates; EndOpening snaps again in world space.
            if ((isSnapPosition) && (gizmoTransform != null))
                endPosition = Support.Snap(endPosition, 2f, 2f, 2f);

            Vector3 startRotation = MinimumRotation();
            Vector3 endRotation = MaximumRotation();
            Vector3 startScale = MinimumScale();
            Vector3 endScale = MaximumScale();

            yield return new WaitForSeconds(openDelay);

            float lerp = 0.0f;
            // Example: openTime 0.25 gives rate 4. At 60 frames per second each frame adds about
            // 0.067, so the tween takes about 15 frames, and the last step can push lerp slightly
            // past 1.
            float rate = 1 / openTime;

            while (lerp <= 1f
                && isOpening)
            {
                // Yields before each step, so every step uses that frame's deltaTime.
                yield return null;

                if (isClosing)
                {
                    // Close sets isClosing, so an interrupted open stops here and leaves the pose
                    // where it had reached.
                    break;
                }

                lerp += Time.deltaTime * rate;

                gizmoTransform.TweenLocalPosition(startPosition, endPosition, lerp, LocalPositionFromTween());
                if (isAllowRotation)
                    gizmoTransform.TweenLocalRotation(startRotation, endRotation, lerp, rotation.fromTween);
                gizmoTransform.TweenLocalScale(startScale, endScale, lerp, scale.fromTween);
            }

            // Skipped when Close interrupted the open, so no OnGizmoOpened arrives for an aborted
            // open.
            if (isOpening)
            {
                EndOpening(gizmoHandler);
            }
        }
        #endregion

        #region Close
        public void Close(
            MonoBehaviour behaviour,
            IGizmoHandler gizmoHandler
            )
        {
            // Clears isOpening, which stops any open coroutine at its next frame.
            SetOpenClose(false, false, true);
            if (totalCloseTime > 0f)
            {
                behaviour.StartCoroutine(CloseOverTime(gizmoHandler));
            }
            else
            {
                Transform transform = gizmo.transform;
                transform.localPosition = ((Vector2)MinimumPosition()).Vector3XY(depth);
                if (isAllowRotation)
                    transform.localEulerAngles = MinimumRotation();
                transform.localScale = MinimumScale();

                EndClosing(gizmoHandler);
            }
        }

        private void EndClosing(IGizmoHandler gizmoHandler)
        {
            if (gizmo == null) { return; }

            Transform transform = gizmo.transform;

            if ((isSnapPosition) && (transform != null))
                transform.position = Support.Snap(transform.position, 2f, 2f, 2f);

            // All flags false: closed and idle.
            SetOpenClose(false, false, false);

            // A null handler is allowed on the closing path.
            if (gizmoHandler != null)
                gizmoHandler.OnGizmoClosed(this);
        }

        private IEnumerator CloseOverTime(IGizmoHandler gizmoHandler)
        {
            Transform gizmoTransform = gizmo.transform;

            // Starts from the current pose rather than the maximum, so closing mid-open animates
            // from wherever the gizmo had reached.
            Vector3 startPosition = ((Vector2)gizmoTransform.localPosition).Vector3XY(depth);
            // The target is not snapped here, unlike when opening; EndClosing snaps only the final
            // world position.
            Vector3 endPosition = ((Vector2)MinimumPosition()).Vector3XY(depth);

            Vector3 startRotation = gizmoTransform.localEulerAngles;
            Vector3 endRotation = MinimumRotation();
            Vector3 startScale = gizmoTransform.localScale;
            Vector3 endScale = MinimumScale();

            yield return new WaitForSeconds(closeDelay);

            float lerp = 0.0f;
            float rate = 1.0f / closeTime;

            while (lerp <= 1f
                && isClosing)
            {
                yield return null;

                // Open sets isOpening, so a reopen interrupts this close.
                if (isOpening)
                {
                    break;
                }

                lerp += Time.deltaTime * rate;

                gizmoTransform.TweenLocalPosition(startPosition, endPosition, lerp, LocalPositionToTween());
                if (isAllowRotation)
                    gizmoTransform.TweenLocalRotation(startRotation, endRotation, lerp, rotation.toTween);
                gizmoTransform.TweenLocalScale(startScale, endScale, lerp, scale.toTween);
            }

            // Only a close that Open did not interrupt finishes and notifies.
            if (!isOpening)
            {
                EndClosing(gizmoHandler);
            }
        }
        #endregion

        #region Abstract Methods
        /// <summary>
        /// Returns a new gizmo bound to gameObject, carrying this gizmo's settings.
        /// </summary>
        public abstract IGizmo CreateCopy(GameObject gameObject);

        /// <summary>
        /// Closed and opened local positions; the animations use only x and y from these, with z
        /// taken from depth.
        /// </summary>
        public abstract Vector3 MinimumPosition();
        public abstract Vector3 MaximumPosition();

        /// <summary>
        /// Tween types for movement while opening and while closing, respectively.
        /// </summary>
        protected abstract TweenType LocalPositionFromTween();
        protected abstract TweenType LocalPositionToTween();

        public abstract void DrawGizmos(Transform transform);
        #endregion
    }
}

/*
 * Computes the local-position range a gizmo spans, scaled to the size of an ISizable found through
 * GetInterfaceComponentInParents on the gizmo object. MinimumPosition and MaximumPosition add the
 * size and offset of the largest ISizable on the gizmo's own transform. They align the result by
 * the chosen vertical and horizontal alignment, scale it by the tween's min or max, and then add a
 * fixed offset. The position tween's from and to tween types are handed to the base class through
 * the overrides.
 */
using UnityEngine;

namespace ValneZo {
	[System.Serializable]
	public class PositionGizmo : AbstractGizmo {
		public FloatTween position;
		public Vector3 offset;
		public VerticalAlignment verticalAlignment;
		public HorizontalAlignment horizontalAlignment;
		
		public PositionGizmo() {
			position = new FloatTween(0f, 1f, TweenType.Bounce, TweenType.EaseEnd);
			offset = Vector3.zero;
			verticalAlignment = VerticalAlignment.Center;
			horizontalAlignment = HorizontalAlignment.Center;
		}
		
		/// <summary>
		/// CreateCopy uses this to build a new gizmo on another GameObject, with this instance as
		/// the prefab.
		/// </summary>
		public PositionGizmo(GameObject gizmo, PositionGizmo prefab):base(gizmo, prefab) {}
		
		public override void Copy (IGizmo gizmo) {
			PositionGizmo positionGizmo = gizmo as PositionGizmo;
			// Alignment, tween and offset are copied only when the source is a PositionGizmo.
			// base.Copy runs in every case.
			if(positionGizmo != null) {
				verticalAlignment = positionGizmo.verticalAlignment;
				horizontalAlignment = positionGizmo.horizontalAlignment;
				position = positionGizmo.position;
				offset = positionGizmo.offset;
			}
			
			base.Copy(gizmo);
		}
		
		public override IGizmo CreateCopy (GameObject gameObject) {
			return new PositionGizmo(gameObject, this);
		}
		
		public override Vector3 MinimumPosition () {
			if(gizmo != null) {
				ISizable sizable = gizmo.GetInterfaceComponentInParents<ISizable>();
				if(sizable != null) {
					return Minimum(gizmo.transform, sizable.size, sizable.actualOffset);
				}
			}
			// Without a gizmo object, or without an ISizable found for it, the range collapses to
			// the origin.
			return Vector3.zero;
		}
		
		private Vector3 Minimum(Transform transform, Vector2 size, Vector3 actualOffset) {
			ISizable largetsComponent = GetLargetsComponent();
			if(largetsComponent != null) {
				size += largetsComponent.size;
				actualOffset += largetsComponent.actualOffset;
			}
			// For example, an aligned position of (4,0,0) with position.min 0.5 and offset (0,1,0)
			// gives (2,1,0).
			Vector3 divided = transform.AlignedLocalPosition(size, actualOffset, verticalAlignment, horizontalAlignment) * position.min;
			return divided + offset;
		}
		
		public override Vector3 MaximumPosition () {
			if(gizmo != null) {
				ISizable sizable = gizmo.GetInterfaceComponentInParents<ISizable>();
				if(sizable != null) {
					return Maximum(gizmo.transform, sizable.size, sizable.actualOffset);
				}
			}
			return Vector3.zero;
		}
		#region getters
		private ISizable GetLargetsComponentInParents() {
			ISizable[] components = gizmo.GetInterfaceComponentsInParents<ISizable>();
			ISizable biggest = null;
			for(int i = 0; i < components.Length; i++) {
				ISizable sizable = components[i];
				if(biggest == null || sizable.size.sqrMagnitude > biggest.size.sqrMagnitude) {
					biggest = sizable;
				}
			}
			return biggest;
		}
		
		private Vector3 Maximum(Transform transform, Vector2 size, Vector3 actualOffset) {
			ISizable largetsComponent = GetLargetsComponent();
			if(largetsComponent != null) {
				size += largetsComponent.size;
				actualOffset += largetsComponent.actualOffset;
			}
			Vector3 divided = transform.AlignedLocalPosition(size, actualOffset, verticalAlignment, horizontalAlignment) * position.max;
			return divided + offset;
		}
		
		private ISizable GetLargetsComponent() {
			ISizable[] components = gizmo.transform.GetInterfaceComponents<ISizable>();
			ISizable biggest = null;
			for(int i = 0; i < components.Length; i++) {
				ISizable sizable = components[i];
				// Largest means the greatest squared length of size. On a tie the earlier
				// component stays, so (3,4) and (5,0) both give 25 and the first is kept. An empty
				// array yields null.
				if(biggest == null || sizable.size.sqrMagnitude > biggest.size.sqrMagnitude) {
					biggest = sizable;
				}
			}
			return biggest;
		}
		#endregion
		#region overrides
		protected override TweenType LocalPositionFromTween () {
			return position.fromTween;
		}

		protected override TweenType LocalPositionToTween () {
			return position.toTween;
		}
		#endregion
		#region ISelectable implementation
		public override void DrawGizmos(Transform transform) {
			// Draws from a fixed 100 by 100 size and a (-50,0) offset instead of a real ISizable,
			// then shifts both ends to world space by adding transform.position. Minimum and
			// Maximum still add the gizmo object's own largest ISizable.
			Gizmos.DrawLine(transform.position + Minimum(transform, Vector2.one * 100, new Vector3(-50, 0)), transform.position + Maximum(transform, Vector2.one * 100, new Vector3(-50, 0)));
		}
		#endregion
	}
}

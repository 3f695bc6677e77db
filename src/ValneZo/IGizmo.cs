/*
 * A gizmo attached to a GameObject, with an id, depth, snapping flag and separate open, opening,
 * closed and closing flags, plus total open and close times. It can copy another gizmo or create a
 * copy on a GameObject. It updates its position and rotation, exposes minimum and maximum
 * position, scale and rotation, and reports whether a MoveDelta was applied. Open and Close take
 * the driving behaviour and the IGizmoHandler that receives the callbacks.
 */
using UnityEngine;

namespace ValneZo
{
	public interface IGizmo
	{		
		GameObject	gizmo { get; set; }

		int			id { get; set; }
		bool		isSnapPosition{ get; set; }

		float depth { get; set; }
		
		bool		isOpen { get; set; }
		bool		isOpening { get; set; }
		
		bool		isClosed { get; set; }
		bool		isClosing { get; set; }

		float 		totalOpenTime { get; }
		float 		totalCloseTime { get; }

		void Copy(IGizmo gizmo);
		
		IGizmo CreateCopy(GameObject gameObject);
		
		void UpdatePosition();
		void UpdateRotation();
		
		Vector3 MinimumPosition();
		Vector3 MaximumPosition();
		
		Vector3 MinimumScale();
		Vector3 MaximumScale();

		Vector3 MinimumRotation();
		Vector3 MaximumRotation();

		bool MoveDelta(Vector3 delta);

		void Open(MonoBehaviour behaviour, IGizmoHandler gizmoHandler);
		
		void Close(MonoBehaviour behaviour, IGizmoHandler gizmoHandler);

		void DrawGizmos(Transform transform);
	}
}

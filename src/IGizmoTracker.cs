/*
 * Lets an object report the position that its gizmo should use.
 */
using UnityEngine;

public interface IGizmoTracker
{
	Vector3 GetGizmoPosition();
}

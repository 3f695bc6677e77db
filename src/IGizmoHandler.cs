/*
 * Callbacks a gizmo owner receives when a gizmo is added, opens or closes, with events both before
 * and after each change, plus a check on whether a gizmo prefab may spawn.
 */
using UnityEngine;

public interface IGizmoHandler
{
	Transform gizmoTransform { get; }

	void OnGizmoAdded(ValneZo.IGizmo gizmo);

	void OnGizmoClose(ValneZo.IGizmo gizmo);
	void OnGizmoClosed(ValneZo.IGizmo gizmo);

	void OnGizmoOpen(ValneZo.IGizmo gizmo);
	void OnGizmoOpened(ValneZo.IGizmo gizmo);

	bool CanGizmoSpawn(ValneZo.IGizmo gizmoPrefab);
}

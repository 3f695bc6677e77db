/*
 * A plain touch record holding a position, a finger id and a Unity touch phase.
 */
using UnityEngine;

public struct RPTouch
{
	public Vector2				position;
	public int					fingerId;
	public TouchPhase			phase;
}

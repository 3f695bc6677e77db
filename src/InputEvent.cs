using UnityEngine;
	
/// <summary>
/// None comes last, after the real events.
/// </summary>
public enum InputEvent
{
	Down,
	Hold,
	Up,
	Hover,
	LostFocus,
	None,	
};
	
/// <summary>
/// An input type represents a possible game source for background level touches.
/// </summary>
public struct InputEventData
{
	/// <summary>
	/// Event kind, position and index.
	/// </summary>
	public InputEvent type;
	public Vector2		pos;
	public int			index;
};

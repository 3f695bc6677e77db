/*
 * Callback for objects that must react when the game view preset's screen size changes.
 */
using UnityEngine;

public interface IGameViewChanged
{
	void OnGameViewPresetChanged(Vector2 screenSize);
}

// The engine's part of the levels: the objects and field values each scene and prefab holds.
using UnityEngine;

public static partial class Levels
{
	/// Registers every level in build order, and the prefabs loaded by Resources path.
	public static void Register()
	{
		RegisterDialogPrefabs();
		RegisterGamePrefabs();
		RegisterToolPrefabs();
		RegisterStorePrefabs();
		RegisterLocalePrefabs();
		RegisterMenuLevel();
		RegisterGameLevel();
		RegisterMainMenuLevel();
	}

	static partial void RegisterDialogPrefabs();
	static partial void RegisterGamePrefabs();
	static partial void RegisterToolPrefabs();
	static partial void RegisterStorePrefabs();
	static partial void RegisterLocalePrefabs();
	static partial void RegisterMenuLevel();
	static partial void RegisterGameLevel();
	static partial void RegisterMainMenuLevel();
}

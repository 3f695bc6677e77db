using UnityEngine;

/// <summary>
/// Loads a level by build index or by scene name, at the end of the frame.
/// </summary>
public static class LevelLoader
{
	public static void Load(int __level)
	{
		Application.LoadLevel(__level);
	}

	public static void Load(string __level)
	{
		Application.LoadLevel(__level);
	}
}

using UnityEngine;

/// <summary>
/// Shows or hides what it holds (its children); the object itself stays active, so scripts beside it
/// keep running.
/// </summary>
public class Hideable : MonoBehaviour
{
	public void Show()
	{
		Show(true);
	}

	public void Hide()
	{
		Show(false);
	}

	public void Show(bool __show)
	{
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(__show);
		}
	}
}

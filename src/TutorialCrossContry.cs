using UnityEngine;

/// <summary>
/// The cross-country hint: one of four pictures (hold or release, left or right) shown at a time.
/// The HUD calls the Show methods every frame, so showing one that is already shown changes nothing.
/// </summary>
public class TutorialCrossContry : MonoBehaviour
{
	[SerializeField] private GameObject _leftHold;
	[SerializeField] private GameObject _leftRelease;
	[SerializeField] private GameObject _rightHold;
	[SerializeField] private GameObject _rightRelease;

	public void Close()
	{
		ShowOnly(null);
	}

	public void ShowLeftHold(bool __show)
	{
		Show(_leftHold, __show);
	}

	public void ShowLeftRelease(bool __show)
	{
		Show(_leftRelease, __show);
	}

	public void ShowRightHold(bool __show)
	{
		Show(_rightHold, __show);
	}

	public void ShowRightRelease(bool __show)
	{
		Show(_rightRelease, __show);
	}

	private void Show(GameObject __hint, bool __show)
	{
		if (__show)
		{
			ShowOnly(__hint);
		}
		else if (__hint.activeSelf)
		{
			__hint.SetActive(false);
		}
	}

	private void ShowOnly(GameObject __hint)
	{
		GameObject[] hints = { _leftHold, _leftRelease, _rightHold, _rightRelease };
		for (int i = 0; i < hints.Length; i++)
		{
			if (hints[i].activeSelf != (hints[i] == __hint))
			{
				hints[i].SetActive(hints[i] == __hint);
			}
		}
	}
}

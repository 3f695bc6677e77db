/*
 * On Start, passes the configured musicState string to AudioController.SetMusicStateById.
 */
using UnityEngine;

public class SetMusicState : MonoBehaviour 
{
	public string musicState;

	protected void Start ()
	{
		AudioController.SetMusicStateById(musicState);
	}
}

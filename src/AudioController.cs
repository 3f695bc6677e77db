using UnityEngine;

/// <summary>
/// Game-wide sound switches: Mute silences everything (the listener volume), MuteMusic the music
/// while paused, and the music state names what music plays ("MENU" in the menus).
/// </summary>
public static class AudioController
{
	private static bool mute;

	public static bool Mute
	{
		get { return mute; }
		set
		{
			mute = value;
			AudioListener.volume = value ? 0f : 1f;
		}
	}

	public static bool MuteMusic { get; set; }

	public static string MusicState { get; private set; }

	public static void SetMusicStateById(string __id)
	{
		MusicState = __id;
	}
}

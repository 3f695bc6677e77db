// Stand-in for the Unity engine (UnityEngine): plain, written from the game's callers.
// Screen: size and dpi set by the host (InputFeed.SetScreen); orientation set by the game or the host.
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		Landscape = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}

	public static class Screen
	{
		internal static int widthRaw = 960;
		internal static int heightRaw = 640;
		internal static float dpiRaw = 326f;
		static ScreenOrientation _orientation = ScreenOrientation.LandscapeLeft;

		public static int width { get { return widthRaw; } }
		public static int height { get { return heightRaw; } }
		public static float dpi { get { return dpiRaw; } }

		// Turning between portrait and landscape swaps width and height, as a device does.
		public static ScreenOrientation orientation
		{
			get { return _orientation; }
			set
			{
				if (value == ScreenOrientation.AutoRotation || value == ScreenOrientation.Unknown)
				{
					return;
				}
				bool portrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
				if (portrait != (heightRaw > widthRaw))
				{
					int w = widthRaw;
					widthRaw = heightRaw;
					heightRaw = w;
				}
				_orientation = value;
			}
		}

		// Seconds before the screen dims; -1 never (SleepTimeout.NeverSleep), -2 system setting.
		public static int sleepTimeout { get; set; } = -2;
	}
}

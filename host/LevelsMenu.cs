// The engine's part of the first level (the remote-console menu) and of the debug tools' prefab.
using System.Reflection;
using UnityEngine;

public static partial class Levels
{
	/// Level 0: the command-interface menu (IP field, Connect, Start game) with the on-screen debug tools.
	/// DebugGUI and OverlayOnGUIMenu are not placed: they spawn themselves on first use, as the code sets them up.
	static partial void RegisterMenuLevel()
	{
		Engine.RegisterLevel("CommandInterfaceMenu", () =>
		{
			new GameObject("CommandInterfaceMenu").AddComponent<CommandInterfaceMenu>();
			new GameObject("OnGUIConsole").AddComponent<OnGUIConsole>();

			var cameraObject = new GameObject("SpriteCamera");
			cameraObject.tag = "MainCamera";
			cameraObject.AddComponent<Camera>().orthographic = true;
			cameraObject.AddComponent<SpriteCamera>();
			new GameObject("InputDebugger").AddComponent<InputDebugger>();
			// The remote touch device's server: RPInput listens on TCP 3355 from this level on, kept across levels.
			RPInput.Init();
			AddOnlineServices();

			var items = new GameObject("OverlayMenuItems");
			items.transform.parent = cameraObject.transform;
			var prefabMenu = new GameObject("OverlayPrefabMenu").AddComponent<OverlayPrefabMenu>();
			Set(prefabMenu, "_menuItemPrefab", Resources.Load("Debug/OverlayMenuItem"));
			Set(prefabMenu, "_menuItemSize", new Vector2(200f, 40f));
			Set(prefabMenu, "_menuParent", items.transform);
		});
	}

	/// The overlay prefab menu's button: an InputButton with its BitmapText label.
	static partial void RegisterToolPrefabs()
	{
		Resources.RegisterPrefab("Debug/OverlayMenuItem", () =>
		{
			var item = new GameObject("OverlayMenuItem");
			item.AddComponent<InputButton>().size = new Vector2(200f, 40f);
			var label = new GameObject("Label");
			label.transform.parent = item.transform;
			label.AddComponent<BitmapText>();
			return item;
		});
	}

}

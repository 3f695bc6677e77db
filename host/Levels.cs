// The engine's part of the levels: the objects and field values each scene and prefab holds.
using System;
using System.Reflection;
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

	/// Sets a field as the scene or prefab file holds it (private [SerializeField] ones included).
	internal static void Set(object target, string name, object value)
	{
		for (var type = target.GetType(); type != null; type = type.BaseType)
		{
			var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (field != null) { field.SetValue(target, value); return; }
		}
		throw new MissingFieldException(target.GetType().Name, name);
	}

	internal static GameObject Child(string name, GameObject parent, float x = 0f, float y = 0f)
	{
		var go = new GameObject(name);
		go.layer = parent.layer;
		go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	internal static BitmapText Text(string name, GameObject parent, float x, float y)
	{
		var text = Child(name, parent, x, y).AddComponent<BitmapText>();
		text.font = Resources.Load<BitmapFont>("Fonts/PlainFont");
		text.text = "";
		return text;
	}

	internal static InputButton Button(string name, GameObject parent, float x, float y, float w, float h,
		InputButton.ButtonType type = InputButton.ButtonType.OneShot)
	{
		var button = Child(name, parent, x, y).AddComponent<InputButton>();
		button.type = type;
		button.size = new Vector2(w, h);
		button.offset = new Vector3(-w / 2f, -h / 2f, 0f);
		return button;
	}
}

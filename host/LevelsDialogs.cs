// The engine's part of the online pieces: the Backend/Backend asset (its server address from the URL setting),
// the dialogs loaded by Resources path (GUI/DIALOG_ShowScore, _RequireFacebook, _Info, _Webview, _Highscore)
// and the persistent online services the first level holds.
// Settings: GAME_SERVER_URL (default http://127.0.0.1:8765/, the score server stand-in's default) and
// GAME_SERVER_SALT (default ScoreServer.DefaultSalt's value).
using System;
using System.Reflection;
using UnityEngine;
using static Levels;

public static partial class Levels
{
	static partial void RegisterDialogPrefabs()
	{
		DialogPrefabs.Register();
	}

	/// The online services the first level holds (they keep themselves across level loads):
	/// Facebook login, the score queue and the analytics events.
	public static void AddOnlineServices()
	{
		DialogPrefabs.AddOnlineServices();
	}
}

public static class DialogPrefabs
{
	public const string DefaultServerUrl = "http://127.0.0.1:8765/";
	public const string DefaultSalt = "winter-games-salt";

	public static string ServerUrl { get { return Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? DefaultServerUrl; } }
	public static string Salt { get { return Environment.GetEnvironmentVariable("GAME_SERVER_SALT") ?? DefaultSalt; } }

	public static void Register()
	{
		// The players' pictures, asked of the sign-in service's address, come from the stand-in server.
		WWW.Redirects["https://graph.facebook.com/"] = ServerUrl + "graph/";
		// The game's server is the stand-in at the URL setting (Staging and Live both point there).
		Resources.RegisterPrefab("Backend/Backend", () =>
		{
			var backend = new GameObject("Backend").AddComponent<Backend>();
			Set(backend, "_baseURL", ServerUrl);
			Set(backend, "_stagingURL", ServerUrl);
			Set(backend, "_backendPath", "backend");
			Set(backend, "_hs", Salt);
			return backend.gameObject;
		});

		Resources.RegisterPrefab("GUI/DIALOG_ShowScore", () =>
		{
			var dialog = Dialog<DialogShowScore>("DIALOG_ShowScore");
			var content = Child("ShowScoreContent", dialog.gameObject);
			var fb = Child("ShowScoreFacebookPanel", content);
			Set(dialog, "_content", content);
			Set(dialog, "_fb", fb);
			Set(dialog, "_txt", Text("ShowScoreText", content, 0f, 150f));
			Set(dialog, "_btnContinue", Button("ShowScoreContinue", content, 200f, -200f, "BTN_CONTINUE"));
			Set(dialog, "_btnExit", Button("ShowScoreExit", content, -200f, -200f, "BTN_EXIT"));
			Set(dialog, "_btnHighscore", Button("ShowScoreHighscore", content, -200f, 0f, "BTN_HIGHSCORE"));
			Set(dialog, "_btnInfo", Button("ShowScoreInfo", content, 200f, 0f));
			Set(dialog, "_btnFacebook", Button("ShowScoreFacebook", fb, 0f, -80f, "FACEBOOK_LOGIN"));
			Set(dialog, "_hiders", new Hideable[0]);
			return dialog.gameObject;
		});

		Resources.RegisterPrefab("GUI/DIALOG_RequireFacebook", () =>
		{
			var dialog = Dialog<DialogRequireFacebook>("DIALOG_RequireFacebook");
			Set(Text("RequireFacebookText", dialog.gameObject, 0f, 100f), "_localeKey", "FACEBOOK_LOGIN");
			Set(dialog, "_btnOk", Button("RequireFacebookOk", dialog.gameObject, 150f, -100f, "BTN_OK"));
			Set(dialog, "_btnCancel", Button("RequireFacebookCancel", dialog.gameObject, -150f, -100f, "BTN_CANCEL"));
			return dialog.gameObject;
		});

		Resources.RegisterPrefab("GUI/DIALOG_Info", () =>
		{
			var dialog = Dialog<DialogInfo>("DIALOG_Info");
			Set(dialog, "_txtDesc", Text("InfoText", dialog.gameObject, 0f, 100f));
			Set(dialog, "_btnOk", Button("InfoOk", dialog.gameObject, 0f, -100f, "BTN_OK"));
			return dialog.gameObject;
		});

		// The web view opens only under an AnchorParent (its inset is scaled by the upscale factor).
		Resources.RegisterPrefab("GUI/DIALOG_Webview", () =>
		{
			var dialog = Dialog<DialogWebView>("DIALOG_Webview");
			dialog.gameObject.AddComponent<AnchorParent>();
			Set(dialog, "_txtHeadline", Text("WebviewHeadline", dialog.gameObject, 0f, 280f));
			Set(dialog, "_btnExit", Button("WebviewExit", dialog.gameObject, 400f, 280f, "BTN_EXIT"));
			return dialog.gameObject;
		});

		// The highscore list as a dialog: a list of rows (rank, name, score, picture) made from a template row.
		Resources.RegisterPrefab("GUI/DIALOG_Highscore", () =>
		{
			var dialog = Dialog<DialogHigscore>("DIALOG_Highscore");
			var gui = dialog.gameObject.AddComponent<GUIHightscore>();
			var content = Child("HighscoreContent", dialog.gameObject);
			var exit = Button("HighscoreExit", content, 400f, 280f, "BTN_EXIT");
			var friends = Button("HighscoreFriends", content, -400f, 280f, "BTN_FRIENDS");
			friends.type = InputButton.ButtonType.Toggle;

			var listObject = Child("HighscoreList", content);
			listObject.transform.localPosition = Centre + new Vector3(0f, -20f, 0f);
			var list = listObject.AddComponent<SpriteList>();
			list.size = new Vector2(600f, 400f);
			// Rows one under the other from the list's top, the first one's middle half a row down.
			Set(list, "_direction", ScrollingContainer.ScrollDirection.Vertical);
			Set(list, "_spawnVerticalDirection", ValneZo.VerticalDirection.Down);
			Set(list, "_spawnVerticalAlignment", ValneZo.VerticalAlignment.Top);
			Set(list, "_spawnHorizontalAlignment", ValneZo.HorizontalAlignment.Center);
			Set(list, "_spawnOffset", new Vector2(0f, -30f));
			if (list.item == null) list.item = new SpriteListItem();
			list.item.size = new Vector2(600f, 60f);
			// The rows are drawn on their own layer by the list's clip region camera.
			list.item.layer = 1 << HighscoreRowLayer;

			var row = Child("HighscoreRow", content);
			var item = row.AddComponent<GUIHightscoreItem>();
			Set(item, "_txtNum", Levels.Text("HighscoreRank", row, -250f, 0f));
			Set(item, "_txtName", Levels.Text("HighscoreName", row, -100f, 0f));
			Set(item, "_txtScore", Levels.Text("HighscoreScore", row, 200f, 0f));
			var photo = Child("HighscorePhoto", row);
			photo.transform.localPosition = new Vector3(260f, 0f, 0f);
			photo.AddComponent<MeshFilter>();
			photo.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
			var image = photo.AddComponent<RemoteImage>();
			var texture = new ValneZo.TextureImageComponent();
			texture.size = new Vector2(50f, 50f);
			Set(image, "_image", texture);
			Set(item, "_photo", image);

			Set(gui, "_list", list);
			Set(gui, "_listItem", row);
			Set(gui, "_btnExit", exit);
			Set(gui, "_btnOnlyFriends", friends);
			Set(gui, "_content", content);
			Set(dialog, "_highscore", gui);
			Set(dialog, "_btnExit", exit);
			return dialog.gameObject;
		});
	}

	public static void AddOnlineServices()
	{
		new GameObject("FacebookConnect").AddComponent<FacebookConnect>().isDestroyIfExists = true;
		new GameObject("ScoreManager").AddComponent<ScoreManager>().isDestroyIfExists = true;
		new GameObject("EventManager").AddComponent<EventManager>().isDestroyIfExists = true;
	}

	const int HighscoreRowLayer = 12;

	// Dialogs open at the world origin, the screen's bottom-left under the SpriteCamera; their controls sit
	// around the centre of the 960x640 base screen.
	static readonly Vector3 Centre = new Vector3(480f, 320f, 0f);

	// A dialog's root, on the layer the GUI's sprite camera draws.
	static T Dialog<T>(string name) where T : Component
	{
		var go = new GameObject(name);
		go.layer = GuiLayer;
		return go.AddComponent<T>();
	}

	// A button with its label; the label's text is the locale key's in the current language (none without a key).
	static InputButton Button(string name, GameObject parent, float x, float y, string localeKey = null)
	{
		var button = Levels.Button(name, parent, Centre.x + x, Centre.y + y, 160f, 60f);
		Set(Levels.Text(name + "Label", button.gameObject, 0f, 0f), "_localeKey", localeKey);
		return button;
	}

	static BitmapText Text(string name, GameObject parent, float x, float y) { return Levels.Text(name, parent, Centre.x + x, Centre.y + y); }
}

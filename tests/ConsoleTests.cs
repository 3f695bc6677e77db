/*
 * Tests that run the first level from the program's start and check the remote console and the
 * on-screen debug tools. Connect starts the game, connects it to a RemoteConsole, and waits until
 * the console reports a live connection. Ask sends one command line followed by "ping" and returns
 * every reply received before the answering "pong", so each command's output is bounded without
 * guessing a delay. Collect instead steps a fixed number of frames and drains whatever arrived,
 * for reports the game sends by itself every few frames. The remaining tests read the controls
 * GuiFeed recorded to check what the console window, DebugGUI, InputDebugger and overlay menus
 * drew.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// The first level: the remote console (through the console stand-in on 127.0.0.1) and the on-screen debug tools.
public class ConsoleTests : HostTest
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test gets its own console, which Dispose
	/// closes after the base cleanup.
	/// </summary>
	readonly RemoteConsole _console = new RemoteConsole();

	public override void Dispose()
	{
		base.Dispose();
		_console.Dispose();
	}

	// Frames run for a while; what the console got meanwhile.
	List<string> Collect(int frames)
	{
		// Each step advances 1/60 s of game time, so Collect(12) covers 0.2 s. The 2 ms sleeps and
		// the final 50 ms give socket replies time to arrive before Drain empties them.
		for (int i = 0; i < frames; i++) { Engine.Step(1f / 60f); Thread.Sleep(2); }
		Thread.Sleep(50);
		return _console.Drain();
	}

	// The start, then 127.0.0.1 typed into the menu's IP field and Connect clicked.
	void Connect()
	{
		Program.Start();
		GuiFeed.Type("IP", "127.0.0.1");
		GuiFeed.Click("Connect");
		// Two frames let the menu handle the click. The connection is then awaited with Until,
		// because it may complete after those frames.
		Engine.Run(2);
		Assert.True(Until(() => _console.IsConnected));
	}

	// Types a line into the console, then "ping": the replies that came before the "pong".
	List<string> Ask(string line)
	{
		_console.Send(line);
		_console.Send("ping");
		var replies = new List<string>();
		// Replies come back in the order the lines were sent, so the sentinel's "pong" marks the
		// end of this line's output. The assertion message names the line if the wait runs out.
		Assert.True(Until(() => { string s; while (_console.Received.TryTake(out s)) replies.Add(s); return replies.Contains("pong"); }), line);
		// The cut is made at the last "pong", so a "pong" that is the line's own reply is kept.
		// For Ask("ping") the first "pong" is the answer and the second is the sentinel, giving
		// ["pong"].
		return replies.GetRange(0, replies.LastIndexOf("pong"));
	}

	/// <summary>
	/// Matches both kind and text exactly against every control GuiFeed recorded.
	/// </summary>
	static bool Shown(string kind, string text) { return GuiFeed.Controls.Exists(c => c.kind == kind && c.text == text); }

	[Fact]
	public void ConnectKeepsTheAddressAndStartGameLoadsTheGame()
	{
		Connect();
		Assert.True(CommandInterface.isConnected);
		// The typed address is saved under the player pref "CIIP", which is why the IP field is
		// filled in again after the restart below.
		Assert.Equal("127.0.0.1", PlayerPrefs.GetString("CIIP"));
		Assert.Equal(new[] { "pong" }, Ask("ping"));
		Assert.True(Shown("Button", "Reconnect"));
		// Once connected, the menu no longer draws Connect or the Port field, so typed commands
		// that target them report that no control was found.
		Assert.Equal("no control to click Connect", Program.Execute("click Connect"));
		Assert.Equal("no control to type into Port", Program.Execute("type Port 4499"));

		GuiFeed.Click("Reconnect");
		// Reconnect closes the current socket, and the console then sees a second connection.
		Assert.Contains("Closing socket", Collect(2));
		Assert.True(Until(() => _console.Connections == 2 && _console.IsConnected));
		Assert.Equal(new[] { "pong" }, Ask("ping"));

		GuiFeed.Click("Start game");
		Engine.Run(2);
		// Start game loads level 1, and the following ping shows that the connection survives the
		// level load.
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(new[] { "pong" }, Ask("ping"));

		Program.Start();
		Assert.Contains(GuiFeed.Controls, c => c.kind == "TextField" && c.caption == "IP" && c.text == "127.0.0.1");
	}

	[Fact]
	public void OwnCommandsListExplainFailuresAndReport()
	{
		Connect();
		var list = Ask("?");
		// "?" answers with 41 lines. Each line is the command name padded to 25 characters,
		// followed by its example.
		Assert.Equal(41, list.Count);
		Assert.Contains("timescale".PadRight(25) + "timescale 0.1 (Sets timescale to 0.1)", list);
		var names = Ask("? sort").Select(l => l.Split(' ')[0]).ToList();
		// With "sort", the listed names come back in current-culture order.
		Assert.Equal(names.OrderBy(n => n, StringComparer.CurrentCulture), names);

		// An unknown command is answered with the commands whose names start with it, here
		// selectname and selectnamestart.
		Assert.Equal(new[] { "Unknown command: selectn", "selectname", "selectnamestart" }, Ask("selectn"));
		Assert.Equal(new[] { "No error" }, Ask("error"));
		// A parameter that cannot be parsed prints the command's example. The FormatException
		// behind it is then what "error" reports instead of "No error".
		Assert.Equal(new[] { "Example: timescale 0.1 (Sets timescale to 0.1)" }, Ask("timescale fast"));
		Assert.StartsWith("System.FormatException", Ask("error").Single());

		_console.Send("singleframetimereport 3");
		// singleframetimereport 3 gives exactly one frame-time line, while frametimereport 2
		// repeats. Six lines would be expected in 12 frames, and at least four are required.
		Assert.Single(Collect(12), l => l.StartsWith("Frametime: "));
		_console.Send("frametimereport 2");
		Assert.True(Collect(12).Count(l => l.StartsWith("Frametime: ")) >= 4);
		Ask("frametimereport 0");
		Assert.Empty(Collect(12));

		Screen.orientation = ScreenOrientation.LandscapeRight;
		InputFeed.SetAcceleration(new Vector3(0f, 0.25f, 0f));
		Ask("accelerometer 0.05");
		// With the device's y acceleration at 0.25, LandscapeRight reports 0.25 and LandscapeLeft
		// reports -0.25: the sign follows the orientation.
		Assert.Contains("Accelerometer: 0.25", Collect(12));
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Assert.Contains("Accelerometer: -0.25", Collect(12));
		// accelerometer with no parameter stops the reports, and a non-float parameter is refused
		// with a message.
		Ask("accelerometer");
		Assert.Empty(Collect(12));
		Assert.Equal(new[] { "Accelerometer only takes float as parameter" }, Ask("accelerometer often"));
		// Puts the fed acceleration back to zero.
		InputFeed.SetAcceleration(Vector3.zero);
	}

	[Fact]
	public void GeneralCommandsWorkTheScene()
	{
		Connect();
		// The console answers "pong" with "ping", just as it answers "ping" with "pong".
		Assert.Equal(new[] { "ping" }, Ask("pong"));
		Assert.Empty(Ask("timescale 0.5"));
		Assert.Equal(0.5f, Time.timeScale);
		Assert.Equal(new[] { "Setting target fps to 30" }, Ask("targetfps 30"));
		Assert.Equal(30, Application.targetFrameRate);
		Ask("fog 1");
		Assert.True(RenderSettings.fog);
		Ask("sleeptimeout 0");
		// sleeptimeout 0 sets Screen.sleepTimeout to -1, Unity's value for never sleeping.
		Assert.Equal(-1, Screen.sleepTimeout);

		Assert.Contains("CommandInterfaceMenu", Ask("listgos"));
		// With a name, listgos lists only the paths of that object's children. An unknown name is
		// reported.
		Assert.Equal(new[] { "SpriteCamera/OverlayMenuItems" }, Ask("listgos SpriteCamera"));
		Assert.Equal(new[] { "Could not find GO: Nowhere" }, Ask("listgos Nowhere"));
		// listcomponents lists full type names in component order: Transform first, then Camera
		// and the game's own script.
		Assert.Equal(new[] { "UnityEngine.Transform", "UnityEngine.Camera", "SpriteCamera" }, Ask("listcomponents SpriteCamera"));
		Ask("move InputDebugger 1 2 3");
		Assert.Equal(new Vector3(1, 2, 3), GameObject.Find("InputDebugger").transform.position);
		Ask("camerafov SpriteCamera 30");
		Ask("camerafar SpriteCamera 900");
		// The camera commands on SpriteCamera change Camera.main, so that object's camera is the
		// main one.
		Assert.Equal(30f, Camera.main.fieldOfView);
		Assert.Equal(900f, Camera.main.farClipPlane);

		Assert.Equal(new[] { "Deactivated GO: InputDebugger" }, Ask("deactivate InputDebugger"));
		// A deactivated object can no longer be found by name; activate brings it back.
		Assert.Null(GameObject.Find("InputDebugger"));
		Assert.Equal(new[] { "Activated GO: InputDebugger" }, Ask("activate InputDebugger"));
		var console = UnityEngine.Object.FindObjectOfType<OnGUIConsole>();
		// enable, disable and toggle take the object name and then the component type name. A type
		// not on the object is reported.
		Ask("disable OnGUIConsole OnGUIConsole");
		Assert.False(console.enabled);
		Ask("toggle OnGUIConsole OnGUIConsole");
		Assert.True(console.enabled);
		Assert.Equal(new[] { "Could not find component 'Camera' on OnGUIConsole" }, Ask("enable OnGUIConsole Camera"));

		var vars = Ask("listvars DebugGUI");
		// listvars prints each static field and property of the class with its member kind and
		// type.
		Assert.Contains(" Field: DebugGUI.height System.Int32", vars);
		Assert.Contains(" Property: DebugGUI.hidden System.Boolean", vars);
		Assert.Empty(Ask("setvar DebugGUI.height 42"));
		Assert.Equal(42, DebugGUI.height);
		// setvar takes Class.member and reports a value that does not convert, an unknown class or
		// an unknown member, each as one "Error:" line.
		Assert.Equal(new[] { "Error: Unable to convert parameter to int: tall" }, Ask("setvar DebugGUI.height tall"));
		Assert.Equal(new[] { "Error: Unable to find class Nowhere" }, Ask("setvar Nowhere.x 1"));
		Assert.Equal(new[] { "Error: Unable to find member width on DebugGUI" }, Ask("setvar DebugGUI.width 1"));

		Assert.Equal(new[] { "Unknown logtype: loud" }, Ask("log loud"));
		Ask("log normal");
		UnityEngine.Debug.Log("hello console");
		// In "normal" mode, Debug.Log lines are forwarded as "Log: …". In "stackerror" mode, an
		// error is followed by a stack trace, which names this test class because the call is made
		// from here.
		Assert.Contains("Log: hello console", Ask("log stackerror"));
		UnityEngine.Debug.LogError("bad thing");
		var error = Ask("log off");
		Assert.Equal("Error: bad thing", error[0]);
		Assert.Contains("ConsoleTests", error[1]);
	}

	[Fact]
	public void PlayerPrefsAndResourceCommandsWithQuotedArguments()
	{
		Connect();
		// Quoted arguments keep their spaces, so the key is "my key" and the value is "two words".
		Assert.Empty(Ask("playerprefsset string \"my key\" \"two words\""));
		Assert.Equal("two words", PlayerPrefs.GetString("my key"));
		Assert.Equal(new[] { "two words" }, Ask("playerprefsget string \"my key\""));
		Ask("playerprefsset int lives 3");
		Ask("playerprefsset float speed 1.5");
		Assert.Equal(new[] { "3", "1.5" }, Ask("playerprefsget int lives").Concat(Ask("playerprefsget float speed")));
		// Only int, float and string are accepted types. A value that does not parse for its type
		// prints the example.
		Assert.Equal(new[] { "Invalid type: bool" }, Ask("playerprefsset bool lives 1"));
		Assert.Equal(new[] { "Example: playerprefsset {int,float,string} key value (Sets value for player prefs key)" }, Ask("playerprefsset int lives many"));
		Ask("playerprefsclear");
		// After playerprefsclear, the key reads as unset.
		Assert.Equal(new[] { "No value set for key: lives" }, Ask("playerprefsget int lives"));

		var probe = new Texture2D(4, 2) { name = "Probe" };
		// Registering the probe and loading it makes exactly one known texture show up in the
		// resource listing, with its name, size and format.
		Resources.Register("Debug/Probe", () => probe);
		Resources.Load("Debug/Probe");
		var textures = Ask("resources texture size");
		Assert.Contains("UnityEngine.Texture2D 'Probe': 4x2 " + probe.format, textures);
		// The listing ends with a "Resources: " summary line.
		Assert.StartsWith("Resources: ", textures.Last());
		Assert.Equal(new[] { "Unknown type: fonts" }, Ask("resources fonts"));
		Assert.Empty(Ask("resourcesunload"));
	}

	[Fact]
	public void SelectionCommandsNarrowAndActOnTheSelection()
	{
		Connect();
		// selectnamestart matches names by prefix: the menu prefab and the camera's
		// OverlayMenuItems child, 2 in all.
		Assert.Equal(new[] { "Selected: 2" }, Ask("selectnamestart Overlay"));
		Assert.Equal(new[] { "OverlayPrefabMenu", "SpriteCamera/OverlayMenuItems", "Total: 2" }, Ask("selection"));
		Assert.Equal(new[] { "Selected: 1" }, Ask("selectname OverlayPrefabMenu"));
		Assert.Equal(new[] { "Deactivated 1 gameobjects" }, Ask("selectiondeactivate"));
		Assert.Null(GameObject.Find("OverlayPrefabMenu"));
		Assert.Equal(new[] { "Activated 1 gameobjects" }, Ask("selectionactivate"));
		Assert.Equal(new[] { "Cleared selection" }, Ask("selectclear"));

		var box = new GameObject("Box");
		var material = new Material(Shader.Find("Diffuse")) { name = "BoxMaterial" };
		box.AddComponent<MeshRenderer>().sharedMaterials = new[] { material, material };
		box.transform.parent = GameObject.Find("SpriteCamera").transform;
		Assert.Equal(new[] { "Selected: 1" }, Ask("selectcomponent Camera"));
		// selectcomponent Camera selects SpriteCamera alone. selectchildren then adds its children
		// OverlayMenuItems and Box, giving 3.
		Assert.Equal(new[] { "Selected: 3" }, Ask("selectchildren"));
		// An empty quoted name is passed through as an empty shader name, hence the empty
		// parentheses.
		Assert.Equal(new[] { "Could not find shader (). Make sure it is in Resources or referenced by a built asset in a player." }, Ask("selectsetshader \"\""));
		// The material fills both slots of Box's renderer but is changed and reported once.
		Assert.Equal(new[] { "Found shader: 'Unlit'", "Found 1 renderers", "Changing shader for material 'BoxMaterial'" }, Ask("selectsetshader Unlit"));
		Assert.Equal("Unlit", material.shader.name);
		// selectiondestroy destroys all three objects and then clears the selection.
		Assert.Equal(new[] { "Destroyed 3 gameobjects", "Cleared selection" }, Ask("selectiondestroy"));
		Assert.Null(GameObject.Find("SpriteCamera"));
	}

	[Fact]
	public void OnGUIConsoleShowsLogsStatisticsAndTools()
	{
		Program.Start();
		// The two-line message is listed by its first line. Clicking that entry opens a TextArea
		// that starts with the second line.
		UnityEngine.Debug.Log("first line\nsecond line");
		GuiFeed.Click("Show Console");
		Engine.Run(2);
		Assert.True(Shown("Toggle", "first line"));
		GuiFeed.Click("first line");
		Engine.Run(2);
		Assert.Contains(GuiFeed.Controls, c => c.kind == "TextArea" && c.text.StartsWith("second line\n"));
		GuiFeed.Click("Clear");
		Engine.Run(2);
		Assert.False(Shown("Toggle", "first line"));

		Resources.Register("Debug/Probe", () => new Texture2D(512, 512, TextureFormat.ARGB32, false) { name = "Probe" });
		Resources.Load("Debug/Probe");
		GuiFeed.Click("Show Statistics");
		Engine.Run(2);
		// A 512×512 ARGB32 texture takes 512·512·4 = 1,048,576 bytes, shown as 1mb in the summary
		// and 1.00mb in the size breakdown.
		Assert.True(Shown("Toggle", "Texture2D: 1mb"));
		GuiFeed.Click("Texture2D: 1mb");
		Engine.Run(2);
		Assert.True(Shown("Label", "512x512: 1.00mb"));

		GuiFeed.Click("Show FPS Graph");
		// The graph only shows a non-zero value after some frames have been measured, hence the
		// wait.
		Assert.True(Until(() => Shown("Label", "FPS") && !Shown("Label", "0.00")));

		InputFeed.KeyPress(KeyCode.KeypadPlus);
		Engine.Run(2);
		// KeypadPlus raises the time scale by 0.1, from 1 to 1.1. KeypadMinus lowers it again, and
		// the result is compared to four decimals because the float steps need not land exactly on
		// 1.
		Assert.True(Shown("Label", "TimeScale: 1.1"));
		InputFeed.KeyPress(KeyCode.KeypadMinus);
		Engine.Run(2);
		Assert.Equal(1f, Time.timeScale, 4);

		PlayerPrefs.SetInt("kept", 1);
		GuiFeed.Click("Delete playerPrefs");
		Engine.Run(1);
		Assert.False(PlayerPrefs.HasKey("kept"));
		GuiFeed.Click("Delete perDataPath");
		Engine.Run(1);
		// The two delete buttons remove the saved prefs and the whole persistent data folder.
		// Prefs set afterwards still work.
		Assert.False(Directory.Exists(Application.persistentDataPath));
		PlayerPrefs.SetInt("kept", 2);
		Assert.Equal(2, PlayerPrefs.GetInt("kept"));
		Program.Quit();
	}

	[Fact]
	public void DebugGUIWritesLinesAndGraphs()
	{
		Program.Start();
		DebugGUI.WriteMessage("speed", 3);
		DebugGUI.WriteMessage("on", true);
		DebugGUI.WriteGraph("fixed", 0.5f, 2f, 2f);
		DebugGUI.WriteGraph("wide", new Vector2(-2f, 3f));
		DebugGUI.WritePosition(Vector3.zero, "here");
		Engine.Run(1);
		Assert.True(Shown("Label", "speed: 3") && Shown("Label", "on: True") && Shown("Label", "here"));
		Assert.True(Shown("Label", "2.00, 2.00") && Shown("Label", "-2.00, 3.00"));
		var order = GuiFeed.Controls.Where(c => c.owner == "DebugGUI" && c.kind == "Label" && c.color == Color.red).Select(c => c.text).ToList();
		// The red name labels come out in alphabetical order rather than the order they were
		// written. The value labels containing commas and the "here" position label are left out
		// of the comparison.
		Assert.Equal(new[] { "fixed", "on: True", "speed: 3", "wide" }, order.Where(t => !t.Contains(",") && t != "here"));
		// The four entries (two messages and two graphs) at 24 each, plus 20, give a height of
		// 116.
		Assert.Equal(20 + 4 * 24, DebugGUI.height);

		Engine.Run(320);
		// Entries that are not written again disappear after enough frames.
		Assert.False(Shown("Label", "speed: 3"));
		DebugGUI.hidden = true;
		Engine.Run(1);
		// Hiding DebugGUI removes its instance.
		Assert.False(DebugGUI.IsInstanced);
		DebugGUI.hidden = false;
	}

	[Fact]
	public void InputDebuggerKeepsEachFingersLastPoint()
	{
		Program.Start();
		Program.Tap(new Vector2(100f, 200f), 1);
		Program.Execute("touch 300 40");
		// The last point of each finger is kept in a private dictionary, which is read here by
		// reflection.
		var points = (Dictionary<int, Vector2>)typeof(InputDebugger).GetField("_inputPosition", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(InputDebugger.Instance);
		// Only one point is left: the typed touch, converted to world space by the sprite camera.
		Assert.Equal((Vector2)SpriteCamera.ScreenToWorldPoint(new Vector3(300f, 40f)), points.Values.Single());
	}

	[Fact]
	public void OverlayMenusNavigateByKeysAndClicks()
	{
		Program.Start();
		InputFeed.SetScreen(960, 640, 160);
		var menu = OverlayOnGUIMenu.Instance;
		string picked = null, edited = null;
		bool? sound = null, music = null;
		int pressed = 0;
		menu.Add("Play", () => picked = "play");
		menu.AddToggle("Options/Sound", v => sound = v, false);
		menu.AddToggle("Options/Music", v => music = v, true);
		menu.AddEditable("Options/Name", t => edited = t, "ab");
		menu.Show(() => pressed++);
		Engine.Run(1);
		// Slash paths are grouped under their first part, so the top level shows Close, Play and
		// Options.
		Assert.Equal(new[] { "Close", "Play", "Options" }, GuiFeed.Controls.Where(c => c.kind == "Label" && c.owner == "OverlayOnGUIMenu").Select(c => c.text));

		InputFeed.KeyPress(KeyCode.DownArrow);
		Engine.Run(2);
		// Down moves the highlight from Close to Play, and Return picks it. The callback given to
		// Show runs once and the menu closes.
		InputFeed.KeyPress(KeyCode.Return);
		Engine.Run(2);
		Assert.Equal("play", picked);
		Assert.Equal(1, pressed);
		Assert.False(menu.enabled);

		menu.Show();
		Engine.Run(1);
		GuiFeed.Click("Options");
		Assert.True(Until(() => Shown("Label", "Name: 'ab'")));
		GuiFeed.Click("Sound");
		Assert.True(Until(() => sound.HasValue));
		// Clicking a toggle flips its starting value: Sound goes false→true and Music goes
		// true→false.
		Assert.True(sound.Value);
		GuiFeed.Click("Music");
		Assert.True(Until(() => music.HasValue));
		Assert.False(music.Value);
		GuiFeed.Click("Name: 'ab'");
		Assert.True(Until(() => menu.keyboardReceiver != null));
		InputFeed.AddInputString("cd");
		Engine.Run(1);
		InputFeed.KeyPress(KeyCode.Backspace);
		Engine.Run(2);
		// Typing "cd" after "ab" and then one backspace leaves "abc".
		Assert.Equal("abc", edited);
		InputFeed.KeyPress(KeyCode.UpArrow);
		Engine.Run(2);
		// Up arrow leaves the text field.
		Assert.Null(menu.keyboardReceiver);
		GuiFeed.Click("Close");
		// Close inside the submenu goes back to the top level, where Play is shown again.
		Assert.True(Until(() => Shown("Label", "Play")));

		menu.Clear();
		var prefabMenu = OverlayPrefabMenu.Instance;
		prefabMenu.Add("Again", () => picked = "again");
		prefabMenu.Show();
		Engine.Run(1);
		// The prefab menu creates an active GameObject for each item, named after it, and removes
		// it once an item is picked.
		Assert.True(GameObject.Find("Again").activeInHierarchy);
		InputFeed.KeyPress(KeyCode.DownArrow);
		Engine.Run(2);
		InputFeed.KeyPress(KeyCode.Return);
		Engine.Run(2);
		Assert.Equal("again", picked);
		Assert.Null(GameObject.Find("Again"));
	}
}

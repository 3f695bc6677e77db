// The start: a short console program that plays the engine's part. It registers the levels and prefabs
// (Levels.cs), loads the first level, and runs frames while it reads typed lines (see Help below).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Program
{
	const string Help = "commands: frames [n] | key K | keydown K | keyup K | tap NAME | touch x y | hold NAME [frames] | "
		+ "stroke x1 y1 x2 y2 ... | click LABEL | type LABEL TEXT | keyboard TEXT | suspend | resume | print | quit";

	public static int Main(string[] args)
	{
		Start();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			if (line == "quit" || line == "exit") break;
			try { Console.Out.WriteLine(Execute(line)); }
			catch (Exception e) { Console.Out.WriteLine("error: " + e.Message); }
		}
		Quit();
		return 0;
	}

	/// Registers the levels and prefabs and loads the first level, as the engine does at launch.
	public static void Start()
	{
		Engine.Reset();
		Levels.Register();
		if (Engine.Levels.Count > 0) Engine.LoadLevel(0);
		Engine.Step(1f / 60f);
	}

	/// Quits as the engine does: OnApplicationQuit, then the scene's objects destroyed, then PlayerPrefs saved.
	public static void Quit()
	{
		Engine.Broadcast("OnApplicationQuit", null);
		Engine.Reset();
		PlayerPrefs.Save();
	}

	/// Carries out one typed line and says what it did.
	public static string Execute(string line)
	{
		var words = Split(line);
		string cmd = words[0].ToLowerInvariant();
		switch (cmd)
		{
			case "frames":
				Engine.Run(words.Count > 1 ? int.Parse(words[1]) : 1);
				return "frame " + Time.frameCount;
			case "key":
				InputFeed.KeyPress(Key(words[1]));
				Engine.Run(2);
				return "pressed " + words[1];
			case "keydown":
				InputFeed.KeyDown(Key(words[1]));
				Engine.Run(1);
				return "down " + words[1];
			case "keyup":
				InputFeed.KeyUp(Key(words[1]));
				Engine.Run(1);
				return "up " + words[1];
			case "tap":
				return Tap(ScreenPoint(words[1]), 1);
			case "hold":
				return Tap(ScreenPoint(words[1]), words.Count > 2 ? int.Parse(words[2]) : 30);
			case "touch":
				return Tap(new Vector2(Float(words[1]), Float(words[2])), 1);
			case "stroke":
				var points = new List<Vector2>();
				for (int i = 1; i + 1 < words.Count; i += 2) points.Add(new Vector2(Float(words[i]), Float(words[i + 1])));
				Stroke(points);
				return "stroke of " + points.Count + " points";
			case "click":
				GuiFeed.Click(words[1]);
				Engine.Run(1);
				if (GuiFeed.Missed.Count > 0) return "no control to " + GuiFeed.Missed[0];
				Engine.Run(1);
				return "clicked " + words[1];
			case "type":
				GuiFeed.Type(words[1], words.Count > 2 ? words[2] : "");
				Engine.Run(1);
				if (GuiFeed.Missed.Count > 0) return "no control to " + GuiFeed.Missed[0];
				Engine.Run(1);
				return "typed into " + words[1];
			case "keyboard":
				InputFeed.KeyboardType(words.Count > 1 ? words[1] : "", true);
				Engine.Run(2);
				return "keyboard done";
			case "suspend":
			case "resume":
				Engine.Broadcast("OnApplicationPause", cmd == "suspend");
				Engine.Run(1);
				return cmd == "suspend" ? "application paused" : "application resumed";
			case "print":
				return Print();
			default:
				return Help;
		}
	}

	static List<string> Split(string line)
	{
		var words = new List<string>();
		var sb = new StringBuilder();
		bool quoted = false;
		foreach (char c in line)
		{
			if (c == '"') { quoted = !quoted; continue; }
			if (c == ' ' && !quoted) { if (sb.Length > 0) words.Add(sb.ToString()); sb.Clear(); continue; }
			sb.Append(c);
		}
		if (sb.Length > 0) words.Add(sb.ToString());
		return words;
	}

	static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
	static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

	/// The screen point of a named active object, through the camera that draws its layer.
	public static Vector2 ScreenPoint(string name)
	{
		var go = GameObject.Find(name);
		if (go == null) throw new ArgumentException("no active object " + name);
		var cam = Camera.allCameras.Where(c => (c.cullingMask & (1 << go.layer)) != 0).OrderByDescending(c => c.depth).FirstOrDefault() ?? Camera.main;
		return cam.WorldToScreenPoint(go.transform.position);
	}

	/// A touch held at one point for the given frames, then lifted.
	public static string Tap(Vector2 point, int frames)
	{
		InputFeed.TouchBegin(0, point);
		Engine.Run(Math.Max(1, frames));
		InputFeed.TouchEnd(0, point);
		Engine.Run(2);
		return "touched " + point.x.ToString("0", CultureInfo.InvariantCulture) + "," + point.y.ToString("0", CultureInfo.InvariantCulture);
	}

	/// A touch drawn through the points, a frame for each, then lifted.
	public static void Stroke(IList<Vector2> points)
	{
		InputFeed.TouchBegin(0, points[0]);
		Engine.Run(1);
		for (int i = 1; i < points.Count; i++)
		{
			InputFeed.TouchMove(0, points[i]);
			Engine.Run(1);
		}
		InputFeed.TouchEnd(0, points[points.Count - 1]);
		Engine.Run(2);
	}

	/// What is on screen: active objects with their texts and numbers, and the OnGUI controls.
	public static string Print()
	{
		var sb = new StringBuilder();
		sb.Append("level ").Append(Application.loadedLevelName).Append(", frame ").Append(Time.frameCount).Append('\n');
		foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>().OrderBy(g => g.GetInstanceID()))
		{
			var values = go.GetComponents<MonoBehaviour>().SelectMany(Shown).ToList();
			if (values.Count > 0) sb.Append(go.name).Append(": ").Append(string.Join(", ", values)).Append('\n');
		}
		foreach (var control in GuiFeed.Controls) sb.Append("gui: ").Append(control).Append('\n');
		return sb.ToString().TrimEnd();
	}

	static IEnumerable<string> Shown(MonoBehaviour b)
	{
		foreach (var name in new[] { "text", "Text", "number", "Number", "score" })
		{
			var p = b.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
			object v = p != null && p.GetIndexParameters().Length == 0 ? p.GetValue(b) : null;
			if (v != null && v.ToString().Length > 0) yield return name + "=" + v;
		}
	}
}

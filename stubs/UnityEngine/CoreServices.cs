// Stand-in for the Unity engine (UnityEngine): plain, written from the game's callers.
// Time, Application, Debug, PlayerPrefs (a file beside persistentDataPath) and Resources (files and host-registered assets).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
		WP8Player = 21, MetroPlayerX86 = 18, MetroPlayerX64 = 19, MetroPlayerARM = 20
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
		Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
	}

	public static class Time
	{
		static readonly Stopwatch _clock = Stopwatch.StartNew();
		static float _levelLoadTime, _frameDelta;
		internal static bool inFixedStep;

		/// <summary>
		/// Inside a fixed step this stub still returns the frame's time, while Unity returns
		/// fixedTime from Time.time when it is read in FixedUpdate.
		/// </summary>
		public static float time { get; private set; }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : _frameDelta; } }
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		public static float timeSinceLevelLoad { get { return time - _levelLoadTime; } }
		public static float realtimeSinceStartup { get { return (float)_clock.Elapsed.TotalSeconds; } }

		internal static void Reset()
		{
			time = unscaledDeltaTime = fixedTime = _levelLoadTime = _frameDelta = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			inFixedStep = false;
		}

		internal static void LevelLoaded() { _levelLoadTime = time; }

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			_frameDelta = Math.Min(dt, maximumDeltaTime) * timeScale;
			time += _frameDelta;
		}

		internal static bool NextFixedStep()
		{
			if (fixedDeltaTime <= 0f || fixedTime + fixedDeltaTime > time + 1e-6f) return false;
			fixedTime += fixedDeltaTime;
			inFixedStep = true;
			return true;
		}

		internal static void EndFixedSteps() { inFixedStep = false; }
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static LogCallback _logCallback;
		static bool _inLogCallback;
		static string _dataPath;

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static int targetFrameRate { get; set; } = -1;
		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";
		public static string productName { get; set; } = "WinterGame";

		/// The data root, a real, writable folder: set by a test; by default GAME_DATA_PATH or under the user's local data.
		/// It holds persistentDataPath and, beside it, the PlayerPrefs file.
		public static string DataRoot
		{
			get
			{
				if (_dataPath == null)
					DataRoot = Environment.GetEnvironmentVariable("GAME_DATA_PATH")
						?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), productName);
				return _dataPath;
			}
			set
			{
				_dataPath = value;
				Directory.CreateDirectory(value);
				Directory.CreateDirectory(temporaryCachePath);
				PlayerPrefs.Reload();
			}
		}
		public static string persistentDataPath { get { return Path.Combine(DataRoot, "Data"); } }
		public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }

		public static void LoadLevel(int index) { Engine.RequestLevel(index); }
		public static void LoadLevel(string name) { Engine.RequestLevel(Engine.LevelIndex(name)); }

		public static void RegisterLogCallback(LogCallback handler) { _logCallback = handler; }

		internal static void Logged(string condition, string stackTrace, LogType type)
		{
			var callback = _logCallback;
			if (callback == null || _inLogCallback) return;
			_inLogCallback = true;
			try { callback(condition, stackTrace, type); }
			finally { _inLogCallback = false; }
		}
	}

	public static class Debug
	{
		static void Write(LogType type, object message, Object context)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
			Application.Logged(text, Environment.StackTrace, type);
		}

		public static void Log(object message) { Write(LogType.Log, message, null); }
		public static void Log(object message, Object context) { Write(LogType.Log, message, context); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }
		public static void LogException(Exception exception) { LogException(exception, null); }
		public static void LogException(Exception exception, Object context)
		{
			Console.Out.WriteLine("Exception: " + exception);
			Application.Logged(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}
		public static void Break() { }
		public static void DebugBreak() { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> _values;

		static string FilePath { get { return Path.Combine(Application.DataRoot, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (_values == null) Reload();
				return _values;
			}
		}

		internal static void Reload()
		{
			_values = new Dictionary<string, object>();
			var path = FilePath;
			if (!File.Exists(path)) return;
			foreach (var line in File.ReadAllLines(path))
			{
				var parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Unescape(parts[1]), value = Unescape(parts[2]);
				if (parts[0] == "i") _values[key] = int.Parse(value);
				else if (parts[0] == "f") _values[key] = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
				else _values[key] = value;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var pair in Values)
			{
				string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string value = pair.Value is float ? ((float)pair.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : pair.Value.ToString();
				sb.Append(kind).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString());
		}

		/// <summary>
		/// Every set, and DeleteAll, rewrites the whole file here at once, while Unity keeps
		/// changes in memory and writes them only on Save or on quit.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }
		static T Get<T>(string key, T defaultValue) { object v; return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Func<Object>> _registered = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();
		static readonly string[] _textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".fnt", ".yaml" };
		static readonly string[] _imageExtensions = { ".png", ".jpg", ".jpeg" };
		static readonly string[] _audioExtensions = { ".wav", ".ogg", ".mp3" };

		/// The game's Resources folder (shipped beside the program).
		public static string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// An asset the host provides by path (what a prefab or asset file under Resources holds).
		public static void Register(string path, Func<Object> create) { _registered[path] = create; _loaded.Remove(path); }
		public static void RegisterPrefab(string path, Func<GameObject> build) { Register(path, () => Engine.BuildAsset(build)); }

		internal static void Clear() { _loaded.Clear(); }
		internal static IEnumerable<Object> Loaded() { return _loaded.Values.Where(Object.IsAlive).ToList(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset = LoadAsset(path, systemTypeInstance);
			if (asset == null) return null;
			if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
			var go = asset as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
			return null;
		}

		static Object LoadAsset(string path, Type type)
		{
			string key = path + "|" + type.FullName;
			Object asset;
			if (_loaded.TryGetValue(key, out asset) && Object.IsAlive(asset)) return asset;
			Func<Object> create;
			if (_registered.TryGetValue(path, out create))
			{
				if (!_loaded.TryGetValue(path, out asset) || !Object.IsAlive(asset)) _loaded[path] = asset = create();
				return asset;
			}
			string file = FindFile(path, type);
			if (file == null) return null;
			asset = FromFile(file, type);
			if (asset != null) { asset.name = Path.GetFileNameWithoutExtension(file); _loaded[key] = asset; }
			return asset;
		}

		static string FindFile(string path, Type type)
		{
			string full = Path.Combine(Folder, path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			return Directory.GetFiles(dir, stem + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == stem && Fits(f, type)).OrderBy(f => f).FirstOrDefault();
		}

		/// <summary>
		/// Only text, image and audio files are found on disk here, so any other kind of asset has
		/// to come from Register, while Unity's Resources folders also hold prefabs, materials and
		/// other asset kinds.
		/// </summary>
		static bool Fits(string file, Type type)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			if (ext == ".meta") return false;
			if (type.IsAssignableFrom(typeof(TextAsset)) && _textExtensions.Contains(ext)) return true;
			if (type.IsAssignableFrom(typeof(Texture2D)) && _imageExtensions.Contains(ext)) return true;
			if (type.IsAssignableFrom(typeof(AudioClip)) && _audioExtensions.Contains(ext)) return true;
			return false;
		}

		static Object FromFile(string file, Type type)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			byte[] bytes = File.ReadAllBytes(file);
			if (_imageExtensions.Contains(ext) && type.IsAssignableFrom(typeof(Texture2D)))
			{
				var tex = new Texture2D(2, 2);
				tex.LoadImage(bytes);
				return tex;
			}
			// The file's bytes are never decoded for audio: each clip is silent, one channel,
			// 44100 samples at 44100 Hz, while Unity decodes the file's real sound.
			if (_audioExtensions.Contains(ext)) return AudioClip.Create(Path.GetFileNameWithoutExtension(file), 44100, 1, 44100, false, false);
			return new TextAsset(bytes);
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			var found = new List<Object>();
			string prefix = path.TrimEnd('/');
			foreach (var key in _registered.Keys.Where(k => prefix.Length == 0 || k == prefix || k.StartsWith(prefix + "/")).ToList())
			{
				var asset = Load(key, systemTypeInstance);
				if (asset != null) found.Add(asset);
			}
			string dir = Path.Combine(Folder, prefix);
			if (Directory.Exists(dir))
				foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f))
				{
					string rel = Path.GetRelativePath(Folder, file).Replace('\\', '/');
					rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
					var asset = Fits(file, systemTypeInstance) ? Load(rel, systemTypeInstance) : null;
					if (asset != null && !found.Contains(asset)) found.Add(asset);
				}
			var arr = (Object[])Array.CreateInstance(systemTypeInstance, found.Count);
			for (int i = 0; i < found.Count; i++) arr[i] = found[i];
			return arr;
		}

		/// Every object, inactive ones and assets included.
		public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.Find(type, true); }

		/// <summary>
		/// Nothing is unloaded in this stub, while Unity frees the assets that nothing references
		/// any more.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
		/// <summary>
		/// The call is ignored here, while Unity releases the memory of the given asset.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
	}
}

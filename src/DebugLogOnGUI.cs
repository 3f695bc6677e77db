/*
 * Draws an on-screen debug overlay with immediate-mode GUI. It shows a top bar of toggles and
 * buttons, optional memory listings per asset type, and a scrollable log console. Awake hooks the
 * log callback so every message is captured into _logs. Update measures FPS over updateInterval
 * windows of real time and handles the keypad time-scale keys. OnGUI lays out the top bar, then
 * the statistics, then the console, passing a running vertical offset through DrawSize and the
 * console view. The object survives scene loads.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class OnGUIConsole : SingletonSpawnBehaviour<OnGUIConsole>
{
	/// <summary>
	/// Grows with every captured message until the Clear button is pressed.
	/// </summary>
	List<OnGUIConsoleLog> _logs = new List<OnGUIConsoleLog>();
	
	/// <summary>
	/// Length of each FPS sample window in real seconds.
	/// </summary>
	public float updateInterval = 0.25F;
 
    const int fpsGraphCount = 128;
    const string fpsLabel = "FPS: ";

	/// <summary>
	/// Applied as Application.targetFrameRate in Start.
	/// </summary>
	[SerializeField]
	int _maxFrameRate = 60;

	bool _isShowConsole = false;
	bool _isShowStatistics	 = false;
	public bool isShowStatistics {get{return _isShowStatistics;}}
	bool _isPause = false;

	float _lastInterval;
	
	int _frames = 0;
	float _fps;
	
	string _fpsText = string.Empty;
	
	bool _isShowFPSGraph = false;
	
	Vector2 _scrollView = Vector2.zero;

	/// <summary>
	/// Maps 0 FPS to 0 and the target frame rate to 1, giving the red-to-green tint of the FPS
	/// readout. Color.Lerp clamps, so anything at or above the target shows full green; at target
	/// 60, 30 FPS gives an even mix.
	/// </summary>
	AnimationCurve _fpsColors;
	
	// ------------------------------------------------------------------------

	public void Awake() 
	{
		// OnGUI places every control with a fixed Rect, so the layout pass is turned off.
		useGUILayout = false;
		DontDestroyOnLoad(gameObject);
		Application.RegisterLogCallback(OnLog);
	}
	
	public void Start()
	{
		_lastInterval = Time.realtimeSinceStartup;
		_frames = 0;
		SetTargetFPS(_maxFrameRate);

		// Built after SetTargetFPS so the curve's end key uses the rate just set.
		_fpsColors = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(Application.targetFrameRate, 1f));
	}
	
	void SetTargetFPS(int maxFrameRate)
	{
		Application.targetFrameRate = maxFrameRate;
	}
	
	/// <summary>
	/// Static and keyed by asset type, so each type's expand state persists between frames and is
	/// shared by every instance.
	/// </summary>
	static Dictionary<Type, bool> _isExpanded = new Dictionary<Type, bool>();
	
	public void OnGUI() 
	{
		float fullWidth = Screen.width;
		// The top bar has eight columns. At 1920 px, each column is 240 px wide.
		float fieldWidth = fullWidth / 8;
		int counter = 0;

		
		DrawTopBar(counter, fieldWidth);
		
		// Content starts 20 px below DebugGUI.height.
		int top = DebugGUI.height + 20;
		// Pause can only be switched on in the editor, where it breaks on every OnGUI pass while
		// it is checked.
		if (_isPause)
		{
			Debug.Break();
			Debug.DebugBreak();
		}
		
		
		if (_isShowStatistics) 
		{
			top = DrawSize<Texture2D>("Texture2D", top, DrawTexture2D);
			
			top = DrawSize<Material>("Materials", top, DrawMaterials);
			
			top = DrawSize<AudioClip>("AudioClip", top, DrawAudioClip);
		}
		
		if (_isShowConsole)
		{
			// The Clear button appears only when there are logs, and it shifts the console down 20
			// px.
			if (_logs.Count > 0)
			{
				if (GUI.Button(new Rect(0, top, Screen.width, 20), "Clear"))
				{
					_logs.Clear();
				}
				top += 20;
			}
			
			ShowConsoleScrollView(top);
		}
	}
	
	void DrawMaterials(Material texture, int top, float size)
	{
		GUI.Label(new Rect(0, top, Application.isEditor ? 200 : 256, 20), texture.name + ": " + size.ToString("0.00") + "mb");
		if (GUI.Button(new Rect(200, top, 56, 20), "GO"))
		{
			// The search includes inactive objects and assets, and every GameObject whose
			// SpriteSetMaterial set contains this material is logged with the object as context.
			var gos = Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[];
			foreach (var go in gos)
			{
				var sprite = go.GetComponent<SpriteSetMaterial>();
				if (sprite != null && sprite.spriteSet.ContainsMaterial(texture))
				{
					Debug.Log(sprite + " - " + go, go);
				}
			}
			// Consumes the click so no other control reacts to it.
			Event.current.Use();
		}
	}
	
	void DrawTopBar(int fieldCounter, float fieldWidth)
	{
		// Each ++ advances one column. Controls at y 20 or 40 reuse the column above them: random
		// inputs shares column 5 with TimeScale, Unload shares column 6 with GC, and the three
		// delete buttons stack in column 7.
		_isShowConsole = GUI.Toggle(new Rect(fieldWidth * fieldCounter++, 0, fieldWidth, 20), _isShowConsole, "Show Console");
		_isShowStatistics = GUI.Toggle(new Rect(fieldWidth * fieldCounter++, 0, fieldWidth, 20), _isShowStatistics, "Show Statistics");
		_isShowFPSGraph = GUI.Toggle(new Rect(fieldWidth * fieldCounter++, 0, fieldWidth, 20), _isShowFPSGraph, "Show FPS Graph");
		
		// FPS
		Color oldColor = GUI.color;
		GUI.color = Color.Lerp(Color.red, Color.green, _fpsColors.Evaluate(_fps));
		GUI.Label(new Rect(fieldWidth * fieldCounter , 0, fieldWidth /2 , 20), fpsLabel);
		_fpsText = _fps.ToString("0.00");
		GUI.Label(new Rect(fieldWidth * fieldCounter++ +  fieldWidth / 2 , 0, fieldWidth /2 , 20), _fpsText);
		GUI.color = oldColor;
		
		bool oldIsEnabled = GUI.enabled;
		GUI.enabled = Application.isEditor;
		// Greyed out outside the editor; GUI.enabled is restored right after.
		_isPause = GUI.Toggle(new Rect(fieldWidth * fieldCounter++, 0, fieldWidth, 20), _isPause, "Pause");
		GUI.enabled = oldIsEnabled;
		
		// The checkbox shows checked for any positive value and writes 3 or 0 back on every GUI
		// pass, so any other positive value becomes 3.
		SingletonSpawnBehaviour<InputControllerUpdater>.Instance.enableRandomInputs = 
			GUI.Toggle(new Rect(fieldWidth * fieldCounter, 20, fieldWidth, 20), (SingletonSpawnBehaviour<InputControllerUpdater>.Instance.enableRandomInputs > 0), "Random inputs") ? 3 : 0;
		
		GUI.Label(new Rect(fieldWidth * fieldCounter++, 0, fieldWidth, 20), "TimeScale: " + Time.timeScale.ToString());
		if (GUI.Button(new Rect(fieldWidth * fieldCounter, 0, fieldWidth, 20), "GC Collect"))
			GC.Collect();
		if (GUI.Button(new Rect(fieldWidth * fieldCounter++, 20, fieldWidth, 20), "Unload unused"))
			Resources.UnloadUnusedAssets();		
		if (GUI.Button(new Rect(fieldWidth * fieldCounter, 0, fieldWidth, 20), "Delete perDataPath"))
		{
			Debug.Log("Deleting " + Application.persistentDataPath);
			// Deletes recursively and throws if the directory does not exist.
			System.IO.Directory.Delete(Application.persistentDataPath, true);
		}
		if (GUI.Button(new Rect(fieldWidth * fieldCounter, 20, fieldWidth, 20), "Delete playerPrefs"))
		{
			PlayerPrefs.DeleteAll();
		}
		if (GUI.Button(new Rect(fieldWidth * fieldCounter, 40, fieldWidth, 20), "Del tempCachePath"))
		{
			Debug.Log("Deleting " + Application.temporaryCachePath);
			System.IO.Directory.Delete(Application.temporaryCachePath, true);
		}
		
	}
	
	public void Update()
	{
		++_frames;
		
		float timeNow = Time.realtimeSinceStartup;
		if ( timeNow > _lastInterval + updateInterval )
		{
			// Frames divided by elapsed real time. For example, 15 frames in 0.26 s gives about
			// 57.7. Real time is used, so the time scale does not affect the reading.
			_fps = _frames / (timeNow - _lastInterval);
			if (_isShowFPSGraph)
			{
				DebugGUI.WriteGraph("FPS", _fps);
				
			}
			_frames = 0;
			_lastInterval = timeNow;
		}
		
		if (Input.GetKeyDown(KeyCode.KeypadPlus))
			Time.timeScale += 0.1f;
		if (Input.GetKeyDown(KeyCode.KeypadMinus))
			Time.timeScale = Mathf.Max(0, Time.timeScale - 0.1f);
	}
	
	void OnLog(string condition, string stacktrace, LogType type)
	{
		_logs.Add(new OnGUIConsoleLog(condition, stacktrace, type));
	}
	
	static int DrawSize<T>(string id, int top, Action<T, int, float> listItem) where T : UnityEngine.Object
	{
		// Totals the runtime memory of every loaded object of type T. The header is labeled in
		// megabytes (bytes / 1048576), and the method returns top advanced by 20 px for the header
		// plus 20 px per listed row.
		var objects = Resources.FindObjectsOfTypeAll(typeof(T)) as T[];
		float size = 0f;
		float maxSize = 0f;
		
		for (int i = 0, l = objects.Length; i < l; ++i)
		{
			var t = objects[i];
			float s = Profiler.GetRuntimeMemorySize(t);
			if (s > maxSize)
			{
				maxSize = s;
			}
			size += s;
		}
		bool isExpanded;
		_isExpanded.TryGetValue(typeof(T), out isExpanded);
		// The new toggle value is stored, but this frame still draws with the old isExpanded. A
		// change shows on the next frame.
		_isExpanded[typeof(T)] = GUI.Toggle(new Rect(0, top, 256, 20), isExpanded, id + ": " + size / 1048576f + "mb");
		top += 20;
	
		if (isExpanded && objects.Length > 0)
		{
			GUI.Box(new Rect(0, top, 256, 20 * objects.Length), string.Empty);
			
			var oldColor = GUI.color;
			// Rows are tinted from green for no memory to red for the largest object, and the sort
			// below lists the largest first.
			AnimationCurve colorCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(maxSize, 1f));
			
			Array.Sort(objects, (x, y) => Profiler.GetRuntimeMemorySize(y).CompareTo(Profiler.GetRuntimeMemorySize(x)));
			
			for (int i = 0, l = objects.Length; i < l; ++i)
			{
				var t = objects[i];
				float s = Profiler.GetRuntimeMemorySize(t);

				GUI.color = Color.Lerp(Color.green, Color.red, colorCurve.Evaluate(s));
				listItem(t, top, s / 1048576f );
				top += 20;
			}
			GUI.color = oldColor;
		}		
		return top;
	}
	
	void ShowConsoleScrollView(int top)
	{
		// The content height grows by each entry's estimate. The width stays 0 unless some entry's
		// stack is expanded.
		Vector2 size = Vector2.zero;
		
		for (int i = 0, l = _logs.Count; i < l; ++i)
		{
			size = _logs[i].CalcSize(size);
		}
		
		GUI.Box(new Rect(0, top, Screen.width, Screen.height - top), string.Empty);
		_scrollView = GUI.BeginScrollView(new Rect(0, top, Screen.width, Screen.height - top), _scrollView, new Rect(0, 0, size.x, size.y));
		
		int currentTop = 0;
		for(int i = 0, l = _logs.Count; i < l; ++i)
		{
			OnGUIConsoleLog log = _logs[i];
			currentTop = log.OnGUI(currentTop);
		}
		
		GUI.EndScrollView();
	}
	
	void DrawTexture2D(Texture2D texture, int top, float size)
	{
		GUI.Label(new Rect(0, top, Application.isEditor ? 200 : 256, 20), texture.width + "x" + texture.height + ": " + size.ToString("0.00") + "mb");

		if (Application.isEditor && GUI.Button(new Rect(200, top, 56, 20), "GO"))
		{
		}
	}

	void DrawAudioClip(AudioClip clip, int top, float size)
	{
		GUI.Label(new Rect(0, top, 200, 20), clip.length + "ms: " + size.ToString("0.00") + "mb");
	}
}

/// <summary>
/// One captured log message: the first line becomes the header, and any remaining lines are
/// prepended to the stack trace.
/// </summary>
class OnGUIConsoleLog
{
	public string text {get; set;}
	public string stack {get; set;}
	public LogType type {get; set;}
	public bool isToggled {get; set;}
	public OnGUIConsoleLog(string text, string stack, LogType type)
	{
		// Example: the message "A\nB" with stack "S" gives the text "A" and the stack "B\nS".
		var lines = text.Split('\n');
		this.text = lines[0];
		for (int i = 1; i < lines.Length; ++i)
		{
			this.stack += lines[i] + "\n";
		}
		this.stack += stack;
		this.type = type;
	}
	
	public int OnGUI(int top)
	{
		// GUI.contentColor is left set after the method returns, so later controls inherit it.
		switch (type)
		{
		case LogType.Assert:
			ChangeGUIColor(Color.white);
			break;
		case LogType.Error:
			ChangeGUIColor(Color.red);
			break;
		case LogType.Exception:
			ChangeGUIColor(Color.red);
			break;
		case LogType.Log:
			ChangeGUIColor(Color.white);
			break;
		case LogType.Warning:
			ChangeGUIColor(Color.yellow);
			break;
		}
		
		GUIStyle style = new GUIStyle("Toggle");
		Vector2 size = style.CalcSize(new GUIContent(text));
		isToggled = GUI.Toggle(new Rect (0, top, Screen.width, size.y), isToggled, text, style);
		// The header height is rounded up, while the stack height below is truncated.
		top += Mathf.CeilToInt(size.y);
		if (isToggled)
		{
			style = new GUIStyle("Label");
			size = style.CalcSize(new GUIContent(stack));
			GUI.TextArea(new Rect (0, top, Screen.width, size.y), stack, style);
			top += (int)size.y;
		}
		return top;
	}
	
	public Vector2 CalcSize(Vector2 size)
	{
		// Allows a fixed 20 px per header, while OnGUI uses the measured style height. The result
		// only sizes the scroll content.
		size.y += 20;
		if (isToggled)
		{
			var style = new GUIStyle("Label");
			var contentSize = style.CalcSize(new GUIContent(stack));
			size.y += contentSize.y;
			if (contentSize.x > size.x)
			{
				size.x = contentSize.x;
			}
		}
		return size;
	}
	
	void ChangeGUIColor(Color color)
	{
		GUI.contentColor = color;
	}
}

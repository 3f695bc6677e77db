/*
 * Collects debug text, graphs and world-space shapes from static calls and shows them each frame:
 * on screen through OnGUI, and in the scene view through OnDrawGizmos. Each static Write method
 * returns at once while hidden. Otherwise it hands off to the singleton instance, which creates or
 * updates an Entry in one of two dictionaries: string keys for messages and graphs, world
 * positions for position labels, spheres, squares and lines. Update ages every entry's timer,
 * drops expired ones, and rebuilds the sorted list that OnGUI walks to lay out one row per entry.
 * Graph entries keep a ring buffer of up to 200 samples that DrawGraph plots with immediate-mode
 * GL.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Displays messages onscreen for debugging.  Messages are collected with
/// WriteMessage() and the related methods, and drawn in OnGUI().
/// </summary>
public class DebugGUI : SingletonSpawnBehaviour<DebugGUI>
{
    // Explicitly clear a message after this many seconds.
    const float MESSAGE_TIMER = 5.0f;
    /// <summary>
    /// Position entries start at zero, so one written once survives the next Update check (0 is not
    /// below 0) and is dropped on the one after; they stay visible only while written about every
    /// frame.
    /// </summary>
    const float POSITION_TIMER = 0.0f;
    /// <summary>
    /// Lines outlive position shapes by about a second after their last write.
    /// </summary>
    const float LINE_TIMER = 1.0f;

    /// <summary>
    /// Label width in pixels; lineHeight doubles as row height and as the left margin of labels,
    /// and lineSpacing is the pitch between rows.
    /// </summary>
    const int width = 400;
    const int lineHeight = 20;
    const int lineSpacing = 24;

    /// <summary>
    /// Indexed by vector component, so a graph's x, y and z traces draw red, green and blue;
    /// valueComponents is at most 3, matching this length.
    /// </summary>
    UnityEngine.Color[] _graphColors = new UnityEngine.Color[] { Color.red, Color.green, Color.blue };
    Color _textColor = Color.red;
    /// <summary>
    /// Keys to drop are gathered here and removed after the loop, because removing from a
    /// Dictionary while enumerating it throws.
    /// </summary>
    List<string> _toRemove = new List<string>();
    List<Vector3> _positionToRemove = new List<Vector3>();
    Dictionary<string, Entry> _entries = new Dictionary<string, Entry>();
    /// <summary>
    /// Keyed by exact Vector3 equality, so a label, shape or line written at the same point reuses
    /// one Entry and the latest write decides its type.
    /// </summary>
    Dictionary<Vector3, Entry> _positionEntries = new Dictionary<Vector3, Entry>();
    /// <summary>
    /// Live string-keyed entries in message order, rebuilt by Update and read by OnGUI and
    /// DrawSortedLabels.
    /// </summary>
    List<Entry> _sorted = new List<Entry>();
    UnityEngine.Material _lineMaterial;

    /// <summary>
    /// Outside play mode this reads false, so writes go through in the editor. Setting it to true
    /// destroys the live instance's GameObject; setting it back to false only clears the flag.
    /// </summary>
    public static bool hidden { get { return Application.isPlaying ? _hidden : false; } set { if(_hidden != value) { _hidden = value; if(_hidden && IsInstanced) Destroy(Instance.gameObject); } } }
    static bool _hidden = false;

    /// <summary>
    /// Pixel y just below the last label row, set at the end of each OnGUI; with n rows it equals
    /// 20 + 24 * n.
    /// </summary>
    public static int height;

    /// <summary>
    /// The typed overloads only format their value and forward to the string overload, which
    /// applies the message timer.
    /// </summary>
    public static void WriteMessage(string __key, float __value)
    {
        if(hidden)
        {
            return;
        }

        WriteMessage(__key, __value.ToString());
    }

    public static void WriteMessage(string __key, int __value)
    {
        if(hidden)
        {
            return;
        }

        WriteMessage(__key, __value.ToString());
    }

    public static void WriteMessage(string __key, Vector3 __value)
    {
        if(hidden)
        {
            return;
        }

        WriteMessage(__key, Support.Vector3ToString(__value, 4));
    }

    public static void WriteMessage(string __key, bool __value)
    {
        if(hidden)
        {
            return;
        }

        WriteMessage(__key, __value.ToString());
    }

    /// <summary>
    /// Rewriting the same key replaces its text and resets its lifetime to five seconds.
    /// </summary>
    public static void WriteMessage(string __key, string __message)
    {
        if(hidden)
        {
            return;
        }

        Instance._WriteMessage(__key, __message, MESSAGE_TIMER);
    }

    /// <summary>
    /// The stored text includes the key, so key "speed" with "3" shows as "speed: 3" and sorts by
    /// that whole string. An existing entry keeps its other fields, so a key first used for a graph
    /// keeps its samples.
    /// </summary>
    private void _WriteMessage(string __key, string __message, float timer)
    {
        string message = __key + ": " + __message;

        Entry entry = null;

        if(!_entries.TryGetValue(__key, out entry))
        {
            entry = new Entry();
            _entries.Add(__key, entry);
        }

        entry.timer = timer;
        entry.message = message;

        entry.type = EntryType.Message;
    }

    /// <summary>
    /// Displays a message at a particular screen space location.
    /// </summary>
    public static void WritePosition(Vector3 position, string message)
    {
        if(hidden)
        {
            return;
        }

        Instance._WritePosition(position, message, POSITION_TIMER);
    }

    /// <summary>
    /// Only text, timer and type change; any vector stored by an earlier shape write at this
    /// position stays in values.
    /// </summary>
    private void _WritePosition(Vector3 __position, string __message, float timer)
    {
        Entry entry = null;

        if(!_positionEntries.TryGetValue(__position, out entry))
        {
            entry = new Entry();
            _positionEntries.Add(__position, entry);
        }

        entry.timer = timer;
        entry.message = __message;

        entry.type = EntryType.PositionMessage;
    }

    public static void WritePositionSphere(Vector3 position, float radius)
    {
        if(hidden)
        {
            return;
        }

        Instance._WritePositionSphere(position, radius, POSITION_TIMER);
    }

    private void _WritePositionSphere(Vector3 __position, float radius, float timer)
    {
        Entry entry = null;

        if(!_positionEntries.TryGetValue(__position, out entry))
        {
            entry = new Entry();
            _positionEntries.Add(__position, entry);
        }

        entry.timer = timer;

        // The radius travels in the x component of the single stored vector, which OnDrawGizmos
        // reads back.
        entry.values = new List<Vector3>() { new Vector3(radius, 0.0f, 0.0f) };

        entry.type = EntryType.PositionSphere;
    }

    public static void WritePositionSquare(Vector3 position, Vector3 size)
    {
        if(hidden)
        {
            return;
        }

        Instance._WritePositionSquare(position, size, POSITION_TIMER);
    }

    private void _WritePositionSquare(Vector3 __position, Vector3 size, float timer)
    {
        Entry entry = null;

        if(!_positionEntries.TryGetValue(__position, out entry))
        {
            entry = new Entry();
            _positionEntries.Add(__position, entry);
        }

        entry.timer = timer;

        entry.values = new List<Vector3>() { size };

        entry.type = EntryType.PositionSquare;
    }

    public static void WriteRay(Vector3 origin, Vector3 direction, float length)
    {
        if(hidden)
        {
            return;
        }

        // The end point is origin + direction * length; direction (0,1,0) with length 2 from the
        // origin ends at (0,2,0).
        Instance._WriteLine(origin, origin + direction * length, LINE_TIMER);
    }

    public static void WriteLine(Vector3 origin, Vector3 end)
    {
        if(hidden)
        {
            return;
        }

        Instance._WriteLine(origin, end, LINE_TIMER);
    }

    private void _WriteLine(Vector3 origin, Vector3 end, float timer)
    {
        Entry entry = null;

        // Lines are keyed by origin, so two lines from the same origin replace each other and only
        // the last end point is drawn.
        if(!_positionEntries.TryGetValue(origin, out entry))
        {
            entry = new Entry();
            _positionEntries.Add(origin, entry);
        }

        entry.timer = timer;

        entry.values = new List<Vector3>() { end };

        entry.type = EntryType.PositionLine;
    }

    /// <summary>
    /// Overloads with explicit bounds give a fixed scale; those without bounds make a dynamic graph
    /// whose scale follows the data. The component count tells the plotter how many of x, y, z to
    /// draw.
    /// </summary>
    public static void WriteGraph(string __key, float __value, float __minValue, float __maxValue)
    {
        if(hidden)
        {
            return;
        }

        Instance._WriteGraph(__key, new Vector3(__value, 0.0f, 0.0f), 1, __minValue, __maxValue);
    }

    public static void WriteGraph(string __key, Vector2 __value, float __minValue, float __maxValue)
    {
        if(hidden)
        {
            return;
        }

        Instance._WriteGraph(__key, new Vector3(__value.x, __value.y, 0.0f), 2, __minValue, __maxValue);
    }

    public static void WriteGraph(string __key, Vector3 __value, float __minValue, float __maxValue)
    {
        if(hidden)
        {
            return;
        }

        Instance._WriteGraph(__key, __value, 3, __minValue, __maxValue);
    }

    public static void WriteGraph(string __key, float __value)
    {
        if(hidden)
        {
            return;
        }

        Instance._WriteDynamicGraph(__key, new Vector3(__value, 0.0f, 0.0f), 1);
    }

    public static void WriteGraph(string __key, Vector2 __value)
    {
        if(hidden)
        {
            return;
        }

        Instance._WriteDynamicGraph(__key, new Vector3(__value.x, __value.y, 0.0f), 2);
    }

    public static void WriteGraph(string __key, Vector3 __value)
    {
        if(hidden)
        {
            return;
        }

        Instance._WriteDynamicGraph(__key, __value, 3);
    }

    private void _WriteGraph(string __key, Vector3 __value, int __valueComponents, float __minValue, float __maxValue)
    {
        Entry entry = _WriteGraph(__key, __value, __valueComponents);

        // InverseLerp over a zero range returns 0 for every sample, so a near-empty range is
        // widened downward; bounds 5 and 5 become 4.999 and 5.
        if(Mathf.Abs(__minValue - __maxValue) < 0.001f)
        {
            __minValue = __maxValue - 0.001f;
        }

        entry.minValue = __minValue;
        entry.maxValue = __maxValue;

        // Shown beside the graph with two decimals, e.g. "-1.00, 1.00".
        entry.valueExtents = entry.minValue.ToString("F2") + ", " + entry.maxValue.ToString("F2");

        entry.type = EntryType.Graph;
    }

    private void _WriteDynamicGraph(string __key, Vector3 __value, int __valueComponents)
    {
        Entry entry = _WriteGraph(__key, __value, __valueComponents);

        // The range widens at once to include each new component, while AdjustGraphScale only
        // narrows it gradually, so buffered samples are not drawn outside the band.
        for(int n = 0; n < __valueComponents; n++)
        {
            entry.minValue = Mathf.Min(entry.minValue, __value[n]);
            entry.maxValue = Mathf.Max(entry.maxValue, __value[n]);
        }

        entry.valueExtents = entry.minValue.ToString("F2") + ", " + entry.maxValue.ToString("F2");

        entry.type = EntryType.DynamicGraph;
    }

    /// <summary>
    /// Shared by both graph kinds: finds or creates the entry, resets its timer and label, and
    /// appends the sample to the ring buffer. A key's first graph write starts with bounds -0.01 to
    /// 0.01.
    /// </summary>
    private Entry _WriteGraph(string __key, Vector3 __value, int __valueComponents)
    {
        Entry entry = null;

        if(!_entries.TryGetValue(__key, out entry))
        {
            entry = new Entry();
            _entries.Add(__key, entry);
        }

        entry.timer = MESSAGE_TIMER;
        entry.message = __key;

        if(entry.values == null)
        {
            entry.values = new List<Vector3>();

            entry.valueOffset = 0;
            entry.minValue = -0.01f;
            entry.maxValue = 0.01f;
        }

        entry.valueComponents = __valueComponents;

        // Below 200 samples the buffer just grows; after that each sample overwrites the oldest
        // slot and valueOffset moves on, so it keeps pointing at the oldest sample. With 200
        // samples and valueOffset 5, the write goes to slot 5 and valueOffset becomes 6.
        if(entry.values.Count < 200)
        {
            entry.values.Add(__value);
        }
        else
        {
            entry.values[entry.valueOffset] = __value;

            entry.valueOffset = (entry.valueOffset + 1) % entry.values.Count;
        }

        return entry;
    }

    /// <summary>
    /// Builds the alpha-blended, vertex-coloured material that DrawGraph sets before issuing GL
    /// quads and lines; OnDestroy releases it.
    /// </summary>
    void Awake()
    {
        _lineMaterial = new Material(
            "Shader \"Lines/Colored Blended\" {" +
            "SubShader { Pass {" +
            "     Blend SrcAlpha OneMinusSrcAlpha" +
            "     ZWrite Off Cull Off Fog { Mode Off }" +
            "     BindChannels {" +
            "      Bind \"vertex\", vertex Bind \"color\", color }" +
            "} } }");
    }

    /// <summary>
    /// Expiry and sorting happen here rather than in OnGUI, which can run several times a frame, so
    /// timers advance once per frame.
    /// </summary>
    public void Update()
    {
        if(_entries.Count > 0)
        {
            _sorted.Clear();

            RemoveEntries();

            // Ordinal comparison on the full text orders rows by key independent of culture.
            _sorted.Sort((Entry a, Entry b) => { return string.Compare(a.message, b.message, StringComparison.Ordinal); });

            AdjustGraphScale();
        }

        if(_positionEntries.Count > 0)
        {
            RemovePositionEntries();
        }
    }

    /// <summary>
    /// Only dynamic graphs whose buffer has wrapped are rescaled; while valueOffset is 0 (still
    /// filling, or just back at slot 0) the range set on write stands.
    /// </summary>
    private void AdjustGraphScale()
    {
        for(int f = 0; f < _sorted.Count; f++)
        {
            var entry = _sorted[f];

            if(entry.values == null || entry.values.Count == 0)
            {
                continue;
            }

            if(entry.valueOffset == 0)
            {
                continue;
            }

            if(entry.type != EntryType.DynamicGraph)
            {
                continue;
            }

            float min = float.MaxValue;
            float max = float.MinValue;

            for(int g = 0; g < entry.values.Count; g++)
            {
                Vector3 value = entry.values[g];

                for(int n = 0; n < entry.valueComponents; n++)
                {
                    min = Mathf.Min(min, value[n]);
                    max = Mathf.Max(max, value[n]);
                }
            }

            // Each frame the bounds move a fraction deltaTime * 0.5 of the way toward the buffer's
            // true range; at 60 frames per second that is under one percent per frame, so the band
            // eases in over several seconds.
            entry.minValue = Mathf.Lerp(entry.minValue, min, Time.deltaTime * 0.5f);
            entry.maxValue = Mathf.Lerp(entry.maxValue, max, Time.deltaTime * 0.5f);

            // The band covers at least -0.01 to 0.01, which keeps zero in range and the range
            // non-empty.
            entry.minValue = Mathf.Min(entry.minValue, -0.01f);
            entry.maxValue = Mathf.Max(entry.maxValue, 0.01f);
        }
    }

    /// <summary>
    /// Live entries are added to _sorted in the same pass. An entry is removed only once its timer
    /// is already negative at the check, so a five-second entry lasts about five seconds after its
    /// last write.
    /// </summary>
    private void RemoveEntries()
    {
        foreach(var pair in _entries)
        {
            if(pair.Value.timer < 0.0f)
            {
                _toRemove.Add(pair.Key);
            }
            else
            {
                _sorted.Add(pair.Value);
            }

            pair.Value.timer -= Time.deltaTime;
        }

        for(int n = 0; n < _toRemove.Count; n++)
        {
            _entries.Remove(_toRemove[n]);
        }

        _toRemove.Clear();
    }

    /// <summary>
    /// Same aging as RemoveEntries, but position entries are never sorted or laid out in rows.
    /// </summary>
    private void RemovePositionEntries()
    {
        foreach(var pair in _positionEntries)
        {
            if(pair.Value.timer < 0.0f)
            {
                _positionToRemove.Add(pair.Key);
            }

            pair.Value.timer -= Time.deltaTime;
        }

        for(int n = 0; n < _positionToRemove.Count; n++)
        {
            _positionEntries.Remove(_positionToRemove[n]);
        }

        _positionToRemove.Clear();
    }

    /// <summary>
    /// The material was created by this object, so it is released here along with the base cleanup.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();

        if(_lineMaterial != null)
        {
            Destroy(_lineMaterial);
            _lineMaterial = null;
        }
    }

    /// <summary>
    /// Draws in passes over the same rows: graphs first, then a black copy of every label one pixel
    /// right and down, then the coloured labels over it, giving the text a drop shadow. Position
    /// labels follow, each placed over its world point.
    /// </summary>
    void OnGUI()
    {
        // Each row advances 24 pixels whether it holds a graph or a message, so a graph lands on
        // the same row as its key's label; the label starts at x 20 and the graph at x 100.
        int offset = lineHeight;

        for(int n = 0; n < _sorted.Count; n++)
        {
            Entry entry = _sorted[n];

            if(entry.values != null && entry.values.Count > 0)
            {
                if(IsGraph(entry))
                {
                    DrawGraph(offset, lineHeight, entry);

                    offset += lineSpacing;
                }
            }
            else
            {
                offset += lineSpacing;
            }
        }

        offset = 21;
        UnityEngine.GUI.color = Color.black;
        DrawSortedLabels(21, offset);

        offset = lineHeight;
        GUI.color = _textColor;
        offset = DrawSortedLabels(lineHeight, offset);

        foreach(var pair in _positionEntries)
        {
            if(pair.Value.type == EntryType.PositionMessage)
            {
                DrawPositionEntry(pair.Key, pair.Value.message);
            }
        }

        // Taken from the coloured pass, so it marks the bottom of the label column.
        height = offset;
    }

    /// <summary>
    /// The lineHeight parameter shadows the constant and serves as each label's left x, while
    /// DebugGUI.lineHeight still gives the label height. Returns the y below the last row.
    /// </summary>
    private int DrawSortedLabels(int lineHeight, int offset)
    {
        for(int n = 0; n < _sorted.Count; n++)
        {
            Entry entry = _sorted[n];

            if(IsPositionEntry(entry))
            {
                continue;
            }

            GUI.Label(new Rect(lineHeight, offset, width, DebugGUI.lineHeight), entry.message);
            offset += lineSpacing;
        }

        return (int)offset;
    }

    private bool IsPositionEntry(Entry entry)
    {
        return entry.type == EntryType.PositionMessage || entry.type == EntryType.PositionSphere || entry.type == EntryType.PositionSquare || entry.type == EntryType.PositionLine;
    }

    /// <summary>
    /// Scene-view gizmos drawn from the same position entries OnGUI labels; entries without a
    /// stored vector, such as plain position labels, are skipped.
    /// </summary>
    void OnDrawGizmos()
    {
        foreach(var pair in _positionEntries)
        {
            if(pair.Value.values == null || pair.Value.values.Count == 0)
            {
                continue;
            }

            switch(pair.Value.type)
            {
                case EntryType.PositionSphere:
                    Gizmos.DrawWireSphere(pair.Key, pair.Value.values[0].x);

                    break;

                case EntryType.PositionSquare:
                    Gizmos.DrawWireCube(pair.Key, pair.Value.values[0]);

                    break;

                case EntryType.PositionLine:
                    Gizmos.DrawLine(pair.Key, pair.Value.values[0]);

                    break;

                case EntryType.PositionMessage:
                    Gizmos.DrawLine(pair.Key, pair.Value.values[0]);

                    break;
            }
        }
    }

    /// <summary>
    /// Converts the world point to pixels, whose y runs up from the bottom, then flips it with
    /// Screen.height - y into GUI coordinates, which run down from the top, and centres the label
    /// horizontally on it. Needs Camera.main, i.e. a camera tagged MainCamera.
    /// </summary>
    private static void DrawPositionEntry(Vector3 position, string message)
    {
        Vector3 screenPosition = Camera.main.WorldToScreenPoint(position);
        GUIContent content = new GUIContent(message);
        // Measures the label with the default Label style; only its width and height are used.
        Rect r = GUILayoutUtility.GetRect(content, "Label");
        Vector2 pos = UnityEngine.GUIUtility.GUIToScreenPoint(screenPosition);
        GUI.Label(new Rect(pos.x - r.width / 2.0f, Screen.height - pos.y, r.width, r.height), message);
    }

    /// <summary>
    /// One displayed item. For graphs values is the sample ring buffer; for shapes it holds one
    /// vector: the sphere radius in x, the cube size, or the line end.
    /// </summary>
    private class Entry
    {
        public float timer;
        public string message;
        public EntryType type;

        public List<Vector3> values;
        /// <summary>
        /// Slot of the oldest sample once the buffer is full; 0 until then.
        /// </summary>
        public int valueOffset;
        public int valueComponents;
        public float minValue;
        public float maxValue;
        public string valueExtents = string.Empty;
    }

    enum EntryType
    {
        Message,
        Graph,
        DynamicGraph,
        PositionMessage,
        PositionSphere,
        PositionSquare,
        PositionLine
    }

    private bool IsGraph(Entry entry)
    {
        return entry.type == EntryType.Graph || entry.type == EntryType.DynamicGraph;
    }

    /// <summary>
    /// Plots one graph in a grey box from x 99 to 301, one pixel larger than the row on each side.
    /// GL calls run only on the Repaint event, while the extents label is issued on every GUI
    /// event.
    /// </summary>
    private void DrawGraph(float __offset, float __lineHeight, Entry __entry)
    {
        float left = 100f - 1.0f;
        float right = left + 200f + 2.0f;
        float top = __offset - 1.0f;
        float bottom = top + __lineHeight + 2.0f;

        if(Event.current.type == EventType.Repaint)
        {
            _lineMaterial.SetPass(0);

            GL.Begin(GL.QUADS);
            GL.Color(Color.grey);
            GL.Vertex3(left, bottom, 0);
            GL.Vertex3(left, top, 0);
            GL.Vertex3(right, top, 0);
            GL.Vertex3(right, bottom, 0);
            GL.End();

            GL.Begin(GL.LINES);

            GL.Color(Color.black);

            // Values map to 0..lineHeight and are subtracted from the row bottom because GUI y
            // grows downward. With bounds -1 to 1 and height 20, zero maps to 10, so the black
            // zero line runs through the row's middle.
            float l = Mathf.InverseLerp(__entry.minValue, __entry.maxValue, 0.0f) * __lineHeight;

            GL.Vertex3(100 - 10, __lineHeight - l + __offset, 0);
            GL.Vertex3(100 + 200 + 10, __lineHeight - l + __offset, 0);

            // Each x draws a one-pixel segment per component from the previous sample to this one,
            // so 200 samples fill x 100 to 299.
            for(int x = 1; x < __entry.values.Count; x++)
            {
                for(int v = 0; v < __entry.valueComponents; v++)
                {
                    // Indices start at valueOffset, the oldest sample, so time runs left to right:
                    // with 200 samples and valueOffset 5, x = 1 joins slots 5 and 6 and x = 199
                    // joins slots 3 and 4, the newest.
                    int index0 = (x - 1 + __entry.valueOffset) % __entry.values.Count;
                    int index1 = (x + 0 + __entry.valueOffset) % __entry.values.Count;

                    float y0 = Mathf.InverseLerp(__entry.minValue, __entry.maxValue, __entry.values[index0][v]) * __lineHeight;
                    float y1 = Mathf.InverseLerp(__entry.minValue, __entry.maxValue, __entry.values[index1][v]) * __lineHeight;

                    GL.Color(_graphColors[v]);

                    GL.Vertex3(x - 1 + 100, __lineHeight - y0 + __offset, 0);
                    GL.Vertex3(x + 0 + 100, __lineHeight - y1 + __offset, 0);
                }
            }

            GL.End();
        }

        // The min and max text sits at x 120, over the left part of the graph.
        GUI.Label(new Rect(100 + 20, __offset, 100, __lineHeight), __entry.valueExtents);
    }
}

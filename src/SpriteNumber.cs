/*
 * Draws an integer as a row of digit sprites in one mesh, with one quad per digit slot, and can
 * poll an int property or method found by reflection on every frame. Awake parses watchedValue and
 * binds a delegate. Setup then builds the mesh buffers and ten digit templates from the sprite
 * set. UpdateMesh writes the digits right to left into the quads, adds an optional minus prefix,
 * applies alignment and moves an anchored transform. Layout setters call Setup(true) to rebuild
 * buffers and templates, while the number setter and Update call only UpdateMesh. The vertex, uv
 * and color arrays and the mesh are shared state sized at four entries per digit slot.
 */
using System;
using System.Reflection;
using ValneZo;

[UnityEngine.RequireComponent(typeof(UnityEngine.MeshFilter))]
[UnityEngine.RequireComponent(typeof(UnityEngine.MeshRenderer))]
[ExcludeFromHandlerList]
public class SpriteNumber : SpriteSetMaterial
{
    public enum Alignment
    {
        Right,
        Center,
        Left
    }

    /// <summary>
    /// Signature the watched getter or method is bound to: no arguments, returning the value to
    /// show.
    /// </summary>
    public delegate int IntDelegate();

    /// <summary>
    /// Pixels between adjacent glyphs; in monospace mode it is instead the full width of each digit
    /// cell (see BuildNumber).
    /// </summary>
    [UnityEngine.SerializeField]
    private int _spacing;

    [UnityEngine.SerializeField]
    private UnityEngine.Color _color = UnityEngine.Color.white;

    [UnityEngine.SerializeField]
    private bool _monoSpace;

    /// <summary>
    /// When true every one of the maxDigits slots is filled, padding with 0 glyphs, which leaves no
    /// slot for the minus prefix.
    /// </summary>
    [UnityEngine.SerializeField]
    private bool _leadingZeroes;

    /// <summary>
    /// Number of quads in the mesh; digits beyond this count are dropped, so 12345 with 3 slots
    /// shows 345.
    /// </summary>
    [UnityEngine.SerializeField]
    private int _maxDigits = 7;

    [UnityEngine.SerializeField]
    private int _number;

    [UnityEngine.SerializeField]
    private HorizontalAlignment _alignment = HorizontalAlignment.Right;

    /// <summary>
    /// Digit sprite GUIDs indexed by digit value; templates are built only when exactly ten are
    /// given.
    /// </summary>
    public string[] guids;

    public string negPrefixGUID;

    /// <summary>
    /// Either GameObjectName.ComponentType.Member or TypeName.Member; parsed once in Awake.
    /// </summary>
    public string watchedValue = string.Empty;

    /// <summary>
    /// Four entries per digit slot, in the corner order BuildNumber uses; rewritten by UpdateMesh
    /// and pushed to _mesh.
    /// </summary>
    [UnityEngine.SerializeField]
    private UnityEngine.Vector3[] _vertices;

    [UnityEngine.SerializeField]
    private UnityEngine.Vector2[] _uvs;

    [UnityEngine.SerializeField]
    private UnityEngine.Color[] _colors;

    [UnityEngine.SerializeField]
    private UnityEngine.Mesh _mesh = null;

    /// <summary>
    /// Per-digit quad templates from guids, rebuilt on each Setup because their shape depends on
    /// monoSpace and spacing.
    /// </summary>
    [UnityEngine.SerializeField]
    private Number[] _numbers;

    [UnityEngine.SerializeField]
    private Number _negPrefix;

    /// <summary>
    /// Optional transform repositioned beside the rendered number on every UpdateMesh, using
    /// _anchoredOffset and _anchoredAlignment.
    /// </summary>
    [UnityEngine.SerializeField]
    private UnityEngine.Transform _anchored;

    [UnityEngine.SerializeField]
    private UnityEngine.Vector2 _anchoredOffset;

    [UnityEngine.SerializeField]
    private HorizontalAlignment _anchoredAlignment = HorizontalAlignment.Right;

    /// <summary>
    /// Last value Update rebuilt the mesh for; Awake sets it to _number - 1, so a first polled
    /// value equal to the serialized number still triggers a rebuild.
    /// </summary>
    private int _updatedNumber = -1;

    private IntDelegate _valueDelegate;

    /// <summary>
    /// Horizontal extent of the glyphs from the last UpdateMesh, exposed through left.
    /// </summary>
    private float _width;

    [Serializable]
    private class Number
    {
        public string spriteGUID;

        public float width;

        public UnityEngine.Vector3[] vertices;

        public UnityEngine.Vector2[] uvs;
    }

    public int number
    {
        get
        {
            return _number;
        }
        set
        {
            if (value != _number)
            {
                // Writing a value ends any watch: the delegate is dropped and the component
                // disabled, so Update no longer overwrites the new value.
                if (_valueDelegate != null)
                {
                    UnityEngine.Debug.LogWarning("Set value on SpriteNumber (" + gameObject.name + ") which is already watching another variable");
                    _valueDelegate = null;

                    enabled = false;
                }
                _number = value;
                // Buffers and templates are unchanged, so only the layout is redone; UpdateMesh
                // does nothing until Setup has built ten templates.
                UpdateMesh();
            }
        }
    }

    public int spacing
    {
        get
        {
            return _spacing;
        }
        set
        {
            if (value != _spacing)
            {
                _spacing = value;
                // Setup(true) reallocates the buffers and rebuilds the templates, since spacing is
                // baked into monospace template geometry.
                Setup(true);
            }
        }
    }

    public bool monoSpace
    {
        get
        {
            return _monoSpace;
        }
        set
        {
            if (value != _monoSpace)
            {
                _monoSpace = value;
                // monoSpace changes where BuildNumber places each glyph, so the templates must be
                // rebuilt.
                Setup(true);
            }
        }
    }

    public bool leadingZeroes
    {
        get
        {
            return _leadingZeroes;
        }
        set
        {
            if (value != _leadingZeroes)
            {
                _leadingZeroes = value;
                Setup(true);
            }
        }
    }

    public int maxDigits
    {
        get
        {
            return _maxDigits;
        }
        set
        {
            if (value != _maxDigits)
            {
                // Clamped to at least one slot; the new count changes every buffer length, so the
                // mesh is rebuilt.
                _maxDigits = UnityEngine.Mathf.Max(value, 1);
                Setup(true);
            }
        }
    }

    public HorizontalAlignment alignment
    {
        get
        {
            return _alignment;
        }
        set
        {
            if (value != _alignment)
            {
                _alignment = value;
                Setup(true);
            }
        }
    }

    public UnityEngine.Transform anchored
    {
        get
        {
            return _anchored;
        }
        set
        {
            if (value != _anchored)
            {
                _anchored = value;
                // Anchor settings only affect placement, so Setup keeps the existing mesh buffers.
                Setup();
            }
        }
    }

    public UnityEngine.Vector2 anchoredOffset
    {
        get
        {
            return _anchoredOffset;
        }
        set
        {
            // The squared-distance tolerance skips rebuilds for moves shorter than about 0.003
            // units.
            if ((_anchoredOffset - value).sqrMagnitude > 0.00001f)
            {
                _anchoredOffset = value;
                Setup();
            }
        }
    }

    public HorizontalAlignment anchoredAlignment
    {
        get
        {
            return _anchoredAlignment;
        }
        set
        {
            if (value != _anchoredAlignment)
            {
                _anchoredAlignment = value;
                Setup();
            }
        }
    }

    public UnityEngine.Color color
    {
        get
        {
            return _color;
        }
        set
        {
            UnityEngine.Color newColor = value;
            // Each channel is compared with a 0.001 tolerance, so tiny changes do not rewrite the
            // mesh.
            if (UnityEngine.Mathf.Abs(newColor.r - _color.r) > 0.001f || UnityEngine.Mathf.Abs(newColor.g - _color.g) > 0.001f || UnityEngine.Mathf.Abs(newColor.b - _color.b) > 0.001f || UnityEngine.Mathf.Abs(newColor.a - _color.a) > 0.001f)
            {
                _color = newColor;
                // Without a mesh only the field is stored; Setup copies it into the color buffer
                // when it builds one.
                if (_mesh != null)
                {
                    // The buffer is resized to 4 * maxDigits, so every vertex slot gets the new
                    // color, collapsed ones included.
                    if (_colors == null || (_colors.Length != 4 * maxDigits))
                    {
                        _colors = new UnityEngine.Color[4 * maxDigits];
                    }
                    for (int z = 0; z < 4 * maxDigits; ++z)
                    {
                        _colors[z] = _color;
                    }
                    _mesh.colors = _colors;
                }
            }
        }
    }

    /// <summary>
    /// Runs the base Awake to assign the renderer material, binds any watched value, then builds
    /// the mesh; binding first lets Setup draw the watched value right away.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        _updatedNumber = _number - 1;
        // Disabled until a handler binds, so Update only runs while something is being watched.
        enabled = false;

        if (!string.IsNullOrEmpty(watchedValue))
        {
            char[] charSeparators = new char[] { '.' };
            // Empty entries are dropped, so a doubled or trailing dot does not change the count; a
            // type name that itself contains dots adds parts and falls into another branch.
            string[] items = watchedValue.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries);
            // Three parts name a GameObject, a component type on it and a member, for example
            // Score.Counter.points.
            if (items.Length == 3)
            {
                string scriptOnGO = items[0].Trim();
                string scriptType = items[1].Trim();
                string memberName = items[2].Trim();
                SetupInstanceHandler(scriptOnGO, scriptType, memberName);
            }
            else if (items.Length == 2)
            {
                string typeName = items[0].Trim();
                string memberName = items[1].Trim();
                SetupStaticHandler(typeName, memberName);
            }
            else
            {
                UnityEngine.Debug.LogWarning("Handler on " + gameObject.name + " has invalid format.");
            }
        }

        Setup();
    }

    /// <summary>
    /// Binds _valueDelegate to a public static int property getter or method of the named type and
    /// enables polling; fields and members returning other types are skipped.
    /// </summary>
    private void SetupStaticHandler(string __scriptType, string __member)
    {
        // For an unqualified name Type.GetType searches only the calling assembly and the core
        // library, so other types need an assembly-qualified name.
        var scriptType = Type.GetType(__scriptType);
        if (scriptType == null)
        {
            UnityEngine.Debug.LogWarning("Unable to find script " + __scriptType + " - cannot use handler");
            return;
        }

        var members = scriptType.GetMember(__member, BindingFlags.Static | BindingFlags.Public);
        if (members.Length == 0)
        {
            UnityEngine.Debug.LogWarning("Unable to find member " + watchedValue + " - cannot watch.");
            return;
        }

        // Each int member found overwrites the delegate, so with several matches the last one
        // wins; _number is read at once so the first Setup shows the current value.
        for (int i = 0; i < members.Length; ++i)
        {
            var member = members[i];
            if (member.MemberType == MemberTypes.Property)
            {
                var property = scriptType.GetProperty(__member);
                var getMethod = property.GetGetMethod();
                if (getMethod.ReturnType != typeof(int))
                {
                    continue;
                }
                // A null target makes the delegate call the static getter directly.
                _valueDelegate = (IntDelegate)Delegate.CreateDelegate(typeof(IntDelegate), null, getMethod);
                _number = _valueDelegate();
            }
            else if (member.MemberType == MemberTypes.Method)
            {
                var method = scriptType.GetMethod(__member);
                if (method.ReturnType != typeof(int))
                {
                    continue;
                }
                _valueDelegate = (IntDelegate)Delegate.CreateDelegate(typeof(IntDelegate), null, method);
                _number = _valueDelegate();
            }
        }

        if (_valueDelegate == null)
        {
            UnityEngine.Debug.LogWarning("Could not find method or property of type int with name: " + __member);
        }
        else
        {
            // Enabling turns on Update, which then polls the delegate every frame.
            enabled = true;
        }
    }

    /// <summary>
    /// Same as SetupStaticHandler, but the member is looked up on a component found by GameObject
    /// name, and the delegate is bound to that component instance.
    /// </summary>
    private void SetupInstanceHandler(string __goName, string __scriptType, string __member)
    {
        // GameObject.Find returns only active objects; with duplicate names, one of them is used.
        UnityEngine.GameObject gameObject = UnityEngine.GameObject.Find(__goName);
        if (gameObject == null)
        {
            UnityEngine.Debug.LogWarning("Unable to find GameObject: " + __goName + " - cannot watch member.");
            return;
        }
        var scriptOnGO = gameObject.GetComponent(__scriptType);
        if (scriptOnGO == null)
        {
            UnityEngine.Debug.LogWarning("Unable to find script on " + __goName + ": " + __scriptType + " - cannot watch member");
            return;
        }
        // Without binding flags, GetMember returns public instance and static members.
        var members = scriptOnGO.GetType().GetMember(__member);
        if (members.Length == 0)
        {
            UnityEngine.Debug.LogWarning("Unable to find member " + watchedValue + " - cannot watch.");
            return;
        }

        for (int i = 0; i < members.Length; ++i)
        {
            var member = members[i];
            if (member.MemberType == MemberTypes.Property)
            {
                var property = scriptOnGO.GetType().GetProperty(__member);
                var getMethod = property.GetGetMethod();
                if (getMethod.ReturnType != typeof(int))
                {
                    continue;
                }
                // Binding to scriptOnGO means each later call reads that component's current
                // value.
                _valueDelegate = (IntDelegate)Delegate.CreateDelegate(typeof(IntDelegate), scriptOnGO, getMethod);
                _number = _valueDelegate();
            }
            else if (member.MemberType == MemberTypes.Method)
            {
                var method = scriptOnGO.GetType().GetMethod(__member);
                if (method.ReturnType != typeof(int))
                {
                    continue;
                }
                _valueDelegate = (IntDelegate)Delegate.CreateDelegate(typeof(IntDelegate), scriptOnGO, method);
                _number = _valueDelegate();
            }
        }

        if (_valueDelegate == null)
        {
            UnityEngine.Debug.LogWarning("Could not find method or property of type int with name: " + __member);
        }
        else
        {
            enabled = true;
        }
    }

    /// <summary>
    /// Parameterless entry tagged SpriteSetUpdateCallback; it keeps the existing mesh and only
    /// rebuilds templates and layout.
    /// </summary>
    [SpriteSetUpdateCallback]
    public void Setup()
    {
        Setup(false);
    }

    /// <summary>
    /// Detects a mesh shared with another SpriteNumber's MeshFilter and drops this reference, so
    /// Setup creates a separate mesh instead of editing the other one.
    /// </summary>
    public bool Validate()
    {
        // FindObjectsOfTypeAll also returns inactive objects and assets, so every loaded
        // SpriteNumber is checked.
        var numbers = UnityEngine.Resources.FindObjectsOfTypeAll(typeof(SpriteNumber)) as SpriteNumber[];
        for (int i = 0; i < numbers.Length; ++i)
        {
            var number = numbers[i];
            if (number == this)
            {
                continue;
            }
            var filter = number.GetComponent<UnityEngine.MeshFilter>();
            if (filter != null && filter.sharedMesh == _mesh)
            {
                _mesh = null;
                // Returns at the first conflict; the following Setup step then sees _mesh as null.
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Ensures the mesh and buffers exist, rebuilding them when asked, then rebuilds the templates,
    /// lays out the number and assigns the mesh to the MeshFilter.
    /// </summary>
    public void Setup(bool __clearMesh)
    {
        Validate();

        // An existing mesh is cleared and reused rather than replaced, so the reference held by
        // the MeshFilter stays the same.
        if (_mesh == null || __clearMesh)
        {
            if (_mesh != null)
            {
                _mesh.Clear();
            }
            else
            {
                _mesh = MeshUtility.CreateMesh("SpriteNumber " + _number);
            }

            // Every slot starts as a collapsed quad at the origin, so unused slots draw nothing;
            // with maxDigits 7 that is 28 vertices and 42 triangle indices.
            _vertices = new UnityEngine.Vector3[4 * maxDigits];
            _uvs = new UnityEngine.Vector2[4 * maxDigits];
            _colors = new UnityEngine.Color[4 * maxDigits];
            for (int i = 0; i < maxDigits; ++i)
            {
                _vertices[i * 4] = new UnityEngine.Vector3(0.0f, 0.0f, 0);
                _vertices[i * 4 + 1] = new UnityEngine.Vector3(0.0f, 0.0f, 0);
                _vertices[i * 4 + 2] = new UnityEngine.Vector3(0.0f, 0.0f, 0);
                _vertices[i * 4 + 3] = new UnityEngine.Vector3(0.0f, 0.0f, 0);
                // Placeholder uvs follow the template corner order; UpdateMesh overwrites them for
                // each glyph it draws.
                _uvs[i * 4] = new UnityEngine.Vector2(0.0f, 0.0f);
                _uvs[i * 4 + 1] = new UnityEngine.Vector2(0.0f, 1.0f);
                _uvs[i * 4 + 2] = new UnityEngine.Vector2(1.0f, 1.0f);
                _uvs[i * 4 + 3] = new UnityEngine.Vector2(1.0f, 0.0f);
                _colors[i * 4] = _color;
                _colors[i * 4 + 1] = _color;
                _colors[i * 4 + 2] = _color;
                _colors[i * 4 + 3] = _color;
            }

            int[] tris = new int[6 * maxDigits];
            for (int i = 0; i < maxDigits; ++i)
            {
                // Two triangles per slot, using corners 0-1-2 and 2-3-0.
                tris[i * 6] = i * 4;
                tris[i * 6 + 1] = i * 4 + 1;
                tris[i * 6 + 2] = i * 4 + 2;
                tris[i * 6 + 3] = i * 4 + 2;
                tris[i * 6 + 4] = i * 4 + 3;
                tris[i * 6 + 5] = i * 4;
            }

            _mesh.vertices = _vertices;
            _mesh.uv = _uvs;
            _mesh.colors = _colors;
            _mesh.triangles = tris;
        }

        // Templates are built only with exactly ten GUIDs, one per digit 0 to 9; otherwise the
        // previous _numbers is kept.
        if (guids != null && guids.Length == 10)
        {
            _numbers = new Number[10];

            for (int i = 0; i < _numbers.Length; ++i)
            {
                var digit = BuildNumber(guids[i]);
                if (digit == null)
                {
                    UnityEngine.Debug.Log("Please assign GUID for number " + i + ": " + guids[i]);
                    // Stops at the first digit whose sprite is not found, leaving the later
                    // entries empty.
                    break;
                }
                _numbers[i] = digit;
            }
        }

        // Without a prefix GUID, no minus sign is drawn.
        if (!string.IsNullOrEmpty(negPrefixGUID))
        {
            _negPrefix = BuildNumber(negPrefixGUID);
        }
        else
        {
            _negPrefix = null;
        }

        UpdateMesh();

        // Assigned after layout, so the filter renders the mesh this component owns.
        GetComponent<UnityEngine.MeshFilter>().sharedMesh = _mesh;
    }

    /// <summary>
    /// Builds a quad template for the sprite with the given GUID, or returns null when the GUID is
    /// empty or not in the sprite set.
    /// </summary>
    private Number BuildNumber(string __guid)
    {
        if (string.IsNullOrEmpty(__guid))
        {
            return null;
        }
        var sprite = spriteSet.FindByGUID(__guid);
        if (sprite == null)
        {
            return null;
        }

        float w = sprite.pixelSize.x;
        var newNumber = new Number();
        newNumber.spriteGUID = __guid;
        newNumber.width = w;

        // Proportional glyphs span -w to 0, so their right edge sits on the pen; in monospace the
        // glyph is centred in a cell of width spacing ending at 0, with _spacing / 2 as integer
        // division. With w 10 and spacing 4, RoundToInt(-5 + 2) - 4 = -7, so the quad spans -7 to
        // 3.
        float m_left = monoSpace ? UnityEngine.Mathf.RoundToInt(-w * 0.5f + _spacing / 2) - _spacing : -w;
        float m_right = m_left + sprite.pixelSize.x;

        // Vertical placement comes from the sprite's padding, so glyphs of different heights keep
        // their offsets.
        float m_top = sprite.padding.y;
        float m_bottom = m_top + sprite.pixelSize.y;

        newNumber.vertices = new UnityEngine.Vector3[4];
        newNumber.vertices[0] = new UnityEngine.Vector3(m_left, m_top, 0.0f);
        newNumber.vertices[1] = new UnityEngine.Vector3(m_left, m_bottom, 0.0f);
        newNumber.vertices[2] = new UnityEngine.Vector3(m_right, m_bottom, 0.0f);
        newNumber.vertices[3] = new UnityEngine.Vector3(m_right, m_top, 0.0f);

        UnityEngine.Rect rect = sprite.source;
        newNumber.uvs = new UnityEngine.Vector2[4];
        // The uvs are the corners of the sprite's source rect, in the same order as the vertices.
        newNumber.uvs[0] = new UnityEngine.Vector2(rect.x, rect.y);
        newNumber.uvs[1] = new UnityEngine.Vector2(rect.x, rect.y + rect.height);
        newNumber.uvs[2] = new UnityEngine.Vector2(rect.x + rect.width, rect.y + rect.height);
        newNumber.uvs[3] = new UnityEngine.Vector2(rect.x + rect.width, rect.y);
        return newNumber;
    }

    /// <summary>
    /// Writes the digits of _number into the slots from least significant upward, moving left by
    /// spacing plus glyph width for each, then aligns, places the anchor and uploads vertices and
    /// uvs.
    /// </summary>
    private void UpdateMesh()
    {
        // Nothing is drawn until Setup has built all ten templates.
        if (_numbers == null || _numbers.Length != 10)
        {
            return;
        }

        // Digits come from the absolute value; the sign is handled by the prefix below.
        int currentNumber = UnityEngine.Mathf.Abs(_number);

        float currentOffsetX = 0.0f;
        int digitIndex = 0;
        // For 305 with glyphs 10 wide and spacing 2: the 5 spans -10 to 0, the 0 spans -22 to -12,
        // the 3 spans -34 to -24, and the pen ends at 34.
        for (int i = 0; i < maxDigits; ++i)
        {
            digitIndex = i + 1;

            if (i > 0)
            {
                currentOffsetX += spacing;
            }

            int digit = currentNumber % 10;
            var number = _numbers[digit];

            for (int j = 0; j < 4; ++j)
            {
                _vertices[i * 4 + j] = number.vertices[j] - UnityEngine.Vector3.right * currentOffsetX;
                _uvs[i * 4 + j] = number.uvs[j];
            }

            currentNumber /= 10;
            // In monospace the cell advance is spacing alone, added at the top of the next step.
            if (!monoSpace)
            {
                currentOffsetX += number.width;
            }

            // Zero still draws one glyph because this check follows the first digit; without
            // leadingZeroes the remaining slots are collapsed.
            if (currentNumber == 0 && !leadingZeroes)
            {
                // clear remaining
                for (int j = (i + 1) * 4; j < _vertices.Length; ++j)
                {
                    _vertices[j] = UnityEngine.Vector3.zero;
                }
                break;
            }
        }

        // The prefix takes the slot after the last digit and is skipped when no slot is left, so
        // with leadingZeroes, or with maxDigits digits, it never shows.
        if (_number < 0 && _negPrefix != null && digitIndex < maxDigits)
        {
            currentOffsetX += spacing;

            var number = _negPrefix;
            for (int i = 0; i < 4; ++i)
            {
                _vertices[digitIndex * 4 + i] = number.vertices[i] - UnityEngine.Vector3.right * currentOffsetX;
                _uvs[digitIndex * 4 + i] = number.uvs[i];
            }

            currentNumber /= 10;
            if (!monoSpace)
            {
                currentOffsetX += number.width;
            }
        }

        // Monospace adds one trailing spacing, so the width is slots times spacing: 3 digits with
        // spacing 12 give 36.
        if (monoSpace)
        {
            currentOffsetX += spacing;
        }

        _width = currentOffsetX;
        float shift = 0;
        // Right shifts by the whole width, so the glyphs span 0 to _width; Center shifts by half,
        // rounded; any other value leaves them at -_width to 0. In the 305 example, Right moves
        // the 3 to 0..10 and the 5 to 24..34.
        if (alignment == HorizontalAlignment.Right)
        {
            shift = _width;
            for (int i = 0; i < maxDigits; ++i)
            {
                for (int j = 0; j < 4; ++j)
                {
                    _vertices[i * 4 + j].x += shift;
                }
            }
        }
        else if (alignment == HorizontalAlignment.Center)
        {
            shift = UnityEngine.Mathf.Round(_width * 0.5f);
            for (int i = 0; i < maxDigits; ++i)
            {
                for (int j = 0; j < 4; ++j)
                {
                    _vertices[i * 4 + j].x += shift;
                }
            }
        }

        // The anchored transform is placed in the same local space as this transform, along its
        // right and up axes: Right puts it at the glyphs' right end plus the offset, Center at
        // their middle, Left at their left end.
        if (_anchored != null)
        {
            UnityEngine.Vector3 right = transform.right;
            UnityEngine.Vector3 up = transform.up;

            float x = _anchoredOffset.x + shift;
            float y = _anchoredOffset.y;

            switch (_anchoredAlignment)
            {
                case HorizontalAlignment.Left:
                    _anchored.transform.localPosition = transform.localPosition + (right * (x - _width)) + (up * y);
                    break;
                case HorizontalAlignment.Center:
                    _anchored.transform.localPosition = transform.localPosition + (right * (x - _width * 0.5f)) + (up * y);
                    break;
                default:
                case HorizontalAlignment.Right:
                    _anchored.transform.localPosition = transform.localPosition + (right * x) + (up * y);
                    break;
            }
        }

        // Colors are not reassigned here; they keep what Setup or the color setter wrote.
        _mesh.vertices = _vertices;
        _mesh.uv = _uvs;
        // Bounds are recalculated because the vertices moved, so culling uses the new extent.
        _mesh.RecalculateBounds();
    }

    /// <summary>
    /// Polls the watched value every frame while enabled, and rebuilds the layout only when the
    /// value changes.
    /// </summary>
    protected void Update()
    {
        if (_valueDelegate != null)
        {
            _number = _valueDelegate();
            if (_updatedNumber != _number)
            {
                UpdateMesh();
                _updatedNumber = _number;
            }
        }
    }

    /// <summary>
    /// Rebuilds after a level load, reusing the existing mesh.
    /// </summary>
    protected void OnLevelWasLoaded()
    {
        Setup();
    }

    protected float left
    {
        get
        {
            return _width;
        }
    }
}

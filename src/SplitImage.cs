/*
 * Builds a nine-slice mesh for one sprite from a sprite set, so that the border strips keep their
 * pixel size while the middle cell grows to fill the requested size. The mesh is a 4x4 grid of 16
 * vertices forming 9 cells and 18 triangles. Setters that affect layout call Setup. Setup runs the
 * stretch component, rebuilds or clears the mesh topology and assigns the mesh to the MeshFilter.
 * UpdateMesh then computes vertex positions, UVs, the alignment shift and the resulting sprite
 * rect. The component owns its mesh, destroying it in Awake and OnDestroy, and in play mode color
 * changes reach the mesh through the _meshUpdateColor flag.
 */
using System;
using ValneZo;
using UnityEngine;
using Object = UnityEngine.Object;

[ExcludeFromHandlerList]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class SplitImage : SpriteSetMaterial, IColorable, IPivot, ISizable, ISprite, IStretchable
{
    [SerializeField]
    private Vector2 _size;

    [SerializeField]
    private Vector3 _offset;

    [SerializeField]
    private VerticalAlignment _verticalAlignment;
    
    [SerializeField]
    private HorizontalAlignment _horizontalAlignment;

    [SerializeField]
    private StretchComponent _stretch;

    [SerializeField]
    private bool _alignCenterAreaOnly;

    /// <summary>
    /// Tint copied into every vertex color when the mesh is built and whenever color changes.
    /// </summary>
    [SerializeField]
    private Color _color = Color.white;

    /// <summary>
    /// Play-mode flag that makes UpdateMesh push _colors to the mesh once and then clear it;
    /// Setup(updateColor: true) and the color setter set it.
    /// </summary>
    private bool _meshUpdateColor = true;

    [SerializeField]
    private string _spriteGUID;

    [SerializeField]
    private Vector3[] _vertices;

    [SerializeField]
    private Vector2[] _uvs;

    [SerializeField]
    private Color[] _colors;

    [SerializeField]
    private Mesh _mesh;

    private MeshFilter _mf;

    /// <summary>
    /// Stored only in play mode; in edit mode UpdateMesh looks the sprite up by GUID on every call.
    /// </summary>
    private SpriteSet.Sprite _cachedSprite;

    /// <summary>
    /// When true, size measures only the middle cell and the borders are added outside it; when
    /// false, size is the whole image and the middle cell gets what remains.
    /// </summary>
    [SerializeField]
    private bool _defineInnerArea;

    /// <summary>
    /// Pixel distance from the sprite's left and bottom edges to where the middle cell begins.
    /// </summary>
    [SerializeField]
    private Vector2 _offsetMin = new Vector2(10f, 20f);

    /// <summary>
    /// Pixel distance from the sprite's left and bottom edges to where the middle cell ends, so the
    /// right and top borders are pixelSize minus this value.
    /// </summary>
    [SerializeField]
    private Vector2 _offsetMax = new Vector2(280f, 70f);

    /// <summary>
    /// Output of UpdateMesh: the local-space bounds of the whole image after the alignment shift.
    /// </summary>
    [SerializeField]
    private Rect _spriteRect;

    public Color color
    {
        get { return _color; }
        set
        {
            // Each channel must differ by more than 0.01 to count as a change, so moving red from
            // 0.500 to 0.505 is ignored and the mesh is not touched.
            bool changed = Mathf.Abs(_color.r - value.r) > 0.01f ||
                           Mathf.Abs(_color.g - value.g) > 0.01f ||
                           Mathf.Abs(_color.b - value.b) > 0.01f ||
                           Mathf.Abs(_color.a - value.a) > 0.01f;
            if (changed)
            {
                _color = value;
                if (_mesh != null)
                {
                    // 16 matches the vertex count that Setup builds, since a mesh rejects a colors
                    // array whose length differs from its vertex count.
                    if (_colors == null || _colors.Length != 16)
                    {
                        _colors = new Color[16];
                    }
                    
                    for (int i = 0; i < 16; ++i)
                    {
                        _colors[i] = _color;
                    }

                    // Both branches assign the colors; play mode also raises the flag so the next
                    // UpdateMesh assigns them again.
                    if (Application.isPlaying && _mesh != null)
                    {
                        _mesh.colors = _colors;
                        _meshUpdateColor = true;
                    }
                    else
                    {
                        _mesh.colors = _colors;
                    }                    
                }
            }
        }
    }

    #region ISizable implementation

    public Vector2 size
    {
        get { return _size; }
        set
        {
            if (value != _size)
            {
                _size = value;
                Setup();
            }
        }
    }

    #endregion

    #region IPivot implementation

    public Vector3 offset
    {
        get { return _offset; }
        set
        {
            if (value != _offset)
            {
                _offset = value;
                Setup();
            }
        }
    }

    public Vector3 actualOffset
    {
        get { return Support.GetActualOffset(size, offset, verticalAlignment, horizontalAlignment); }
    }

    public VerticalAlignment verticalAlignment
    {
        get { return _verticalAlignment; }
        set
        {
            if (value != _verticalAlignment)
            {
                _verticalAlignment = value;
                Setup();
            }
        }
    }

    public HorizontalAlignment horizontalAlignment
    {
        get { return _horizontalAlignment; }
        set
        {
            if (value != _horizontalAlignment)
            {
                _horizontalAlignment = value;
                Setup();
            }
        }
    }

    public StretchComponent stretch
    {
        get { return _stretch; }
        set
        {
            // Casting to object makes this a reference-identity test, bypassing any overloaded
            // equality operator on the component type.
            if ((object) value != (object) _stretch)
            {
                _stretch = value;
                Setup();
            }
        }
    }

    public Vector3 localPosition
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    public Vector3 localEulerAngles
    {
        get { return transform.localEulerAngles; }
        set { transform.localEulerAngles = value; }
    }

    public Vector3 localScale
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    public bool isStretchEnabled
    {
        get
        {
            if (stretch != null)
            {
                return stretch.isEnabled;
            }
            // Without a stretch component, stretching reports as disabled and the setter below
            // does nothing.
            return false;           
        }
        set
        {
            if (stretch != null)
            {
                stretch.isEnabled = value;
            }
        }
    }

    public void Stretch()
    {
        if (stretch != null)
        {
            // The stretch component adjusts copies of the current size and offset, and the results
            // are written back through the setters. Each setter calls Setup only when its value
            // actually changed.
            Vector2 stretchedSize = size;
            Vector3 stretchedOffset = offset;
            stretch.Stretch(transform, horizontalAlignment, verticalAlignment, ref stretchedSize, ref stretchedOffset);
            offset = stretchedOffset;
            size = stretchedSize;
        }
    }

    public void ClearStretch()
    {
        if (stretch != null)
        {
            stretch.Clear();            
        }
    }

    #endregion

    #region ISprite implementation

    SpriteSet ISprite.spriteSet
    {
        get { return spriteSet; }
        set { spriteSet = value; }
    }

    #endregion

    public bool alignCenterAreaOnly
    {
        get { return _alignCenterAreaOnly;  }
        set
        {
            if (_alignCenterAreaOnly != value)
            {
                _alignCenterAreaOnly = value;
                Setup();
            }
        }
    }

    public string spriteGUID
    {
        get { return _spriteGUID; }
        set
        {
            if (value != _spriteGUID)
            {
                _spriteGUID = value;
                Setup();
            }
        }
    }


    public Mesh mesh
    {
        get { return _mesh; }
        set { _mesh = value; }
    }

    public bool defineInnerArea
    {
        get { return _defineInnerArea; }
        set
        {
            if (_defineInnerArea != value)
            {
                _defineInnerArea = value;
                Setup();
            }
        }
    }

    public Vector2 offsetMin
    {
        get { return _offsetMin; }
        set
        {
            if (Mathf.Abs(_offsetMin.x - value.x) > 0.0001f || Mathf.Abs(_offsetMin.y - value.y) > 0.0001f)
            {
                _offsetMin = value;
                Setup();
            }
        }
    }

    public Vector2 offsetMax
    {
        get { return _offsetMax; }
        set
        {
            if (Mathf.Abs(_offsetMax.x - value.x) > 0.0001f || Mathf.Abs(_offsetMax.y - value.y) > 0.0001f)
            {
                _offsetMax = value;
                Setup();
            }
        }
    }

    public Rect spriteRect
    {
        get { return _spriteRect; }
    }

	public override void Awake ()
	{
        // Lets the base class initialize before the mesh reference is dropped; Start then builds a
        // fresh mesh.
        base.Awake();

        // always clear cached mesh (on awake), otherwise the mesh could be referencing a
        // stale mesh from a previous build
        if (_mesh != null)
        {
            Destroy(_mesh);
            _mesh = null;
        }
	}

    void Start ()
    {
        // Passing true rebuilds the topology even if a mesh already exists.
        Setup(true);
    }

    void OnDestroy()
    {        
        // destroy mesh 
        if (_mesh != null)
        {
            Destroy(_mesh);
            _mesh = null;
        }
    }

    /// <summary>
    /// Marked as a callback for sprite-set updates; always clears and rebuilds the mesh topology.
    /// </summary>
    [SpriteSetUpdateCallback]
    public void Setup()
    {
        Setup(true);
    }

    public bool Validate()
    {
        // FindObjectsOfTypeAll also returns inactive objects and assets, so every loaded
        // SplitImage is checked.
        var splitImages = Resources.FindObjectsOfTypeAll(typeof (SplitImage)) as SplitImage[];
        for (var i = 0; i < splitImages.Length; ++i)
        {
            if (splitImages[i] == this)
                continue;

            var imgMeshFilter = splitImages[i].GetComponent<MeshFilter>();
            // Another SplitImage shows this same mesh, so the reference is dropped and the next
            // Setup creates a new mesh instead of editing the shared one.
            if (imgMeshFilter != null && imgMeshFilter.sharedMesh == _mesh)
            {
                _mesh = null;
                return false;                
            }
        }

        return true;
    }

    public void Setup(bool __clearMesh, bool updateColor = false)
    {
        // Runs first, so the size and offset used below already reflect the stretch result.
        Stretch();
        
        if (updateColor)
        {
            _meshUpdateColor = true;
        }

        // An existing mesh is cleared and reused rather than destroyed; a new mesh is created only
        // when none is held. The name uses the cached sprite id when one is available.
        if (_mesh == null || __clearMesh)
        {
            if (_mesh != null)
            {
                _mesh.Clear();
            }
            else
            {
                _mesh = MeshUtility.CreateMesh("SplitImage " + (_cachedSprite != null ? _cachedSprite.id : this.name));
            }

            int vertexCount = 16;
            _vertices = new Vector3[vertexCount];
            _uvs = new Vector2[vertexCount];
            _colors = new Color[vertexCount];
            
            for (int i = 0; i < _colors.Length; ++i)
            {
                _colors[i] = _color;
            }

            // Nine cells with two triangles each, giving 54 indices. Vertex index is col + row *
            // 4, so cell row 0, col 0 yields 0,4,5 and 5,1,0.
            int[] triangles = new int[6 * 9];
            int triangle = 0;
            for (int row = 0; row < 3; ++row)
            {
                for (int col = 0; col < 3; ++col)
                {
                    triangles[triangle * 6] = col + row * 4;
                    triangles[triangle * 6 + 1] = col + (row + 1) * 4;
                    triangles[triangle * 6 + 2] = col + 1 + (row + 1) * 4;
                    triangles[triangle * 6 + 3] = col + 1 + (row + 1) * 4;
                    triangles[triangle * 6 + 4] = col + 1 + row * 4;
                    triangles[triangle * 6 + 5] = col + row * 4;
                    triangle++;
                }
            }

            // The vertex and UV arrays are still zero here; UpdateMesh fills them. Topology is set
            // once per rebuild.
            _mesh.vertices = _vertices;
            _mesh.uv = _uvs;
            _mesh.colors = _colors;
            _mesh.triangles = triangles;
        }

        if (_mf == null)
        {
            _mf = GetComponent<MeshFilter>();
        }
        // The MeshFilter is fetched lazily and cached in _mf.
        _mf.sharedMesh = _mesh;

        UpdateMesh();
    }
    
    private void UpdateMesh()
    {
        // Without a sprite set or a GUID the mesh keeps whatever positions it already had.
        if (spriteSet == null)           
            return;

        if (string.IsNullOrEmpty(_spriteGUID))
            return;

        SpriteSet.Sprite selectedSprite = null;

        // The cache is reused only if its texture GUID still matches, so a GUID change forces a
        // new lookup.
        if (_cachedSprite != null && _cachedSprite.textureGUID == _spriteGUID)
        {
            selectedSprite = _cachedSprite;
        }
        else
        {
            selectedSprite = spriteSet.FindByGUID(_spriteGUID);
        }

        if (Application.isPlaying)
        {
            _cachedSprite = selectedSprite;
        }
            
        Vector2 minOffset = _offsetMin;
        Vector2 maxOffset = _offsetMax;

        if (selectedSprite == null)
        {
            Debug.LogError("Invalid sprite: " + Support.BuildFullName(transform, "/"), gameObject);
            return;
        }

        // This is the width and height of the right and top borders. With a 300x100 sprite and the
        // default offsets (10,20)-(280,70), it is (20,30).
        Vector2 pixelSize = selectedSprite.pixelSize - maxOffset;

        // Continuing that example with size (400,150) and defineInnerArea off: iw = 400 - (10 +
        // 20) = 370 and ih = 150 - (20 + 30) = 100. With it on, iw and ih are simply 400 and 150.
        float iw = defineInnerArea ? size.x : size.x - (minOffset.x + pixelSize.x);
        float ih = defineInnerArea ? size.y : size.y - (minOffset.y + pixelSize.y);
        
        // Total extent of the image. With defineInnerArea off it equals size, here (400,150); with
        // it on, it is size plus both borders.
        Vector2 sizeSum = minOffset + new Vector2(iw, ih) + pixelSize;

        // Despite the names, these are the starting x and y. alignCenterAreaOnly moves the start
        // back by the left and bottom border widths, so the middle cell rather than the outer edge
        // begins at offset.
        float _width = offset.x + (alignCenterAreaOnly ? -_offsetMin.x : 0.0f);
        float _height = offset.y + (alignCenterAreaOnly ? -_offsetMin.y : 0.0f);

        // Rows run bottom to top and columns left to right, placed at 0, the left border width,
        // that width plus iw, and the full extent. Only the middle column and row vary with size.
        _vertices[0] = new Vector3(_width, _height, offset.z);
        _vertices[1] = new Vector3(_width + minOffset.x, _height, offset.z);
        _vertices[2] = new Vector3(_width + minOffset.x + iw, _height, offset.z);
        _vertices[3] = new Vector3(_width + sizeSum.x, _height, offset.z);
        _vertices[4] = new Vector3(_width, _height + minOffset.y, offset.z);
        _vertices[5] = new Vector3(_width + minOffset.x, _height + minOffset.y, offset.z);
        _vertices[6] = new Vector3(_width + minOffset.x + iw, _height + minOffset.y, offset.z);
        _vertices[7] = new Vector3(_width + sizeSum.x, _height + minOffset.y, offset.z);
        _vertices[8] = new Vector3(_width, _height + minOffset.y + ih, offset.z);
        _vertices[9] = new Vector3(_width + minOffset.x, _height + minOffset.y + ih, offset.z);
        _vertices[10] = new Vector3(_width + minOffset.x + iw, _height + minOffset.y + ih, offset.z);
        _vertices[11] = new Vector3(_width + sizeSum.x, _height + minOffset.y + ih, offset.z);
        _vertices[12] = new Vector3(_width, _height + sizeSum.y, offset.z);
        _vertices[13] = new Vector3(_width + minOffset.x, _height + sizeSum.y, offset.z);
        _vertices[14] = new Vector3(_width + minOffset.x + iw, _height + sizeSum.y, offset.z);
        _vertices[15] = new Vector3(_width + sizeSum.x, _height + sizeSum.y, offset.z);

        // Converts the pixel offsets into fractions of the sheet size so they can be added to the
        // sprite's source rect, which is therefore read as normalized sheet coordinates.
        minOffset.x /= spriteSet.sheetWidth;
        minOffset.y /= spriteSet.sheetHeight;
        maxOffset.x /= spriteSet.sheetWidth;
        maxOffset.y /= spriteSet.sheetHeight;

        float _minU = selectedSprite.source.xMin;
        float _minV = selectedSprite.source.yMin;
        float _maxU = selectedSprite.source.xMax;
        float _maxV = selectedSprite.source.yMax;
        // UV columns split at offsetMin and offsetMax within the sprite, matching the vertex
        // columns, so the borders map at one pixel per unit.
        _uvs[0] = new Vector2(_minU, _minV);
        _uvs[1] = new Vector2(_minU + minOffset.x, _minV);
        _uvs[2] = new Vector2(_minU + maxOffset.x, _minV);
        _uvs[3] = new Vector2(_maxU, _minV);
        _uvs[4] = new Vector2(_minU, _minV + minOffset.y);
        _uvs[5] = new Vector2(_minU + minOffset.x, _minV + minOffset.y);
        _uvs[6] = new Vector2(_minU + maxOffset.x, _minV + minOffset.y);
        _uvs[7] = new Vector2(_maxU, _minV + minOffset.y);
        _uvs[8] = new Vector2(_minU, _minV + maxOffset.y);
        _uvs[9] = new Vector2(_minU + minOffset.x, _minV + maxOffset.y);
        _uvs[10] = new Vector2(_minU + maxOffset.x, _minV + maxOffset.y);
        _uvs[11] = new Vector2(_maxU, _minV + maxOffset.y);
        _uvs[12] = new Vector2(_minU, _maxV);
        _uvs[13] = new Vector2(_minU + minOffset.x, _maxV);
        _uvs[14] = new Vector2(_minU + maxOffset.x, _maxV);
        _uvs[15] = new Vector2(_maxU, _maxV);

        // The alignment shift is computed separately and subtracted from every vertex, so a
        // centered 400-wide image moves left by about 200.
        var off = CalculateOffset(this, selectedSprite.pixelSize);
        float offY = off.y;
        float offX = off.x;

        for (var i = 0; i < _vertices.Length; ++i)
        {
            _vertices[i] -= new Vector3(offX, offY, 0);
        }

        // The sprite rect covers the outer extent after the shift, even when alignCenterAreaOnly
        // moved the start.
        _spriteRect.xMin = _width - offX;
        _spriteRect.xMax = _width + sizeSum.x - offX;

        _spriteRect.yMin = _height - offY;
        _spriteRect.yMax = _height + sizeSum.y - offY;

        // In edit mode colors are not reassigned here. They come from the Setup rebuild or the
        // color setter.
        if (Application.isPlaying == false)
        {
            _mesh.vertices = _vertices;
            _mesh.uv = _uvs;
            _mesh.RecalculateBounds();
        }
        else
        {
            if (_meshUpdateColor)
            {
                _mesh.colors = _colors;
                _meshUpdateColor = false;
            }
            _mesh.vertices = _vertices;
            _mesh.uv = _uvs;
            _mesh.RecalculateBounds();

            // Reassigning the shared mesh keeps the filter pointing at this mesh after a rebuild
            // in play mode.
            if (_mf != null)
            {
                _mf.sharedMesh = _mesh;
            }
            else
            {
                Debug.LogWarning("No MeshFilter stored on splitimage", this.gameObject);
            }
        }
    }

    public void UpdateSizeToSprite()
    {
        // Looks the sprite up directly rather than through the cache.
        var sprite = spriteSet.FindByGUID(_spriteGUID);
        Vector2 s = sprite.pixelSize;

        Vector2 minOffset = _offsetMin;
        Vector2 maxOffset = _offsetMax;

        // In inner-area mode the size measures only the middle, so it is set to the span between
        // offsetMin and offsetMax, which yields the full sprite.
        if (defineInnerArea)
        {
            s = maxOffset - minOffset;
        }

        // Goes through the size setter, so Setup runs only when the size actually changes.
        size = s;
    }

    private Vector2 CalculateOffset(SplitImage sprite, Vector2 pixelSize)
    {
        Vector2 minOffset = _offsetMin;
        Vector2 maxOffset = _offsetMax;

        // Repeats the layout arithmetic from UpdateMesh so the shift matches the vertices that
        // were built.
        Vector2 result1 = pixelSize - maxOffset;

        float _wd1 = defineInnerArea ? size.x : size.x - (minOffset.x + result1.x);
        float _hd1 = defineInnerArea ? size.y : size.y - (minOffset.y + result1.y);

        Vector2 result2 = minOffset + new Vector2(_wd1, _hd1) + result1;

        // With alignCenterAreaOnly the alignment uses only the middle cell. In the earlier
        // example, center alignment shifts by 370 / 2 = 185 instead of 400 / 2 = 200.
        float splitImageWidth = alignCenterAreaOnly ? _wd1 : result2.x;
        float splitImageHeight = alignCenterAreaOnly ? _hd1 : result2.y;            
        
        Vector2 recalculatedOffset = Vector2.zero;

        // Both branches map alignments the same way. Left and Bottom give 0, Center gives half the
        // extent, and Right and Top give the full extent.
        if (sprite.isStretchEnabled)
        {
            switch (sprite.horizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    recalculatedOffset.x = 0.0f;
                    break;
                case HorizontalAlignment.Center:
                    recalculatedOffset.x = splitImageWidth / 2;
                    break;
                case HorizontalAlignment.Right:
                    recalculatedOffset.x = splitImageWidth;
                    break;
                default:
                    break;
            }

            switch (sprite.verticalAlignment)
            {
                case VerticalAlignment.Top:
                    recalculatedOffset.y = splitImageHeight;
                    break;
                case VerticalAlignment.Center:
                    recalculatedOffset.y = splitImageHeight / 2;
                    break;
                case VerticalAlignment.Bottom:
                    recalculatedOffset.y = 0.0f;
                    break;
            }
        }
        else
        {
            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    recalculatedOffset.x = 0.0f;
                    break;
                case HorizontalAlignment.Center:
                    recalculatedOffset.x = splitImageWidth / 2;
                    break;
                case HorizontalAlignment.Right:
                    recalculatedOffset.x = splitImageWidth;
                    break;
                default:
                    break;
            }

            switch (verticalAlignment)
            {
                case VerticalAlignment.Top:
                    recalculatedOffset.y = splitImageHeight;
                    break;
                case VerticalAlignment.Center:
                    recalculatedOffset.y = splitImageHeight / 2;
                    break;
                case VerticalAlignment.Bottom:
                    recalculatedOffset.y = 0.0f;
                    break;
            }
        }
        

        // Both components are passed through Support.Snap with a step of 2 before being returned.
        recalculatedOffset.x = Support.Snap(recalculatedOffset.x, 2f);
        recalculatedOffset.y = Support.Snap(recalculatedOffset.y, 2f);

       
        return recalculatedOffset;
    }

    public override void OnGameViewPresetChanged(Vector2 size)
    {
        base.OnGameViewPresetChanged(size);

        // The component, its mesh and its MeshFilter carry HideAndDontSave only while Setup runs.
        // Afterwards they are set to None, not restored to their earlier flags.
        hideFlags = HideFlags.HideAndDontSave;
        if (_mesh != null)
        {
            _mesh.hideFlags = HideFlags.HideAndDontSave;
        }
        MeshFilter mf = GetComponent<MeshFilter>();
        mf.hideFlags = HideFlags.HideAndDontSave;

        Setup();

        mf.hideFlags = HideFlags.None;
        if (_mesh != null)
        {
            _mesh.hideFlags = HideFlags.None;
        }
        hideFlags = HideFlags.None;
    }

    public void OnGameViewPresetCallbackComplete()
    {
        Log(this + " OnGameViewPresetCallbackComplete", this);

        // Same temporary flag pattern as above, applied around the stretch only; no mesh rebuild
        // is forced beyond what the size and offset setters trigger.
        hideFlags = HideFlags.HideAndDontSave;
        Stretch();
        hideFlags = HideFlags.None;
    }
}

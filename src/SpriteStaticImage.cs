/*
 * Builds one mesh that holds a quad for each sprite, so a set of static images draws through a
 * single MeshRenderer. Setup allocates the mesh and its vertex, uv and colour arrays at four
 * entries per sprite, then hands the mesh to the MeshFilter. SetSprite computes a sprite's local
 * corners from its size, padding and alignment, and SetSpriteTransform places those corners
 * through the entry's matrix into a parallel DeformedSprite record that also holds uvs and a
 * depth. UpdateMesh or Apply then copies those records, sorted by depth, into the arrays and
 * pushes them to the mesh. _sprites and _deformedSprites are index-matched and are only resized
 * together, in spriteCount.
 */
using UnityEngine;
using System;
using ValneZo;

// Optimized utility class for rendering a collection of static images
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
[ExcludeFromHandlerList]
public class SpriteStaticImage : SpriteSetMaterial {

    [Serializable]
    private class DeformedSprite : IComparable<DeformedSprite> {
        /// <summary>
        /// Mesh-space corners and uvs for one quad, plus the depth that decides where the quad
        /// lands in the vertex array.
        /// </summary>
        public int zDepth;

        public Vector3 v0, v1, v2, v3;

        public Vector2 uv0, uv1, uv2, uv3;

        /// <summary>
        /// Orders by zDepth ascending, so lower depths are written first. Equal depths return 0,
        /// and Array.Sort is not stable, so quads that share a depth may swap order between calls.
        /// </summary>
        public int CompareTo( DeformedSprite other ) {
            if ( other.zDepth == zDepth ) {
                return 0;
            } else if ( other.zDepth < zDepth ) {
                return 1;
            } else {
                return -1;
            }
        }
    }

    [Serializable]
    public class SpriteEntry {
        /// <summary>
        /// Placement inputs for one sprite: SetSprite sets the local corners v0..v3, and
        /// SetSpriteTransform sets position, rotation and the extra matrix. The final corners are
        /// stored in the matching DeformedSprite.
        /// </summary>
        public Vector2 position;
        public float rotation;
        public Vector2 pivot;

        public Matrix4x4 transform = Matrix4x4.identity;

        public Vector3 v0, v1, v2, v3;

        public object userData;


        /// <summary>
        /// A point is first rotated about Z, then moved by position, and only then multiplied by
        /// transform. Example: position (10,0) and rotation 90 take the corner (1,0) to (0,1) and
        /// then to (10,1).
        /// </summary>
        public Matrix4x4 CalculateVertexTransformMatrix() {
            // translate, rotate and apply additional matrix transformation
            return transform * Matrix4x4.TRS( position, Quaternion.Euler( 0f, 0f, rotation ), Vector3.one );
        }
    }

    public enum VerticalAlignment {
        Bottom,
        Center,
        Top
    }

    public enum HorizontalAlignment {
        Left,
        Center,
        Right
    }

    [SerializeField]
    private Color _color = Color.white;

    [SerializeField]
    private bool _downScaleLowRes;

    [SerializeField]
    private VerticalAlignment _verticalAlignment = VerticalAlignment.Bottom;

    [SerializeField]
    private HorizontalAlignment _horizontalAlignment = HorizontalAlignment.Left;

    [SerializeField]
    private SpriteEntry[] _sprites = new SpriteEntry[0];

    [SerializeField]
    private DeformedSprite[] _deformedSprites = new DeformedSprite[0];

    [SerializeField]
    private Vector3[] _vertices;

    [SerializeField]
    private Vector2[] _uvs;

    [SerializeField]
    private Color[] _colors;

    [SerializeField]
    private Mesh _mesh;

    public Color color {
        get { return _color; }
        set {
            // The mesh is refreshed only when some channel moves by more than 0.01, so smaller
            // changes are dropped. With no mesh, the colour is only stored and is used by the next
            // Setup rebuild.
            if ( Mathf.Abs( _color.r - value.r ) > 0.01f ||
                 Mathf.Abs( _color.g - value.g ) > 0.01f ||
                 Mathf.Abs( _color.b - value.b ) > 0.01f ||
                 Mathf.Abs( _color.a - value.a ) > 0.01f ) {

                _color = value;
                if ( _mesh != null ) {

                    // Keeps the colour array at four entries per sprite, in case spriteCount
                    // changed since it was built.
                    if ( _colors == null || _colors.Length != 4 * _sprites.Length ) {
                        _colors = new Color[ 4 * _sprites.Length ];
                    }

                    for ( int i = 0; i < _colors.Length; ++i ) {
                        _colors[ i ] = _color;
                    }
                    _mesh.colors = _colors;
                }
            }
        }
    }
    public bool downScaleLowRes {
        get { return _downScaleLowRes; }
        set {
            // Setup rebuilds the mesh only when it is missing. Existing quads keep their size
            // until SetSprite is called again for each index.
            if ( _downScaleLowRes != value ) {
                _downScaleLowRes = value;
                Setup();
            }
        }
    }

    public VerticalAlignment verticalAlignment {

        get {
            return _verticalAlignment;
        }

        set {
            // As with downScaleLowRes, the new alignment only affects later SetSprite calls,
            // because Setup does not move existing vertices.
            if ( value != _verticalAlignment ) {
                _verticalAlignment = value;
                Setup();
            }
        }
    }

    public HorizontalAlignment horizontalAlignment {
        get {
            return _horizontalAlignment;
        }

        set {
            if ( value != _horizontalAlignment ) {
                _horizontalAlignment = value;
                Setup();
            }
        }
    }


    public int spriteCount {
        get {
            return _sprites.Length;
        }

        set {
            // Replaces both arrays with fresh default entries, which discards every position,
            // pivot and sprite set so far. Setup(true) then resizes the mesh arrays to match.
            // Setting the current count does nothing.
            if ( _sprites.Length != value ) {
                _sprites = new SpriteEntry[ value ];
                _deformedSprites = new DeformedSprite[ value ];

                for ( int i = 0; i < _sprites.Length; ++i ) {
                    _sprites[ i ] = new SpriteEntry();
                    _deformedSprites[ i ] = new DeformedSprite();
                }

                Setup( true );
            }
        }
    }

    public SpriteEntry[] sprites {
        // Returns the live array. Edits to entries reach the mesh only when UpdateMesh reapplies
        // every transform.
        get { return _sprites; }
    }


    public override void Awake() {
        base.Awake();

        Setup();
    }

    [SpriteSetUpdateCallback]
    public void Setup() {
        Setup( false );
    }

    /// <summary>
    /// If any other SpriteStaticImage's MeshFilter uses the same mesh, the reference is dropped and
    /// false is returned, so the following Setup creates a separate mesh instead of editing the
    /// shared one.
    /// </summary>
    public bool Validate() {

        SpriteStaticImage[] all = Resources.FindObjectsOfTypeAll( typeof( SpriteStaticImage ) ) as SpriteStaticImage[];

        for ( int i = 0; i < all.Length; i++ ) {
            if ( all[ i ] == this ) {
                continue;
            }

            MeshFilter mf = all[ i ].GetComponent<MeshFilter>();

            if ( mf != null && mf.sharedMesh == _mesh ) {
                _mesh = null;
                return false;
            }
        }

        return true;
    }

    public void Setup( bool __clearMesh ) {
        Validate();

        // Clear keeps the existing Mesh object and its name, and only a missing mesh is created
        // anew.
        if ( _mesh == null || __clearMesh ) {
            if ( _mesh != null ) {
                _mesh.Clear();
            } else {
                _mesh = MeshUtility.CreateMesh( "SpriteStaticImage " + name );
            }

            int spriteCount = _sprites.Length;

            // Four vertices per sprite. All start at the origin, so each quad has zero size until
            // SetSprite and a push to the mesh.
            _vertices = new Vector3[ 4 * spriteCount ];
            _uvs = new Vector2[ 4 * spriteCount ];
            _colors = new Color[ 4 * spriteCount ];

            for ( int i = 0; i < spriteCount; ++i ) {
                _vertices[ i * 4 + 0 ] = new Vector3( 0.0f, 0.0f, 0.0f );
                _vertices[ i * 4 + 1 ] = new Vector3( 0.0f, 0.0f, 0.0f );
                _vertices[ i * 4 + 2 ] = new Vector3( 0.0f, 0.0f, 0.0f );
                _vertices[ i * 4 + 3 ] = new Vector3( 0.0f, 0.0f, 0.0f );

                _uvs[ i * 4 + 0 ] = new Vector2( 0.0f, 0.0f );
                // Corner order is bottom-left, top-left, top-right, bottom-right, the same order
                // SetSprite uses for vertices and uvs.
                _uvs[ i * 4 + 1 ] = new Vector2( 0.0f, 1.0f );
                _uvs[ i * 4 + 2 ] = new Vector2( 1.0f, 1.0f );
                _uvs[ i * 4 + 3 ] = new Vector2( 1.0f, 0.0f );

                _colors[ i * 4 + 0 ] = _color;
                _colors[ i * 4 + 1 ] = _color;
                _colors[ i * 4 + 2 ] = _color;
                _colors[ i * 4 + 3 ] = _color;
            }

            int[] triangles = new int[ 6 * spriteCount ];

            for ( int i = 0; i < spriteCount; ++i ) {
                // Two triangles per quad, 0-1-2 and 2-3-0. Sprite 1, for example, uses vertices
                // 4..7, giving 4,5,6,6,7,4.
                triangles[ i * 6 + 0 ] = i * 4 + 0;
                triangles[ i * 6 + 1 ] = i * 4 + 1;
                triangles[ i * 6 + 2 ] = i * 4 + 2;
                triangles[ i * 6 + 3 ] = i * 4 + 2;
                triangles[ i * 6 + 4 ] = i * 4 + 3;
                triangles[ i * 6 + 5 ] = i * 4 + 0;
            }

            // Vertices are set before triangles because Unity checks triangle indices against the
            // current vertex count.
            _mesh.vertices = _vertices;
            _mesh.uv = _uvs;
            _mesh.colors = _colors;
            _mesh.triangles = triangles;
        }

        // Runs even when nothing was rebuilt, so the filter points at this mesh again after
        // Validate.
        GetComponent<MeshFilter>().sharedMesh = _mesh;
    }

    /// <summary>
    /// Works like SetSpriteTransform, but after the pivot shift the right edge (v2 and v3) is set
    /// to x = __stretch. Example: left x 0, pivot x 4 and stretch 40 span x 4..40 before the
    /// matrix. UpdateMesh recomputes corners with SetSpriteTransform and so replaces this result,
    /// while Apply pushes it as is.
    /// </summary>
    public void SetSpriteTransformWithStretchFromPivot( Matrix4x4 __transform, Vector2 __pos, float __rot, float __stretch, int __index ) {
        if ( __index < 0 || __index >= _sprites.Length ) {
            Debug.LogError( "Bad index: " + __index );
            return;
        }

        SpriteEntry sprite = _sprites[ __index ];

        // transform sprite properties
        sprite.transform = __transform;
        sprite.position = __pos;
        sprite.rotation = __rot;

        Vector3 shift = sprite.pivot;

        // calculate combined transformation matrix
        Matrix4x4 mat = sprite.CalculateVertexTransformMatrix();

        Vector3 v2 = sprite.v2 + shift;
        Vector3 v3 = sprite.v3 + shift;

        v2.x = __stretch;
        v3.x = __stretch;

        // apply transformation matrix to vertices, offset by pivot shift
        _deformedSprites[ __index ].v0 = mat.MultiplyPoint3x4( sprite.v0 + shift );
        _deformedSprites[ __index ].v1 = mat.MultiplyPoint3x4( sprite.v1 + shift );
        _deformedSprites[ __index ].v2 = mat.MultiplyPoint3x4( v2 );
        _deformedSprites[ __index ].v3 = mat.MultiplyPoint3x4( v3 );
    }

    public void SetSpriteTransform( Matrix4x4 __transform, Vector2 __pos, float __rot, int __index ) {
        if ( __index < 0 || __index >= _sprites.Length ) {
            Debug.LogError( "Bad index: " + __index );
            return;
        }

        SpriteEntry sprite = _sprites[ __index ];

        // transform sprite properties
        sprite.transform = __transform;
        sprite.position = __pos;
        sprite.rotation = __rot;
        // The pivot is added to the local corners before the matrix, so it offsets the quad in its
        // own space, ahead of rotation and position.
        Vector3 shift = sprite.pivot;

        // calculate combined transformation matrix
        Matrix4x4 mat = sprite.CalculateVertexTransformMatrix();

        // apply transformation matrix to vertices, offset by pivot shift
        _deformedSprites[ __index ].v0 = mat.MultiplyPoint3x4( sprite.v0 + shift );
        _deformedSprites[ __index ].v1 = mat.MultiplyPoint3x4( sprite.v1 + shift );
        _deformedSprites[ __index ].v2 = mat.MultiplyPoint3x4( sprite.v2 + shift );
        _deformedSprites[ __index ].v3 = mat.MultiplyPoint3x4( sprite.v3 + shift );
    }

    public void SetSprite( SpriteSet.Sprite __spr, int __index, int __zDepth ) {

        if ( __index < 0 || __index >= _sprites.Length ) {
            Debug.LogError( "Bad index: " + __index );
            return;
        }

        SpriteEntry sprite = _sprites[ __index ];

        // A null sprite collapses both the local and the deformed corners to the origin, so the
        // quad has zero size. Its uvs and depth are left as they were.
        if ( __spr == null ) {
            sprite.v0 = sprite.v1 = sprite.v2 = sprite.v3 = Vector3.zero;
            _deformedSprites[ __index ].v0 = Vector3.zero;
            _deformedSprites[ __index ].v1 = Vector3.zero;
            _deformedSprites[ __index ].v2 = Vector3.zero;
            _deformedSprites[ __index ].v3 = Vector3.zero;
            return;
        }

        float yShift = 0f;
        float xShift = 0f;

        // Bottom-left alignment needs no shift. Example: with sourcePixelSize (32,20),
        // Center/Center gives xShift -16 and yShift -10, and Right/Top gives -32 and -20.
        switch ( _verticalAlignment ) {
            case VerticalAlignment.Bottom: {
                    break;
                }

            case VerticalAlignment.Center: {
                    yShift = -__spr.sourcePixelSize.y * 0.5f;
                    break;
                }

            case VerticalAlignment.Top: {
                    yShift = -__spr.sourcePixelSize.y;
                    break;
                }
        }

        switch ( _horizontalAlignment ) {
            case HorizontalAlignment.Left: {
                    break;
                }

            case HorizontalAlignment.Center: {
                    xShift = -__spr.sourcePixelSize.x * 0.5f;
                    break;
                }

            case HorizontalAlignment.Right: {
                    xShift = -__spr.sourcePixelSize.x;
                    break;
                }
        }

        // offset to nearest two pixels, to avoid 1 pixel shifting
		SpriteCamera cam = SpriteCamera.Instance;
        // On a low-resolution camera the shifts go to Support.Snap with a step of 2 when the
        // sprite's pixel size is over 2 on that axis, and 1 otherwise. Other cameras always use 1.
        if ( cam != null && cam.isLowResolution ) {
            yShift = Support.Snap( yShift, __spr.pixelSize.y > 2f ? 2f : 1f );
            xShift = Support.Snap( xShift, __spr.pixelSize.x > 2f ? 2f : 1f );

        } else {
            yShift = Support.Snap( yShift, 1f );
            xShift = Support.Snap( xShift, 1f );
        }

        // The quad spans from padding to padding plus pixelSize. Example: padding (2,3) and
        // pixelSize (10,12) give x 2..12 and y 3..15.
        float v0x = __spr.padding.x;
        float v1x = v0x + __spr.pixelSize.x;
        float v0y = __spr.padding.y;
        float v1y = v0y + __spr.pixelSize.y;

        // Halves both edges and the alignment shift.
        if ( downScaleLowRes && cam != null && cam.isLowResolution ) {
            // Runs after the shifts are computed, so the shifts are halved too. The 2-step chosen
            // above then becomes a step of 1.
            v0x *= 0.5f;
            v0y *= 0.5f;
            v1x *= 0.5f;
            v1y *= 0.5f;
            yShift *= 0.5f;
            xShift *= 0.5f;
        }

        // Corners go in the same order as the uvs and the triangle indices set up in Setup.
        sprite.v0 = new Vector3( v0x + xShift, v0y + yShift, 0f );
        sprite.v1 = new Vector3( v0x + xShift, v1y + yShift, 0f );
        sprite.v2 = new Vector3( v1x + xShift, v1y + yShift, 0f );
        sprite.v3 = new Vector3( v1x + xShift, v0y + yShift, 0f );

        // update sprite vertices
        SetSpriteTransform( sprite.transform, sprite.position, sprite.rotation, __index );

        // The source rect is copied straight into the uvs, so it must already be in texture uv
        // coordinates.
        Rect sourceRect = __spr.source;

        _deformedSprites[ __index ].uv0 = new Vector2( sourceRect.x, sourceRect.y );
        _deformedSprites[ __index ].uv1 = new Vector2( sourceRect.x, sourceRect.y + sourceRect.height );
        _deformedSprites[ __index ].uv2 = new Vector2( sourceRect.x + sourceRect.width, sourceRect.y + sourceRect.height );
        _deformedSprites[ __index ].uv3 = new Vector2( sourceRect.x + sourceRect.width, sourceRect.y );

        // Only the copy sorted in UpdateMeshData is reordered, so this index still maps to the
        // same sprite next time.
        _deformedSprites[ __index ].zDepth = __zDepth;

    }

    void UpdateMeshData() {
        // sort deformed sprites by z component
        DeformedSprite[] sorted = (DeformedSprite[])_deformedSprites.Clone();
        Array.Sort( sorted );

        for ( int i = 0; i < sorted.Length; ++i ) {
            _vertices[ i * 4 + 0 ] = sorted[ i ].v0;
            _vertices[ i * 4 + 1 ] = sorted[ i ].v1;
            _vertices[ i * 4 + 2 ] = sorted[ i ].v2;
            _vertices[ i * 4 + 3 ] = sorted[ i ].v3;

            _uvs[ i * 4 + 0 ] = sorted[ i ].uv0;
            _uvs[ i * 4 + 1 ] = sorted[ i ].uv1;
            _uvs[ i * 4 + 2 ] = sorted[ i ].uv2;
            _uvs[ i * 4 + 3 ] = sorted[ i ].uv3;
        }
    }

    // Applies deformed sprite vertices array to the mesh
    public void UpdateMesh() {
        // transform sprites
        for ( int i = 0; i < _sprites.Length; ++i ) {
            // Recomputes every quad from its entry, so SetSprite and SetSpriteTransform corners
            // are both rebuilt here.
            SpriteEntry s = _sprites[ i ];
            SetSpriteTransform( s.transform, s.position, s.rotation, i );
        }

        // A missing mesh is recreated only after the transforms, because those write only
        // _deformedSprites. Setup resets the arrays, and UpdateMeshData then fills them.
        if ( _mesh == null ) {
            Setup( false );
        }

        UpdateMeshData();

        _mesh.vertices = _vertices;
        _mesh.uv = _uvs;
        // Recalculates the bounds so culling uses the new extent of the moved quads.
        _mesh.RecalculateBounds();
    }

    public void Apply() {
        // Skips the per-sprite transforms, so quads go out exactly as last computed, including
        // stretched ones.
        UpdateMeshData();

        if ( _mesh == null ) {
            Setup( false );
        }

        _mesh.vertices = _vertices;
        _mesh.uv = _uvs;
        _mesh.RecalculateBounds();
    }


    public override void OnGameViewPresetChanged( Vector2 size ) {
        base.OnGameViewPresetChanged( size );

        // Setup runs with this component, its MeshFilter and the mesh flagged DontSave. All three
        // are then set to None, not to the flags they had before.
        hideFlags = HideFlags.DontSave;

        if ( _mesh != null ) {
            _mesh.hideFlags = HideFlags.DontSave;
        }

        MeshFilter meshFilter = GetComponent<MeshFilter>();
        meshFilter.hideFlags = HideFlags.DontSave;

        Setup();

        meshFilter.hideFlags = HideFlags.None;

        if ( _mesh != null ) {
            _mesh.hideFlags = HideFlags.None;
        }

        hideFlags = HideFlags.None;
    }
}

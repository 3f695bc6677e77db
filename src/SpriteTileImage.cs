/*
 * Builds a mesh that repeats one sprite from the sprite set in a grid across `size`, one quad per
 * tile, with the last column and row cut short in both position and texture coordinates when
 * `size` is not a whole multiple of the sprite's pixel size. Each layout property re-runs `Setup`
 * when its value changes; `Setup` lets the optional `StretchComponent` recompute size and offset
 * from anchors and then rebuilds the mesh through `UpdateMesh`. `CreateVertexArray` and `CreateUV`
 * walk the tiles in the same order and share the `remaining`/`addedPercentage` scratch fields.
 * `Awake` replaces any mesh kept on the component with a fresh one.
 */
using UnityEngine;
using ValneZo;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExcludeFromHandlerList]

public class SpriteTileImage : SpriteSetMaterial, IColorable, IPivot, ISizable, ISprite, IStretchable
{
	[SerializeField]
	private Vector2 _size;
	[SerializeField]
	private Vector3 _offset;
	[SerializeField]
	private StretchComponent _stretch;
	[SerializeField]
	private Color _color = Color.white;
	[SerializeField]
	private bool _downScaleLowRes;
	[SerializeField]
	private VerticalAlignment _verticalAlignment;
	[SerializeField]
	private HorizontalAlignment _horizontalAlignment;
	[SerializeField]
	private string _spriteGUID;

	/// <summary>
	/// Last built mesh arrays, kept on the component; `_colors` must stay as long as the vertex
	/// array because the color setter writes it straight into the mesh.
	/// </summary>
	[SerializeField]
	private Vector3[] _vertices;
	[SerializeField]
	private Vector2[] _uvs;
	[SerializeField]
	private Color[] _colors;
	[SerializeField]
	private Mesh _mesh;
	/// <summary>
	/// Fetched on the first `Setup`, which also assigns the current mesh to it.
	/// </summary>
	private MeshFilter _mf;
	/// <summary>
	/// Filled only while playing, so in edit mode every rebuild looks the sprite up again by GUID.
	/// </summary>
	private SpriteSet.Sprite _cachedSprite;

	/// <summary>
	/// Sprite bounds written by `CreateVertexArray`: padding start to end, each clamped end limited
	/// to `size`, both shifted by the alignment offset.
	/// </summary>
	[SerializeField]
	private Rect _spriteRect;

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

	/// <summary>
	/// Property that returns the size of the sprite
	/// </summary>
	public Vector2 size
	{
		get
		{
			return _size;
		}
		set
		{
			// The equality guard skips a rebuild for an unchanged value; it also ends the nested
			// `Setup` started when `Setup` writes back stretched values.
			if (value.EqualsVector(_size)) return;
			_size = value;
			Setup();
		}
	}

	/// <summary>
	/// Property that returns the offset of the sprite
	/// </summary>
	public Vector3 offset
	{
		get
		{
			return _offset;
		}
		set
		{
			if (value.EqualsVector(_offset)) return;
			_offset = value;
			Setup();
		}
	}

	/// <summary>
	/// Property that returns the actual offset of the sprite
	/// </summary>
	public Vector3 actualOffset
	{
		get { return Support.GetActualOffset(size, offset, verticalAlignment, horizontalAlignment) ; }
	}

	/// <summary>
	/// Enable to adjust to screen size
	/// </summary>
	public StretchComponent stretch
	{
		get
		{
			return _stretch;
		}
		set
		{
			if (value == _stretch) return;
			_stretch = value;
			Setup();
		}
	}

	/// <summary>
	/// Color of the sprite
	/// </summary>
	public Color color
	{
		get
		{
			return _color;
		}
		set
		{
			// Only a change above 0.0001 in some channel counts; a new color rewrites the vertex
			// colors of the existing mesh without rebuilding geometry.
			if (Mathf.Abs(_color.r - value.r) > 0.0001f ||
				Mathf.Abs(_color.g - value.g) > 0.0001f ||
				Mathf.Abs(_color.b - value.b) > 0.0001f ||
				Mathf.Abs(_color.a - value.a) > 0.0001f)
			{
				_color = value;
				if (_mesh != null)
				{
					if (_colors == null)
					{
						// Sized from the sprite's tile count so it matches the vertex count
						// `UpdateMesh` would build.
						_colors = new Color[CalculateTotalCount(spriteSet.FindByGUID(_spriteGUID))];
					}
					for (var i = 0; i < _colors.Length; ++i)
						_colors[i] = _color;
					_mesh.colors = _colors;
				}
			}
		}
	}

	/// <summary>
	/// Down scale when in low res.
	/// </summary>
	public bool downScaleLowRes
	{
		get
		{
			return _downScaleLowRes;
		}
		set
		{
			if (_downScaleLowRes != value)
			{
				_downScaleLowRes = value;
				Setup();
			}
		}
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

	/// <summary>
	/// Assigning through the properties means any changed size or offset triggers `Setup` and a
	/// mesh rebuild.
	/// </summary>
	public void Stretch()
	{
		if (stretch != null)
		{
			Vector2 s = size;
			Vector3 o = offset;
			stretch.Stretch(transform, horizontalAlignment, verticalAlignment, ref s, ref o);
			offset = o;
			size = s;
		}
	}

	public void ClearStretch()
	{
		if (stretch != null)
			stretch.Clear();
	}

	/// <summary>
	/// Reads false when no stretch component is set; setting it then does nothing.
	/// </summary>
	public bool isStretchEnabled
	{
		get
		{
			if (stretch == null)
				return false;
			return stretch.isEnabled;
		}
		set
		{
			if (stretch != null)
				stretch.isEnabled = value;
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

	/// <summary>
	/// SpriteSet GUID of the sprite.
	/// </summary>
	public string spriteGUID
	{
		get
		{
			return _spriteGUID;
		}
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

	public override void Awake()
	{
		base.Awake();

		if (_mesh != null)
		{
			// A mesh kept on the component is released at startup and rebuilt, so a duplicated
			// object does not share its mesh with the original. It is destroyed only when no other
			// tile image still uses it.
			if (Validate())
				Destroy(_mesh);
			_mesh = null;
		}
		Setup();
	}

	[SpriteSetUpdateCallbackAttribute]
	public void Setup()
	{
		Setup(false);
	}

	/// <summary>
	/// Used to validate mesh
	/// </summary>
	public bool Validate()
	{
		// `FindObjectsOfTypeAll` also returns inactive objects; if any other tile image's
		// MeshFilter holds this mesh, the reference is dropped and false tells `Awake` not to
		// destroy it.
		var allSplitImages = Resources.FindObjectsOfTypeAll(typeof(SpriteTileImage)) as SpriteTileImage[];

		foreach (var otherSplitImage in allSplitImages)
		{
			if (otherSplitImage == this) continue;
			var otherMF = otherSplitImage.GetComponent<MeshFilter>();
			if (otherMF != null && otherMF.sharedMesh == _mesh)
			{
				_mesh = null;
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Recalculates the references and the mesh.
	/// </summary>
	public void Setup(bool __clearMesh)
	{
		if (_mf == null)
		{
			_mf = GetComponent<MeshFilter>();
			_mf.sharedMesh = _mesh;
		}

		// Anchored stretching runs before the mesh is built, so the mesh uses the anchored size
		// and offset.
		if (stretch != null)
		{
			Vector2 s = size;
			Vector3 o = offset;
			stretch.Stretch(transform, horizontalAlignment, verticalAlignment, ref s, ref o);
			offset = o;
			size = s;
		}

		UpdateMesh();
	}

	/// <summary>
	/// Four vertices per tile, tiles rounded up per axis: size 100x50 with pixel size 32x32 gives
	/// 3.125 → 4 columns and 1.5625 → 2 rows, so 4·4·2 = 32.
	/// </summary>
	private int CalculateTotalCount(SpriteSet.Sprite __spr)
	{
		float numX = size.x / __spr.pixelSize.x;
		float numY = size.y / __spr.pixelSize.y;
		int horizontal = Mathf.CeilToInt(numX);
		int vertical = Mathf.CeilToInt(numY);
		int verticesTotal = horizontal * 4;
		int countTotal = verticesTotal * vertical;
		return countTotal;
	}

	private void UpdateMesh()
	{
		// Without a sprite set or a GUID the mesh is left as it is.
		if (spriteSet != null && !string.IsNullOrEmpty(_spriteGUID))
		{
			SpriteSet.Sprite cachedSprite = null;
			// The cache is reused only while its GUID still matches `_spriteGUID`.
			if (_cachedSprite != null && _cachedSprite.textureGUID == _spriteGUID)
			{
				cachedSprite = _cachedSprite;
			}
			else
			{
				cachedSprite = spriteSet.FindByGUID(_spriteGUID);
			}

			if (Application.isPlaying)
				_cachedSprite = cachedSprite;
			
			// An unknown GUID logs an error and leaves the previous mesh untouched.
			if (cachedSprite == null)
			{
				Debug.LogError("Invalid sprite: " + Support.BuildFullName(transform), gameObject);
				return;
			}

			if (_mf != null) _mf.sharedMesh = _mesh;
			else Debug.LogWarning("No MeshFilter stored on splitimage", gameObject);

			// The name uses the cached sprite id when one exists, which in edit mode is usually
			// not the case, so the object name is used.
			if (_mesh == null)
				_mesh = MeshUtility.CreateMesh("SpriteTileImage " + (_cachedSprite != null ? _cachedSprite.id : name));

			float numX = size.x / cachedSprite.pixelSize.x;
			float numY = size.y / cachedSprite.pixelSize.y;
			int horizontal = Mathf.CeilToInt(numX);
			int vertical = Mathf.CeilToInt(numY);
			int countTotal = CalculateTotalCount(cachedSprite);
			_vertices = CreateVertexArray(horizontal, vertical, cachedSprite);
			_uvs = CreateUV(cachedSprite, horizontal, vertical);
			// Six indices per tile: triangles (0,1,2) and (2,3,0) over the quad's corners in the
			// order the vertex and UV builders write them.
			int[] triangles = new int[6 * horizontal * vertical];

			for (int i = 0; i < horizontal * vertical; ++i)
			{
				int triangleIndex = i * 6;
				triangles[triangleIndex++] = i * 4;
				triangles[triangleIndex++] = i * 4 + 1;
				triangles[triangleIndex++] = i * 4 + 2;
				triangles[triangleIndex++] = i * 4 + 2;
				triangles[triangleIndex++] = i * 4 + 3;
				triangles[triangleIndex++] = i * 4;
			}

			_colors = new Color[countTotal];
			for (var i = 0; i < _colors.Length; ++i)
				_colors[i] = color;
			// Clearing first drops the old triangles, so assigning a vertex array of a different
			// length does not conflict with indices from the previous build.
			_mesh.Clear();
			_mesh.vertices = _vertices;
			_mesh.uv = _uvs;
			_mesh.colors = _colors;
			_mesh.triangles = triangles;
			_mesh.RecalculateBounds();

			if (_mf != null) _mf.sharedMesh = _mesh;
			else Debug.LogWarning("No MeshFilter stored on sprite tile image", gameObject);
		}
	}

	/// <summary>
	/// Scratch values overwritten per tile by both `CreateUV` and `CreateVertexArray`; they carry
	/// no state between calls.
	/// </summary>
	protected float remaining;
	protected Vector2 addedPercentage;
	private Vector2[] CreateUV(SpriteSet.Sprite __spr, int horizontal, int vertical)
	{
		Rect rect = __spr.source;
		Vector2 pixelSize = __spr.pixelSize;
		int horizontalMulFour = horizontal * 4;
		Vector2[] uv = new Vector2[horizontalMulFour * vertical];
		int uvIndex = 0;

		for (int y = 0; y < vertical; ++y)
		{
			for (int x = 0; x < horizontal; ++x)
			{
				// How far the tile count overshoots `size`: with 3.125 tiles needed and 4 columns,
				// remaining is -0.875, so the last column gets 1 - 0.875 = 0.125 of the sprite.
				remaining = size.x / pixelSize.x;
				remaining -= horizontal;
				addedPercentage.x = 1;
				if ((x == horizontal - 1) && (remaining < 0))
				{
					addedPercentage.x = 1 - Mathf.Abs(remaining);
				}

				addedPercentage.y = 1;
				remaining = size.y / pixelSize.y;
				remaining -= vertical;
				if ((y == vertical - 1) && (remaining < 0))
				{
					addedPercentage.y = 1 - Mathf.Abs(remaining);
				}

				// Corners in order bottom-left, top-left, top-right, bottom-right, matching the
				// vertex order; a cut tile samples only the matching fraction of the source rect.
				uv[uvIndex++] = new Vector2(rect.x, rect.y);
				uv[uvIndex++] = new Vector2(rect.x, rect.y + rect.height * addedPercentage.y);
				uv[uvIndex++] = new Vector2(rect.x + rect.width * addedPercentage.x, rect.y + rect.height * addedPercentage.y);
				uv[uvIndex++] = new Vector2(rect.x + rect.width * addedPercentage.x, rect.y);
			}
		}
		return uv;
	}

	private Vector3[] CreateVertexArray(int horizontal, int vertical, SpriteSet.Sprite spr)
	{
		// The alignment offset and the padding both move the grid's start; tile widths use the
		// full pixel size.
		Vector2 totalOffset = CalculateOffset(this, this, downScaleLowRes);
		Vector2 minmaxX = CalculateMinMax(spr.padding.x, spr.pixelSize.x);
		Vector2 minmaxY = CalculateMinMax(spr.padding.y, spr.pixelSize.y);
		float offsetX = minmaxX.x + totalOffset.x;
		float endX = Mathf.Clamp(minmaxX.y, 0, size.x) + totalOffset.x;
		float startY = minmaxY.x + totalOffset.y;
		float endY = Mathf.Clamp(minmaxY.y, 0, size.y) + totalOffset.y;

		_spriteRect.xMin = offsetX;
		_spriteRect.yMin = startY;
		_spriteRect.xMax = endX;
		_spriteRect.yMax = endY;

		int verticesTotal = horizontal * 4;
		Vector3[] vertices = new Vector3[verticesTotal*vertical];
		int index = 0;

		for (var y = 0; y < vertical; ++y)
		{
			for (var x = 0; x < horizontal; ++x)
			{
				Vector3 startVertex = new Vector3(offsetX, startY);
				Vector3 endVertex = new Vector3(offsetX, startY);
				// Later tiles in a row start at the previous quad's right edge: index-2 is its
				// top-right and index-1 its bottom-right vertex.
				if (x > 0)
				{
					startVertex = vertices[index - 2];
					endVertex = vertices[index - 1];
				}

				remaining = size.x / spr.pixelSize.x;
				remaining -= horizontal;
				addedPercentage.x = 1;
				if ((x == horizontal - 1) && (remaining < 0f))
				{
					addedPercentage.x = 1 - Mathf.Abs(remaining);
				}

				remaining = size.y / spr.pixelSize.y;
				remaining -= vertical;
				addedPercentage.y = 1;
				if ((y == vertical - 1) && (remaining < 0f))
				{
					addedPercentage.y = 1 - Mathf.Abs(remaining);
				}

				float xPos = startVertex.x + addedPercentage.x * spr.pixelSize.x;
				// The top edge comes from the row's `startY`, so a cut last row is shorter by the
				// same fraction as its UVs.
				float yPos = startY + addedPercentage.y * spr.pixelSize.y;
				AddVertex(vertices, index++, new Vector3(endVertex.x, endVertex.y));
				AddVertex(vertices, index++, new Vector3(startVertex.x, yPos));
				AddVertex(vertices, index++, new Vector3(xPos, yPos));
				AddVertex(vertices, index++, new Vector3(xPos, endVertex.y));
			}
			// Rows step by a whole pixel size; only the final row can be shorter.
			startY += spr.pixelSize.y;
		}
		return vertices;
	}

	/// <summary>
	/// Calculates the minimum and maximum based on the 2d padding, low res and the given pixel size.
	/// </summary>
	/// <param name="padding">The padding of the sprite.</param>
	/// <param name="pixelSize">The pixel size of the sprite.</param>
	private Vector2 CalculateMinMax(float padding, float pixelSize)
	{
		// Returns the start and end of the sprite along one axis: padding to padding plus pixel
		// size.
		if (downScaleLowRes)
		{
			var spriteCamera = SpriteCamera.Instance;
			if (spriteCamera != null && spriteCamera.isLowResolution)
			{
				// On a low-resolution screen with downscaling, both edges are halved.
				return new Vector2(padding * 0.5f, (padding + pixelSize) * 0.5f);
			}
		}
		return new Vector2(padding, padding + pixelSize);
	}

	/// <summary>
	/// Moves the origin so the alignment point sits at the transform: size 64x32 with Center/Center
	/// and zero offset gives (-32, -16) before snapping; Bottom and Left leave that axis at 0.
	/// </summary>
	public static Vector2 CalculateOffset(ISprite sprite, IStretchable stretchable, bool downScaleLowRes)
	{
		Vector3 size3d = Vector3.zero;
		switch (stretchable.verticalAlignment)
		{
			case VerticalAlignment.Center:
				size3d.y = -sprite.size.y/2f; 
				break;
			case VerticalAlignment.Top:
				size3d.y = -sprite.size.y; 
				break;
		}

		switch (stretchable.horizontalAlignment)
		{
			case HorizontalAlignment.Center:
				size3d.x = -sprite.size.x / 2f;
				break;
			case HorizontalAlignment.Right:
				size3d.x = -sprite.size.x; 
				break;
		}
			
		size3d += sprite.offset;

		// On a low-resolution camera sprites larger than 2 units snap with step 2, others with
		// step 1.
		var spriteCamera = SpriteCamera.Instance;
		if (spriteCamera != null && spriteCamera.isLowResolution)
		{
			size3d.y = Support.Snap(size3d.y, sprite.size.y > 2f ? 2f : 1f);
			size3d.x = Support.Snap(size3d.x, sprite.size.x > 2f ? 2f : 1f);
		}
		else
		{
			size3d.y = Support.Snap(size3d.y, 1f);
			size3d.x = Support.Snap(size3d.x, 1f);
		}

		// Halved only when downscaling is on and the camera reports low resolution, matching the
		// halved padding in `CalculateMinMax`.
		if (downScaleLowRes && spriteCamera != null && spriteCamera.isLowResolution)
		{
			size3d.y *= 0.5f;
			size3d.x *= 0.5f;
		}

		return size3d;
	}

	public void OnDrawGizmos()
	{
		// Looks up the sprite the same way `UpdateMesh` does and draws the tile area's outline at
		// the aligned offset.
		if (!GizmoUtility.HasSpriteGizmos(this)) return;

		SpriteSet.Sprite cachedSprite = null;
		if (_cachedSprite != null && _cachedSprite.textureGUID == _spriteGUID)
		{
			cachedSprite = _cachedSprite;
		}
		else
		{
			cachedSprite = spriteSet.FindByGUID(_spriteGUID);
		}

		if (Application.isPlaying)
			_cachedSprite = cachedSprite;

		if (cachedSprite == null)
		{
			Debug.LogError("Invalid sprite: " + Support.BuildFullName(transform), gameObject);
			return;
		}

		GizmoUtility.DrawSquare(transform, size, CalculateOffset(this, this, downScaleLowRes));
	}

	private void AddVertex(Vector3[] vertices, int index, Vector3 vertex)
	{
		vertices[index] = vertex;
	}

	public override void OnGameViewPresetChanged(Vector2 size)
	{
		base.OnGameViewPresetChanged(size);
		// The component, mesh and MeshFilter carry `DontSave` only while `Setup` runs, then are
		// set back to `None`.
		hideFlags = HideFlags.DontSave;
		if (_mesh != null)
			_mesh.hideFlags = HideFlags.DontSave;

		MeshFilter mf = GetComponent<MeshFilter>();
		mf.hideFlags = HideFlags.DontSave;

		Setup();

		mf.hideFlags = HideFlags.None;
		if (_mesh != null)
			_mesh.hideFlags = HideFlags.None;

		hideFlags = HideFlags.None;
	}

	public void OnGameViewPresetCallbackComplete()
	{
		// The component carries `DontSave` only while the stretch is applied.
		hideFlags = HideFlags.DontSave;
		Stretch();
		hideFlags = HideFlags.None;
	}

	#region Interface Implementations
	/// <summary>
	/// Explicit interface access forwards to the inherited `spriteSet`.
	/// </summary>
	SpriteSet ISprite.spriteSet
	{
		get { return spriteSet; }
		set { spriteSet = value; }
	}
	#endregion
}

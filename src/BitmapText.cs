/*
 * Turns a string into a mesh through a BitmapFont and keeps that mesh current. Each property
 * setter stores its value and, if it changed, calls Setup, which picks the font and scale for the
 * sprite camera's resolution and rebuilds the whole mesh. Text can be set directly, come from a
 * locale key through LocaleRegistry, or be a format string filled in from parameters.
 * UpdateTextBuffer is a lighter path that rewrites cached vertex, uv and colour buffers of the
 * existing mesh without a rebuild; Setup clears those caches so they are read again from each new
 * mesh. The colour and gizmo helpers treat each character as four consecutive vertices.
 */
#region Imports
using System;
using System.Text;
using ValneZo;
using ValneZo.JSON;
using UnityEngine;
#endregion

[ExcludeFromHandlerList]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class BitmapText : DebugMonoBehaviour, ValneZo.IColorable, IGameViewChanged, ValneZo.IPivot, ISizable
{
	public bool useTintMaterial = false;

	[SerializeField] private Color _defaultColor = Color.white;
	[SerializeField] private string _localeKey = null;

	[SerializeField] [TextArea(2, 5)] private string _text = "TestString with newlines\nand ##ff0000ff multiple##00ff00ff colors##0000ffff\nand\nand and\nforeign characters ÆæØøÅå! Also with extra long lines that need automatic word-wrapping! A new test. Testing word-wrapping!";
	private object[] _parameters;
	/// <summary>
	/// Raw text last given to UpdateText, before formatting; the parameters setter formats again
	/// from it.
	/// </summary>
	private string _formatText;
	[SerializeField] private bool _monospace = false;
	[SerializeField] private int _characterSpacing = 0;
	[SerializeField] private float _height = 0;
	[SerializeField] private int _lineSpacing = 0;
	[SerializeField] private ValneZo.HorizontalAlignment _horizontalAlignment;
	[SerializeField] private ValneZo.VerticalAlignment _verticalAlignment;
	[SerializeField] private BitmapFont _font = null;
	[SerializeField] private BitmapFont _lowresFont = null;

	[SerializeField] private bool _autoLineBreak = false;
	[SerializeField] private bool _clipLine = false;
	[SerializeField] private int _lineWidth = 200;
	[SerializeField] private bool isNeverScale = false;

	[SerializeField] private bool _forceUpperCase = false;

	private BitmapFont currentFont = null;
	/// <summary>
	/// Line width handed to the font; Setup sets it and halves it in low-resolution mode.
	/// </summary>
	private int _scaledLineWidth = 100;

	[SerializeField] private Mesh mesh = null;

	/// <summary>
	/// Copies of the mesh arrays used only by UpdateTextBuffer; null means they must be read from
	/// the mesh again.
	/// </summary>
	private ListOrArray<Vector3> _vertices;
	private ListOrArray<Vector2> _uvs;
	private ListOrArray<Color> _colors;
	private MeshFilter mf;

	private bool _didStart = false;

	/// <summary>
	/// Size reported by the font on the last build or buffer update, exposed through size.
	/// </summary>
	private Vector2 _currentSize;

	/// <summary>
	/// Set by Setup to 2 in low-resolution mode unless isNeverScale, otherwise to 1.
	/// </summary>
	private float _meshScale = 1.0f;

	public Color color
	{
		get { return this.defaultColor; }
		set { this.defaultColor = value; }
	}

	public Color defaultColor
	{
		get
		{
			return this._defaultColor;
		}
		set
		{
			// Rebuilds only when some channel differs by more than float.Epsilon, so assigning an
			// equal colour does nothing.
			if(Mathf.Abs(this._defaultColor.r - value.r) > float.Epsilon ||
				Mathf.Abs(this._defaultColor.g - value.g) > float.Epsilon ||
				Mathf.Abs(this._defaultColor.b - value.b) > float.Epsilon ||
				Mathf.Abs(this._defaultColor.a - value.a) > float.Epsilon)
			{
				this._defaultColor = value;
				this.Setup();
			}
		}
	}

	public string localeKey
	{
		get
		{
			return this._localeKey;
		}
		set
		{
			if(value != this._localeKey)
			{
				this._localeKey = value;
				Log("Updating localeKey to: " + value + "(" + LocaleRegistry.currentLanguageId + " - " + LocaleRegistry.GetText(value) + ")");
				// The localized string goes through UpdateText, so parameters apply to it; only
				// Start subscribes to language changes.
				this.UpdateText(LocaleRegistry.GetText(value));
			}
		}
	}

	public string text
	{
		get
		{
			return this._text;
		}
		set
		{
			// The comparison is against the stored _text, which holds the formatted result when
			// parameters are set.
			if(value != this._text)
			{
				if(isDebug && !string.IsNullOrEmpty(value) && LocaleManager.IsInstanced)
				{
					Debug.Log("Updating _text text to: " + value + "(" + LocaleRegistry.currentLanguageId + " - " + LocaleRegistry.GetText(this._localeKey) + ")");
				}
				this.UpdateText(value);
			}
		}
	}

	/// <summary>
	/// Example: value "Score {0}" with parameters {5} stores "Score 5" in _text and "Score {0}" in
	/// _formatText, so a later change of parameters can format again. Null or empty input gives an
	/// empty _text.
	/// </summary>
	private void UpdateText(string value)
	{
		if (isDebug && !string.IsNullOrEmpty(value) && LocaleManager.IsInstanced)
		{
			Debug.Log("Updating text to: " + value + "(" + LocaleRegistry.currentLanguageId + ")");
		}
		if (string.IsNullOrEmpty(value))
		{
			this._text = string.Empty;
		}
		else if (this.parameters != null)
		{
			this._text = string.Format(value, this.parameters);
		}
		else
		{
			this._text = value;
		}
		this._formatText = value;
		Setup();
	}

	public object[] parameters
	{
		get { return _parameters; }
		set
		{
			_parameters = value;
			// Falls back to _text when no raw text has been given yet, such as the serialized
			// default.
			UpdateText(_formatText ?? _text);
		}
	}

	/// <summary>
	/// Reads 0 when the text does not parse as a float; both directions use the current culture's
	/// number format.
	/// </summary>
	public float value
	{
		get
		{
			float v = 0;
			float.TryParse(this.text, out v);
			return v;
		}
		set
		{
			this.text = string.Format("{0}", value);
		}
	}

	public bool monospace
	{
		get
		{
			return this._monospace;
		}
		set
		{
			if(this._monospace != value)
			{
				this._monospace = value;
				this.Setup();
			}
		}
	}

	public int characterSpacing
	{
		get
		{
			return this._characterSpacing;
		}
		set
		{
			if(this._characterSpacing != value)
			{
				this._characterSpacing = value;
				this.Setup();
			}
		}
	}

	public int lineWidth
	{
		get
		{
			return _lineWidth;
		}
		set
		{
			if (value != this._lineWidth)
			{
				this._lineWidth = value;
				this.Setup();
			}
		}
	}

	public float height
	{
		get
		{
			return this._height;
		}
		set
		{
			if(value != this._height)
			{
				this._height = value;
				this.Setup();
			}
		}
	}

	public int lineHeight
	{
		get
		{
			// Uses the first non-null of currentFont, font and lowresFont, or 0 if all are null.
			// Spacing is divided by _meshScale, so with lineSpacing 4 and scale 2 the font's line
			// height grows by 2.
			return currentFont != null ? currentFont.lineHeight + Mathf.RoundToInt(lineSpacing / _meshScale) : font != null ? font.lineHeight + Mathf.RoundToInt(lineSpacing / _meshScale) : lowresFont != null ? lowresFont.lineHeight + Mathf.RoundToInt(lineSpacing / _meshScale) : 0;
		}
	}

	public int lineSpacing
	{
		get
		{
			return this._lineSpacing;
		}
		set
		{
			if(value != this._lineSpacing)
			{
				this._lineSpacing = value;
				this.Setup();
			}
		}
	}

	public ValneZo.HorizontalAlignment horizontalAlignment
	{
		get
		{
			return this._horizontalAlignment;
		}
		set
		{
			if(value != this._horizontalAlignment)
			{
				this._horizontalAlignment = value;
				this.Setup();
			}
		}
	}

	public ValneZo.VerticalAlignment verticalAlignment
	{
		get
		{
			return this._verticalAlignment;
		}
		set
		{
			if(value != this._verticalAlignment)
			{
				this._verticalAlignment = value;
				this.Setup();
			}
		}
	}

	public BitmapFont font
	{
		get
		{
			return this._font;
		}
		set
		{
			if(this._font != value)
			{
				this._font = value;
				this.Setup();
			}
		}
	}

	public BitmapFont lowresFont
	{
		get
		{
			return this._lowresFont;
		}
		set
		{
			if(this._lowresFont != value)
			{
				this._lowresFont = value;
				this.Setup();
			}
		}
	}

	public bool autoLineBreak
	{
		get
		{
			return this._autoLineBreak;
		}
		set
		{
			if(this._autoLineBreak != value)
			{
				this._autoLineBreak = value;
				this.Setup();
			}
		}
	}

	public bool clipLine
	{
		get
		{
			return _clipLine;
		}
		set
		{
			if (_clipLine != value)
			{
				_clipLine = value;
				Setup();
			}
		}
	}

	public bool forceUpperCase
	{
		get
		{
			return _forceUpperCase;
		}
		set
		{
			if (_forceUpperCase != value)
			{
				_forceUpperCase = value;
				Setup();
			}
		}
	}

	public void Start()
	{
		// The guard lets UpdateTextBuffer call Start early without the body running twice.
		if( this._didStart )
			return;
		this._didStart = true;

		// A serialized mesh is destroyed so that Setup builds a new one instead of editing the
		// stored one.
		if( this.mesh != null )
		{
			BitmapText.Destroy(this.mesh);
			this.mesh = null;
		}

		if( this.renderer == null )
			this.gameObject.AddComponent<MeshRenderer>();

		if(!string.IsNullOrEmpty(_localeKey))
		{
			UpdateText(LocaleRegistry.GetText(_localeKey));
			// Removing before adding leaves a single subscription even if the handler was already
			// attached.
			LocaleRegistry.onLanguageChanged -= OnLanguageChanged;
			LocaleRegistry.onLanguageChanged += OnLanguageChanged;
		}

		this.Setup();
	}

	private void OnLanguageChanged(SystemLanguage language)
	{
		text = LocaleRegistry.GetText(_localeKey);
		Debug.Log("language changed to " + language + "so text is now: " + text);
	}

	public void OnDestroy()
	{
		if( this.mesh != null )
		{
			BitmapText.Destroy(this.mesh);
			this.mesh = null;
		}

		// Unsubscribes only while a LocaleManager instance exists.
		if(LocaleManager.IsInstanced)
		{
			LocaleRegistry.onLanguageChanged -= OnLanguageChanged;
		}
	}

	/// <summary>
	/// Each character owns four consecutive vertices. The centre of its quad, taken as a positive
	/// distance on y, is rounded up to a whole number of line heights. Example: centre y -25 with
	/// lineHeight 12 gives 25/12 = 2.08, ceiling 3, result 36. Needs a built mesh and an index
	/// inside it.
	/// </summary>
	public float GetHeightIndexAtCharacter( int characterIndex )
	{
		Vector3[] vertices = this.mesh.vertices;
		characterIndex *= 4;
		return (Mathf.CeilToInt(Mathf.Abs(ValneZo.Math.CenterOfPoints(new Vector3[] { vertices[characterIndex++], vertices[characterIndex++], vertices[characterIndex++], vertices[characterIndex++] }).y) / this.lineHeight) * this.lineHeight);
	}

	/// <summary>
	/// Rebuilds the whole mesh from the current settings; every setter that changes a value calls
	/// it, as do Start and OnGameViewPresetChanged.
	/// </summary>
	public void Setup()
	{
		SpriteCamera camera = SpriteCamera.Instance;

		this._meshScale = 1f;
		this._scaledLineWidth = lineWidth;
		// Low resolution prefers lowresFont and falls back to font. Unless isNeverScale, it also
		// doubles the mesh scale and halves the line width by integer division, so 201 becomes
		// 100.
		if(camera != null && camera.isLowResolution)
		{
			currentFont = lowresFont;
			if (!isNeverScale)
			{
				this._meshScale = 2.0f;
				this._scaledLineWidth /= 2;
			}
			if(currentFont == null)
			{
				currentFont = font;
			}
		}
		else
		{
			currentFont = font;
		}

		mf = GetComponent<MeshFilter>();
		if (mf == null)
		{
			mf = gameObject.AddComponent<MeshFilter>();
		}
		// With no font available nothing is built, and the previous mesh stays.
		if(this.currentFont != null)
		{
			string actualText = forceUpperCase ? this.text.ToUpperInvariant() : this.text;
			// The existing mesh is passed in for reuse; the upper-cased copy is only rendered, and
			// _text keeps its original casing.
			this.mesh = this.currentFont.BuildMesh(this.mesh, actualText, this.monospace, this.characterSpacing, this.lineSpacing, this._scaledLineWidth, this._horizontalAlignment, this._verticalAlignment, this.autoLineBreak, this._height, this._clipLine, this._defaultColor, this._meshScale, out this._currentSize);
            this.mf.mesh = this.mesh;
			// The cached buffers hold the old mesh data, so UpdateTextBuffer has to read them
			// again.
			_vertices = null;
			_uvs = null;
			_colors = null;
			this.renderer.sharedMaterial = useTintMaterial ? currentFont.tintedMaterial : currentFont.material;
		}
	}

	/// <summary>
	/// The configured box, not the measured one; the setter writes the fields without calling
	/// Setup.
	/// </summary>
	public Vector2 actualSize
	{
		get { return new Vector2(this._lineWidth, this._height); }
		set
		{
			this._lineWidth = (int)value.x;
			this._height = value.y;
		}
	}

	/// <summary>
	/// Measured size from the last BuildMesh or UpdateMeshData; each rebuild overwrites it.
	/// </summary>
	public Vector2 size
	{
		get { return this._currentSize; }
		set { this._currentSize = value; }
	}

	/// <summary>
	/// Always zero, and assignments are ignored.
	/// </summary>
	public Vector3 offset
	{
		get { return Vector3.zero; }
		set { }
	}

	public Vector3 actualOffset
	{
		get { return Support.GetActualOffset(this.size, this.offset, this.verticalAlignment, this.horizontalAlignment); }
	}

	public Vector3 localPosition
	{
		get { return this.transform.localPosition; }
		set { this.transform.localPosition = value; }
	}

	public Vector3 localEulerAngles
	{
		get { return this.transform.localEulerAngles; }
		set { this.transform.localEulerAngles = value; }
	}

	public Vector3 localScale
	{
		get { return this.transform.localScale; }
		set { this.transform.localScale = value; }
	}

	/// <summary>
	/// Mesh.colors returns a copy, so the four entries of the character's quad are changed in that
	/// copy and then assigned back. Example: index 3 writes entries 12 to 15.
	/// </summary>
	public void SetColorAtIndex( int index, Color color )
	{
		Color[] colors = this.mesh.colors;
		index *= 4;
		if( index < colors.Length )
		{
			colors[index++] = color;
			colors[index++] = color;
			colors[index++] = color;
			colors[index] = color;
			this.mesh.colors = colors;
		}
		else
		{
			Debug.LogWarning("trying to set the index color at " + index + " but failed because array length is " + colors.Length);
		}
	}

	/// <summary>
	/// Colours characters from, inclusive, to to, exclusive, so from 2 to 4 writes vertex colours 8
	/// to 15.
	/// </summary>
	public void SetColors(Color color, int from, int to)
	{
		Color[] colors = this.mesh.colors;
		if(to > colors.Length)
			Debug.LogWarning("trying to set colors from " + from + " to " + to + " in an array of length: " + colors.Length);
		int i = 0;
		for(int charIndex = from; charIndex < to; charIndex++)
		{
			// Start index at current char multiplied by 4, since each char has 4 vertices
			i = charIndex * 4;
			// Assign color to all 4 vertices
			colors[i++] = color;
			colors[i++] = color;
			colors[i++] = color;
			colors[i] = color;
		}
		// Assign colors array to mesh
		this.mesh.colors = colors;
	}

	/// <summary>
	/// Sets text to __capacity '0' characters, which rebuilds the mesh through Setup. It then
	/// writes __initialText into that mesh's buffers with UpdateTextBuffer instead of rebuilding
	/// again.
	/// </summary>
	public void ReserveTextBuffer(int __capacity, string __initialText)
	{
		var sb = new StringBuilder(__capacity);
		for (int i = 0; i < __capacity; ++i)
		{
			sb.Append("0");
		}
		this.text = sb.ToString();
		UpdateTextBuffer(__initialText);
	}

	/// <summary>
	/// Rewrites the current mesh's vertex, uv and colour data in place from the cached buffers,
	/// without calling Setup. Unlike the text setter, it assigns _text directly, so _formatText and
	/// parameters are not applied.
	/// </summary>
	public void UpdateTextBuffer(string __text)
	{
		// Start does nothing once it has run, so the second check catches a font that is still
		// missing.
		if (currentFont == null)
			Start();
		if (currentFont == null)
		{
			Debug.LogError("BitmapText::UpdateTextBuffer: No current font assigned to BitmapText!", gameObject);
			return;
		}

		// When the text is unchanged there is nothing to write.
		if (__text == _text) return;

		if (mf == null)
		{
			mf = GetComponent<MeshFilter>();
		}

		// The first call after a Setup copies the mesh arrays into reusable buffers.
		if (_vertices == null)
		{
			_vertices = new ListOrArray<Vector3>( this.mesh.vertices );
			_uvs = new ListOrArray<Vector2>( this.mesh.uv );
			_colors = new ListOrArray<Color>( this.mesh.colors );
		}

		string actualText = forceUpperCase ? __text.ToUpperInvariant() : __text;
		this.currentFont.UpdateMeshData(this._vertices, this._colors, null, this._uvs, actualText, this.monospace, this.characterSpacing, this.lineSpacing, this._scaledLineWidth, this._horizontalAlignment, this._verticalAlignment, this.autoLineBreak, this._height, this._clipLine, this._defaultColor, this._meshScale, out this._currentSize);
		// UpdateMeshData fills the cached buffers, and here they are copied back into the mesh.
		this.mesh.vertices = this._vertices.BufferToArray();
		this.mesh.uv = this._uvs.BufferToArray();
		this.mesh.colors = this._colors.BufferToArray();
		this.mf.sharedMesh = mesh;
		_text = __text;
	}

	/// <summary>
	/// Checks every loaded BitmapText. If another one's MeshFilter shows this component's mesh, the
	/// reference is cleared so a later build starts without the shared mesh, and false is returned.
	/// </summary>
	public bool Validate()
	{
		BitmapText[] bmts = Resources.FindObjectsOfTypeAll(typeof(BitmapText)) as BitmapText[];
		for(int i = 0; i < bmts.Length; i++)
		{
			if(bmts[i] == this) continue;
			MeshFilter mf = bmts[i].GetComponent<MeshFilter>();
			if(mf != null && mf.sharedMesh == this.mesh)
			{
				this.mesh = null;
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// The component, transform, renderer, mesh filter and current mesh are flagged
	/// DontSaveInEditor while Setup runs and are then set to None. Earlier flags are not restored,
	/// and a mesh that Setup creates here only gets None.
	/// </summary>
	public void OnGameViewPresetChanged(Vector2 size)
	{
		base.hideFlags = HideFlags.DontSaveInEditor;
		transform.hideFlags = HideFlags.DontSaveInEditor;
		renderer.hideFlags = HideFlags.DontSaveInEditor;
		MeshFilter myMF = GetComponent<MeshFilter>();
		myMF.hideFlags = HideFlags.DontSaveInEditor;
		if (mesh != null)
		{
			mesh.hideFlags = HideFlags.DontSaveInEditor;
		}
		this.Setup();
		if (mesh != null)
		{
			mesh.hideFlags = HideFlags.None;
		}
		myMF.hideFlags = HideFlags.None;
		renderer.hideFlags = HideFlags.None;
		transform.hideFlags = HideFlags.None;
		base.hideFlags = HideFlags.None;
	}

	/// <summary>
	/// Draws the measured size in yellow at actualOffset. When wrapping or clipping, it also draws
	/// a white box placed by alignment; for example, Center with lineWidth 200 gives xOff -100.
	/// </summary>
	protected void OnDrawGizmos()
	{
		if (autoLineBreak || clipLine)
		{
			//debug width
			float xOff = 0;
			switch (_horizontalAlignment)
			{
				case ValneZo.HorizontalAlignment.Left:
					xOff = 0;
					break;

				case ValneZo.HorizontalAlignment.Center:
					xOff = -_lineWidth / 2f;
					break;

				case ValneZo.HorizontalAlignment.Right:
					xOff = -_lineWidth;
					break;
			}
			float yOff = 0;
			switch (verticalAlignment)
			{
				case VerticalAlignment.Bottom:
					yOff = 0;
					break;
				case VerticalAlignment.Center:
					yOff = -size.y/2;
					break;
				case VerticalAlignment.Top:
					yOff = -size.y;
					break;
				// Any vertical alignment other than these three throws.
				default:
					throw new ArgumentOutOfRangeException();
			}

			Gizmos.color = Color.white;
			GizmoUtility.DrawSquare(transform, size, new Vector3(xOff, yOff));
		}

		Gizmos.color = Color.yellow;
		GizmoUtility.DrawSquare(transform, size, actualOffset);
	}
}

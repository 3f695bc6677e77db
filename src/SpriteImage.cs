/*
 * Shows one sprite from a sprite set on a four-corner quad mesh and plays named animations made of
 * such sprites. SetupAnimation works out each frame's corner positions and texture coordinates
 * from the sprite's padding, size and the chosen alignment. SetupMesh makes sure the mesh and its
 * working arrays exist, and UpdateMesh copies the current frame into them and pushes them to the
 * mesh. Update advances the current animation's clock by its speed, applies its loop mode, and
 * rebuilds the mesh only when the frame index changes. Changing alignment, down-scaling or the
 * sprite set reruns Setup, because every frame's geometry is worked out ahead of time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ValneZo;

[ExcludeFromHandlerList]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class SpriteImage : SpriteSetMaterial, IColorable, IPivot, ISizable, ISprite
{
        /// <summary>
        /// One animation frame: the sprite it shows, identified by GUID, plus the four corners and
        /// texture coordinates that SetupAnimation writes into it on every Setup.
        /// </summary>
        [Serializable]
    public class Frame
    {
        public string spriteGUID;
        public string spriteName;
        public float time;
        public Vector3[] vertices;
        public Vector2[] uvs;
    }

    /// <summary>
    /// Sets what Update does once the clock passes the last frame. Repeat leaves the index growing
    /// and UpdateMesh wraps it with modulo. Clamp holds the last frame. Once holds the last frame
    /// and disables the component.
    /// </summary>
    public enum LoopMode
    {
        Repeat,
        Clamp,
        Once,
    }

    /// <summary>
    /// A named frame list with its own clock. Update adds deltaTime times speed to time, so time
    /// counts frames and currentFrameId is its floor; at speed 10 a frame lasts a tenth of a
    /// second.
    /// </summary>
    [Serializable]
    public class Animation
    {
        public string name = "My Animation";
        public float time;
        public int currentFrameId;
        public List<Frame> frames = new List<Frame>();
        public float speed = 10f;
        public LoopMode loopMode;

        /// <summary>
        /// Returns null whenever currentFrameId is not below the frame count, which also happens
        /// after Repeat mode has run past the last frame.
        /// </summary>
        public Frame currentFrame
        {
            get
            {
                if (frames.Count > currentFrameId)
                    return frames[currentFrameId];
                return null;
            }
        }
        public string currentFrameSpriteName
        {
            get
            {
                if (frames.Count > currentFrameId)
                    return frames[currentFrameId].spriteName;
                return null;
            }
        }

        /// <summary>
        /// Only rewinds the clock and index; callers that need the picture to change follow it with
        /// UpdateMesh.
        /// </summary>
        public void Reset()
        {
            time = 0f;
            currentFrameId = 0;
        }
    }

    /// <summary>
    /// When true and the sprite camera is in low resolution, SetupAnimation halves every frame's
    /// geometry.
    /// </summary>
    [SerializeField]
    bool _downScaleLowRes;

    /// <summary>
    /// The vertical alignment.
    /// </summary>
    [SerializeField]
    VerticalAlignment _verticalAlignment;

    [SerializeField]
    HorizontalAlignment _horizontalAlignment;

    /// <summary>
    /// Working copies of the quad's four corners, texture coordinates and colours that get assigned
    /// to the mesh; SetupMesh creates them, and UpdateMesh expects them to exist.
    /// </summary>
    [SerializeField]
    Vector3[] _vertices;

    [SerializeField]
    Vector2[] _uvs;

    [SerializeField]
    Color[] _colors;

    /// <summary>
    /// Per-instance mesh. Awake destroys any serialized one so that Setup, finding null, builds a
    /// new one; OnDestroy releases it.
    /// </summary>
    [SerializeField]
    Mesh _mesh;

    /// <summary>
    /// Cached by Setup; in play mode UpdateMesh reassigns the mesh through it and logs a warning if
    /// it is missing.
    /// </summary>
    MeshFilter _mf;

    /// <summary>
    /// Bounds of the first frame of the first animation in pixels, including the alignment offset
    /// and taken before any low-resolution halving.
    /// </summary>
    [SerializeField]
    Rect _spriteRect;

    /// <summary>
    /// Seconds left to hold the animation; Update counts it down and carries the overshoot into the
    /// clock.
    /// </summary>
    public float paused;

    public List<Animation> animations = new List<Animation>();

    /// <summary>
    /// Index into animations; SetupAnimation resets it to 0 when it is out of range.
    /// </summary>
    [SerializeField]
    int _currentAnimation;

    /// <summary>
    /// Last value given to SetSaturation; Setup applies it again whenever it is not 1.
    /// </summary>
    private float _saturation = 1f;

    /// <summary>
    /// In play mode, tells UpdateMesh to assign the colour array at its next refresh; it starts
    /// true so the first refresh pushes colours.
    /// </summary>
    bool _meshUpdateColor = true;

    bool isSaturated
    {
        // True for any saturation that differs from 1 by more than float epsilon.
        get { return System.Math.Abs(_saturation - 1f) > Single.Epsilon; }
    }

    /// <summary>
    /// Pixel size of the sprite in the first frame of the first animation, not of the current
    /// frame; zero when there is none. Assignments are ignored.
    /// </summary>
    public Vector2 size
    {
        get { return CalculateSize(); }
        set { }
    }

    Vector2 CalculateSize()
    {
        string guid = spriteGUID;

        if (!String.IsNullOrEmpty(guid))
        {
            SpriteSet.Sprite sprite = spriteSet.FindByGUID(guid);
            if (sprite != null)
            {
                return sprite.pixelSize;
            }
        }
        return Vector2.zero;
    }

    public Vector3 offset
    {
        get { return Vector3.zero; }
        set { }
    }

    /// <summary>
    /// Alignment offset of that same first sprite in pixels, worked out as in
    /// CalculateSpritePixelOffset.
    /// </summary>
    public Vector3 actualOffset
    { 
        get { return CalculatePixelOffset(); }
    }

    Vector3 CalculatePixelOffset()
    {
        string guid = spriteGUID;

        if (!String.IsNullOrEmpty(guid))
        {
            SpriteSet.Sprite sprite = spriteSet.FindByGUID(guid);
            if (sprite != null)
            {
                return CalculateSpritePixelOffset(sprite);
            }
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Moves the quad so the chosen alignment point lands on the local origin. Center shifts by
    /// minus half the size, Top or Right by minus the full size, and any other value leaves zero.
    /// For a 30 by 17 sprite centred both ways the offset is (-15, -8.5) before it goes to
    /// Support.Snap, with a step of 2 per axis in low resolution when that axis is larger than 2
    /// pixels, and 1 otherwise.
    /// </summary>
    Vector3 CalculateSpritePixelOffset(SpriteSet.Sprite currentSprite)
    {
        Vector2 _offset = Vector2.zero;
        switch (_verticalAlignment)
        {
            case VerticalAlignment.Center:
                _offset.y = -currentSprite.pixelSize.y * 0.5f;
                break;
            case VerticalAlignment.Top:
                _offset.y = -currentSprite.pixelSize.y;
                break;
        }

        switch (_horizontalAlignment)
        {
            case HorizontalAlignment.Center:
                _offset.x = -currentSprite.pixelSize.x * 0.5f;
                break;
            case HorizontalAlignment.Right:
                _offset.x = -currentSprite.pixelSize.x;
                break;
        }

        SpriteCamera spriteCamera = SpriteCamera.Instance;

        if (spriteCamera != null && spriteCamera.isLowResolution)
        {
            _offset.y = Support.Snap(_offset.y, currentSprite.pixelSize.y > 2 ? 2 : 1);
            _offset.x = Support.Snap(_offset.x, currentSprite.pixelSize.x > 2 ? 2 : 1);
        }
        else
        {
            _offset.y = Support.Snap(_offset.y, 1);
            _offset.x = Support.Snap(_offset.x, 1);
        }
        return _offset;
    }

    /// <summary>
    /// Same alignment rule, but sized by sourcePixelSize; the snap step is still chosen from
    /// pixelSize. SetupAnimation uses this for frame corners.
    /// </summary>
    Vector3 CalculateSpriteSourceOffset(SpriteSet.Sprite currentSprite)
    {
        Vector2 _offset = Vector2.zero;
        switch (_verticalAlignment)
        {
            case VerticalAlignment.Center:
                _offset.y = -currentSprite.sourcePixelSize.y * 0.5f;
                break;
            case VerticalAlignment.Top:
                _offset.y = -currentSprite.sourcePixelSize.y;
                break;
        }

        switch (_horizontalAlignment)
        {
            case HorizontalAlignment.Center:
                _offset.x = -currentSprite.sourcePixelSize.x * 0.5f;
                break;
            case HorizontalAlignment.Right:
                _offset.x = -currentSprite.sourcePixelSize.x;
                break;
        }

        SpriteCamera spriteCamera = SpriteCamera.Instance;

        if (spriteCamera != null && spriteCamera.isLowResolution)
        {
            _offset.y = Support.Snap(_offset.y, currentSprite.pixelSize.y > 2 ? 2 : 1);
            _offset.x = Support.Snap(_offset.x, currentSprite.pixelSize.x > 2 ? 2 : 1);
        }
        else
        {
            _offset.y = Support.Snap(_offset.y, 1);
            _offset.x = Support.Snap(_offset.x, 1);
        }
        return _offset;
    }

    /// <summary>
    /// Needs a valid current animation and a currentFrameId below its frame count; unlike
    /// currentFrame it does no range check.
    /// </summary>
    public string currentSpriteGUID
    {
        get { return currentAnimation.frames[currentAnimation.currentFrameId].spriteGUID; }
    }

    /// <summary>
    /// GUID of the first frame of the first animation, or null when there is none; assignments are
    /// ignored.
    /// </summary>
    public string spriteGUID
    {
        get { return FindFirstGUID(); }
        set { }
    }

    string FindFirstGUID()
    {
        if (animations != null && animations.Count > 0)
        {

            Animation _animation = animations[0];

            if (_animation.frames != null && _animation.frames.Count > 0)
            {
                return _animation.frames[0].spriteGUID;
            }
        }
        return null;
    }

    [SerializeField]
    private Color _color = Color.white;// default value = white

    /// <summary>
    /// Changes below 0.01 on every channel are ignored, so setting alpha from 1 to 0.995 does
    /// nothing. Without a mesh only _color is stored, and SetupMesh copies it in later.
    /// </summary>
    public Color color
    {
        get { return _color; }
        set
        {
            if (Mathf.Abs(_color.r - value.r) > 0.01f ||
                Mathf.Abs(_color.g - value.g) > 0.01f ||
                Mathf.Abs(_color.b - value.b) > 0.01f ||
                Mathf.Abs(_color.a - value.a) > 0.01f
                )
            {
                _color = value;

                if (_mesh != null)
                {
                    if (_colors == null || _colors.Length != 4)
                    {
                        _colors = new Color[4];
                    }

                    _colors[0] = _color;
                    _colors[1] = _color;
                    _colors[2] = _color;
                    _colors[3] = _color;


                    // In play mode the flag also makes the next UpdateMesh assign the colours
                    // again.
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

    /// <summary>
    /// Each of these setters reruns Setup because frame geometry depends on the value and is only
    /// worked out there.
    /// </summary>
    public bool downScaleLowRes
    {
        get { return _downScaleLowRes; }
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

    public Mesh mesh
    {
        get { return _mesh; }
        set { _mesh = value; }
    }

    public Rect spriteRect
    {
        get { return _spriteRect; }
    }

    public Animation currentAnimation
    {
        get { return (_currentAnimation >= 0 && _currentAnimation < animations.Count) ? animations[_currentAnimation] : null; }
        // Matches by reference, so an animation not in the list is ignored. Assigning the current
        // one does nothing.
        set
        {
            if (_currentAnimation >= 0 && _currentAnimation < animations.Count)
            {
                if (animations[_currentAnimation] == value)
                    return;
            }
            for (int i = 0; i < animations.Count; i++)
            {
                if (animations[i] == value)
                {
                    currentAnimationId = i;
                    UpdateMesh();
                    break;
                }
            }
        }
    }

    public int currentAnimationId
    {
        get { return _currentAnimation; }
        // Indices that are out of range or equal to the current one are ignored; switching rewinds
        // the newly chosen animation.
        set
        {
            int animationId = value;

            if (animationId != _currentAnimation && animationId >= 0 && animationId < animations.Count)
            {
                _currentAnimation = animationId;
                animations[_currentAnimation].Reset();
                UpdateMesh();
            }
        }
    }

    public string currentAnimationByName
    {
        get
        {
            if (_currentAnimation >= 0 && _currentAnimation < animations.Count)
            {
                return animations[_currentAnimation].name;
            }
            return null;
        }
        // The first animation with a matching name wins; an unknown name leaves the current
        // animation as it is.
        set
        {
            if (_currentAnimation >= 0 && _currentAnimation < animations.Count)
            {
                if (animations[_currentAnimation].name == value)
                    return;
            }
            for (int i = 0; i < animations.Count; i++)
            {
                if (animations[i].name == value)
                {
                    currentAnimationId = i;
                    UpdateMesh();
                    break;


                }
            }
        }
    }
    /// <summary>
    /// Called by Unity when the object is instantiated.
    /// </summary>
    public override void Awake()
    {
        // A mesh carried over by serialization is destroyed here, so that Setup below creates one
        // for this instance.
        base.Awake();

        if (_mesh != null)
        {
            Destroy(_mesh);
            _mesh = null;
        }

        #region Disable component if no animation is set
        // Only an animation with more than one frame needs Update, so otherwise the component is
        // disabled; Setup still runs, and Play can enable it again.
        bool hasAnimation = false;
        for (int i = 0; i < animations.Count; ++i)
        {
            if (animations[i].frames.Count > 1)
            {
                hasAnimation = true;
            }
        }

        if (!hasAnimation)
        {
            enabled = false;
        }
        #endregion

        Setup();
    }

    void OnDestroy()
    {
        if (_mesh != null)
        {
            Destroy(_mesh);
            _mesh = null;
        }
    }

    /// <summary>
    /// Rebuilds frame geometry and refreshes the picture while keeping the existing mesh.
    /// </summary>
    [SpriteSetUpdateCallback]
    public void Setup()
    {
        Setup(false);
    }

    /// <summary>
    /// Scans every loaded SpriteImage, including ones that are inactive. If another one's
    /// MeshFilter holds this mesh, the reference is dropped without being destroyed and false is
    /// returned, so the next Setup creates a separate mesh. Two null meshes also count as shared.
    /// </summary>
    public bool Validate()
    {
        SpriteImage[] spriteimages = Resources.FindObjectsOfTypeAll(typeof(SpriteImage)) as SpriteImage[];
        for (int i = 0; i < spriteimages.Length; ++i)
        {
            if (spriteimages[i] == this)
                continue;

            MeshFilter meshFilter = spriteimages[i].GetComponent<MeshFilter>();
            if (meshFilter != null)
            {
                if (meshFilter.sharedMesh == _mesh)
                {
                    if (_mesh != null)
                    {
                        _mesh = null;
                    }
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Called on init. Initialize variables
    /// </summary>
    public void Setup(bool __clearMesh)
    {
        // The order matters. Frame geometry must exist before UpdateMesh copies it, and the mesh
        // and arrays must exist before UpdateMesh writes them. Setup stops early only when frames
        // exist but no sprite set is assigned.
        if (!SetupAnimation())
        {
            return;
        }
        SetupMesh(__clearMesh);
        _mf = GetComponent<MeshFilter>();
        _mf.sharedMesh = _mesh;
        UpdateMesh();

        // SetSaturation replaces the renderer's material, so a non-default saturation is applied
        // again after every rebuild.
        if (isSaturated)
        {
            SetSaturation(_saturation);
        }
    }

    void SetupMesh(bool __clearMesh)
    {
        // Builds the quad only when there is no mesh or a clear is asked for; clearing reuses the
        // same mesh object.
        if (_mesh == null || __clearMesh)
        {
            if (_mesh != null)
            {
                _mesh.Clear();
            }
            else
            {
                _mesh = MeshUtility.CreateMesh("SpriteImage " + ((currentAnimation != null) ? currentAnimation.currentFrameSpriteName : name));
            }

            _vertices = new Vector3[4];
            _uvs = new Vector2[4];
            _colors = new Color[4];

            // Corners stay at zero until UpdateMesh copies a frame in.
            _vertices[0] = new Vector3(0.0f, 0.0f, 0.0f);
            _vertices[1] = new Vector3(0.0f, 0.0f, 0.0f);
            _vertices[2] = new Vector3(0.0f, 0.0f, 0.0f);
            _vertices[3] = new Vector3(0.0f, 0.0f, 0.0f);

            _uvs[0] = new Vector2(0f, 0f);
            _uvs[1] = new Vector2(0f, 1f);
            _uvs[2] = new Vector2(1f, 1f);
            _uvs[3] = new Vector2(1f, 0f);

            _colors[0] = _color;
            _colors[1] = _color;
            _colors[2] = _color;
            _colors[3] = _color;

            // Two triangles over corners 0-1-2 and 2-3-0, in the corner order SetupAnimation uses:
            // top-left, bottom-left, bottom-right, top-right.
            var triangles = new[] { 0, 1, 2, 2, 3, 0 };

            _mesh.vertices = _vertices;
            _mesh.uv = _uvs;
            _mesh.colors = _colors;
            _mesh.triangles = triangles;
        }
    }

    /// <summary>
    /// Returns true without doing anything when animations is null.
    /// </summary>
    bool SetupAnimation()
    {
        if (animations != null)
        {
            // A sprite set with sprites but no animations gets a one-frame animation, which the
            // loop below then fills in.
            if (spriteSet != null && spriteSet.sprites != null && spriteSet.sprites.Count > 0 && animations.Count == 0)
            {
                CreateDefaultAnimationFrame();
            }

            for (int i = 0; i < animations.Count; ++i)
            {
                Animation animation = animations[i];
                for (int j = 0; j < animation.frames.Count; ++j)
                {
                    Frame _frame = animation.frames[j];
                    if (spriteSet == null)
                    {
                        Debug.LogError(Support.BuildFullName(transform, "/") + " does not have a SpriteSet assigned!", gameObject);
                        return false;
                    }
                    SpriteSet.Sprite currentSprite = spriteSet.FindByGUID(_frame.spriteGUID);

                    // With only one sprite in the set, an unmatched frame falls back to it and its
                    // GUID is rewritten. Otherwise the frame is skipped and keeps whatever
                    // geometry it had before.
                    if (currentSprite == null)
                    {
                        if (spriteSet.sprites.Count == 1)
                        {
                            currentSprite = spriteSet.sprites[0];
                            _frame.spriteGUID = currentSprite.textureGUID;
                        }
                        else
                        {
                            Debug.LogError("Please assign valid GUID on " + gameObject + " for frame " + j + " in animation " + i + ": " + _frame.spriteGUID, gameObject);
                            continue;
                        }
                    }

                    _frame.vertices = new Vector3[4];
                    _frame.uvs = new Vector2[4];

                    // Corners in pixels: padding gives the top-left edge, and pixel size gives the
                    // extent. With padding (2,3), size (10,20), source size (14,26) and centre
                    // alignment, the offset is (-7,-13) before snapping, so x runs from -5 to 5
                    // and y from -10 to 10, centring the trimmed sprite on its untrimmed box.
                    float leftPixel = currentSprite.padding.x;
                    float rightPixel = leftPixel + currentSprite.pixelSize.x;
                    float topPixel = currentSprite.padding.y;
                    float bottomPixel = topPixel + currentSprite.pixelSize.y;

                    Vector2 offset = (Vector2)CalculateSpriteSourceOffset(currentSprite);

                    // Only the first frame of the first animation sets _spriteRect; if that frame
                    // is skipped above, _spriteRect is not set.
                    if (i == 0 && j == 0)
                    {

                        _spriteRect.xMin = leftPixel + offset.x;
                        _spriteRect.yMin = topPixel + offset.y;
                        _spriteRect.xMax = rightPixel + offset.x;
                        _spriteRect.yMax = bottomPixel + offset.y;
                    }

                    // In half-size mode all four edges and the offset are halved.
                    // The padding is halved along with the size.
                    if (downScaleLowRes)
                    {
                        // Halving happens only in low resolution; _spriteRect above keeps the full
                        // values.
                        SpriteCamera spriteCamera = SpriteCamera.Instance;
                        if (spriteCamera != null && spriteCamera.isLowResolution)
                        {
                            leftPixel *= 0.5f;
                            topPixel *= 0.5f;
                            rightPixel *= 0.5f;
                            bottomPixel *= 0.5f;

                            offset.y *= 0.5f;
                            offset.x *= 0.5f;
                        }
                    }

                    _frame.vertices[0] = new Vector3((leftPixel + offset.x), (topPixel + offset.y), 0.0f);
                    _frame.vertices[1] = new Vector3((leftPixel + offset.x), (bottomPixel + offset.y), 0.0f);
                    _frame.vertices[2] = new Vector3((rightPixel + offset.x), (bottomPixel + offset.y), 0.0f);
                    _frame.vertices[3] = new Vector3((rightPixel + offset.x), (topPixel + offset.y), 0.0f);

                    // The sprite's source rect is used directly as texture coordinates, with its
                    // corners in the same order as the vertices.
                    Rect uv = currentSprite.source;

                    _frame.uvs[0] = new Vector2(uv.x, uv.y);
                    _frame.uvs[1] = new Vector2(uv.x, uv.y + uv.height);
                    _frame.uvs[2] = new Vector2(uv.x + uv.width, uv.y + uv.height);
                    _frame.uvs[3] = new Vector2(uv.x + uv.width, uv.y);
                }
            }
            // Resets to 0 even when the list is empty; UpdateMesh then returns early because 0 is
            // still out of range.
            if (_currentAnimation < 0 || _currentAnimation >= animations.Count)
                _currentAnimation = 0;
        }
        return true;
    }

    /// <summary>
    /// Create the default animation using the first sprite on the spriteset
    /// </summary>
    void CreateDefaultAnimationFrame()
    {
        // The new animation has the default name, speed 10 and Repeat looping; its geometry is
        // filled in by SetupAnimation's loop after this returns.
        Animation spriteAnim = new Animation();
        Frame spriteAnimFrame = new Frame();
        spriteAnimFrame.spriteGUID = spriteSet.sprites[0].textureGUID;
        spriteAnim.frames.Add(spriteAnimFrame);
        animations.Add(spriteAnim);
    }

    void UpdateMesh()
    {
        if (animations == null || _currentAnimation < 0 || _currentAnimation >= animations.Count)
            return;

        Animation animation = animations[_currentAnimation];

        if (animation.frames.Count > 0)
        {
            // Modulo lets Repeat's ever-growing index wrap: with 4 frames, index 9 shows frame 1.
            // The frame's corners must already exist from SetupAnimation.
            Frame _frame = animation.frames[animation.currentFrameId % animation.frames.Count];
            for (int i = 0; i < 4; ++i)
            {
                _vertices[i] = _frame.vertices[i];
                _uvs[i] = _frame.uvs[i];
            }

            // Outside play mode only corners, texture coordinates and bounds are pushed; in play
            // mode colours are also pushed when flagged, and the filter gets the mesh again.
            if (!Application.isPlaying)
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

                if (_mf != null)
                {
                    _mf.sharedMesh = _mesh;
                }
                else
                {
                    Debug.LogWarning("No MeshFilter stored on spriteimage", gameObject);
                }
            }
        }
    }

    protected void Update()
    {
        float elapsed = 0f;
        // While paused is positive, the component counts down and returns. On the update where it
        // crosses zero, the overshoot is added along with the full deltaTime: with paused 0.01 and
        // deltaTime 0.016, the clock advances by (0.006 + 0.016) times speed.
        if (paused > 0f)
        {
            paused -= Time.deltaTime;
            if (paused <= 0f)
            {
                elapsed = -paused;
            }
            else
            {
                return;
            }
        }

        if (_currentAnimation >= 0 && _currentAnimation < animations.Count)
        {
            Animation animation = animations[_currentAnimation];
            animation.time += elapsed * animation.speed;
            animation.time += Time.deltaTime * animation.speed;

            int lastFrame = animation.currentFrameId;

            // The index is rebuilt from the clock every update, so an index set by SetFrame lasts
            // only until the next update while the component is enabled.
            animation.currentFrameId = Mathf.FloorToInt(animation.time);

            switch (animation.loopMode)
            {
                case LoopMode.Repeat:
                    break;
                case LoopMode.Clamp:
                    // Clamp and Once cap the index, but the clock keeps growing.
                    animation.currentFrameId = Mathf.Min(animation.currentFrameId, animation.frames.Count - 1);
                    break;
                case LoopMode.Once:
                    if (animation.currentFrameId >= animation.frames.Count - 1)
                    {
                        animation.currentFrameId = animation.frames.Count - 1;
                        enabled = false;
                    }
                    break;
            }

            // The mesh is only rewritten when the whole-frame index changes; at speed 10 and 0.02
            // s per update, that is every fifth update.
            if (lastFrame != animation.currentFrameId)
                UpdateMesh();
        }
    }

    public void SetFrame(int __frame)
    {
        SetFrame(__frame, true);
    }

    /// <summary>
    /// If several frames share the name, the last one wins. With no match the index stays as it
    /// was, but the mesh is still refreshed.
    /// </summary>
    public void SetFrame(string __frameName)
    {
        if (_currentAnimation >= 0 && _currentAnimation < animations.Count)
        {
            Animation animation = animations[_currentAnimation];

            for (int i = 0; i < animation.frames.Count; i++)
            {
                if (animation.frames[i].spriteName == __frameName)
                {
                    animation.currentFrameId = i;
                }
            }

            UpdateMesh();
        }
    }

    /// <summary>
    /// Both of these properties need _currentAnimation to be a valid index; they do no range check.
    /// </summary>
    public int currentFrameId
    {
        get
        {
            return animations[_currentAnimation].currentFrameId;
        }
    }

    public Frame currentFrame
    {
        get
        {
            return animations[_currentAnimation].currentFrame;
        }
    }

    public void SetFrame(int __frame, bool __wrap)
    {
        if (_currentAnimation >= 0 && _currentAnimation < animations.Count)
        {
            Animation animation = animations[_currentAnimation];

            // With wrap, 7 on a 5-frame animation gives frame 2; without wrap it gives frame 4.
            int trueFrame = __wrap ? __frame % animation.frames.Count : Mathf.Min(__frame, animation.frames.Count - 1);
            if (animation.currentFrameId != trueFrame)
            {
                animation.currentFrameId = trueFrame;
                UpdateMesh();
            }
        }
    }

    /// <summary>
    /// The animation is switched first, rewinding it if it changes. An unknown name or index leaves
    /// the current animation, and the frame is applied to that one.
    /// </summary>
    public void SetFrame(string __animation, int __frame, bool __wrap)
    {
        currentAnimationByName = __animation;
        SetFrame(__frame, __wrap);
    }

    public void SetFrame(string __animation, int __frame)
    {
        currentAnimationByName = __animation;
        SetFrame(__frame);
    }

    public void SetFrame(int __animationIndex, int __frame, bool __wrap)
    {
        currentAnimationId = __animationIndex;
        SetFrame(__frame, __wrap);
    }

    public void SetFrame(int __animationIndex, int __frame)
    {
        currentAnimationId = __animationIndex;
        SetFrame(__frame);
    }

    /// <summary>
    /// The first animation with that name is used, and an unknown name does nothing. Reset runs
    /// even when it is already current, so playing again rewinds it. The component is enabled
    /// again, which undoes the disabling done by Awake or by Once at its end.
    /// </summary>
    public void Play(string __animation)
    {
        for (int i = 0; i < animations.Count; ++i)
        {
            Animation animation = animations[i];
            if (animation.name == __animation)
            {
                currentAnimationId = i;
                animation.Reset();
                UpdateMesh();
                if (animation.frames.Count > 0)
                {
                    enabled = true;
                }
                break;
            }
        }
    }

    public void SetSaturation(float saturation)
    {
        MeshRenderer meshRender = GetComponent<MeshRenderer>();
        if (meshRender != null)
        {
            SpriteCamera spriteCamera = SpriteCamera.Instance;
            // Swaps in the sprite set's saturation material, the low-resolution variant when the
            // camera is in that mode, before setting _Saturation on it.
            meshRender.material = spriteSet.GetMaterial(SpriteSet.MaterialType.Saturation, (spriteCamera != null ? spriteCamera.isLowResolution : false));
            meshRender.material.SetFloat("_Saturation", saturation);
        }

        _saturation = saturation;

    }

    public void SetCustomShaderFloat(string propertyName, float value)
    {
        MeshRenderer meshRender = GetComponent<MeshRenderer>();
        if (meshRender != null)
        {
            // Writes to whatever material the renderer holds right now; a later SetSaturation puts
            // a different material in its place.
            meshRender.material.SetFloat(propertyName, value);
        }
    }

    public override void OnGameViewPresetChanged(Vector2 size)
    {
        base.OnGameViewPresetChanged(size);

        // The component, the mesh and the filter are marked DontSave only while Setup rebuilds
        // them, then reset to None.
        hideFlags = HideFlags.DontSave;
        if (_mesh != null)
        {
            _mesh.hideFlags = HideFlags.DontSave;
        }
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        meshFilter.hideFlags = HideFlags.DontSave;
        Setup();
        meshFilter.hideFlags = HideFlags.None;
        if (_mesh != null)
        {
            _mesh.hideFlags = HideFlags.None;
        }
        hideFlags = HideFlags.None;
    }

    public override void OnSpriteSetChanged()
    {
        // The sprite set supplies every frame's size and texture coordinates, so all geometry is
        // worked out again, keeping the mesh.
        Setup(false);
    }

    #region IPivot

    /// <summary>
    /// These pivot members read and write the transform directly.
    /// </summary>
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

    #endregion

    #region ISprite

    /// <summary>
    /// Explicit ISprite access to the inherited spriteSet.
    /// </summary>
    SpriteSet ISprite.spriteSet
    {
        get
        {
            return spriteSet;
        }
        set
        {
            spriteSet = value;
        }
    }

    #endregion
}

/// <summary>
/// Assigns a sprite set's material to the MeshRenderer: an explicitly set defaultMaterial wins,
/// otherwise the set's translucent material at the resolution reported by the SpriteCamera
/// singleton. The renderer is refreshed on Awake, when the game view preset changes, and when a
/// different sprite set is assigned, after the OnSpriteSetChanged hook that subclasses override.
/// </summary>
[UnityEngine.RequireComponent(typeof(UnityEngine.MeshRenderer))]
[ExcludeFromHandlerList]
public class SpriteSetMaterial : DebugMonoBehaviour, IGameViewChanged
{
    [UnityEngine.SerializeField]
    private SpriteSet _spriteSet;

    private UnityEngine.Material _defaultMaterial = null;

    public SpriteSet spriteSet
    {
        get
        {
            return _spriteSet;
        }
        set
        {
            // Null and the same set are ignored.
            if (value != null && value != _spriteSet)
            {
                _spriteSet = value;
                OnSpriteSetChanged();
                UpdateRenderer();
            }
        }
    }

    public UnityEngine.Material defaultMaterial
    {
        get
        {
            // The fallback is fetched on each read and not cached, so it follows the camera's
            // current resolution.
            if (_defaultMaterial == null)
            {
                var spriteCamera = SingletonMonoBehaviour<SpriteCamera>.Instance;
                return spriteSet.GetMaterial(SpriteSet.MaterialType.Translucent, spriteCamera != null ? spriteCamera.isLowResolution : false);
            }
            return _defaultMaterial;
        }
        set
        {
            if (_defaultMaterial != value)
            {
                _defaultMaterial = value;
                renderer.sharedMaterial = value;
            }
        }
    }

    public void UpdateRenderer()
    {
        if (spriteSet != null)
        {
            // The renderer is flagged DontSave only while its material is being assigned.
            renderer.hideFlags = UnityEngine.HideFlags.DontSave;
            renderer.sharedMaterial = this.defaultMaterial;
            renderer.hideFlags = UnityEngine.HideFlags.None;
        }
    }

    public virtual void OnGameViewPresetChanged(UnityEngine.Vector2 size)
    {
        UpdateRenderer();
    }

    public virtual void Awake()
    {
        UpdateRenderer();
    }

    public virtual void OnSpriteSetChanged()
    {
    }
}

/*
 * Describes a sprite sheet (the sprite entries with their source rects, sizes and padding, the
 * sheet paths and the shaders) and lazily builds one material per material type and resolution.
 * GetMaterial picks one of six cached slots. SetupMaterial creates the material and loads its
 * texture through LoadSheet, which prefers an override sheet, then an asset bundle given to
 * SetBundle, then ResourceLoader. Free destroys the cached materials and unloads their textures,
 * so the next GetMaterial builds them again.
 */
using System;
using System.Collections.Generic;

public class SpriteSet : UnityEngine.ScriptableObject
{
    [Serializable]
    public class Sprite
    {
        public UnityEngine.Rect source;

        public string id = string.Empty;

        /// <summary>
        /// Key matched by FindByGUID; SpriteNumber stores these values in its guids array.
        /// </summary>
        public string textureGUID;

        public float scale = 1;

        public UnityEngine.Vector2 sourcePixelSize;

        public UnityEngine.Vector2 pixelSize;

        public UnityEngine.Vector2 padding;

        public MeshData opaqueMeshData;

        public MeshData translucentMeshData;

        public UnityEngine.Mesh opaqueMesh;

        public UnityEngine.Mesh translucentMesh;
    }

    public enum MaterialType
    {
        Translucent,
        Opaque,
        Saturation
    }

    public int shapeHint = 0;

    public bool forceEvenAlignment = false;
    public bool readable = false;
    public bool mipMap = false;

    public UnityEngine.Texture2D spriteSheet;
    public UnityEngine.Shader translucentShader;
    public UnityEngine.Shader opaqueShader;
    public UnityEngine.Shader saturationShader;

    [UnityEngine.SerializeField]
    private UnityEngine.Texture2D _overrideSheet;

    /// <summary>
    /// Created lazily by SetupMaterial, one per material type and resolution; not serialized.
    /// </summary>
    private UnityEngine.Material _translucentMaterial;
    private UnityEngine.Material _translucentMaterialLowRes;
    private UnityEngine.Material _opaqueMaterial;
    private UnityEngine.Material _opaqueMaterialLowRes;
    private UnityEngine.Material _saturationMaterial;
    private UnityEngine.Material _saturationMaterialLowRes;

    public int padding = 4;
    public int maxSize = 1024;
    public bool shrinkWrapInput = true;
    public int shrinkWrapInterval = 1;
    public float scale = 1;

    public int importerFormat = -3;

    public bool hasLowRes = true;
    public int sheetWidth = 1024;
    public int sheetHeight = 1024;

    public UnityEngine.Vector2 sheetSize
    {
        get
        {
            return new UnityEngine.Vector2(sheetWidth, sheetHeight);
        }
    }

    public List<Sprite> sprites = new List<Sprite>();

    public string path = "Assets/Resources/";

    public string lowResSheetPath = string.Empty;
    public string sheetPath = string.Empty;

    /// <summary>
    /// When set, sheets are loaded from this bundle by file name instead of through ResourceLoader.
    /// </summary>
    private UnityEngine.AssetBundle bundle;

    public void SetBundle(UnityEngine.AssetBundle b)
    {
        bundle = b;
    }

    public UnityEngine.Texture2D LoadSheet(bool lowres)
    {
        // An override sheet wins for both resolutions.
        if (_overrideSheet != null)
        {
            return _overrideSheet;
        }
        else
        {
            // A low-resolution request falls back to sheetPath when hasLowRes is false.
            return LoadTexture((lowres && hasLowRes) ? lowResSheetPath : sheetPath);
        }
    }

    private UnityEngine.Texture2D LoadTexture(string sheetPath)
    {
        if ((bool)bundle)
        {
            // Only the file name is used inside the bundle, so the folders in the path are
            // dropped.
            string file = System.IO.Path.GetFileName(sheetPath);
            return bundle.Load(file) as UnityEngine.Texture2D;
        }
        else
        {
            return ResourceLoader.LoadTexture(path + sheetPath);
        }
    }

    public UnityEngine.Material GetMaterial(MaterialType __type, bool __lowres)
    {
        switch (__type)
        {
            case MaterialType.Translucent:
                // The separate low-res slot is used only when the set has one; otherwise the
                // full-res slot serves both requests.
                return (__lowres && hasLowRes) ? SetupMaterial(ref _translucentMaterialLowRes, translucentShader, __lowres) : SetupMaterial(ref _translucentMaterial, translucentShader, __lowres);
            case MaterialType.Opaque:
                return (__lowres && hasLowRes) ? SetupMaterial(ref _opaqueMaterialLowRes, opaqueShader, __lowres) : SetupMaterial(ref _opaqueMaterial, opaqueShader, __lowres);
            case MaterialType.Saturation:
                return (__lowres && hasLowRes) ? SetupMaterial(ref _saturationMaterialLowRes, saturationShader, __lowres) : SetupMaterial(ref _saturationMaterial, saturationShader, __lowres);
        }
        // Reached only for a value outside the three enum members, such as a cast int.
        UnityEngine.Debug.LogError("Unhandled MaterialType: " + __type);
        return null;
    }

    /// <summary>
    /// The ref parameter lets it fill the caller's cache slot in place.
    /// </summary>
    private UnityEngine.Material SetupMaterial(ref UnityEngine.Material __mat, UnityEngine.Shader __shader, bool __lowres)
    {
        if (__mat == null)
        {
            __mat = new UnityEngine.Material(__shader);
        }
        // The texture is loaded only while mainTexture is empty, so a failed load is retried on
        // the next call.
        if (__mat.mainTexture == null)
        {
            if (UnityEngine.Application.isEditor && !UnityEngine.Application.isPlaying)
            {
                // In edit mode the material is hidden and not saved with the scene.
                __mat.hideFlags = UnityEngine.HideFlags.HideInHierarchy | UnityEngine.HideFlags.DontSave | UnityEngine.HideFlags.NotEditable;
            }

            var spriteSheet = LoadSheet(__lowres);

            if (spriteSheet != null)
            {
                __mat.mainTexture = spriteSheet;
                __mat.name = __lowres ? ("LOWRES_" + __mat.shader.name) : ("FULLRES_" + __mat.shader.name);
            }
            else
            {
                UnityEngine.Debug.LogWarning("Could not load texture for material at " + ResourceLoader.GetDownloadedResourcePath(path + sheetPath + ".png"), __mat);
            }
        }
        return __mat;
    }

    public Sprite FindByGUID(string __guid)
    {
        if (sprites != null)
        {
            // Returns the first entry with a matching textureGUID; null entries are skipped.
            return sprites.Find(delegate(Sprite spr)
            {
                return spr != null && spr.textureGUID == __guid;
            });
        }
        return null;
    }

    public Sprite FindByID(string __id)
    {
        for (int i = 0; i < sprites.Count; ++i)
        {
            if (sprites[i].id == __id)
            {
                return sprites[i];
            }
        }
        return null;
    }

    private void FreeMaterial(ref UnityEngine.Material mat)
    {
        if (mat != null)
        {
            // The texture is unloaded together with the material, and the slot is reset so
            // GetMaterial builds a new one.
            UnityEngine.Resources.UnloadAsset(mat.mainTexture);
            UnityEngine.Object.Destroy(mat);
            mat = null;
        }
    }

    public void Free()
    {
        FreeMaterial(ref _translucentMaterial);
        FreeMaterial(ref _translucentMaterialLowRes);
        FreeMaterial(ref _opaqueMaterial);
        FreeMaterial(ref _opaqueMaterialLowRes);
        FreeMaterial(ref _saturationMaterial);
        FreeMaterial(ref _saturationMaterialLowRes);
    }

    public bool ContainsMaterial(UnityEngine.Material mat)
    {
        return mat == _translucentMaterial ||
               mat == _translucentMaterialLowRes ||
               mat == _opaqueMaterial ||
               mat == _opaqueMaterialLowRes ||
               mat == _saturationMaterial ||
               mat == _saturationMaterialLowRes;
    }

    public bool ContainsTexture(UnityEngine.Texture tex)
    {
        // Null slots are checked before their mainTexture is read.
        return (_translucentMaterial != null && tex == _translucentMaterial.mainTexture) ||
               (_translucentMaterialLowRes != null && tex == _translucentMaterialLowRes.mainTexture) ||
               (_opaqueMaterial != null && tex == _opaqueMaterial.mainTexture) ||
               (_opaqueMaterialLowRes != null && tex == _opaqueMaterialLowRes.mainTexture) ||
               (_saturationMaterial != null && tex == _saturationMaterial.mainTexture) ||
               (_saturationMaterialLowRes != null && tex == _saturationMaterialLowRes.mainTexture);
    }
}

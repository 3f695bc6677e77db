/*
 * Loads assets from Unity's Resources folders and falls back to files under
 * Application.persistentDataPath, where textures are read as .png and asset bundles as .unity3d. A
 * path containing "/Resources/" is cut to the part after that marker before Resources.Load, while
 * the disk fallback uses the uncut path. Textures read from disk are kept in a static dictionary
 * keyed by their full file path until UnloadUnusedAssets clears it. The audio disk fallback
 * returns null, so an audio clip missing from Resources comes back as null.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using ValneZo;

public static class ResourceLoader {
    static readonly string[] resourceSplitter = { "/Resources/" };
    static Dictionary<string, Texture2D> _textures = new Dictionary<string, Texture2D>();

    public static string GetDownloadedResourcePath(string path) {
        var resourcePath = Application.persistentDataPath + "/" + path;
        return resourcePath;
    }

    public static T Load<T>(string path, bool isShowError = true) where T : class {
        var loadPath = path;
        if (loadPath.Contains(resourceSplitter[0])) {
            // For example, "Assets/Resources/ui/icon" becomes "ui/icon", the form Resources.Load
            // expects: relative to a Resources folder and without extension.
            loadPath = loadPath.Split(resourceSplitter, StringSplitOptions.RemoveEmptyEntries)[1];
        }
        var resource = Resources.Load(loadPath, typeof(T)) as T;
        // Pass isShowError as false to probe for an optional asset without a warning; null is
        // returned either way.
        if (resource == null && isShowError) {
            Debug.LogWarning("Could not load " + path);
        }
        return resource;
    }

    public static Texture2D LoadTexture(string path) {
        var loadPath = path;
        if (loadPath.Contains(resourceSplitter[0])) {
            loadPath = loadPath.Split(resourceSplitter, StringSplitOptions.RemoveEmptyEntries)[1];
        }
        var resource = Resources.Load(loadPath, typeof(Texture2D)) as Texture2D;
        if (resource == null) {
            resource = LoadTextureFromDisk(path);
        }
        return resource;
    }

    static Texture2D LoadTextureFromDisk(string path) {
        Texture2D texture = null;
        var downloadPath = ResourceLoader.GetDownloadedResourcePath(path + ".png");
        if (_textures.ContainsKey(downloadPath)) {
            texture = _textures[downloadPath];
        }
        if (texture == null) {
            if (File.Exists(downloadPath)) {
                byte[] data = File.ReadAllBytes(downloadPath);
                // The 32x32 size is only initial, because LoadImage resizes the texture to the
                // decoded image.
                texture = new Texture2D(32, 32, TextureFormat.ARGB32, false, false);
                texture.name = Path.GetFileName(downloadPath);
                texture.LoadImage(data);
                // Stored under the same key that is checked above, so later calls for this path
                // can reuse this Texture2D instead of reading the file again.
                _textures.TryToSetValueOrAdd(downloadPath, texture);
            }
        }
        return texture;
    }

    public static AudioClip LoadAudioClip(string path) {
        var loadPath = path;
        if (loadPath.Contains(resourceSplitter[0])) {
            loadPath = loadPath.Split(resourceSplitter, StringSplitOptions.RemoveEmptyEntries)[1];
        }
        Debug.Log("trying to load from " + loadPath);
        var resource = Resources.Load(loadPath, typeof(AudioClip)) as AudioClip;
        if (resource == null) {
            resource = LoadAudioClipFromDisk(path);
        }
        return resource;
    }

    static AudioClip LoadAudioClipFromDisk(string path) {
        return null;
    }

    public static AssetBundle LoadAssetBundle(string path) {
        var downloadPath = ResourceLoader.GetDownloadedResourcePath(path + ".unity3d");
        if (File.Exists(downloadPath)) {
            // Outside play mode an existing file is not loaded, and execution falls through to the
            // error log.
            if (Application.isPlaying) {
                byte[] data = File.ReadAllBytes(downloadPath);
                var bundle = AssetBundle.CreateFromMemoryImmediate(data);
                bundle.name = Path.GetFileName(downloadPath);
                return bundle;
            }
        }
        Debug.LogError("Could not find file at " + downloadPath);
        return null;
    }

    public static IEnumerator LoadAssetBundleAsync(MonoBehaviour behaviour, string path, AsyncAssetLoader loader, bool isDebug = false) {
        var downloadPath = ResourceLoader.GetDownloadedResourcePath(path + ".unity3d");
        if (File.Exists(downloadPath) && Application.isPlaying) {
            // The loader argument passed in is replaced by the one AssetDownloader returns; the
            // caller's own variable is not changed by this assignment.
            loader = AssetDownloader.LoadAssetBundle(
                behaviour,
                AssetLoader.AddLocalPath(downloadPath),
                new AsyncAssetLoader(),
                isDebug,
                string.Empty);

            // Yields one frame at a time until the loader reports done or error.
            while (!loader.isDone && !loader.isError) {
                yield return null;
            }
        } else {
            Debug.LogError("Could not find file at " + downloadPath);
        }
    }

    public static void UnloadUnusedAssets() {
        // Only the cache entries are dropped; the textures themselves are not destroyed here.
        _textures.Clear();
    }
}

/*
 * Downloads text, raw bytes, textures, audio clips and asset bundles through Unity's WWW, in two
 * styles. The enumerator overloads that take a list or dictionary poll a WWW once per frame and
 * check progress through the inherited IsProgressHalted. When the result is non-empty and
 * error-free, they add the built asset to the caller's collection. The overloads that take a
 * MonoBehaviour go through LoadDataAsync and DownloadFile, which either start a coroutine on that
 * behaviour or run the blocking LoadData. They then hand an AssetLoadCallback to a type-specific
 * private handler that fills the AsyncAssetLoader's bytes and asset, and every path that creates a
 * WWW ends with Finish on the loader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace ValneZo {

	public class AssetDownloader : AssetLoader {

		#region text

		/// <summary>
		/// Coroutine that appends the downloaded text to texts, so the caller must run it, for
		/// example with StartCoroutine. Nothing is added when the transfer is halted, IsNoError
		/// fails or the body is empty, so a growth in the list's count is the only sign of success.
		/// </summary>
		public static IEnumerator LoadText(string url, List<string> texts, AsyncAssetLoader loader = null, bool isDebug = false, string debugText = "") {
			if (IsText(url)) {
				if (isDebug) Debug.Log("Loading text from '" + url + "'");
				var www = new WWW(url);
				// The loader returned by UpdateResponse replaces the argument, and that returned
				// loader is the one every later check and Finish receive, which matters when
				// loader was left at its null default.
				loader = UpdateResponse(loader, url);
				var stopwatch = Stopwatch.StartNew();
				var isHalted = false;
				// The loop yields before checking progress, so a request that is already done on
				// entry is never checked for a halt inside the loop.
				while (!www.isDone) {
					yield return null;
					if (IsProgressHalted(url, loader, stopwatch, www.progress)) {
						isHalted = true;
						break;
					}
				}
				stopwatch.Stop();
				// A final IsProgressHalted call with full progress covers downloads that completed
				// before any check in the loop, and a true result here also skips adding the text.
				if (!isHalted && !IsProgressHalted(url, loader, stopwatch, 1)) {
					if (IsNoError(loader, www)) {
						if (www.bytes.Length > 0) {
							AddText(texts, www);
						}
					}
				}
				// Finish is reached on halted and failed downloads too, not only on ones that
				// produced text.
				Finish(loader, stopwatch, www, isDebug, debugText);
			} else {
				Debug.LogError("Could not load text:\nWrong file extension " + url);
			}
		}
		private static void AddText(List<string> texts, WWW www) {
			texts.Add(www.text);
		}

		/// <summary>
		/// Returns the loader at once; the string is placed in the loader's asset by the private
		/// handler only after the download completes. The bool options slot carries isDebug here.
		/// </summary>
		public static AsyncAssetLoader LoadText(MonoBehaviour behaviour, string url, AsyncAssetLoader loader, ThreadPriority priority = ThreadPriority.Normal, bool isDebug = false, string debugText = "") {
			return LoadDataAsync<bool>(behaviour, url, loader, LoadText, isDebug, priority, isDebug, debugText);
		}
		/// <summary>
		/// Same as the overload above, except that LoadDataAsync creates a fresh AsyncAssetLoader.
		/// </summary>
		public static AsyncAssetLoader LoadText(MonoBehaviour behaviour, string url, ThreadPriority priority = ThreadPriority.Normal, bool isDebug = false, string debugText = "") {
			return LoadDataAsync<bool>(behaviour, url, LoadText, isDebug, priority, isDebug, debugText);
		}

		/// <summary>
		/// Handler for the text overloads: it takes the content from the WWW when one is present,
		/// otherwise it decodes callback.bytes with the GetString extension, and it stores both the
		/// raw bytes and the string on the response loader.
		/// </summary>
		[SuppressMessage("ReSharper", "UnusedParameter.Local")]
		private static void LoadText(AssetLoadCallback<bool> callback) {
			if (callback.www != null) {
				callback.response.bytes = callback.www.bytes;
				callback.response.asset = callback.www.text;
			} else {
				callback.response.bytes = callback.bytes;
				callback.response.asset = callback.bytes.GetString();
			}
			if (callback.isDebug) Debug.Log("loaded text: " + callback.response.asset);
		}

		#endregion

		#region bytes

		/// <summary>
		/// Coroutine counterpart of the text loader for raw bytes. It accepts any URL that passes
		/// IsExtensionSupported and appends the WWW's byte array under the same halt, error and
		/// non-empty checks.
		/// </summary>
		public static IEnumerator LoadBytes(string url, List<byte[]> assets, AsyncAssetLoader loader = null, bool isDebug = false, string debugText = "") {
			if (IsExtensionSupported(url)) {
				var www = new WWW(url);
				loader = UpdateResponse(loader, url);
				var stopwatch = Stopwatch.StartNew();
				var isHalted = false;
				while (!www.isDone) {
					yield return null;
					if (IsProgressHalted(url, loader, stopwatch, www.progress)) {
						isHalted = true;
						break;
					}
				}
				stopwatch.Stop();
				if (!isHalted && !IsProgressHalted(url, loader, stopwatch, 1f)) {
					if (IsNoError(loader, www)) {
						if (www.bytes.Length > 0) {
							AddBytes(assets, www);
						}
					}
				}
				Finish(loader, stopwatch, www, isDebug, debugText);
			} else {
				// As with text, a rejected URL skips UpdateResponse and Finish entirely.
				Debug.LogError("Could not load bytes:\nWrong file extension " + url);
			}
		}
		private static void AddBytes(List<byte[]> bytes, WWW www) {
			var data = www.bytes;
			bytes.Add(data);
		}

		public static AsyncAssetLoader LoadBytes(MonoBehaviour behaviour, string url, AsyncAssetLoader loader, ThreadPriority priority = ThreadPriority.Normal, bool isDebug = false, string debugText = "") {
			return LoadDataAsync<bool>(behaviour, url, loader, LoadBytes, false, priority, isDebug, debugText);
		}

		public static AsyncAssetLoader LoadBytes(MonoBehaviour behaviour, string url, ThreadPriority priority = ThreadPriority.Normal, bool isDebug = false, string debugText = "") {
			return LoadDataAsync<bool>(behaviour, url, LoadBytes, false, priority, isDebug, debugText);
		}

		/// <summary>
		/// Handler for byte loads: the same array becomes both response.bytes and response.asset,
		/// so GetAsset&lt;byte[]&gt; yields the downloaded data. It reads callback.www, which
		/// LoadData and LoadDataAsync always set when they build the callback.
		/// </summary>
		[SuppressMessage("ReSharper", "UnusedParameter.Local")]
		private static void LoadBytes(AssetLoadCallback<bool> callback) {
			var data = callback.www.bytes;
			callback.response.bytes = data;
			callback.response.asset = data;
			if (callback.isDebug) Debug.Log("loaded bytes took : " + data.DebugLog(0, true));
		}

		#endregion

		#region texture2d

		/// <summary>
		/// Coroutine that decodes the downloaded image into a new Texture2D and stores it in assets
		/// keyed by url.
		/// </summary>
		public static IEnumerator LoadTexture2D(string url, Dictionary<string, Object> assets, AsyncAssetLoader loader = null, bool isDebug = false, string debugText = "") {
			if (IsTexture2D(url)) {
				var www = new WWW(url);
				loader = UpdateResponse(loader, url);
				var stopwatch = Stopwatch.StartNew();
				var isHalted = false;
				while (!www.isDone) {
					yield return null;
					if (IsProgressHalted(url, loader, stopwatch, www.progress)) {
						isHalted = true;
						break;
					}
				}
				stopwatch.Stop();
				if (!isHalted && !IsProgressHalted(url, loader, stopwatch, 1f)) {
					if (IsNoError(loader, www)) {
						if (www.bytes.Length > 0) {
							AddTexture(url, assets, www);
						}
					}
				}
				Finish(loader, stopwatch, www, isDebug, debugText);
			} else {
				Debug.LogError("Could not load texture:\nWrong file extension " + url);
			}
		}
		private static void AddTexture(string url, Dictionary<string, Object> assets, WWW www) {
			// The 32x32 size is only a starting size, because LoadImageIntoTexture resizes the
			// texture to the image's own dimensions.
			var texture2D = new Texture2D(32, 32, TextureFormat.ARGB32, false);
			www.LoadImageIntoTexture(texture2D);
			// Dictionary.Add throws if url is already a key, so a given URL can be loaded into the
			// same dictionary only once.
			assets.Add(url, texture2D);
		}

		/// <summary>
		/// Loads the urls one after another with loaders taken from collection, waiting for each
		/// before starting the next. Waiting also ends on isError or isWarning, and
		/// GetAsset&lt;T&gt;() is still added under response.URL in that case; a repeated URL makes
		/// Add throw.
		/// </summary>
		public static IEnumerator LoadAll<T>(MonoBehaviour behaviour, List<string> urls, Dictionary<string, T> assets, AsyncAssetLoaderCollection collection, ThreadPriority priority = ThreadPriority.Normal, bool isDebug = false) where T : class {
			var responses = collection.RequestLoaders(urls.Count);
			for (var i = 0; i < urls.Count; i++) {
				var response = responses[i];
				var url = urls[i];
				// Load<T> hands back the loader it was given, so response keeps pointing at the
				// collection's instance.
				response = Load<T>(behaviour, url, response, priority, isDebug, string.Empty);
				while (!response.isDone) {
					yield return null;
					if (response.isError || response.isWarning) break;
				}
				assets.Add(response.URL, response.GetAsset<T>());
			}
		}

		/// <summary>
		/// Dispatches on an exact match of T against AudioClip, Texture2D, string, byte[] and
		/// AssetBundle; a subclass or any other type throws ArgumentException. Texture and audio
		/// options are passed as null, so textures start from the 32x32 ARGB32 default.
		/// </summary>
		public static AsyncAssetLoader Load<T>(MonoBehaviour behaviour, string url, AsyncAssetLoader loader, ThreadPriority priority = ThreadPriority.Normal, bool isDebug = false, string debugText = "") where T : class {
			var type = typeof(T);
			if (type == typeof(AudioClip)) {
				return LoadAudioClip(behaviour, url, loader, null, priority, isDebug, debugText);
			}
			if (type == typeof(Texture2D)) {
				return LoadTexture2D(behaviour, url, loader, null, priority, isDebug, debugText);
			}
			if (type == typeof(string)) {
				return LoadText(behaviour, url, loader, priority, isDebug, debugText);
			}
			if (type == typeof(byte[])) {
				return LoadBytes(behaviour, url, loader, priority, isDebug, debugText);
			}
			if (type == typeof(AssetBundle)) {
				return LoadAssetBundle(behaviour, url, loader, priority, isDebug, debugText);
			}
			throw new ArgumentException("The generic type (" + type + ") is invalid!");
		}

		public static AsyncAssetLoader LoadTexture2D(MonoBehaviour behaviour, string url, AsyncAssetLoader loader, Texture2DOptions options = null, ThreadPriority priority = ThreadPriority.Normal, bool isDebug = false, string text = "") {
			return LoadDataAsync(behaviour, url, loader, LoadTexture2D, options, priority, isDebug, text);
		}
		public static AsyncAssetLoader LoadTexture2D(MonoBehaviour behaviour, string url, Texture2DOptions options = null, ThreadPriority priority = ThreadPriority.Normal, bool isDebug = false, string text = "") {
			return LoadDataAsync(behaviour, url, LoadTexture2D, options, priority, isDebug, text);
		}
		/// <summary>
		/// Handler for texture loads. With no options it creates a 32x32 ARGB32 texture without
		/// mipmaps; otherwise it uses the options' width, height, format, mipmap and linear flags.
		/// Loading the image then sets the final size, and Apply(isMipMap, true) uploads the
		/// texture and makes it no longer readable, so CPU-side pixel reads afterwards fail.
		/// </summary>
		[SuppressMessage("ReSharper", "UnusedParameter.Local")]
		private static void LoadTexture2D(AssetLoadCallback<Texture2DOptions> callback) {
			Texture2D texture;
			if (callback.options == null) {
				texture = new Texture2D(32, 32, TextureFormat.ARGB32, false, false);
			} else {
				var option = callback.options;
				texture = new Texture2D(option.width, option.height, option.format, option.isMipMap, option.isLinear);
			}
			Stopwatch itemDebugTime = null;
			if (callback.isDebug) {
				itemDebugTime = Stopwatch.StartNew();
			}
			// Mipmaps are regenerated in Apply only when the options request them; null options
			// mean no regeneration.
			var isMipMap = callback.options != null && callback.options.isMipMap;
			if (callback.www != null) {
				// A WWW error is only logged here; the image load still goes ahead.
				if (!string.IsNullOrEmpty(callback.www.error)) Debug.LogError(callback.www.error);
				callback.response.bytes = callback.www.bytes;
				if (callback.isDebug) {
					Debug.Log("Loading texture from " + callback.response.bytes.DebugLog(10, true));
				}
				callback.www.LoadImageIntoTexture(texture);
			} else {
				callback.response.bytes = callback.bytes;
				if (callback.isDebug) {
					Debug.Log("Loading texture from " + callback.bytes.DebugLog(10, true));
				}
				texture.LoadImage(callback.bytes);
			}
			texture.Apply(isMipMap, true);
			callback.response.asset = texture;
			// For example, a 512x256 image from a URL ending in logo.png is named "512x256 -
			// logo.png".
			texture.name = texture.width + "x" + texture.height + " - " + Path.GetFileName(callback.response.URL);
			if (callback.isDebug) {
				itemDebugTime.Stop();
				Debug.Log("Loaded texture:  " + texture.DebugLog() + " took " + itemDebugTime.ElapsedMilliseconds + "ms.");
			}
		}

		#endregion

		#region audio clip

		/// <summary>
		/// Coroutine that builds an AudioClip with the given 3D, streaming and AudioType settings
		/// and stores it in assets keyed by url.
		/// </summary>
		public static IEnumerator LoadAudioClip(string url, Dictionary<string, Object> assets, AsyncAssetLoader loader = null, bool isThreeD = false, bool isStream = false, AudioType type = AudioType.UNKNOWN, bool isDebug = false, string debugText = "") {
			if (IsAudioClip(url)) {
				if (isDebug) Debug.Log(debugText + " Loading audio clip from " + url);
				var www = new WWW(url);
				loader = UpdateResponse(loader, url);
				var stopwatch = Stopwatch.StartNew();
				var isHalted = false;
				while (!www.isDone) {
					yield return null;
					if (IsProgressHalted(url, loader, stopwatch, www.progress)) {
						isHalted = true;
						break;
					}
				}
				stopwatch.Stop();
				if (!isHalted && !IsProgressHalted(url, loader, stopwatch, 1f)) {
					if (IsNoError(loader, www)) {
						if (www.bytes.Length > 0) {
							AddAudioClip(url, assets, isThreeD, isStream, type, www);
						}
					}
				}
				Finish(loader, stopwatch, www, isDebug, debugText);
			} else {
				Debug.LogError("Could not load audio clip:\nWrong file extension " + url);
			}
		}
		private static void AddAudioClip(string url, Dictionary<string, Object> assets, bool threeD, bool stream, AudioType type, WWW www) {
			var clip = www.GetAudioClip(threeD, stream, type);
			assets.Add(url, clip);
		}

		public static AsyncAssetLoader LoadAudioClip(MonoBehaviour behaviour, string url, AsyncAssetLoader loader, AudioClipOptions options = null, ThreadPriority priority = ThreadPriority.Normal, bool isDebug = false, string debugText = "") {
			return LoadDataAsync(behaviour, url, loader, LoadAudioClip, options, priority, isDebug, debugText);
		}

		public static AsyncAssetLoader LoadAudioClip(MonoBehaviour behaviour, string url, AudioClipOptions options = null, ThreadPriority priority = ThreadPriority.Normal, bool isDebug = false, string text = "") {
			return LoadDataAsync(behaviour, url, LoadAudioClip, options, priority, isDebug, text);
		}

		/// <summary>
		/// Handler for audio: it takes the bytes and the clip from the WWW, using the GetAudioClip
		/// overload that takes AudioClipOptions, names the clip after the URL and stores both on
		/// the response.
		/// </summary>
		[SuppressMessage("ReSharper", "UnusedParameter.Local")]
		private static void LoadAudioClip(AssetLoadCallback<AudioClipOptions> callback) {
			byte[] data;
			AudioClip clip;
			if (callback.www != null) {
				data = callback.www.bytes;
				clip = callback.www.GetAudioClip(callback.options);
			} else {
				data = callback.bytes;
				clip = null;
			}
			clip.name = callback.URL;
			callback.response.bytes = data;
			callback.response.asset = clip;
			if (callback.isDebug) Debug.Log("loaded audioclip: " + callback.response.asset);
		}

		#endregion

		#region asset bundle

		/// <summary>
		/// Coroutine that stores the WWW's assetBundle in assets keyed by url, under the same
		/// checks as the other collection loaders.
		/// </summary>
		public static IEnumerator LoadAssetBundle(string url, int version, Dictionary<string, Object> assets, AsyncAssetLoader loader = null, bool isDebug = false, string debugText = "") {
			if (IsAssetBundle(url)) {
				var www = new WWW(url);
				loader = UpdateResponse(loader, url);
				var stopwatch = Stopwatch.StartNew();
				var isHalted = false;
				while (!www.isDone) {
					yield return null;
					if (IsProgressHalted(url, loader, stopwatch, www.progress)) {
						isHalted = true;
						break;
					}
				}
				stopwatch.Stop();
				if (!isHalted && !IsProgressHalted(url, loader, stopwatch, 1f)) {
					if (IsNoError(loader, www)) {
						if (www.bytes.Length > 0) {
							AddAssetBundle(url, assets, www);
						}
					}
				}
				Finish(loader, stopwatch, www, isDebug, debugText);
			} else {
				Debug.LogError("Could not load asset bundle:\nWrong file extension " + url);
			}
		}
		private static void AddAssetBundle(string url, Dictionary<string, Object> assets, WWW www) {
			assets.Add(url, www.assetBundle);
		}

		/// <summary>
		/// Logs the URL when debugging; the download itself always runs at ThreadPriority.Normal.
		/// </summary>
		public static AsyncAssetLoader LoadAssetBundle(MonoBehaviour behaviour, string url, AsyncAssetLoader loader, ThreadPriority priority = ThreadPriority.Normal, bool isDebug = false, string text = "") {
			if (isDebug) Debug.Log("downloading Asset Bundle from " + url);
			return LoadDataAsync<object>(behaviour, url, loader, LoadAssetBundle, null, ThreadPriority.Normal, isDebug, text);
		}

		public static AsyncAssetLoader LoadAssetBundle(MonoBehaviour behaviour, string url, AsyncAssetLoader loader, bool isDebug = false, string text = "") {
			return LoadDataAsync<object>(behaviour, url, loader, LoadAssetBundle, null, ThreadPriority.Normal, isDebug, text);
		}

		/// <summary>
		/// Handler for bundles: it keeps the raw bytes and the loaded AssetBundle on the response.
		/// </summary>
		[SuppressMessage("ReSharper", "UnusedParameter.Local")]
		private static void LoadAssetBundle(AssetLoadCallback<object> callback) {
			callback.response.bytes = callback.www.bytes;
			callback.response.asset = callback.www.assetBundle;
			if (callback.isDebug) Debug.Log("loaded audioclip: " + callback.response.asset);
		}
		#endregion

		#region data

		/// <summary>
		/// Entry point for overloads whose caller supplied no loader; a new one is created and
		/// returned.
		/// </summary>
		private static AsyncAssetLoader LoadDataAsync<T>(MonoBehaviour behaviour, string url, Action<AssetLoadCallback<T>> onFinished, T options, ThreadPriority priority = ThreadPriority.Normal, bool isDebug = false, string debugText = "") {
			var loader = new AsyncAssetLoader();
			return LoadDataAsync(behaviour, url, loader, onFinished, options, priority, isDebug, debugText);
		}

		private static AsyncAssetLoader LoadDataAsync<T>(MonoBehaviour behaviour, string url, AsyncAssetLoader loader, Action<AssetLoadCallback<T>> onFinished, T options, ThreadPriority priority = ThreadPriority.Normal, bool isDebug = false, string debugText = "") {
			return DownloadFile(behaviour, url, loader, onFinished, options, priority, isDebug, debugText);
		}

		/// <summary>
		/// With a behaviour, the download runs as a coroutine on it and the loader is returned
		/// while still in progress; the coroutine stops if that behaviour is destroyed or its
		/// GameObject is deactivated. Without a behaviour, LoadData blocks until it is done, so the
		/// returned loader has already been through Finish.
		/// </summary>
		private static AsyncAssetLoader DownloadFile<T>(MonoBehaviour behaviour, string url, AsyncAssetLoader loader, Action<AssetLoadCallback<T>> onFinished, T options, ThreadPriority priority = ThreadPriority.Normal, bool isDebug = false, string debugText = "") {
			if (behaviour != null) {
				behaviour.StartCoroutine(LoadDataAsync(url, loader, onFinished, options, priority, isDebug, debugText));
			} else {
				LoadData(url, loader, onFinished, options, priority, isDebug, debugText);
			}
			return loader;
		}

		public static void LoadData<T>(string url, AsyncAssetLoader loader, Action<AssetLoadCallback<T>> onFinished, T options, ThreadPriority priority = ThreadPriority.Normal, bool isDebug = false, string debugText = "") {
			if (isDebug) Debug.Log(debugText + " Downloading data from '" + url + "'");
			var stopwatch = Stopwatch.StartNew();
			// threadPriority is the priority WWW gives its background work, such as asset bundle
			// decompression.
			var www = new WWW(url) { threadPriority = priority };
			loader = UpdateResponse(loader, url);
			while (!www.isDone) {
				if (IsProgressHalted(url, loader, stopwatch, www.progress)) {
					break;
				}
			}
			stopwatch.Stop();
			// onFinished runs only for a download that was not halted, passed IsNoError and is
			// non-empty; Finish follows in every case.
			if (!loader.isTimedOut && !IsProgressHalted(url, loader, stopwatch, 1f)) {
				if (IsNoError(loader, www)) {
					if (www.bytes.Length > 0) {
						onFinished(new AssetLoadCallback<T>(url, www, loader, options, isDebug));
					}
				}
			}
			Finish(loader, stopwatch, www, isDebug, debugText);
		}


		/// <summary>
		/// Coroutine form of LoadData that yields one frame between progress checks. It is public,
		/// so callers can start it themselves with their own loader and handler.
		/// </summary>
		public static IEnumerator LoadDataAsync<T>(string url, AsyncAssetLoader loader, Action<AssetLoadCallback<T>> onFinished, T options, ThreadPriority priority = ThreadPriority.Normal, bool isDebug = false, string debugText = "") {
			if (isDebug) Debug.Log(debugText + " Downloading data from '" + url + "'");
			var stopwatch = Stopwatch.StartNew();
			var www = new WWW(url) { threadPriority = priority };
			loader = UpdateResponse(loader, url);
			while (!www.isDone) {
				yield return null;
				if (IsProgressHalted(url, loader, stopwatch, www.progress)) {
					break;
				}
			}
			stopwatch.Stop();
			if (!loader.isTimedOut && !IsProgressHalted(url, loader, stopwatch, 1f)) {
				if (IsNoError(loader, www)) {
					if (www.bytes.Length > 0) {
						onFinished(new AssetLoadCallback<T>(url, www, loader, options, isDebug));
					}
				}
			}
			Finish(loader, stopwatch, www, isDebug, debugText);
		}


		#endregion

	}

}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ValneZo {

	/// <summary>
	/// Shared steps of a download: extension checks, preparing the loader, watching progress for
	/// stalls and the time limit, reading the error and finishing the loader.
	/// </summary>
	public class AssetLoader {

		/// <summary>
		/// A download whose progress does not move for this many seconds is given up.
		/// </summary>
		private const double StallSeconds = 30.0;

		/// <summary>
		/// A download taking longer than this many seconds in total is given up.
		/// </summary>
		private const double TimeLimitSeconds = 180.0;

		private static readonly string[] _textExtensions = { ".txt", ".json", ".xml", ".csv", ".html", ".htm" };
		private static readonly string[] _texture2DExtensions = { ".png", ".jpg", ".jpeg" };
		private static readonly string[] _audioClipExtensions = { ".ogg", ".wav", ".mp3", ".aif", ".aiff", ".mod", ".it", ".s3m", ".xm" };
		private static readonly string[] _assetBundleExtensions = { ".unity3d", ".assetbundle" };

		/// <summary>
		/// Time in seconds, on the loader's stopwatch, of the last change of progress for each running
		/// download.
		/// </summary>
		private static readonly Dictionary<AsyncAssetLoader, double> _lastProgressTimes = new Dictionary<AsyncAssetLoader, double>();

		#region extensions

		public static bool IsText(string url) {
			return HasExtension(url, _textExtensions);
		}

		public static bool IsTexture2D(string url) {
			return HasExtension(url, _texture2DExtensions);
		}

		public static bool IsAudioClip(string url) {
			return HasExtension(url, _audioClipExtensions);
		}

		public static bool IsAssetBundle(string url) {
			return HasExtension(url, _assetBundleExtensions);
		}

		/// <summary>
		/// True for any extension one of the typed loaders accepts.
		/// </summary>
		public static bool IsExtensionSupported(string url) {
			return IsText(url) || IsTexture2D(url) || IsAudioClip(url) || IsAssetBundle(url);
		}

		/// <summary>
		/// Compares the extension of the url's path, ignoring case and any query or fragment.
		/// </summary>
		private static bool HasExtension(string url, string[] extensions) {
			var path = url;
			var end = path.IndexOfAny(new[] { '?', '#' });
			if (end >= 0) path = path.Substring(0, end);
			var slash = path.LastIndexOf('/');
			var dot = path.LastIndexOf('.');
			if (dot < 0 || dot < slash) return false;
			var extension = path.Substring(dot);
			for (var i = 0; i < extensions.Length; i++) {
				if (string.Equals(extension, extensions[i], StringComparison.OrdinalIgnoreCase)) return true;
			}
			return false;
		}

		#endregion

		#region paths

		/// <summary>
		/// Turns a local file path into a file:// url, e.g. "/data/a.unity3d" gives
		/// "file:///data/a.unity3d".
		/// </summary>
		public static string AddLocalPath(string path) {
			return "file://" + Path.GetFullPath(path);
		}

		#endregion

		#region download steps

		/// <summary>
		/// Prepares the loader for a new download of url, creating one when none is given.
		/// </summary>
		public static AsyncAssetLoader UpdateResponse(AsyncAssetLoader loader, string url) {
			if (loader == null) loader = new AsyncAssetLoader();
			loader.URL = url;
			loader.isStarted = true;
			loader.isTimedOut = false;
			loader.progress = 0f;
			loader.timeElapsed = 0f;
			_lastProgressTimes[loader] = 0.0;
			return loader;
		}

		/// <summary>
		/// Records the progress on the loader and returns true when the download should be given
		/// up: no progress for too long, or over the time limit. A halted loader is marked timed
		/// out and gets an error response.
		/// </summary>
		public static bool IsProgressHalted(string url, AsyncAssetLoader loader, Stopwatch stopwatch, float progress) {
			var elapsed = stopwatch.Elapsed.TotalSeconds;
			var lastProgressTime = _lastProgressTimes[loader];
			if (progress > loader.progress) {
				lastProgressTime = elapsed;
				_lastProgressTimes[loader] = lastProgressTime;
			}
			loader.progress = progress;
			loader.timeElapsed = (float)elapsed;

			string reason = null;
			if (elapsed > TimeLimitSeconds) {
				reason = "took longer than " + TimeLimitSeconds + " seconds";
			} else if (progress < 1f && elapsed - lastProgressTime > StallSeconds) {
				reason = "made no progress for " + StallSeconds + " seconds";
			}
			if (reason == null) return false;

			loader.isTimedOut = true;
			loader.isError = true;
			loader.response = "Error: download timed out, '" + url + "' " + reason + " (progress " + progress + ")";
			Debug.LogError(loader.response);
			return true;
		}

		/// <summary>
		/// True when the download has no error; otherwise the loader is marked as failed with the
		/// error as its response.
		/// </summary>
		public static bool IsNoError(AsyncAssetLoader loader, WWW www) {
			if (string.IsNullOrEmpty(www.error)) return true;
			loader.isError = true;
			loader.response = "Error: " + www.error;
			Debug.LogError("Could not load '" + loader.URL + "': " + www.error);
			return false;
		}

		/// <summary>
		/// Ends the download: records the time taken and finishes the loader, which makes it done.
		/// </summary>
		public static void Finish(AsyncAssetLoader loader, Stopwatch stopwatch, WWW www, bool isDebug, string debugText) {
			_lastProgressTimes.Remove(loader);
			loader.timeElapsed = (float)stopwatch.Elapsed.TotalSeconds;
			if (isDebug) {
				Debug.Log(debugText + " Finished '" + loader.URL + "' in " + stopwatch.ElapsedMilliseconds + "ms" + (string.IsNullOrEmpty(loader.response) ? string.Empty : ": " + loader.response));
			}
			loader.Finish();
		}

		#endregion

	}

}

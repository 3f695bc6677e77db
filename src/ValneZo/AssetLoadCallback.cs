/*
 * Carries one finished download to a handler: the URL, the source WWW or raw bytes, the
 * AsyncAssetLoader to fill, type-specific options and the debug flag.
 */
using UnityEngine;

namespace ValneZo {
	public class AssetLoadCallback<T> {

		public AssetLoadCallback(string url, WWW www, AsyncAssetLoader response, T options, bool isDebug) {
			URL = url;
			this.www = www;
			bytes = www.bytes;
			this.response = response;
			this.options = options;
			this.isDebug = isDebug;
		}

		public AssetLoadCallback(string url, byte[] bytes, AsyncAssetLoader response, T options, bool isDebug) {
			URL = url;
			www = null;
			this.bytes = bytes;
			this.response = response;
			this.options = options;
			this.isDebug = isDebug;
		}

		public string URL { get; set; }

		public WWW www { get; set; }

		public byte[] bytes { get; set; }

		public AsyncAssetLoader response { get; set; }

		public T options { get; set; }

		public bool isDebug { get; set; }

	}

}

/*
 * Holds the state of one asynchronous load: URL, response text, bytes, loaded asset, progress,
 * timing and done/error flags. Setting isDone to true invokes onDone right away, and Finish uses
 * this to complete a load in one call. Error and warning status partly come from the response
 * text, so changing response can change isError, isWarning and isSuccess. Reset does not clear
 * asset, bytes, isStarted or isTimedOut.
 */
using UnityEngine;

using System;


namespace ValneZo
{
	public class AsyncAssetLoader : IAsyncLoader
	{
		public Action<AsyncAssetLoader> onDone;

		public AsyncAssetLoader ()
		{
		}

		public object asset { get; set; }

		public T GetAsset<T> ()
			where T : class
		{
			// Returns null, rather than throwing, when asset is null or is not a T.
			return asset as T;
		}

		public string response {
			get { return _response; }
			set {
				_response = value;
			}
		}

		public string URL { get; set; }

		public float timeElapsed { get; set; }

		public float progress { get; set; }

		public bool isDone {
			// Stays false until isStarted is set, so setting isDone to true alone fires onDone
			// while this getter still reads false.
			get { return _isDone && isStarted; }
			set {
				_isDone = value;
				if (_isDone && onDone != null) {
					onDone (this);
				}
			}
		}

		bool _isDone = false;

		public void Finish ()
		{
			// isStarted is set before isDone so that onDone already sees isDone as true.
			isStarted = true;
			progress = 1.0f;
			isDone = true;
		}

		public bool isError {
			// A response containing "error" in any letter case, e.g. "Server Error", makes this
			// true even when _isError is false.
			get { return _isError || isResponseError; }
			set {
				_isError = value;
			}
		}

		public bool isTimedOut { get; set; }

		public bool isSuccess {
			get { return isDone && !isWarning && !isError; }
		}

		bool isResponseError {
			get { return !string.IsNullOrEmpty (response) && response.ToLower ().Contains ("error"); }
		}

		public bool isWarning {
			get { return !string.IsNullOrEmpty (response) && response.ToLower ().Contains ("warning"); }
		}

		bool _isError = false;
		string _response = null;

		public bool isStarted { get; set; }

		public byte[] bytes { get; set; }

		public void Reset ()
		{
			response = null;
			URL = null;
			timeElapsed = 0f;
			progress = 0f;
			isDone = false;
			isError = false;
		}

		public override string ToString ()
		{
			if (isError)
				return "Error reponse \"" + response + "\"\nfrom: '" + URL + "':\nisDone: " + isDone + " isStarted: " + isStarted + "\n";
			else if (isWarning)
				return "Warning reponse \"" + response + "\"\nfrom: '" + URL + "':\nisDone: " + isDone + " isStarted: " + isStarted + "\n";
			else
				return "Reponse \"" + response + "\"\nfrom: '" + URL + "':\nisDone: " + isDone + " isStarted: " + isStarted + "\n";
		}

		public void DebugLog ()
		{
			if (isError)
				Debug.LogError ("Error reponse \"" + response + "\"\nfrom: '" + URL + "':\nisDone: " + isDone + " isStarted: " + isStarted + "\n");
			else if (isWarning)
				Debug.LogWarning ("Warning reponse \"" + response + "\"\nfrom: '" + URL + "':\nisDone: " + isDone + " isStarted: " + isStarted + "\n");
			else
				Debug.Log ("Reponse \"" + response + "\"\nfrom: '" + URL + "':\nisDone: " + isDone + " isStarted: " + isStarted + "\n");
		}
	}
}

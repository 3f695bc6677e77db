using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System;

public class Backend : MonoBehaviour
{
	/// <summary>
	/// Simulates re- and registering of scores timeout behavior
	/// </summary>
	public bool DebugSimulateOffline = false;
	/// <summary>
	/// Simulates arbitrary request don't answer behavior
	/// </summary>
	public bool DebugSimulateTimeout = false;
	
	private static Backend _instance;
	
	private enum ServerUrl
	{
		Live,
		Staging,
		Localhost
	}
	[SerializeField]
	private ServerUrl serverUrl = ServerUrl.Staging;

	[SerializeField]	
	private string _baseURL =  string.Empty;
	[SerializeField]
	private string _stagingURL = string.Empty;
	[SerializeField]
	private string _backendPath = "backend";
	[SerializeField]
	private string _hs = "YOUR_HASH_SALT";
	
	private string _cachedBaseURL = string.Empty;
	public string baseURL
	{
		get
		{
			// Return early if we don't want to / are forbidden to cache our value
			if (!string.IsNullOrEmpty(_cachedBaseURL) && !DebugSimulateOffline && !DebugSimulateTimeout)
			{
				return _cachedBaseURL;
			}
			
			// Calculate URL
			string pathWithSlash = _backendPath;
			if (pathWithSlash.StartsWith("/"))
			{
				pathWithSlash = pathWithSlash.Substring(1);
			}
			// Example: host "H/" with path "/backend" gives "H/backend/".
			_cachedBaseURL = host + pathWithSlash;
			
			// Make sure the host ends with an slash
			if (!_cachedBaseURL.EndsWith("/"))
			{
				_cachedBaseURL += "/";
			}
			
			// Return early if the caching of our value was forbidden
			if (DebugSimulateOffline || DebugSimulateTimeout)
			{
				string uncachedValue = _cachedBaseURL;
				_cachedBaseURL = null;
				return uncachedValue;
			}
			
			return _cachedBaseURL;
		}
	}
	
	public string host
	{
		get
		{
			// Fallback to the manually edited in-project-URL
			string retVal = _baseURL;
			
			if (serverUrl == ServerUrl.Localhost)
			{
				retVal = "http://localhost/";
			}
			
			// Later checks override earlier ones: timeout simulation beats offline simulation,
			// which beats Staging or Localhost. Live keeps _baseURL.
			if (serverUrl == ServerUrl.Staging)
			{
				retVal = _stagingURL;
			}

			if (DebugSimulateOffline)
			{
				retVal = "OFFLINE_SIMULATION/";
			}
			
			if (DebugSimulateTimeout)
			{
				retVal = "http://203.0.113.12/";
			}
			
			// Make sure the host ends with an slash
			if (!retVal.EndsWith("/"))
			{
				retVal += "/";
			}
			
			return retVal;
		}
	}
	
	public string GetSalt()
	{
		return Instance._hs;
	}
	
	
	public static Backend Instance
	{ 
		get
		{
			if (_instance == null)
			{
				Backend newInstance = Resources.Load("Backend/Backend", typeof(Backend)) as Backend;
				Instantiate(newInstance);
			}
			// Instantiate runs Awake on the clone, which assigns _instance, so the value read here
			// is the new copy.
			return _instance;
		}
	}
	
	public static bool IsInstanced
	{
		get
		{
			return _instance != null;
		}
	}
	
	private void Awake()
	{
		// The first instance wins, and later copies destroy themselves.
		if (_instance != null)
		{
			Debug.LogError("Multiple Backend-instances! Destroying newest...");
			Destroy(gameObject);
			return;
		}
		
		LogRequests = false;
		_instance = this;
		// Keeps the one instance alive across scene loads.
		DontDestroyOnLoad(this.gameObject);
	}
	
	private void OnDestroy()
	{
		// Only the registered instance clears the static, so a destroyed duplicate leaves the live
		// one in place.
		if (_instance == this)
		{
			_instance = null;
		}
	}
	
	public static bool LogRequests { get; set; }
	
	/// <summary>
	/// Registers a new score value with the backend
	/// </summary>
	public Coroutine RegisterScoreAsync(ScoreManager.Score __score, ObjectContainer<BackendResult> __result)
	{
		return StartCoroutine(RegisterScore(__score, __result));
	}
	
	public IEnumerator RegisterScore(ScoreManager.Score __score, ObjectContainer<BackendResult> __result)
	{
		string url = baseURL + "score.php?action=register";
		url += __score.GetBackendParameters();
		url += "&hash=" + __score.GetHash();
		Debug.Log("---> URL: " + url);
		
		WWW request = StartRequest(url);
		yield return StartCoroutine(WaitForResultOrTimeout(request));
		FinalizeRequest(request, __result);
	}

	public IEnumerator ReportEventAsync(EventManager.Event __event, ObjectContainer<BackendResult> __result)
	{
		SourceInfo sourceInfo = new SourceInfo();

		string url = Backend.Instance.baseURL + "event.php?action=register";
		url += __event.GetBackendParameters();
		url += "&hash=" + __event.GetHash();
		
		Debug.Log("URL: " + url);
		
		WWW request = StartRequest(url);
		yield return StartCoroutine(WaitForResultOrTimeout(request));
		FinalizeRequest(request, __result);
	}
	
	/// <summary>
	/// Gets highscore list from the backend
	/// </summary>
	public Coroutine GetHighScoreAsync(bool __showOnlyFriends, ObjectContainer<BackendResult> __result)
	{
		return StartCoroutine(GetHighScore(__showOnlyFriends, __result));
	}
	
	public IEnumerator GetHighScore(bool __showOnlyFriends, ObjectContainer<BackendResult> __result)
	{
		string url = baseURL + "score.php?action=getAllGameScores";
		
		if (__showOnlyFriends)
		{
			string friends = FacebookConnect.GetFriendsUIDs();
			if(friends != string.Empty)
				friends = "," + friends; // add the comma separator if friendslist is not empty

			// The player's own ID always comes first. Example: "7" plus friends "8,9" gives
			// "7,8,9".
			url += "&friendIds=" +FB.UserId + friends;
		}

		Debug.Log("URL: " + url);
		
		WWW request = StartRequest(url);
		yield return StartCoroutine(WaitForResultOrTimeout(request));
		FinalizeRequest(request, __result);
	}
	
	/// <summary>
	/// Gets daily highscore list from the backend
	/// </summary>
	public Coroutine GetDailyHighScoreAsync(bool __showOnlyFriends, ObjectContainer<BackendResult> __result)
	{
		return StartCoroutine(GetDailyHighScore(__showOnlyFriends, __result));
	}
	
	public IEnumerator GetDailyHighScore(bool __showOnlyFriends, ObjectContainer<BackendResult> __result)
	{
		string url = baseURL + "score.php?action=getInGameDayScores";
		
		if (__showOnlyFriends)
		{
			string friends = FacebookConnect.GetFriendsUIDs();
			if(friends != string.Empty)
				friends = "," + friends; // add the comma separator if friendslist is not empty

			url += "&friendIds=" + FB.UserId + friends;
		}

		Debug.Log("URL: " + url);
		
		WWW request = StartRequest(url);
		yield return StartCoroutine(WaitForResultOrTimeout(request));
		FinalizeRequest(request, __result);
	}
	
	private WWW StartRequest(string __url, string __content = null)
	{
		if (LogRequests)
		{
			Debug.Log("WWW out: " + __url);
			if (__content != null)
			{
				Debug.Log("WWW content out: " + __content);
			}
		}
		
		// Without content the request is a GET; with content it is a POST carrying a single
		// "content" field.
		if (__content == null)
		{
			return new WWW(__url);
		}
		
		WWWForm form = new WWWForm();
		form.AddField("content", __content);
		return new WWW(__url, form);
	}
	
	/// <summary>
	/// Maximum time between progress updates before a request is
	/// treated as timed out.
	/// </summary>

	private float timeout 
	{
		get
		{
			// return 99f to leave a MASSIVE margin over the web plugin's 60s
			// + 30s DNS resolution timeout.
			return !Application.isWebPlayer ? 10.0f : 99f;
		}
	}

	/// <summary>
	/// Waits for the result or timeout of the web request.
	/// </summary>
	/// <returns>The for result or timeout.</returns>
	/// <param name="request">Request.</param>
	public IEnumerator WaitForResultOrTimeout(WWW request)
	{
		float lastProgress = request.progress;
		// Real time is used so a changed Time.timeScale does not stretch or shrink the window.
		float endTime =  Time.realtimeSinceStartup + timeout;

		// The timeout is an idle window, not a total limit: every progress gain pushes endTime
		// forward. With 10s, a request that advances every 5s never times out.
		while(!request.isDone && endTime > Time.realtimeSinceStartup)
		{
			yield return null;
			if(lastProgress < request.progress)
			{
				endTime = Time.realtimeSinceStartup + timeout;
				lastProgress = request.progress;
			}
		}
	}
	
	/// <summary>
	/// A request that stopped waiting is still not done; isDone tells a timeout apart from an
	/// answer. A null result discards the response.
	/// </summary>
	private void FinalizeRequest(WWW request, ObjectContainer<BackendResult> result)
	{

		if (LogRequests)
		{
			if (request.isDone)
			{
				Debug.Log("WWW in: " + request.text + " Error: " + request.error);
			}
			else
			{
				Debug.Log("WWW request hit our timeout.");
			}
		}
		
		if (result != null)
		{
			result.content = BackendResult.CreateFromRequest(request);
		}
	}
}

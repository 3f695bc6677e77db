/*
 * Queues score submissions in a singleton that outlives scene loads, sends them one at a time
 * through Backend.RegisterScoreAsync, and keeps unsent ones in PlayerPrefs between sessions. Each
 * Score carries the SourceInfo identity fields plus score, time, game and level ids and a date,
 * stored as a 12-part ':'-joined string. ReportScore adds a score and starts the sending
 * coroutine, and Start sends whatever Awake restored. OnDestroy writes the remaining list back,
 * and a flag keeps two sending runs from overlapping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScoreManager : SingletonMonoBehaviour<ScoreManager>
{
	public class Score : SourceInfo
	{
		public int gameid;
		public int levelid;
		
		public int score;
		public float time;
		public string date;

		/// <summary>
		/// An empty date becomes the current local time, URL-escaped so its colons do not add parts
		/// to the stored form.
		/// </summary>
		public Score(int __score, float __time, int __gameid, int __levelid, string __date)
		{
			score = __score;
			time = __time;
			gameid = __gameid;
			levelid = __levelid;

			if (string.IsNullOrEmpty(__date))
			{
				__date = WWW.EscapeURL(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
			}
			date = __date;
		}
		
		private Score()
		{
		}
		
		/// <summary>
		/// Expects 12 parts; unreadable numbers become 0 and a wrong count returns null.
		/// </summary>
		public static ScoreManager.Score FromString(string __source)
		{
			string[] parts = __source.Split(':');
			if (parts.Length != 12)
			{
				Debug.LogError("Invalid number of parts: " + parts.Length + " Source: " + __source);
				return null;
			}
			
			Score newScore = new Score();
			newScore.id_facebook = parts[0];
			newScore.id_twitter = parts[1];
			newScore.id_gamecenter = parts[2];
			newScore.id_ios = parts[3];
			newScore.id_android = parts[4];
			newScore.id_supplied = parts[5];
			
			newScore.devicetype = parts[6];
			
			int.TryParse(parts[7], out newScore.score);
			float.TryParse(parts[8], out newScore.time);
			int.TryParse(parts[9], out newScore.gameid);
			int.TryParse(parts[10], out newScore.levelid);
			newScore.date = parts[11];
			
			return newScore;
		}
		
		public override string ToString()
		{
			return
				id_facebook + ":" +
					id_twitter + ":" +
					id_gamecenter + ":" +
					id_ios + ":" +
					id_android + ":" +
					id_supplied + ":" +
					devicetype + ":" +
					
					score + ":" +
					time + ":" +
					gameid + ":" +
					levelid + ":" +
					date;	
			
		}
		
		public string GetBackendParameters()
		{
			return 
				"&id_facebook=" + WWW.EscapeURL(id_facebook) + 
					"&id_twitter=" + WWW.EscapeURL(id_twitter) + 
					"&id_gamecenter=" + WWW.EscapeURL(id_gamecenter) + 
					"&id_ios=" + WWW.EscapeURL(id_ios) + 
					"&id_android=" + WWW.EscapeURL(id_android) + 
					"&id_supplied=" + WWW.EscapeURL(id_supplied) + 
					"&devicetype=" + WWW.EscapeURL(devicetype) + 
					"&deviceinfo=" + WWW.EscapeURL(deviceinfo) + 
					"&score=" + score + 
					"&time=" + time + 
					"&gameid=" + gameid + 
					"&levelid=" + levelid +
					"&date=" + date;
		}
		
		/// <summary>
		/// Calculates the hash of the parameters so that modified parameters can be detected.
		/// </summary>
		/// <returns>
		/// The hash.
		/// </returns>
		public string GetHash()
		{
			// The date is not part of the hashed string, so changing it leaves the hash the same.
			string tempContent = Backend.Instance.GetSalt() + score + time + gameid + levelid + id_facebook + id_twitter + id_gamecenter + id_ios + id_android + id_supplied + devicetype + deviceinfo;
			
			string hash = Support.MD5Sum(tempContent);
			
			return hash;
		}
	}
	
	/// <summary>
	/// Scores waiting to be sent; index 0 is always the one submitted next.
	/// </summary>
	private List<Score> _pendingScores;
	
	private bool _pendingIsRunning;
	
	private void Awake()
	{
		base.Awake();
		DontDestroyOnLoad(gameObject);
		
		_pendingScores = GetPendingScores();
	}
	
	private void Start()
	{
		StartCoroutine(SendPendingScoresToServer());
	}
	
	#region Access Methods
	public static Coroutine ReportScore(int __score, float __time, int __gameid, int __levelid, string __date)
	{
		Score newScore = new Score(__score, __time, __gameid, __levelid, __date);
		
		
		Debug.Log("ADD SCORE ");
			
		return SingletonMonoBehaviour<ScoreManager>.Instance.StartCoroutine(SingletonMonoBehaviour<ScoreManager>.Instance.AddScore(newScore));
	}
	
	private IEnumerator AddScore(Score __score)
	{
		// Without a Facebook user id the score is dropped: it is neither queued nor saved.
		if (string.IsNullOrEmpty(FB.UserId))
		{
			yield break;
		}
		
		
		_pendingScores.Add (__score);
		
		yield return StartCoroutine(SendPendingScoresToServer());
	}

	private IEnumerator SendPendingScoresToServer()
	{
		if(_pendingIsRunning)
		{
			yield break;
		}
		
		_pendingIsRunning = true;
		
		// Waits one frame so scores added in the same frame join this run.
		yield return null;
		
		// Counts only the scores present now, so each is tried once per run even though failures
		// rotate to the back.
		int pendingScoreCounter = _pendingScores.Count;
		
		while (pendingScoreCounter > 0)
		{
			pendingScoreCounter--;

			Score currentScore = _pendingScores[0];
				
			ObjectContainer<BackendResult> container = new ObjectContainer<BackendResult>();

			yield return Backend.Instance.RegisterScoreAsync(currentScore, container);
			
			BackendResult result = container.content;
			
			if (result.success)
			{
				if (FacebookConnect.IsInstanced)
				{
					// A successful score is also passed to FacebookConnect when an instance
					// exists.
					FacebookConnect.UpdateScore(currentScore.score, null);
				}
				
				_pendingScores.RemoveAt(0);
				
			}
			else
			{
				Debug.LogError("ERROR - ReportScoreToServer - Failed to submit score to server: " + result.ToString());
				// Rejections with these two codes are dropped for good; any other failure keeps
				// the score and retries it after the rest.
				if(result.code == "NO_FACEBOOK_ID"|| result.code == "HASH")
				{
					//if the server doesnt accept the score we delete it here to not always stay stuck.
					_pendingScores.RemoveAt(0);
				}
				else
				{
					// keep the score pending, but move it behind the others so they are attempted too
					_pendingScores.RemoveAt(0);
					_pendingScores.Add(currentScore);
				}
			}
		}
		
		_pendingIsRunning = false;
	}
	#endregion

	private void OnDestroy()
	{
		// Save scores
		SavePendingScores();
	}
	
	#region Score Handling
	private List<Score> GetPendingScores()
	{
		string scores = PlayerPrefs.GetString("GameServicePendingScores",string.Empty);
			
		List<Score> extractedScored = new List<Score>();
		
		string[] splitedString = scores.Split(';');
		for(int i = 0; i < splitedString.Length; i++)
		{
			if(splitedString[i] != string.Empty)
			{
				Score newScore = Score.FromString(splitedString[i]);
				
				if(newScore != null)
				{
					extractedScored.Add(newScore);
				}
			}
		}
		
		return extractedScored;	
	}
	
	/// <summary>
	/// Empties the stored score list despite the name; the in-memory list is unchanged.
	/// </summary>
	private void ClearPendingEvents()
	{
		PlayerPrefs.SetString("GameServicePendingScores",string.Empty);
		
	}

	private void SavePendingScores()
	{
		string save = string.Empty;
		for(int i = 0; i < _pendingScores.Count; i++)
		{
			if(i > 0)
			{
				save += ";";
			}
			
			save += _pendingScores[i].ToString();
		}
		
		PlayerPrefs.SetString("GameServicePendingScores",save);
	}
	
	#endregion
}

/*
 * Static helpers for score and event reporting: nested record types share an identity and device
 * base, and convert to ':'-joined strings, URL query parameters and salted MD5 hashes. They are
 * kept in PlayerPrefs. Scores go either to a single pending slot that keeps the better score or to
 * a numbered FIFO cache, and events go to a ';'-joined pending list. ParseScores reads a list of
 * 'name:score' pairs from a server reply. Init asks the server once for an identifier, checks its
 * embedded hash and stores it, and SourceInfo constructors copy it into id_supplied.
 */
using UnityEngine;
using System;
using Object = System.Object;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public static class GameService
{
	public delegate void ReportHandler(bool __success, string __passThrough);

	/// <summary>
	/// Because it is nested here, Score and Event in this class derive from this type, not from the
	/// top-level SourceInfo. id_facebook is read from FB.UserId whether or not a user is logged in.
	/// </summary>
	public class SourceInfo
	{
		public string id_facebook;
		public string id_twitter;
		public string id_gamecenter;
		public string id_ios;
		public string id_android;
		public string id_supplied;

		public string devicetype;	// "Windows, OSX, IPhone, IPad, Android..."
		public string deviceinfo;	

		public SourceInfo()
		{
			id_facebook = FB.UserId;
			id_twitter = string.Empty;
			id_gamecenter = string.Empty;
			id_ios = string.Empty;
			id_android = SystemInfo.deviceUniqueIdentifier;

			id_supplied = GameService.uniqueServerIdentifier;
			devicetype = Application.platform.ToString();
			deviceinfo = iPhoneSettings.model;
		}
	}

	#region Score Classes
	public class Score : SourceInfo
	{
		public int gameid;
		public int levelid;

		public int score;
		public float time;
		public string date;
		public int duplicate;


		/// <summary>
		/// __duplicate is stored as 1 or 0 so it can be compared and written as a number. The
		/// default date is URL-escaped so its colons add no parts to the ':'-joined form.
		/// </summary>
		public Score(int __score, float __time, int __gameid, int __levelid, string __date, bool __duplicate)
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
			duplicate = __duplicate ? 1 : 0;
		}

		private Score()
		{
		}

		/// <summary>
		/// Expects 13 parts in ToString order; a wrong count logs an error and returns null.
		/// TryParse leaves 0 in any numeric field it cannot read, so a damaged number becomes zero
		/// instead of an error.
		/// </summary>
		public static GameService.Score FromString(string __source)
		{
			string[] parts = __source.Split(':');
			if (parts.Length != 13)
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
			int.TryParse(parts[12], out newScore.duplicate);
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
						date + ":" +
						duplicate;	
			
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
				"&date=" + date +
			"&duplicate=" + duplicate;
		}
		
		/// <summary>
		/// Calculates the hash of the parameters so that modified parameters can be detected.
		/// </summary>
		/// <returns>
		/// The hash.
		/// </returns>
		public string GetHash()
		{
			// Covers date and the duplicate flag as well as score, time, ids and device fields,
			// with the salt first.
			string tempContent = Backend.Instance.GetSalt() + score + time + gameid + levelid + date + id_facebook + id_twitter + id_gamecenter + id_ios + id_android + id_supplied + devicetype + deviceinfo + duplicate;
			
			string hash = Support.MD5Sum(tempContent);
			
			return hash;
		}

	}
	#endregion
	
	#region Score Handling
	/// <summary>
	/// Returns null when nothing is stored or when the stored text fails to parse.
	/// </summary>
	private static Score GetPendingScores()
	{
		string scoreInfo = PlayerPrefs.GetString("GameServicePending",string.Empty);

		if (!string.IsNullOrEmpty(scoreInfo))
		{
			return Score.FromString(scoreInfo);
		}
		
		return null;
	}
	
	private static void ClearPendingScores()
	{
		PlayerPrefs.SetString("GameServicePending",string.Empty);

	}
	
	/// <summary>
	/// Keeps at most one pending score. A higher duplicate value always wins; with equal values the
	/// higher score wins, and a tie goes to the new one. For example, stored (duplicate 0, score
	/// 100) against new (1, 50) takes the new one, while stored (0, 100) against new (0, 80) keeps
	/// the stored one.
	/// </summary>
	private static void UpdatePendingScore(Score __new)
	{
		string scoreInfo = PlayerPrefs.GetString("GameServicePending", string.Empty);
		
		if (!string.IsNullOrEmpty(scoreInfo))
		{
			Score current = Score.FromString(scoreInfo);
			
			if (current != null)
			{
				// An unreadable stored score skips these checks, so the new one replaces it.
				if (current.duplicate > __new.duplicate)
				{
					Debug.Log("UpdatePending: Keeping current (reason:duplicate): " + current.score);
					return;
				}
				
				if (current.duplicate < __new.duplicate)
				{
					Debug.Log("UpdatePending: New has better duplicate status");
				}
				else if (current.score > __new.score)
				{
					Debug.Log("UpdatePending: Keeping current (reason:score): " + current.score);
					return;
				}
			}
		}
		
		Debug.Log("UpdatePending: Using new: " + __new.score);
		PlayerPrefs.SetString("GameServicePending",__new.ToString());
	}
	#endregion
	
	#region Score Cache Handling
	
	/// <summary>
	/// Add a score to the end of the cache
	/// </summary>
	/// <param name="__report">
	/// A <see cref="Score"/>
	/// </param>
	private static void EnqueueCache(Score __report)
	{
		// Entries live under GameServiceCacheEntry0 upward, with their count under
		// GameServiceCacheSize. The new entry takes the slot equal to the old count, so at size 2
		// it writes entry 2 and the size becomes 3.
		int currentSize = PlayerPrefs.GetInt("GameServiceCacheSize",0);
		PlayerPrefs.SetString("GameServiceCacheEntry" + currentSize, __report.ToString());
		currentSize++;
		PlayerPrefs.SetInt("GameServiceCacheSize",currentSize);
		
		Debug.Log("Cache size: " + currentSize);
	}
	
	/// <summary>
	/// Fetch the first score from the cache
	/// </summary>
	/// <returns>
	/// A <see cref="Score"/>
	/// </returns>
	private static Score DequeueCache()
	{
		// The head of the queue is always entry 0; an empty cache returns null.
		int currentSize = PlayerPrefs.GetInt("GameServiceCacheSize", 0);
		if (currentSize <= 0)
		{
			Debug.Log("Cache empty!");
			return null;
		}

		// Read before the shift, because the loop overwrites entry 0.
		string entry = PlayerPrefs.GetString("GameServiceCacheEntry0", string.Empty);
		
		// Shift all the scores down by one position
		for (int i = 0; i < currentSize - 1; ++i)
		{
			string shifted = PlayerPrefs.GetString("GameServiceCacheEntry" + (i+1), string.Empty);
			// One PlayerPrefs read and write per remaining entry. With size 3, entries 1 and 2
			// move to 0 and 1, and entry 2 keeps its old text but now lies past the size, so the
			// next enqueue overwrites it.
			PlayerPrefs.SetString("GameServiceCacheEntry" + i, shifted);
			Debug.Log("Copying from " + (i+1) + " to " + i + ": " + shifted);
		}
		// Decrement the cache size;
		currentSize --;
		PlayerPrefs.SetInt("GameServiceCacheSize", currentSize);
		
		// Can still return null if the text fails to parse, though the entry has already left the
		// cache.
		return Score.FromString(entry);
	}
	#endregion

	#region Server Response Parsing
	/// <summary>
	/// Splits on ',' dropping empty pieces, then splits each piece on ':'. Names are trimmed, a
	/// piece without exactly one ':' is logged and skipped, and a non-integer value is skipped
	/// silently. A repeated name keeps its last value. For example, "ann:5,bob:x,cy" gives only ann
	/// = 5.
	/// </summary>
	public static Dictionary<string, int> ParseScores (string __source)
	{
		Dictionary<string, int> scores = new Dictionary<string, int>();

		char[] splitChar = {','};
		
		string[] scorePairs = __source.Split(splitChar,StringSplitOptions.RemoveEmptyEntries);

		for (int i = 0; i < scorePairs.Length; ++i)
		{
			string[] parts = scorePairs[i].Split(':');
			if (parts.Length != 2)
			{
				Debug.LogWarning("Malformed score entry [" + i + "]: " + scorePairs[i]);
				continue;
			}
			
			string name = parts[0].Trim();
			
			int score = 0;
			if (int.TryParse (parts[1], out score))
			{
				scores[name] = score;
			}
		}
		
		return scores;
	}
	#endregion

	#region Server Communication
	/// <summary>
	/// Runs only when no identifier is stored yet. A static class cannot run coroutines, so a
	/// throwaway Dummy object hosts the request.
	/// </summary>
	public static void Init()
	{
		if (string.IsNullOrEmpty(uniqueServerIdentifier))
		{
			Dummy dummy = Support.CreateObject<Dummy>();
			dummy.StartCoroutine(RequestServerIdentifier(dummy.gameObject));
		}
	}
	
	private static IEnumerator RequestServerIdentifier(GameObject __temp)
	{
		Debug.Log("------------------> RequestServerIdentifier");
		// Keeps the host object alive across scene loads until the request ends.
		UnityEngine.Object.DontDestroyOnLoad(__temp.gameObject);
		
		string url = Backend.Instance.baseURL + "generate_id.php";
		Debug.Log(url);
		WWW request = new WWW (url);
		yield return request;
		
		if (string.IsNullOrEmpty(request.error))
		{
			string serverGeneratedID = request.text;
			Debug.Log ("ID received from server, verifying...");
			// A valid reply has exactly three '_'-separated parts: prefix, body and check value.
			string[] parts = request.text.Split('_');
			if (parts.Length != 3)
			{
				Debug.LogError ("Bad id response: Invalid format\n" + request.text);
			}
			else
			{
				string prefix = parts[0];
				string body = parts[1];
				string check = parts[2];

				if (prefix != "rp")
				{
					Debug.Log ("Bad id response: Bad prefix");
				}
				else
				{
					// The check must equal the five characters from index 5 of the MD5 of salt,
					// prefix, '_' and body; only then is the whole reply text stored as the
					// identifier.
					string _hash = Support.MD5Sum (Backend.Instance.GetSalt() + prefix + "_" + body);
					string validation = _hash.Substring(5,5);
					
					Debug.Log ("__validation: " + validation);
					Debug.Log ("__check: " + check);
					
					if (validation != check)
					{
						Debug.LogError ("Bad id response: Check failed");
					}
					else
					{
						Debug.Log ("ID from server is valid");
						uniqueServerIdentifier = serverGeneratedID;
					}
				}
			}
			
		}
		else
		{
			Debug.LogError ("Error getting id from server: " + request.error);
		}
		// Reached on every path, so the host object is removed whether the request succeeded,
		// failed or was rejected.
		UnityEngine.Object.Destroy(__temp);
	}

	/// <summary>
	/// Read from PlayerPrefs on each access; the setter saves at once, so a received identifier
	/// persists even if no later save happens.
	/// </summary>
	public static string uniqueServerIdentifier
	{
		get
		{
			return PlayerPrefs.GetString ("gameservice_usid",string.Empty);
		}
		
		private set
		{
			PlayerPrefs.SetString ("gameservice_usid",value);
			PlayerPrefs.Save();
		}
	}
	#endregion
	
	#region Event classes
	/// <summary>
	/// Unlike EventManager's event, this one has no time or date, so its stored form has 11 parts.
	/// </summary>
	public class Event : SourceInfo
	{
		public string type;
		public string data1;
		public string data2;
		public string data3;

		public Event(string __type, string __data1, string __data2, string __data3)
		{
			type = __type;
			data1 = __data1;
			data2 = __data2;
			data3 = __data3;

		}

		private Event()
		{
		}
		
	//event seriazlize and deseriaze
		public static Event FromString(string __source)
		{
			// An empty string or a wrong part count logs an error and returns null.
			string[] parts = __source.Split(':');
			if (parts.Length != 11)
			{
				Debug.LogError("Invalid number of parts: " + parts.Length + " Source: " + __source);
				return null;
			}
			
			Event newEvent = new Event();
			newEvent.id_facebook = parts[0];
			newEvent.id_twitter = parts[1];
			newEvent.id_gamecenter = parts[2];
			newEvent.id_ios = parts[3];
			newEvent.id_android = parts[4];
			newEvent.id_supplied = parts[5];
			
			newEvent.devicetype = parts[6];
			
			newEvent.type = parts[7];
			newEvent.data1 = parts[8];
			newEvent.data2 = parts[9];
			newEvent.data3 = parts[10];
			
			
			return newEvent;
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
					
					type + ":" +
					data1 + ":" +
					data2 + ":" +
					data3;	
			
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

					"&type=" + WWW.EscapeURL(type) + 
					"&data1=" + WWW.EscapeURL(data1) + 
					"&data2=" + WWW.EscapeURL(data2) + 
					"&data3=" + WWW.EscapeURL(data3);
		}
		
		/// <summary>
		/// Calculates the hash of the parameters so that modified parameters can be detected.
		/// </summary>
		/// <returns>
		/// The hash.
		/// </returns>
		public string GetHash()
		{
			// The same salted MD5 scheme as Score, over type, the three data fields and all
			// identity and device fields.
			string tempContent = Backend.Instance.GetSalt() + type + data1 + data2 + data3 + id_facebook + id_twitter + id_gamecenter + id_ios + id_android + id_supplied + devicetype + deviceinfo;
			
			string hash = Support.MD5Sum(tempContent);
			
			return hash;
		}
	}
	
	#endregion
	
	#region Event Handling
	
	/// <summary>
	/// Empty pieces are not filtered first. With nothing stored, the split yields one empty piece,
	/// which FromString rejects with a logged error.
	/// </summary>
	private static List<Event> GetPendingEvents()
	{
		string pendings = PlayerPrefs.GetString("GameServicePendingEvents",string.Empty);
			
		List<Event> extractedEvents = new List<Event>();
		
		string[] splitedString = pendings.Split(';');
		for(int i = 0; i < splitedString.Length; i++)
		{	
			Event temp = Event.FromString(splitedString[i]);
			if (temp != null)
			{
				extractedEvents.Add(temp);
			}
		}
		
		return extractedEvents;	
	}
		
	private static void ClearPendingEvents()
	{
		PlayerPrefs.SetString("GameServicePendingEvents",string.Empty);
	}

	private static void UpdatePendingEvents(Event __new)
	{
		string eventsListText = PlayerPrefs.GetString("GameServicePendingEvents",string.Empty);
		
		
	}
	
	
	/// <summary>
	/// Adds the ';' separator only when the list already has text, so the first piece is never
	/// blank.
	/// </summary>
	private static void AddToPendingEvents(Event __event)
	{
		string eventsListText = PlayerPrefs.GetString("GameServicePendingEvents",string.Empty);

		if(eventsListText != string.Empty)
		{
			eventsListText += ";" + __event.ToString();
		}
		else
		{
			eventsListText = __event.ToString();
		}

		PlayerPrefs.SetString("GameServicePendingEvents",eventsListText);
	}

	#endregion
}

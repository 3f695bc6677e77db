/*
 * Queues analytics events, sends them one at a time to Backend, and keeps unsent ones in
 * PlayerPrefs between sessions. Each Event carries the SourceInfo identity fields plus a type,
 * three data strings, a time and a date. It converts to a ':'-joined string for storage, to URL
 * parameters for the request, and to a salted MD5 hash. The static access methods add to the
 * singleton's pending list and start the ReportEvent coroutine, with a flag that stops runs from
 * overlapping. Timed events sit in a second list until they are registered or cancelled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EventManager : SingletonMonoBehaviour<EventManager>
{
	public class Event : SourceInfo
	{
		public string type;
		public string data1;
		public string data2;
		public string data3;

		public float time;
		public string date;

		/// <summary>
		/// When no date is given, the current local time is used, URL-escaped so its spaces and
		/// colons become percent codes; that keeps the ':'-joined form at 13 parts. A date passed
		/// in is stored as given.
		/// </summary>
		public Event(string __type, string __data1, string __data2, string __data3, float __time, string __date = "")
		{
			type = __type;
			data1 = __data1;
			data2 = __data2;
			data3 = __data3;
	
			time = __time;

			if(string.IsNullOrEmpty(__date))
			{
				__date = WWW.EscapeURL(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
			}
			date = __date;
		}

		/// <summary>
		/// Called only from FromString. The implicit base constructor still fills the SourceInfo
		/// fields from the current device, and FromString then overwrites all of them except
		/// deviceinfo.
		/// </summary>
		private	Event()
		{

		}

		/// <summary>
		/// Reads the form that ToString writes: six ids, devicetype, type, three data fields, time
		/// and date, 13 in all. Any other count logs a warning and returns null, so a field
		/// containing ':' makes the record unreadable. float.Parse throws on a non-numeric time.
		/// </summary>
		public static Event FromString(string __source)
		{
			string[] parts = __source.Split(':');
			if (parts.Length != 13)
			{
				Debug.LogWarning("Invalid number of parts: " + parts.Length + " Source: " + __source);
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
			
			newEvent.time = float.Parse(parts[11]);

			newEvent.date = parts[12];

			return newEvent;
		}

		/// <summary>
		/// deviceinfo is not written, so a reloaded event reports the device it was loaded on.
		/// </summary>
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
						data3 + ":" +
			
						time + ":" +
						date;	
			
		}
		
		/// <summary>
		/// time and date are appended without escaping; date is sent as stored, and the constructor
		/// already escapes the default one.
		/// </summary>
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
					"&data3=" + WWW.EscapeURL(data3) +
					"&time=" + time +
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
			// The salt comes first and date is left out, so a changed date leaves the hash the
			// same; every other field, deviceinfo included, is covered.
			string tempContent = Backend.Instance.GetSalt() + type + data1 + data2 + data3 + time + id_facebook + id_twitter + id_gamecenter + id_ios + id_android + id_supplied + devicetype + deviceinfo;

			string hash = Support.MD5Sum(tempContent);

			return hash;
		}

		public void Deserialize(DictionaryReader reader)
		{
			id_facebook = reader.GetString("id_facebook");
			id_twitter = reader.GetString("id_twitter");
			id_gamecenter = reader.GetString("id_gamecenter");
			id_ios = reader.GetString("id_ios");
			id_android = reader.GetString("id_android");
			id_supplied = reader.GetString("id_supplied");
		
			devicetype = reader.GetString("devicetype");

			type = reader.GetString("type");
			data1 = reader.GetString("data1");
			data2 = reader.GetString("data2");
			data3 = reader.GetString("data3");
		
			// A missing time falls back to 0; deviceinfo is not read and keeps its current value.
			time = reader.GetFloat("time", 0.0f);
			date = reader.GetString("date");
		}

		public Dictionary<string, object> Serialize()
		{
			// Uses the same keys Deserialize reads; deviceinfo is not included.
			Dictionary<string, object> values = new Dictionary<string, object>();
			values["id_facebook"] = id_facebook;
			values["id_twitter"] = id_twitter;
			values["id_gamecenter"] = id_gamecenter;
			values["id_ios"] = id_ios;
			values["id_android"] = id_android;
			values["id_supplied"] = id_supplied;

			values["devicetype"] = devicetype;

			values["type"] = type.ToString();
			values["data1"] = data1;
			values["data2"] = data2;
			values["data3"] = data3;
			
			values["time"] = time;
			values["date"] = date;

			return values;
		}
	}
	
	/// <summary>
	/// Events waiting to be sent, in send order; index 0 is always the one ReportEvent submits
	/// next.
	/// </summary>
	private List<Event> _pendingEvents;
	
	/// <summary>
	/// Running timers; each is matched by type plus category (held in data1), and its time holds
	/// the Time.time when it started.
	/// </summary>
	private List<Event> _pendingtimedEvents;
	
	/// <summary>
	/// True while a ReportEvent run drains the queue, so a second run returns at once instead of
	/// sending the same head event again.
	/// </summary>
	private bool _pendingIsRunning;
	
	private void Awake()
	{
		base.Awake();
		DontDestroyOnLoad(gameObject);
		
		_pendingEvents = GetPendingEvents();
		_pendingtimedEvents = new List<Event>();

	}

	private void Start()
	{
		GameService.Init();

		// Starts the session timer that OnApplicationPause registers on pause and restarts on
		// resume.
		StartTimedEvent("GAME", "IN_GAME");
	}
	
	private void OnApplicationPause(bool __paused)
	{
		FacebookConnect.Instance.DebugOutput("OnApplicationPause - " +__paused);

		if(__paused == true)
		{
			// While the login dialog is open, pause and resume are ignored, so the session timer
			// keeps running through the dialog.
			if (FacebookConnect.Instance.loginDialogOpen == false)
			{
				RegisterTimedEventAsync("GAME", "IN_GAME");
			}
		}
		else
		{
			if (FacebookConnect.Instance.loginDialogOpen == false)
			{
				StartTimedEvent("GAME", "IN_GAME");
			}
		}
	}

	private void OnDestroy()
	{
		// Save events
		SavePendingEvents();
	}
	
	#region Access Methods
	/// <summary>
	/// Report the specified Event with the attached Parameters
	/// </summary>
	public static Coroutine ReportEventAsync(string __type, string __data1, string __data2, string __data3, float __time = 0, string __date = "")
	{
		Debug.Log("ReportEventAsync");
		
		// With no instance nothing is queued, and callers that yield on the null result don't
		// wait.
		if(SingletonMonoBehaviour<EventManager>.IsInstanced == false)
		{
			Debug.LogError("No Eventmanager instance");
			return null;
		}
		
		Event newEvent = new Event(__type, __data1, __data2, __data3, __time, __date);

		SingletonMonoBehaviour<EventManager>.Instance._pendingEvents.Add(newEvent);

			
		// If a run is already active, the new coroutine exits at once and the added event waits
		// for a later run.
		return SingletonMonoBehaviour<EventManager>.Instance.StartCoroutine(SingletonMonoBehaviour<EventManager>.Instance.ReportEvent());

	}
	
	/// <summary>
	/// starts or restarts a timed event.
	/// </summary>
	public static void StartTimedEvent(string __type, string __category, string __data1 = "", string __data2 = "")
	{
		if(SingletonMonoBehaviour<EventManager>.IsInstanced == false)
		{
			return;
		}
	
		//if the event is already running we cancel it and start a new one.
		CancelTimedEvent(__type, __category);
		
		// Arguments shift one slot: category goes into data1, data1 into data2, data2 into data3,
		// and time holds the start moment; GetTimedEvent matches on type and data1 for this
		// reason.
		Event newEvent = new Event(__type, __category, __data1, __data2, Time.time);

		SingletonMonoBehaviour<EventManager>.Instance._pendingtimedEvents.Add(newEvent);
	}
	
	/// <summary>
	/// Registers the timed event async and stops the timer. the event is only registered if the duration was more than 5 seconds. 
	/// </summary>
	/// <returns>
	/// A <see cref="Coroutine"/>
	/// </returns>
	public static Coroutine RegisterTimedEventAsync(string __type, string __category, bool __forceRegister = false, string __data1 = "", string __data2 = "", string __date = "")
	{
		if(SingletonMonoBehaviour<EventManager>.IsInstanced == false)
		{
			Debug.LogError("No Eventmanager instance");
			return null;
		}
		
		Event storedEvent = SingletonMonoBehaviour<EventManager>.Instance.GetTimedEvent(__type, __category);
		
		if(storedEvent != null)
		{
			// Values not given at register time fall back to those given at start, which are
			// stored in data2 and data3.
			if(  __data1 == string.Empty && storedEvent.data2 != string.Empty)
			{
				__data1 = storedEvent.data2;
			}

			if( __data2 == string.Empty && storedEvent.data3 != string.Empty)
			{
				__data2 = storedEvent.data3;
			}

			float durationSeconds = Time.time - storedEvent.time;

			// Truncates to hundredths: 7.456 s gives FloorToInt(745.6) = 745, then 7.45. At 5.004
			// s the result is 5.00, which fails the > 5 test, so only a forced call reports it.
			float roundedDuration =  Mathf.FloorToInt(durationSeconds * 100)/ 100.0f;

			if(__forceRegister || roundedDuration > 5)
			{
				return ReportEventAsync(__type, __category, __data1, __data2, roundedDuration, __date);
			}
		}
		
		// The timer was already removed by the lookup, so a short event is discarded, not resumed.
		return null;
	}
	
	/// <summary>
	/// stops the timer for a timed event without registering it.
	/// </summary>
	public static void CancelTimedEvent(string __type, string __category)
	{
		if(SingletonMonoBehaviour<EventManager>.IsInstanced == false)
		{
			Debug.LogError("No Eventmanager instance");
			return;
		}
		
		// GetTimedEvent removes the match, so the lookup alone stops the timer; the returned event
		// is not used.
		Event storedEvent = SingletonMonoBehaviour<EventManager>.Instance.GetTimedEvent(__type, __category);
	}
	#endregion

	#region Private Methodes
	/// <summary>
	/// A linear search that removes and returns the first timer matching type and data1; it returns
	/// null when none matches.
	/// </summary>
	private Event GetTimedEvent(string __type, string __category)
	{
		for(var i = 0; i < _pendingtimedEvents.Count; i++)
		{
			if(_pendingtimedEvents[i].type == __type && _pendingtimedEvents[i].data1 == __category)
			{
				Event returnEvent = _pendingtimedEvents[i];

				_pendingtimedEvents.RemoveAt(i);

				return returnEvent;
			}
		}

		return null;
	}

	private IEnumerator ReportEvent()
	{
		if(_pendingIsRunning)
		{
			yield break;
		}
		
		_pendingIsRunning = true;
		
		// Waits one frame before reading the list, so events queued in the same frame join this
		// run.
		yield return null;
		
		// Counts only the events present now, so each is tried once per run even though failures
		// are re-added at the back.
		int pendingEventsCounter = _pendingEvents.Count;
		
		while(pendingEventsCounter > 0)
		{
			pendingEventsCounter--;
			
			Event f_currentEvent = _pendingEvents[0];

			ObjectContainer<BackendResult> container = new ObjectContainer<BackendResult>();
				
			yield return StartCoroutine(Backend.Instance.ReportEventAsync(f_currentEvent, container));
			
			BackendResult result = container.content;
			
			if(result.success == true)
			{
				_pendingEvents.RemoveAt(0);
			}
			else
			{
				// The failed event moves to the back so it does not block the others; it stays
				// queued and is saved on destroy.
				Debug.LogError("ERRO - ReportEvent[" + f_currentEvent.ToString() + "]: Failed to submit event to GameService: " + result.ToString());
				_pendingEvents.RemoveAt(0);
				_pendingEvents.Add(f_currentEvent);
			}
		}
		
		_pendingIsRunning = false;
	}
	#endregion


	#region Event Handling

	private List<Event> GetPendingEvents()
	{
		// Stored as ToString forms joined by ';'; empty pieces are skipped and unreadable ones
		// dropped.
		string pendings = PlayerPrefs.GetString("GameServicePendingEvents",string.Empty);
			
		List<Event> extractedEvents = new List<Event>();
		
		string[] splitedString = pendings.Split(';');
		for(int i = 0; i < splitedString.Length; i++)
		{
			if(splitedString[i] != string.Empty)
			{
				Event newEvent = Event.FromString(splitedString[i]);
				
				if(newEvent != null)
				{
					extractedEvents.Add(newEvent);
				}
			}
		}
		
		return extractedEvents;	
	}
		
	/// <summary>
	/// Clears only the stored value; the in-memory list is untouched and SavePendingEvents would
	/// write it back.
	/// </summary>
	private void ClearPendingEvents()
	{
		PlayerPrefs.SetString("GameServicePendingEvents",string.Empty);
	}

	private void SavePendingEvents()
	{
		string save = string.Empty;
		for(int i = 0; i < _pendingEvents.Count; i++)
		{
			if(i > 0)
			{
				save += ";";
			}
			
			save += _pendingEvents[i].ToString();
		}
		
		PlayerPrefs.SetString("GameServicePendingEvents",save);
	}
	
	#endregion
}

/*
 * Plays a random voice clip from a configured group when a dispatched event matches that group's
 * event name. Awake publishes the static Instance and strips entries with null clips. Start
 * registers HandleAudioEvent with EventDispatcher once per group, and OnDestroy removes those
 * handlers. HandleAudioEvent checks the group's once/played flags and its numeric comparison
 * against the event parameter, then picks a clip. Update clears the played flag once a group's
 * resetTime has elapsed, so a play-once group can fire again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 
using ValneZo;

public class AudioEventsController : MonoBehaviour 
{
	public static AudioEventsController Instance;
	public string audioCollectionGUID = string.Empty;
	public List<EventGroup> audioEventGroups = new List<EventGroup>();


	void Awake(){
		Instance = this;
		CleanList ();
	}

	void Start(){
		foreach(EventGroup group in audioEventGroups)
		{
			EventDispatcher.AddHandler(group.audioEvent, HandleAudioEvent);

			//Stops playing sound right at timesincelevelgame is 0
			group.lastPlayedTime = Time.timeSinceLevelLoad;
		}
	}

	void OnDestroy(){
		foreach(EventGroup group in audioEventGroups)
		{
			EventDispatcher.RemoveHandler(group.audioEvent, HandleAudioEvent);
		}
	}

	void Update ()
	{
		foreach (EventGroup group in audioEventGroups)
		{
			// For example, with resetTime 5 and lastPlayedTime 10, played is cleared from
			// timeSinceLevelLoad 15 onward, on every frame until the group plays again.
			if (group.reset && group.lastPlayedTime + group.resetTime <= Time.timeSinceLevelLoad)
			{
				group.played = false;
			}
		}
	}

	void CleanList()
	{
		foreach (EventGroup group in audioEventGroups)
		{
			// Null entries are collected first and removed afterwards, because removing from a
			// List inside its own foreach throws InvalidOperationException.
			Stack<AudioCollectionEntry> removeList = new Stack<AudioCollectionEntry>();
			foreach (AudioCollectionEntry item	 in group.audioList)
			{
				if (item.audioClip == null)
				{
					removeList.Push(item);
				}
			}
		
			while (removeList.Count > 0)
			{
				group.audioList.Remove(removeList.Pop());
			}
		}
	}

	public void ResetPlayOnce()
	{
		foreach (EventGroup group in audioEventGroups)
		{
			group.played = false;
		}
	}

	public void ResetPlayOnce(string groupName)
	{
		foreach(EventGroup group in audioEventGroups)
		{
			if(groupName == group.audioEvent)
			{
				group.played = false;
			}
		}
	}

	private void HandleAudioEvent (string eventName, object param)
	{
		bool isEventFound = false;
		foreach(EventGroup group in audioEventGroups)
		{
			if (group.audioEvent == eventName)
			{
				isEventFound = true;

				// This return leaves the whole handler, so later groups with the same event name
				// are skipped.
				if (group.once && group.played) return;

				bool equationPassed = false;
				switch (group.equation)
				{
				case EventGroup.Equation.None:
					equationPassed = true;
					break;
				case EventGroup.Equation.Greater:
					if (param is float)
					{
						if ((float)param > group.equationParameter) equationPassed = true;
					}
					else if (param is int)
					{
						// For int parameters the threshold is truncated toward zero: with 2.7 it
						// becomes 2, so a parameter of 3 passes.
						if ((int)param > (int)group.equationParameter) equationPassed = true;
					}
					else
					{
						Debug.LogWarning("Unable to performe equation. Event paramter is not a int or float.");
					}
					break;
				case EventGroup.Equation.Less:
					if (param is float)
					{
						if ((float)param < group.equationParameter) equationPassed = true;
					}
					else if (param is int)
					{
						if ((int)param < (int)group.equationParameter) equationPassed = true;
					}
					else
					{
						Debug.LogWarning("Unable to performe equation. Event paramter is not a int or float.");
					}
					break;
				case EventGroup.Equation.Equal:
					if (param is float)
					{
						// Mathf.Approximately gives float equality a small tolerance instead of
						// requiring exact bits.
						if (Mathf.Approximately((float)param, group.equationParameter)) equationPassed = true;
					}
					else if (param is int)
					{
						if ((int)param == (int)group.equationParameter) equationPassed = true;			
					}
					else
					{
						Debug.LogWarning("Unable to performe equation. Event paramter is not a int or float.");
					}
					break;
				default:
					break;
				}

				if (equationPassed)
				{
					if (group.audioList.Count > 0)
					{
						// The int overload of Random.Range excludes its upper bound, so the index
						// stays within 0..Count-1.
						int rndAudioClip = UnityEngine.Random.Range (0, group.audioList.Count);
						VoiceAudioManager.PlayVoice(group.audioList[rndAudioClip].audioClip, group.priority);
						group.played = true;
						group.lastPlayedTime = Time.timeSinceLevelLoad;
					}
					else
					{
						Debug.LogWarning("No audio files assigned to: " + eventName);
					}
				}
			}
		}

		if (!isEventFound)
		{
			Debug.Log("Event not found: " + eventName);
		}
	}

	[System.Serializable]
	public class EventGroup
	{
		public bool played = false;
		/// <summary>
		/// Passed straight to VoiceAudioManager.PlayVoice with the chosen clip.
		/// </summary>
		public bool priority = false;
		public bool reset = false;
		public float resetTime = 0;
		public float lastPlayedTime;
		public string audioEvent = string.Empty;
		/// <summary>
		/// Defaults to true, so a group plays only once until it is reset by Update or
		/// ResetPlayOnce.
		/// </summary>
		public bool once = true;
		public enum Equation
		{
			None,
			Greater,
			Less,
			Equal
		}
		public Equation equation;
		public float equationParameter;

		public List<AudioCollectionEntry> audioList = new List<AudioCollectionEntry>();



	}
}

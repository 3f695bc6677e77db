/*
 * Keeps a list of audio clips, each with a description, tags and a volume, in an asset-based
 * object. It finds a clip's description by searching that list from the start.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AudioCollectionEntry
{
	public AudioClip audioClip;
	public string desc = "NA";
    public List<string> tags = new List<string>();
	
	public float volume = 1.0f;
	
	public AudioCollectionEntry Copy()
	{
		AudioCollectionEntry copy = new AudioCollectionEntry();
		copy.audioClip = this.audioClip;
		copy.desc = this.desc;
        // Tags get a new list, so adding or removing tags on the copy leaves the source entry's
        // list unchanged.
        copy.tags = new List<string>(this.tags);		
		
		return copy;
	}
	
	public void Copy(ref AudioCollectionEntry copyTo)
	{
		copyTo.audioClip = this.audioClip;
		copyTo.desc = this.desc;
        copyTo.tags = new List<string>(this.tags);		
	}
}

public class AudioCollection : ScriptableObject
{
	public List<AudioCollectionEntry> entries = new List<AudioCollectionEntry>();

	/// <summary>
	/// Reference comparison, first match wins; when no entry holds the clip, the out value is "NA"
	/// and the result is false.
	/// </summary>
	public bool FindDescriptionForClip ( AudioClip __clip, out string __description )
	{
		foreach( AudioCollectionEntry entry in entries )
		{
			if( entry.audioClip == __clip )
			{
				__description = entry.desc;
				return true;
			}
		} 
		__description = "NA";
		return false;
	}
}

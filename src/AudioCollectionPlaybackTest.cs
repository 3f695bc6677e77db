/*
 * On start, plays the clip named by clipName once through the required sibling
 * AudioCollectionComponent.
 */
using UnityEngine;

[RequireComponent(typeof(AudioCollectionComponent))]
public class AudioCollectionPlaybackTest : MonoBehaviour
{
	AudioCollectionComponent _acc;

    public string clipName = "success";

	void Start ()
	{
		_acc = GetComponent<AudioCollectionComponent>();

        _acc.Play( clipName );
	}
}

/*
 * Plays the object's default animation clip at random intervals. OnEnable restarts the loop, which
 * freezes the clip at its first frame and waits a random start delay. It then picks one speed and
 * repeatedly plays the clip once, freezes it and waits a random pause.
 */
using UnityEngine;
using System.Collections;

public class GUIAnimationIntervalPlayer : MonoBehaviour {

    [SerializeField]
    private float _minIntervalStart = 4f;
    [SerializeField]
    private float _maxIntervalStart = 6f;

    [SerializeField]
    private float _minIntervalReplayDuration = 4f;
    [SerializeField]
    private float _maxIntervalReplayDuration = 8f;

    [SerializeField]
    private float _minSpeed = 1f;
    [SerializeField]
    private float _maxSpeed = 1f;
	
	void OnEnable () {
        StopAllCoroutines();
        StartCoroutine(PlayAnimation());
	}

    private IEnumerator PlayAnimation() {
        animation.Play();
        animation[animation.clip.name].time = 0;
        animation[animation.clip.name].speed = 0;

        yield return new WaitForSeconds(Random.RandomRange(_minIntervalStart, _maxIntervalStart));

        float speed = Random.RandomRange(_minSpeed, _maxSpeed);

        while (true) {
            animation.Play();
            animation[animation.clip.name].speed = speed;
            // The wait is the clip length divided by the speed; for example, a 2-second clip at
            // speed 0.5 waits 4 seconds. This division means the speed range should stay above
            // zero.
            yield return new WaitForSeconds(animation[animation.clip.name].length / speed);
            animation[animation.clip.name].speed = 0;

            float waitTime = Random.RandomRange(_minIntervalReplayDuration, _maxIntervalReplayDuration);
            yield return new WaitForSeconds(waitTime);
        }
    }

    private void OnApplicationPause(bool __paused) {
    }
}

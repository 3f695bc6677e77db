using UnityEngine;

/// <summary>
/// A snowballer's ball: hidden until thrown, then flies from its place on the thrower to the target
/// (the stage camera) and is hidden again.
/// </summary>
public class CrossCountrySnowBall : MonoBehaviour
{
	public Transform target;
	public float flightTime = 0.75f;

	private Vector3 restLocalPosition;
	private Vector3 startPosition;
	private float timer;
	private bool isThrowing = false;

	private void Awake()
	{
		restLocalPosition = transform.localPosition;
		if (!isThrowing)
			gameObject.SetActive(false);
	}

	public void Throw()
	{
		isThrowing = true;
		gameObject.SetActive(true);
		isThrowing = false;
		transform.localPosition = restLocalPosition;
		startPosition = transform.position;
		timer = 0f;
	}

	private void Update()
	{
		timer += Time.deltaTime;
		transform.position = Vector3.Lerp(startPosition, target.position, timer / flightTime);
		if (timer >= flightTime)
		{
			gameObject.SetActive(false);
		}
	}
}

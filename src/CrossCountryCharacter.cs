using UnityEngine;

/// <summary>
/// Cross-country skier: moves along local -x at its speed, which friction wears down and every
/// stroke of the HUD's hold rhythm changes. The HUD's speed gauge shows speed / maxSpeed.
/// </summary>
public class CrossCountryCharacter : MonoBehaviour
{
	public float speed = 5f;
	public float minSpeed = 2f;
	public float maxSpeed = 10f;
	/// <summary>Speed gained per second the slider was held, on a hit.</summary>
	public float boost = 4f;
	/// <summary>Speed lost per second, down to minSpeed.</summary>
	public float friction = 0.25f;
	/// <summary>Part of the speed kept after a miss.</summary>
	public float missFactor = 0.5f;

	/// <summary>
	/// A hit adds boost times the slider time (a later release gives more); a miss cuts the speed.
	/// </summary>
	public void SpeedUp(float __sliderTime, bool __success)
	{
		if (__success)
		{
			speed = Mathf.Min(speed + boost * __sliderTime, maxSpeed);
		}
		else
		{
			speed = Mathf.Max(speed * missFactor, minSpeed);
		}
		GameHUD.speed = speed / maxSpeed;
	}

	private void Update()
	{
		speed = Mathf.Max(speed - friction * Time.deltaTime, minSpeed);
		GameHUD.speed = speed / maxSpeed;
		transform.Translate(new Vector3(-speed * Time.deltaTime, 0, 0));
	}
}

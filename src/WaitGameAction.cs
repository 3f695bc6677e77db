using UnityEngine;

/// <summary>
/// Completes after the given number of seconds of game time.
/// </summary>
public class WaitGameAction : GameAction
{
	private readonly float seconds;
	private float timer;

	public WaitGameAction(float seconds)
	{
		this.seconds = seconds;
	}

	public override void Update()
	{
		timer += Time.deltaTime;
		if (timer >= seconds)
		{
			isComplete = true;
		}
	}
}

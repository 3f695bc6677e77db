/*
 * Starts the inherited position tween once, from Start.
 */
using UnityEngine;

public class TweenLocalPositionOnStart : TweenLocalPosition
{
	public void Start()
	{
		StartTween();
	}
}

/*
 * Moves the object's local position from the tween's min to its max over _time, starting after an
 * optional delay. FixedUpdate steps it, and EndTween snaps to max and disables the component for
 * one-shot tweens.
 */
using UnityEngine;

using ValneZo;

public class TweenLocalPosition : MonoBehaviour 
{
	[SerializeField] 
	Vector3Tween _tween; 
	
	[SerializeField]
	private float _delay;

	[SerializeField]
	private bool _isOneShot;
	public bool isTweening { get; set; }

	float _startTime;

	[SerializeField] 
	float _time = 1.0f;

	public void Awake()
	{
		transform.localPosition = _tween.min;
	}

	public void StartTween()
	{
		if( _delay > 0 )
		{
			Invoke( "EnableTween", _delay );
		}
		else
		{
			EnableTween();
		}
	}

	private void EnableTween()
	{
		isTweening = true;
		_startTime = Time.time;
		transform.localPosition = _tween.min;
	}

	public void FixedUpdate() 
	{
		if( isTweening )
		{
			// A zero _time yields infinity or NaN, neither of which lies in 0..1, so the tween
			// ends on its first step.
			float t = ( Time.time - _startTime ) / _time;
			if( t >= 0 && t <= 1 )
			{
				transform.TweenLocalPosition( _tween.min, _tween.max, t, _tween.fromTween );
			}
			else
			{
				EndTween();
			}
		}
	}

	public void EndTween()
	{
		transform.localPosition = _tween.max;
		isTweening = false;
		enabled = !_isOneShot;
	}
}

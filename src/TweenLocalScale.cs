/*
 * Scales the object from the tween's min to its max over _time, and a negative start time means
 * idle. The subclasses start it in Start or on each enable, and the enable variant snaps to max
 * when disabled.
 */
using UnityEngine;

using ValneZo;

public class TweenLocalScale : MonoBehaviour 
{
	[SerializeField] 
	Vector3Tween _tween; 
	
	[SerializeField] 
	bool _isOneShot;
	[SerializeField] 
	float _time = 1.0f;
	float _startTime = -1.0f;

	public void Awake()
	{
		transform.localScale = _tween.min;
	}
	
	public void StartTween()
	{
		_startTime = Time.time;
		transform.localScale = _tween.min;
	}
	
	public void FixedUpdate() 
	{
		if( _startTime >= 0 )
		{
			// A negative _time drives the tween from Time.time.Wrap(0, 1) instead, and that path
			// never calls EndTween.
			if( _time >= 0 )
			{
				float t = ( Time.time - _startTime ) / _time;
				if( t >= 0 && t <= 1 )
				{
					transform.TweenLocalScale( _tween.min, _tween.max, t, _tween.fromTween );
				}
				else
				{
					EndTween();
				}
			}
			else
			{
				transform.TweenLocalScale( _tween.min, _tween.max, Time.time.Wrap( 0, 1 ), _tween.fromTween );
			}
		}
	}

	public void EndTween()
	{
		transform.localScale = _tween.max;
		enabled = !_isOneShot;
	}
}

public class TweenLocalScaleOnEnable : TweenLocalScale
{
	public void OnEnable()
	{
		StartTween();
	}
	
	public void OnDisable()
	{
		EndTween();
	}
}

public class TweenLocalScaleOnStart : TweenLocalScale
{
	public void Start()
	{
		StartTween();
	}
}

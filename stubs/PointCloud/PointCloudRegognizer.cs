// Stand-in for the gesture recognizer plugin (PointCloud): records one touch stroke from its first touch
// down to its lift, matches it against the templates and raises OnGesture with the closest one when it
// is close enough.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PointCloudRegognizer : MonoBehaviour
{
	public List<PointCloudGestureTemplate> Templates = new List<PointCloudGestureTemplate>();

	/// <summary>Screen pixels a touch must move before another point is sampled.</summary>
	private float MinDistanceBetweenSamples = 5f;

	/// <summary>Shortest stroke in screen pixels that is recognized (a tap is no gesture).</summary>
	private float MinStrokeLength = 40f;

	/// <summary>Largest $P distance still accepted as a match.</summary>
	private float MaxMatchDistance = 2f;

	public event Action<PointCloudGesture> OnGesture;

	private readonly List<PointCloudMatcher.Point> stroke = new List<PointCloudMatcher.Point>();
	private int fingerId = -1;

	void Update()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase == TouchPhase.Began && fingerId < 0)
			{
				fingerId = touch.fingerId;
				stroke.Clear();
				Sample(touch.position);
			}
			else if (touch.fingerId == fingerId)
			{
				Sample(touch.position);
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					fingerId = -1;
					if (touch.phase == TouchPhase.Ended)
					{
						Recognize();
					}
				}
			}
		}
	}

	void Sample(Vector2 position)
	{
		if (stroke.Count > 0)
		{
			PointCloudMatcher.Point last = stroke[stroke.Count - 1];
			if ((new Vector2(last.x, last.y) - position).magnitude < MinDistanceBetweenSamples) return;
		}
		stroke.Add(new PointCloudMatcher.Point(position.x, position.y, 0));
	}

	void Recognize()
	{
		float length = 0f;
		for (int i = 1; i < stroke.Count; i++) length += (new Vector2(stroke[i].x - stroke[i - 1].x, stroke[i].y - stroke[i - 1].y)).magnitude;
		if (length < MinStrokeLength) return;
		PointCloudMatcher.Point[] cloud = PointCloudMatcher.Normalize(stroke);
		PointCloudGestureTemplate best = null;
		float bestDistance = float.MaxValue;
		foreach (PointCloudGestureTemplate template in Templates)
		{
			float distance = PointCloudMatcher.GreedyCloudMatch(cloud, template.normalized);
			if (distance < bestDistance) { bestDistance = distance; best = template; }
		}
		Debug.Log("PointCloudRegognizer: " + best.name + " at " + bestDistance.ToString("0.00"));
		if (bestDistance > MaxMatchDistance) return;
		OnGesture(new PointCloudGesture { RecognizedTemplate = best });
	}
}

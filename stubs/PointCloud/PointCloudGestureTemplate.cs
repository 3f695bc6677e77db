// Stand-in for the gesture recognizer plugin (PointCloud): a gesture template is a cloud of points, one
// or more strokes, kept normalized ($P: resampled, scaled to a unit box, centred on its centroid).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class PointCloudGestureTemplate : ScriptableObject
{
	internal PointCloudMatcher.Point[] normalized;

	/// <summary>
	/// A template from plain text: one "x y" point a line (y up, any scale), a blank line between
	/// strokes, '#' starts a comment.
	/// </summary>
	public static PointCloudGestureTemplate FromText(string name, string text)
	{
		var points = new List<PointCloudMatcher.Point>();
		int stroke = 0;
		bool strokeHasPoints = false;
		foreach (string raw in text.Split('\n'))
		{
			string line = raw.Split('#')[0].Trim();
			if (line.Length == 0)
			{
				if (strokeHasPoints) { stroke++; strokeHasPoints = false; }
				continue;
			}
			string[] parts = line.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
			points.Add(new PointCloudMatcher.Point(
				float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), stroke));
			strokeHasPoints = true;
		}
		var template = CreateInstance<PointCloudGestureTemplate>();
		template.name = name;
		template.normalized = PointCloudMatcher.Normalize(points);
		return template;
	}
}

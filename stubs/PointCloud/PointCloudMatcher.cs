// Stand-in for the gesture recognizer plugin (PointCloud): the $P point-cloud matcher (Vatavu, Anthony,
// Wobbrock 2012), written plainly: clouds are resampled to N points, scaled, centred, and compared by a
// greedy weighted nearest-point matching from several start points, both ways.
using System;
using System.Collections.Generic;

internal static class PointCloudMatcher
{
	public const int N = 32;

	internal struct Point
	{
		public float x, y;
		public int stroke;

		public Point(float x, float y, int stroke)
		{
			this.x = x;
			this.y = y;
			this.stroke = stroke;
		}
	}

	public static Point[] Normalize(IList<Point> points)
	{
		Point[] p = Resample(points, N);
		Scale(p);
		TranslateToCentroid(p);
		return p;
	}

	/// <summary>The smallest match distance of the two clouds (both normalized).</summary>
	public static float GreedyCloudMatch(Point[] a, Point[] b)
	{
		int step = (int)Math.Floor(Math.Pow(N, 0.5));
		float min = float.MaxValue;
		for (int i = 0; i < N; i += step)
		{
			min = Math.Min(min, Math.Min(CloudDistance(a, b, i), CloudDistance(b, a, i)));
		}
		return min;
	}

	static float CloudDistance(Point[] a, Point[] b, int start)
	{
		var matched = new bool[N];
		float sum = 0f;
		int i = start;
		do
		{
			int index = -1;
			float min = float.MaxValue;
			for (int j = 0; j < N; j++)
			{
				if (matched[j]) continue;
				float d = Distance(a[i], b[j]);
				if (d < min) { min = d; index = j; }
			}
			matched[index] = true;
			float weight = 1f - ((i - start + N) % N) / (float)N;
			sum += weight * min;
			i = (i + 1) % N;
		}
		while (i != start);
		return sum;
	}

	static Point[] Resample(IList<Point> points, int n)
	{
		float interval = PathLength(points) / (n - 1);
		var src = new List<Point>(points);
		var result = new List<Point> { src[0] };
		float d = 0f;
		for (int i = 1; i < src.Count; i++)
		{
			if (src[i].stroke != src[i - 1].stroke) continue;
			float step = Distance(src[i - 1], src[i]);
			if (d + step >= interval)
			{
				float t = (interval - d) / step;
				var q = new Point(src[i - 1].x + t * (src[i].x - src[i - 1].x), src[i - 1].y + t * (src[i].y - src[i - 1].y), src[i].stroke);
				result.Add(q);
				src.Insert(i, q);
				d = 0f;
			}
			else
			{
				d += step;
			}
		}
		while (result.Count < n) result.Add(src[src.Count - 1]);
		if (result.Count > n) result.RemoveRange(n, result.Count - n);
		return result.ToArray();
	}

	static void Scale(Point[] p)
	{
		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		foreach (Point q in p)
		{
			minX = Math.Min(minX, q.x); minY = Math.Min(minY, q.y);
			maxX = Math.Max(maxX, q.x); maxY = Math.Max(maxY, q.y);
		}
		float size = Math.Max(maxX - minX, maxY - minY);
		for (int i = 0; i < p.Length; i++) p[i] = new Point((p[i].x - minX) / size, (p[i].y - minY) / size, p[i].stroke);
	}

	static void TranslateToCentroid(Point[] p)
	{
		float cx = 0f, cy = 0f;
		foreach (Point q in p) { cx += q.x; cy += q.y; }
		cx /= p.Length;
		cy /= p.Length;
		for (int i = 0; i < p.Length; i++) p[i] = new Point(p[i].x - cx, p[i].y - cy, p[i].stroke);
	}

	static float PathLength(IList<Point> points)
	{
		float length = 0f;
		for (int i = 1; i < points.Count; i++)
			if (points[i].stroke == points[i - 1].stroke) length += Distance(points[i - 1], points[i]);
		return length;
	}

	static float Distance(Point a, Point b)
	{
		float dx = b.x - a.x, dy = b.y - a.y;
		return (float)Math.Sqrt(dx * dx + dy * dy);
	}
}

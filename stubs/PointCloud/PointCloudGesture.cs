// Stand-in for the gesture recognizer plugin (PointCloud): what a recognized stroke matched.
public class PointCloudGesture
{
	public PointCloudGestureTemplate RecognizedTemplate { get; internal set; }

	/// <summary>$P distance to the template (lower is closer).</summary>
	public float MatchDistance { get; internal set; }
}

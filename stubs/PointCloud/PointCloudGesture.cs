// Stand-in for the gesture recognizer plugin (PointCloud): what a recognized stroke matched.
public class PointCloudGesture
{
	public PointCloudGestureTemplate RecognizedTemplate { get; internal set; }
}

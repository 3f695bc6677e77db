using UnityEngine;
using ValneZo;

/// <summary>
/// Clips what is drawn on the layers of layerMask to a rectangle (size and offset in local space):
/// a child camera draws those layers only inside the rectangle's area on screen. Modelled on
/// SubRectCamera, which limits a camera's viewport the same way.
/// </summary>
public class ClipRegion : MonoBehaviour
{
	public Vector2 size;
	public Vector3 offset;
	public StretchComponent stretch;
	public int layerMask;
	public Color color;
	public Material baseMaterial;
	public Shader shader;
	public bool isUseDepthBuffer;

	Camera _clipCamera;

	/// <summary>
	/// The region's rectangle in screen pixels, through the SpriteCamera drawing it.
	/// </summary>
	Rect screenRect
	{
		get
		{
			Camera cam = SpriteCamera.Instance.camera;
			Vector3 a = cam.WorldToScreenPoint(transform.TransformPoint(offset));
			Vector3 b = cam.WorldToScreenPoint(transform.TransformPoint(offset + new Vector3(size.x, size.y, 0)));
			return Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
		}
	}

	void Awake()
	{
		UpdateCamera();
	}

	void LateUpdate()
	{
		// The region moves with its parents, so the viewport follows it each frame.
		UpdateCamera();
	}

	/// <summary>
	/// Edges count as inside, as in IsScreenPointInsideSquare.
	/// </summary>
	public bool IsInside(Vector2 screenPoint)
	{
		Rect r = screenRect;
		return screenPoint.x >= r.xMin && screenPoint.x <= r.xMax && screenPoint.y >= r.yMin && screenPoint.y <= r.yMax;
	}

	/// <summary>
	/// Places the clip camera over the region: same orientation as the drawing camera, centred on the
	/// region, its viewport the region's rectangle on screen, drawing only layerMask, one depth above.
	/// </summary>
	public void UpdateCamera()
	{
		Camera cam = SpriteCamera.Instance.camera;

		if(_clipCamera == null)
		{
			GameObject go = new GameObject(name + " ClipRegion Camera");
			go.transform.parent = transform;
			_clipCamera = go.AddComponent<Camera>();
		}

		// The clipped layers are drawn by the clip camera only.
		cam.cullingMask &= ~layerMask;

		Rect r = screenRect;
		Vector3 bottomLeft = cam.ScreenToWorldPoint(new Vector3(r.xMin, r.yMin, 0));
		Vector3 topRight = cam.ScreenToWorldPoint(new Vector3(r.xMax, r.yMax, 0));
		Vector3 center = (bottomLeft + topRight) * 0.5f;

		Transform t = _clipCamera.transform;
		t.rotation = cam.transform.rotation;
		t.position = center;

		_clipCamera.orthographic = true;
		_clipCamera.nearClipPlane = cam.nearClipPlane;
		_clipCamera.farClipPlane = cam.farClipPlane;
		_clipCamera.cullingMask = layerMask;
		_clipCamera.depth = cam.depth + 1;
		_clipCamera.backgroundColor = color;
		_clipCamera.clearFlags = isUseDepthBuffer ? CameraClearFlags.Depth : (color.a > 0 ? CameraClearFlags.SolidColor : CameraClearFlags.Nothing);
		_clipCamera.ResetProjectionMatrix();
		_clipCamera.pixelRect = r;
		_clipCamera.orthographicSize = (cam.transform.InverseTransformPoint(topRight).y - cam.transform.InverseTransformPoint(bottomLeft).y) * 0.5f;
	}
}

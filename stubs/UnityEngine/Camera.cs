// Stand-in for the Unity engine (UnityEngine): plain, written from the game's callers.
// Camera: real projection maths (orthographic and perspective, or a projection matrix the game sets),
// the view from the transform (looking down +Z in world, the view matrix flips z as in Unity), the
// normalized viewport rect and the screen size. Rendering is inert.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public class Camera : Behaviour
	{
		// Enabled cameras on active objects, in the order they were enabled.
		static readonly List<Camera> _enabledCameras = new List<Camera>();

		Matrix4x4 _projection;
		bool _customProjection;
		Matrix4x4 _worldToCamera;
		bool _customWorldToCamera;
		float _aspect;
		bool _customAspect;
		Rect _rect = new Rect(0f, 0f, 1f, 1f);

		public bool orthographic { get; set; }
		// The name of orthographic in old Unity versions.
		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);
		public RenderTexture targetTexture { get; set; }

		public static Camera main
		{
			get
			{
				for (int i = 0; i < _enabledCameras.Count; i++)
				{
					if (_enabledCameras[i].gameObject.tag == "MainCamera")
					{
						return _enabledCameras[i];
					}
				}
				return _enabledCameras.Count > 0 ? _enabledCameras[0] : null;
			}
		}

		public static Camera[] allCameras { get { return _enabledCameras.ToArray(); } }

		internal override void EngineEnable()
		{
			if (!_enabledCameras.Contains(this))
			{
				_enabledCameras.Add(this);
			}
		}

		internal override void EngineDisable()
		{
			_enabledCameras.Remove(this);
		}

		// Normalized viewport rect, clamped to the screen as Unity does.
		public Rect rect
		{
			get { return _rect; }
			set
			{
				float xMin = Mathf.Clamp01(value.xMin), yMin = Mathf.Clamp01(value.yMin);
				float xMax = Mathf.Clamp01(value.xMax), yMax = Mathf.Clamp01(value.yMax);
				_rect = new Rect(xMin, yMin, Mathf.Max(0f, xMax - xMin), Mathf.Max(0f, yMax - yMin));
			}
		}

		float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public Rect pixelRect
		{
			get { return new Rect(_rect.x * TargetWidth, _rect.y * TargetHeight, _rect.width * TargetWidth, _rect.height * TargetHeight); }
			set { rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight); }
		}

		public float aspect
		{
			get
			{
				if (_customAspect)
				{
					return _aspect;
				}
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
			set
			{
				_aspect = value;
				_customAspect = true;
			}
		}

		// A matrix set here is used until ResetProjectionMatrix.
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (_customProjection)
				{
					return _projection;
				}
				if (orthographic)
				{
					float h = orthographicSize, w = orthographicSize * aspect;
					return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
				}
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set
			{
				_projection = value;
				_customProjection = true;
			}
		}

		public void ResetProjectionMatrix()
		{
			_customProjection = false;
		}

		// World to camera space: the transform's pose without scale, with z negated (OpenGL convention).
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (_customWorldToCamera)
				{
					return _worldToCamera;
				}
				Transform t = transform;
				return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(t.position, t.rotation, Vector3.one).inverse;
			}
			set
			{
				_worldToCamera = value;
				_customWorldToCamera = true;
			}
		}

		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

		// Viewport: 0..1 across the camera's rect, z the distance in front of the camera in world units.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = worldToCameraMatrix.MultiplyPoint(position);
			Vector4 clip = projectionMatrix * new Vector4(c.x, c.y, c.z, 1f);
			float w = clip.w != 0f ? clip.w : 1e-7f;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return cameraToWorldMatrix.MultiplyPoint(ViewportToCameraPoint(position));
		}

		// The camera-space point at viewport (x, y) whose distance in front of the camera is z: along the
		// line the projection maps to that point, between the near (-1) and far (+1) clip depths.
		Vector3 ViewportToCameraPoint(Vector3 position)
		{
			Matrix4x4 inverse = projectionMatrix.inverse;
			float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f;
			Vector3 a = inverse.MultiplyPoint(new Vector3(nx, ny, -1f));
			Vector3 b = inverse.MultiplyPoint(new Vector3(nx, ny, 1f));
			float dz = b.z - a.z;
			float t = dz != 0f ? (-position.z - a.z) / dz : 0f;
			return a + (b - a) * t;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		// From the near plane through the screen point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewportPoint(position);
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, farClipPlane));
			return new Ray(near, (far - near).normalized);
		}

		// Inert: nothing is drawn.
		public void Render()
		{
		}
	}
}

// Stand-in for the Unity engine (UnityEngine): plain, written from the game's callers.
// Physics: there is no collision world. Rigidbody2D integrates its velocity each fixed step with forces,
// Physics2D.gravity and drag (as Box2D does) and moves its transform; Physics2D.Raycast asks a hook the host
// sets (it knows the level's ground), and the host delivers collision messages with Collision2D. 3D physics
// is inert data: raycasts hit nothing.
using System;

namespace UnityEngine
{
	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class Collider : Component
	{
		bool _enabled = true;

		public bool enabled { get { return _enabled; } set { _enabled = value; } }
	}

	public class Collider2D : Behaviour
	{
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
	}

	public sealed class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return new Collider[0]; }

		public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) { }
	}

	// Inert body: its values are kept; moves go straight to the transform.
	public sealed class Rigidbody : Component
	{
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
	}

	public sealed class Rigidbody2D : Component
	{
		// Box2D moves a body at most this far in one step.
		const float MaxTranslation = 2f;

		Vector2 _force;

		public Vector2 velocity { get; set; }
		public float drag { get; set; }
		public bool fixedAngle { get; set; }

		public void AddForce(Vector2 force) { _force += force; }

		// One physics step of a body of mass 1: v += h (g + F); v *= 1 / (1 + h drag); x += h v; forces cleared.
		internal override void EngineFixedUpdate()
		{
			float h = Time.fixedDeltaTime;
			if (h <= 0f) return;
			Vector2 v = velocity + h * (Physics2D.gravity + _force);
			v *= 1f / (1f + h * drag);
			velocity = v;
			_force = Vector2.zero;

			Vector2 step = velocity * h;
			if (step.sqrMagnitude > MaxTranslation * MaxTranslation)
			{
				step *= MaxTranslation / step.magnitude;
				velocity = step / h;
			}
			var p = transform.position;
			transform.position = new Vector3(p.x + step.x, p.y + step.y, p.z);
		}
	}

	// Built by the host when its level makes a body touch something.
	public class Collision2D
	{
		public Collision2D(GameObject gameObject)
		{
			this.gameObject = gameObject;
			collider = gameObject != null ? gameObject.GetComponent<Collider2D>() : null;
			rigidbody = gameObject != null ? gameObject.GetComponent<Rigidbody2D>() : null;
		}

		public GameObject gameObject { get; private set; }
		public Collider2D collider { get; set; }
		public Rigidbody2D rigidbody { get; set; }
	}

	public struct RaycastHit2D
	{
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public Collider2D collider { get; set; }
	}

	public sealed class Physics2D
	{
		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

		// Set by the host: (origin, direction, distance, layerMask) -> what the ray hits in its level.
		public static Func<Vector2, Vector2, float, int, RaycastHit2D> RaycastHandler;

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			var handler = RaycastHandler;
			return handler != null ? handler(origin, direction, distance, layerMask) : new RaycastHit2D();
		}
	}

	public sealed class CharacterController : Collider
	{
		Vector3 _velocity;

		// Nothing to collide with: the transform moves by the whole motion.
		public CollisionFlags Move(Vector3 motion)
		{
			transform.position += motion;
			float dt = Time.deltaTime;
			_velocity = dt > 0f ? motion / dt : Vector3.zero;
			return CollisionFlags.None;
		}

		// Speed in units per second; y is ignored as in the engine. With no ground to stand on, no gravity is added.
		public bool SimpleMove(Vector3 speed)
		{
			Move(new Vector3(speed.x, 0f, speed.z) * Time.deltaTime);
			return false;
		}
	}
}

// Stand-in for Unity's physics: colliders, CharacterController, Rigidbody and queries answered from collider bounds (no simulation).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Collision { }

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform => collider != null ? collider.transform : null;
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;

		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

		// World AABB of a local box (center, size) under the transform.
		internal Bounds BoxBounds(Vector3 center, Vector3 size)
		{
			Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
			return b;
		}

		internal bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			Bounds b = bounds;
			float tmin = float.NegativeInfinity, tmax = maxDistance;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i];
				if (Mathf.Abs(d) < 1e-8f) { if (o < b.min[i] || o > b.max[i]) return false; continue; }
				float t1 = (b.min[i] - o) / d, t2 = (b.max[i] - o) / d;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (tmin < 0f) return false; // the ray starts inside or past the box
			hit.distance = tmin;
			hit.point = ray.origin + ray.direction * tmin;
			hit.normal[axis] = -Mathf.Sign(ray.direction[axis]);
			hit.collider = this;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds => BoxBounds(center, size);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		/// <summary>
		/// The sphere is treated as the box around it, so rays, moves and overlaps near its corners
		/// hit where Unity's true sphere would not.
		/// </summary>
		public override Bounds bounds => BoxBounds(center, Vector3.one * radius * 2f);
	}

	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		public CollisionFlags collisionFlags { get; private set; }
		public bool isGrounded => (collisionFlags & CollisionFlags.Below) != 0;
		public Vector3 velocity { get; private set; }

		public override Bounds bounds => BoxBounds(center, new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f));

		// Moves axis by axis (x, y, z); a solid Box/Sphere collider in the way stops the move at its face.
		public CollisionFlags Move(Vector3 motion)
		{
			const float skin = 0.001f;
			CollisionFlags flags = CollisionFlags.None;
			Bounds me = bounds;
			var solids = new List<Collider>();
			// Only enabled, non-trigger Box and Sphere colliders on other objects block the move,
			// and only as axis-aligned bound boxes. Unity's controller collides with any
			// non-trigger collider using its capsule and slides along what it touches.
			foreach (Collider c in FindObjectsOfType(typeof(Collider)))
				if (c.enabled && !c.isTrigger && (c is BoxCollider || c is SphereCollider) && c.gameObject != gameObject) solids.Add(c);
			for (int i = 0; i < 3; i++)
			{
				float d = motion[i];
				foreach (Collider c in solids)
				{
					Bounds o = c.bounds;
					int j = (i + 1) % 3, k = (i + 2) % 3;
					if (me.max[j] - skin <= o.min[j] || me.min[j] + skin >= o.max[j] || me.max[k] - skin <= o.min[k] || me.min[k] + skin >= o.max[k]) continue;
					if (d > 0f && me.max[i] <= o.min[i] + skin && me.max[i] + d > o.min[i])
					{ d = o.min[i] - me.max[i]; flags |= i == 1 ? CollisionFlags.Above : CollisionFlags.Sides; }
					else if (d < 0f && me.min[i] >= o.max[i] - skin && me.min[i] + d < o.max[i])
					{ d = o.max[i] - me.min[i]; flags |= i == 1 ? CollisionFlags.Below : CollisionFlags.Sides; }
				}
				motion[i] = d;
				Vector3 shift = Vector3.zero;
				shift[i] = d;
				me.center += shift;
			}
			transform.position += motion;
			velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
			return collisionFlags = flags;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f;

		/// <summary>
		/// Only Impulse and VelocityChange change velocity here. Force and Acceleration are
		/// ignored, unlike Unity, which applies them over the physics step.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (mode == ForceMode.Impulse) velocity += force / mass;
			else if (mode == ForceMode.VelocityChange) velocity += force;
		}
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~4;

		static IEnumerable<RaycastHit> Hits(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			Ray ray = new Ray(origin, direction);
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out RaycastHit hit, distance))
					yield return hit;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (RaycastHit h in Hits(origin, direction, distance, layerMask))
				if (!found || h.distance < hitInfo.distance) { hitInfo = h; found = true; }
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Raycast(origin, direction, out _, distance, layerMask);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			new List<RaycastHit>(Hits(origin, direction, distance, layerMask)).ToArray();

		public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			RaycastAll(ray.origin, ray.direction, distance, layerMask);

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) =>
			Raycast(start, end - start, (end - start).magnitude, layerMask);

		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		// Trigger messages, as the physics step sends them: a trigger collider and another collider whose
		// bounds meet, one of the two carrying a Rigidbody or CharacterController, get OnTriggerEnter once.
		internal static void Triggers()
		{
			var all = (Collider[])Object.FindObjectsOfType(typeof(Collider));
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++)
				{
					Collider a = all[i], b = all[j];
					if (!a.enabled || !b.enabled || !(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject) continue;
					if (!Moves(a) && !Moves(b) || !a.bounds.Intersects(b.bounds)) continue;
					now.Add((a, b));
					if (touching.Contains((a, b))) continue;
					a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
					if (a && b) b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
				}
			// Only the pairs touching in this step are kept, so a pair that separates and meets
			// again gets OnTriggerEnter again. No OnTriggerStay or OnTriggerExit is ever sent,
			// unlike Unity.
			touching.Clear();
			touching.UnionWith(now);
			foreach (WorldParticleCollider particles in Object.FindObjectsOfType(typeof(WorldParticleCollider)))
				particles.Collide(all);
		}

		static bool Moves(Collider c) => c is CharacterController || c.GetComponent<Rigidbody>() != null;

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
		{
			var found = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = c.bounds;
				if ((Vector3.Max(b.min, Vector3.Min(position, b.max)) - position).sqrMagnitude <= radius * radius) found.Add(c);
			}
			return found.ToArray();
		}
	}
}

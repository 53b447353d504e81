// Stand-in for Unity's physics: bodies move by their velocity (no gravity, no collision response); colliders are world
// axis-aligned boxes; queries and enter messages test those boxes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	public class PhysicMaterial : Object { }

	public class Rigidbody : Component
	{
		public Vector3 velocity, centerOfMass;
		public float mass = 1f, drag;
		public bool isKinematic, freezeRotation;
		public RigidbodyInterpolation interpolation;
		public Vector3 position { get => transform.position; set => transform.position = value; }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public PhysicMaterial material;
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		public abstract Bounds bounds { get; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds => Physics.WorldBox(transform, center, size);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
				return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
			}
		}
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public Collider collider;
		public Rigidbody rigidbody;
		public ContactPoint[] contacts;
		public Vector3 relativeVelocity;
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
	}

	public static class Physics
	{
		public const int AllLayers = -1;
		public const int DefaultRaycastLayers = ~(1 << 2);
		internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

		static List<Collider> Colliders(int layerMask)
		{
			return EngineLoop.Components<Collider>().FindAll(c => c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0);
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x < bmax.x && amax.x > bmin.x && amin.y < bmax.y && amax.y > bmin.y && amin.z < bmax.z && amax.z > bmin.z;
		}

		internal static void Step(float dt)
		{
			// Each body moves on its own in world space: parents first, so a child's move is not undone by its parent's.
			var moving = EngineLoop.Components<Rigidbody>().FindAll(rb => !rb.isKinematic);
			// Velocity is carried over unchanged: drag is never applied, and freezeRotation,
			// interpolation and centerOfMass have no effect in this stub, unlike Unity.
			var targets = moving.ConvertAll(rb => rb.position + rb.velocity * dt);
			foreach (int i in Enumerable.Range(0, moving.Count).OrderBy(i => Depth(moving[i].transform))) moving[i].position = targets[i];
			List<Collider> all = Colliders(AllLayers);
			var bounds = all.ConvertAll(c => c.bounds);
			var bodies = all.ConvertAll(c => c.attachedRigidbody);
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Rigidbody ra = bodies[i], rb = bodies[j];
					bool trigger = all[i].isTrigger || all[j].isTrigger;
					if (ra == rb || (!trigger && (!ra || ra.isKinematic) && (!rb || rb.isKinematic))) continue;
					if (!Overlap(bounds[i], bounds[j])) continue;
					var key = (all[i], all[j]);
					now.Add(key);
					// Only enter messages are sent. A pair that stays overlapping is skipped, and
					// one that separates just drops out of contacts, so OnTriggerStay/Exit and
					// OnCollisionStay/Exit never arrive, unlike Unity.
					if (contacts.Contains(key)) continue;
					if (trigger)
					{
						Send(all[i], ra, "OnTriggerEnter", all[j]);
						Send(all[j], rb, "OnTriggerEnter", all[i]);
						continue;
					}
					// The single contact point is the centre of the two boxes' overlap, not a
					// surface point from Unity's solver.
					Vector3 hit = (Vector3.Max(bounds[i].min, bounds[j].min) + Vector3.Min(bounds[i].max, bounds[j].max)) * 0.5f;
					var point = new[] { new ContactPoint { point = hit } };
					Vector3 va = ra ? ra.velocity : Vector3.zero, vb = rb ? rb.velocity : Vector3.zero;
					Send(all[i], ra, "OnCollisionEnter", new Collision { collider = all[j], rigidbody = rb, contacts = point, relativeVelocity = vb - va });
					Send(all[j], rb, "OnCollisionEnter", new Collision { collider = all[i], rigidbody = ra, contacts = point, relativeVelocity = va - vb });
				}
			contacts = now;
		}

		static int Depth(Transform t) => t.parent == null ? 0 : Depth(t.parent) + 1;

		static void Send(Collider self, Rigidbody body, string message, object arg)
		{
			EngineLoop.SendMessage(self.gameObject, message, arg);
			if (body && body.gameObject != self.gameObject) EngineLoop.SendMessage(body.gameObject, message, arg);
		}

		static Bounds Box(Vector3 center, Vector3 halfExtents, Quaternion orientation) =>
			Corners(Matrix4x4.TRS(center, orientation, Vector3.one), Vector3.zero, halfExtents * 2f);

		internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size) => Corners(t.localToWorldMatrix, center, size);

		static Bounds Corners(Matrix4x4 m, Vector3 center, Vector3 size)
		{
			var b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(m.MultiplyPoint3x4(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i >> 2) * 2 - 1))));
			return b;
		}

		public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = DefaultRaycastLayers)
		{
			Bounds box = Box(center, halfExtents, orientation.w == 0f && orientation.x == 0f && orientation.y == 0f && orientation.z == 0f ? Quaternion.identity : orientation);
			return Colliders(layerMask).Exists(c => Overlap(box, c.bounds));
		}

		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			Bounds box = Box(center, halfExtents, orientation);
			Vector3 dir = direction.normalized;
			foreach (Collider c in Colliders(layerMask))
			{
				Bounds b = c.bounds;
				if (Overlap(box, b)) continue;
				b.extents += box.extents;
				float enter = 0f, exit = maxDistance;
				for (int axis = 0; axis < 3 && enter <= exit; axis++)
				{
					if (Mathf.Abs(dir[axis]) < 1e-6f)
					{
						if (center[axis] <= b.min[axis] || center[axis] >= b.max[axis]) exit = -1f;
						continue;
					}
					float t1 = (b.min[axis] - center[axis]) / dir[axis], t2 = (b.max[axis] - center[axis]) / dir[axis];
					enter = Mathf.Max(enter, Mathf.Min(t1, t2));
					exit = Mathf.Min(exit, Mathf.Max(t1, t2));
				}
				if (enter <= exit) return true;
			}
			return false;
		}

		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers)
		{
			int count = 0;
			foreach (Collider c in Colliders(layerMask))
			{
				Bounds b = c.bounds;
				// Colliders are tested by their axis-aligned bounds, so a point in the corner of a
				// sphere's box counts as inside, where Unity tests the real shape.
				if (count < results.Length && (Vector3.Max(b.min, Vector3.Min(position, b.max)) - position).sqrMagnitude < radius * radius)
					results[count++] = c;
			}
			return count;
		}
	}
}

/*
 * Stand-in for the engine's simple physics (UnityEngine): box and sphere colliders, RaycastAll,
 * trigger messages (OnTriggerEnter, OnTriggerStay, OnTriggerExit) between a trigger and a body
 * with a Rigidbody, and rigidbodies that move by forces, drag and gravity. Layers by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Standin;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;

		internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy && gameObject.inScene; } }

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		/// <summary>Distance along the ray to the first point inside the collider, if it is hit.</summary>
		internal abstract bool Intersect(Ray ray, out float distance);

		/// <summary>The box the collider covers in the world, aligned with the axes.</summary>
		internal abstract void WorldBounds(out Vector3 min, out Vector3 max);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool Intersect(Ray ray, out float distance)
		{
			Transform t = transform;
			Vector3 origin = t.InverseTransformPoint(ray.origin) - center;
			Vector3 through = t.InverseTransformPoint(ray.origin + ray.direction) - center;
			Vector3 dir = through - origin;
			Vector3 half = size / 2;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z }, h = { half.x, half.y, half.z };
			distance = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < -h[i] || o[i] > h[i]) return false;
					continue;
				}
				float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
				tMin = Math.Max(tMin, Math.Min(t1, t2));
				tMax = Math.Min(tMax, Math.Max(t1, t2));
			}
			if (tMax < tMin || tMax < -1e-3f) return false;
			// An origin inside the box gives a hit at distance 0 in this stub. Unity's raycasts do
			// not report a collider that contains the ray origin.
			float along = Math.Max(tMin, 0);
			distance = (t.TransformPoint(origin + dir * along + center) - ray.origin).magnitude;
			return true;
		}

		internal override void WorldBounds(out Vector3 min, out Vector3 max)
		{
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = -min;
			Vector3 half = size / 2;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
				Vector3 w = transform.TransformPoint(corner);
				min = Vector3.Min(min, w);
				max = Vector3.Max(max, w);
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

		internal float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		internal override bool Intersect(Ray ray, out float distance)
		{
			Vector3 oc = ray.origin - WorldCenter;
			float r = WorldRadius;
			float b = Vector3.Dot(oc, ray.direction);
			float c = oc.sqrMagnitude - r * r;
			float disc = b * b - c;
			distance = 0;
			if (disc < 0) return false;
			float sq = (float)Math.Sqrt(disc);
			float t1 = -b - sq, t2 = -b + sq;
			if (t2 < 0) return false;
			// Likewise, a ray that starts inside the sphere hits it at distance 0 here, which
			// Unity would not report.
			distance = Math.Max(t1, 0);
			return true;
		}

		internal override void WorldBounds(out Vector3 min, out Vector3 max)
		{
			Vector3 r = Vector3.one * WorldRadius;
			min = WorldCenter - r;
			max = WorldCenter + r;
		}
	}

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1;
		public float drag;
		public bool useGravity = true;
		public bool isKinematic;

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: velocity += force / mass * Player.FrameTime; break;
				case ForceMode.Acceleration: velocity += force * Player.FrameTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}

		/// <summary>
		/// Bodies only move: nothing stops them at a solid collider and no OnCollision message is
		/// sent, unlike Unity's physics.
		/// </summary>
		internal void Integrate(float dt)
		{
			if (isKinematic) return;
			if (useGravity) velocity += Physics.gravity * dt;
			velocity *= Math.Max(0f, 1f - drag * dt);
			transform.position += velocity * dt;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;

		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		/// <summary>Built-in layers keep their numbers; a project layer gets the next free number when first named.</summary>
		public static int NameToLayer(string name)
		{
			int i = names.IndexOf(name);
			if (i >= 0) return i;
			// An unknown name is added as a new layer and its number returned. Unity returns -1
			// for a layer name that is not defined.
			names.Add(name);
			return names.Count - 1;
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 2;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

		internal static void Clear() { touching.Clear(); }

		static IEnumerable<Collider> LiveColliders()
		{
			foreach (GameObject go in Player.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					Collider col = c as Collider;
					if (col != null && col.Live) yield return col;
				}
			}
		}

		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray.origin, ray.direction, float.PositiveInfinity); }

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray.origin, ray.direction, maxDistance); }

		/// <summary>Every collider the ray passes through within the distance, nearest first.</summary>
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
		{
			Ray ray = new Ray(origin, direction);
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in LiveColliders())
			{
				if (c.gameObject.layer == IgnoreRaycastLayer) continue;
				float d;
				if (c.Intersect(ray, out d) && d <= maxDistance)
				{
					hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
				}
			}
			// Hits are sorted nearest first here; Unity guarantees no order for RaycastAll.
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			RaycastHit[] hits = RaycastAll(ray.origin, ray.direction, maxDistance);
			hit = hits.FirstOrDefault();
			return hits.Length > 0;
		}

		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity); }

		static bool Overlap(Collider a, Collider b)
		{
			SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
			if (sa != null && sb != null)
			{
				return (sa.WorldCenter - sb.WorldCenter).magnitude <= sa.WorldRadius + sb.WorldRadius;
			}
			// Any pair other than two spheres is tested by the axis-aligned boxes around them. A
			// rotated box, or a sphere against a box, can therefore overlap here where Unity's
			// exact shapes would not.
			Vector3 amin, amax, bmin, bmax;
			a.WorldBounds(out amin, out amax);
			b.WorldBounds(out bmin, out bmax);
			return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
		}

		static void Notify(Collider self, Collider other, string message)
		{
			HashSet<GameObject> receivers = new HashSet<GameObject> { self.gameObject };
			Rigidbody body = self.attachedRigidbody;
			if (body != null) receivers.Add(body.gameObject);
			foreach (GameObject go in receivers)
			{
				foreach (Component c in go.components.ToList())
				{
					// This stub skips disabled scripts. Unity sends trigger messages to disabled
					// MonoBehaviours too.
					if (c is MonoBehaviour && ((MonoBehaviour)c).enabled && !c.destroyed && !other.destroyed) Player.Send(c, message, other);
				}
			}
		}

		/// <summary>Moves the bodies, then sends trigger messages for pairs that start, go on or stop touching.</summary>
		internal static void Step(float dt)
		{
			List<Collider> colliders = LiveColliders().ToList();
			foreach (Rigidbody body in colliders.Select(c => c.attachedRigidbody).Where(b => b != null).Distinct().ToList())
			{
				body.Integrate(dt);
			}
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || (ra != null && ra == rb)) continue;
					if (Overlap(a, b)) now.Add(Tuple.Create(a, b));
				}
			}
			HashSet<Tuple<Collider, Collider>> before = touching;
			touching = now;
			foreach (Tuple<Collider, Collider> p in now)
			{
				string message = before.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter";
				Notify(p.Item1, p.Item2, message);
				Notify(p.Item2, p.Item1, message);
			}
			foreach (Tuple<Collider, Collider> p in before)
			{
				if (now.Contains(p) || p.Item1.destroyed || p.Item2.destroyed) continue;
				Notify(p.Item1, p.Item2, "OnTriggerExit");
				Notify(p.Item2, p.Item1, "OnTriggerExit");
			}
		}
	}
}

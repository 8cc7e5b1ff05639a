// Stand-in for Unity's physics (colliders, rigidbodies, raycasts, trigger and collision messages), written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, Impulse }

	public abstract class Collider : Component
	{
		public bool isTrigger;

		public bool enabled { get { return enabledRaw; } set { SetEnabled(value); } }

		/// <summary>The Rigidbody on this object or the nearest parent holding one.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		/// <summary>World-space axis-aligned box around the collider.</summary>
		public abstract Bounds bounds { get; }

		/// <summary>World-space sphere of a SphereCollider; false for boxes, which are tested by their bounds.</summary>
		internal virtual bool GetSphere(out Vector3 center, out float radius)
		{
			center = Vector3.zero;
			radius = 0f;
			return false;
		}

		internal override void EngineEnable() { Physics.colliders.Add(this); }
		internal override void EngineDisable() { Physics.colliders.Remove(this); }
	}

	/// <summary>Tested as the world box that encloses it, so a box turned by 90 degrees is exact.</summary>
	public class BoxCollider : Collider
	{
		Vector3 m_Center = Vector3.zero;
		Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		public override Bounds bounds
		{
			get
			{
				Transform t = transform;
				Vector3 s = t.lossyScale;
				Quaternion r = t.rotation;
				Vector3 ax = Abs(r * new Vector3(m_Size.x * s.x * 0.5f, 0f, 0f));
				Vector3 ay = Abs(r * new Vector3(0f, m_Size.y * s.y * 0.5f, 0f));
				Vector3 az = Abs(r * new Vector3(0f, 0f, m_Size.z * s.z * 0.5f));
				return new Bounds(t.TransformPoint(m_Center), (ax + ay + az) * 2f);
			}
		}

		static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
	}

	public class SphereCollider : Collider
	{
		Vector3 m_Center = Vector3.zero;
		float m_Radius = 0.5f;

		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		public override Bounds bounds
		{
			get
			{
				GetSphere(out Vector3 c, out float r);
				return new Bounds(c, Vector3.one * (2f * r));
			}
		}

		internal override bool GetSphere(out Vector3 center, out float radius)
		{
			Vector3 s = transform.lossyScale;
			radius = m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
			center = transform.TransformPoint(m_Center);
			return true;
		}
	}

	public class Rigidbody : Component
	{
		float m_Mass = 1f;
		bool m_IsKinematic;
		float m_LinearDamping;
		[NonSerialized] Vector3 m_Velocity;
		// Forces wait for the next physics step, as in Unity.
		[NonSerialized] Vector3 pendingForce, pendingVelocityChange;

		public float mass { get { return m_Mass; } set { m_Mass = Mathf.Max(value, 1e-7f); } }
		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
		public float linearDamping { get { return m_LinearDamping; } set { m_LinearDamping = Mathf.Max(value, 0f); } }
		public Vector3 linearVelocity { get { return m_Velocity; } set { m_Velocity = value; } }

		public Vector3 position { get { return transform.position; } }

		/// <summary>Ignored on kinematic or inactive bodies.</summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (m_IsKinematic || !IsRunning) return;
			if (mode == ForceMode.Impulse) pendingVelocityChange += force / m_Mass;
			else pendingForce += force;
		}

		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			AddForce(transform.TransformDirection(force), mode);
		}

		/// <summary>Applies the waiting forces, then damping, to the velocity.</summary>
		internal void Integrate(float dt)
		{
			Vector3 v = m_Velocity + pendingVelocityChange + pendingForce / m_Mass * dt;
			ClearForces();
			m_Velocity = v * Mathf.Max(0f, 1f - dt * m_LinearDamping);
		}

		internal void ClearForces()
		{
			pendingForce = pendingVelocityChange = Vector3.zero;
		}

		internal override void EngineEnable() { Physics.bodies.Add(this); }
		internal override void EngineDisable() { Physics.bodies.Remove(this); ClearForces(); }
	}

	public struct RaycastHit
	{
		Collider m_Collider;
		Vector3 m_Point, m_Normal;
		float m_Distance;

		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
		{
			m_Collider = collider;
			m_Point = point;
			m_Normal = normal;
			m_Distance = distance;
		}

		public Collider collider { get { return m_Collider; } }
		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
		public float distance { get { return m_Distance; } }
	}

	public struct ContactPoint
	{
		readonly Vector3 m_Point;

		internal ContactPoint(Vector3 point) { m_Point = point; }

		public Vector3 point { get { return m_Point; } }
	}

	/// <summary>What each side of a collision is told: where the two met.</summary>
	public class Collision
	{
		readonly ContactPoint[] m_Contacts;

		internal Collision(Vector3 point)
		{
			m_Contacts = new[] { new ContactPoint(point) };
		}

		public ContactPoint[] contacts { get { return m_Contacts; } }
	}

	/// <summary>
	/// Raycasts skip trigger colliders (as with Unity's "Queries Hit Triggers" off): every caller in the game
	/// uses a hit as a solid surface, a target or a line-of-sight blocker, never a trigger zone.
	/// </summary>
	public static class Physics
	{
		const int AllLayers = ~0;
		// Shapes closer than this touch: they neither collide again nor pass into each other.
		const float Skin = 0.001f;

		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		static List<(Collider, Collider)> triggerPairs = new List<(Collider, Collider)>();

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook()
		{
			EngineLoop.PhysicsStep += Step;
			EngineLoop.OnReset += Reset;
		}

		static void Reset(float unused)
		{
			colliders.Clear();
			bodies.Clear();
			triggerPairs.Clear();
		}

		// ---- raycasts ----

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = AllLayers)
		{
			return Cast(origin, direction, maxDistance, layerMask, out RaycastHit unused);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = AllLayers)
		{
			return Cast(origin, direction, maxDistance, layerMask, out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = AllLayers)
		{
			return Cast(ray.origin, ray.direction, maxDistance, layerMask, out hitInfo);
		}

		/// <summary>Nearest hit among running, non-trigger colliders on the mask's layers; a collider holding the origin is not hit.</summary>
		static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			float length = direction.magnitude;
			if (length <= Vector3.kEpsilon || !(maxDistance >= 0f)) return false;
			Vector3 dir = direction / length;
			bool found = false;
			foreach (Collider c in colliders)
			{
				if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float t;
				Vector3 normal;
				bool touched = c.GetSphere(out Vector3 center, out float radius)
					? RaySphere(origin, dir, center, radius, out t, out normal)
					: RayBox(origin, dir, c.bounds, out t, out normal);
				if (!touched || t > maxDistance || (found && t >= hit.distance)) continue;
				hit = new RaycastHit(c, origin + dir * t, normal, t);
				found = true;
			}
			return found;
		}

		/// <summary>First entry of origin + d*t (t >= 0) into the box; false when the origin is inside or it misses.</summary>
		static bool RayBox(Vector3 origin, Vector3 d, Bounds box, out float t, out Vector3 normal)
		{
			t = 0f;
			normal = Vector3.zero;
			Vector3 min = box.min, max = box.max;
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (d[i] == 0f)
				{
					if (origin[i] < min[i] || origin[i] > max[i]) return false;
					continue;
				}
				float t0 = (min[i] - origin[i]) / d[i], t1 = (max[i] - origin[i]) / d[i];
				if (t0 > t1)
				{
					float swap = t0; t0 = t1; t1 = swap;
				}
				if (t0 > enter)
				{
					enter = t0;
					axis = i;
				}
				if (t1 < exit) exit = t1;
			}
			if (axis < 0 || enter <= 0f || enter > exit) return false;
			t = enter;
			normal[axis] = d[axis] > 0f ? -1f : 1f;
			return true;
		}

		/// <summary>First entry of origin + d*t (t >= 0) into the sphere; false when the origin is inside or it misses.</summary>
		static bool RaySphere(Vector3 origin, Vector3 d, Vector3 center, float radius, out float t, out Vector3 normal)
		{
			t = 0f;
			normal = Vector3.zero;
			Vector3 m = origin - center;
			float a = Vector3.Dot(d, d), b = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - radius * radius;
			if (c < 0f || b > 0f || a == 0f) return false;
			float disc = b * b - a * c;
			if (disc < 0f) return false;
			t = (-b - Mathf.Sqrt(disc)) / a;
			if (t < 0f) t = 0f;
			normal = (origin + d * t - center).normalized;
			return true;
		}

		// ---- the step ----

		static void Step(float dt)
		{
			if (dt <= 0f) return;
			foreach (Rigidbody body in bodies.ToArray())
			{
				if (!body.IsRunning) continue;
				if (body.isKinematic)
				{
					body.ClearForces();
					continue;
				}
				body.Integrate(dt);
				Move(body, dt);
			}
			UpdateTriggers();
		}

		/// <summary>Moves a body by its velocity; touching contacts take away the part pushing into them, and a new
		/// contact stops the body there with OnCollisionEnter to both sides.</summary>
		static void Move(Rigidbody body, float dt)
		{
			if (body.linearVelocity.sqrMagnitude == 0f) return;
			var own = new List<Collider>();
			var others = new List<Collider>();
			foreach (Collider c in colliders)
			{
				if (c.isTrigger) continue;
				if (c.attachedRigidbody == body) own.Add(c);
				else others.Add(c);
			}

			Vector3 v = body.linearVelocity;
			for (int pass = 0; pass < 2; pass++)
			{
				foreach (Collider a in own)
				{
					foreach (Collider b in others)
					{
						if (!Touching(a, b, out Vector3 n)) continue;
						float into = Vector3.Dot(v, n);
						if (into < 0f) v -= n * into;
					}
				}
			}
			body.linearVelocity = v;

			Vector3 step = v * dt;
			float first = 1f;
			Collider hitOwn = null, hitOther = null;
			foreach (Collider a in own)
			{
				foreach (Collider b in others)
				{
					if (Touching(a, b, out Vector3 unused)) continue;
					if (Sweep(a, b, step, out float s) && s < first)
					{
						first = s;
						hitOwn = a;
						hitOther = b;
					}
				}
			}
			body.transform.position += step * first;
			if (hitOther == null) return;

			var collision = new Collision(ContactPointOf(hitOwn, hitOther));
			// Handlers still read the body's velocity at impact; it stops afterwards unless a handler set a new one.
			SendMessage(hitOwn, "OnCollisionEnter", collision);
			SendMessage(hitOther, "OnCollisionEnter", collision);
			if (body.linearVelocity == v) body.linearVelocity = Vector3.zero;
		}

		/// <summary>When a moves by d, the fraction s in [0, 1] at which it first meets b.</summary>
		static bool Sweep(Collider a, Collider b, Vector3 d, out float s)
		{
			bool sa = a.GetSphere(out Vector3 ca, out float ra), sb = b.GetSphere(out Vector3 cb, out float rb);
			bool hit;
			if (sa && sb)
			{
				hit = RaySphere(ca, d, cb, ra + rb, out s, out Vector3 unused);
			}
			else if (sa)
			{
				Bounds box = b.bounds;
				box.Expand(2f * ra);
				hit = RayBox(ca, d, box, out s, out Vector3 unused);
			}
			else if (sb)
			{
				Bounds box = a.bounds;
				box.Expand(2f * rb);
				hit = RayBox(cb, -d, box, out s, out Vector3 unused);
			}
			else
			{
				Bounds mine = a.bounds, box = b.bounds;
				box.Expand(mine.size);
				hit = RayBox(mine.center, d, box, out s, out Vector3 unused);
			}
			return hit && s <= 1f;
		}

		/// <summary>True when a and b overlap or lie within Skin; normal points from b toward a.</summary>
		static bool Touching(Collider a, Collider b, out Vector3 normal)
		{
			bool sa = a.GetSphere(out Vector3 ca, out float ra), sb = b.GetSphere(out Vector3 cb, out float rb);
			if (sa && sb)
			{
				Vector3 diff = ca - cb;
				float dist = diff.magnitude;
				normal = dist > 1e-6f ? diff / dist : Vector3.up;
				return dist <= ra + rb + Skin;
			}
			if (sa) return SphereTouchesBox(ca, ra, b.bounds, out normal);
			if (sb)
			{
				bool touching = SphereTouchesBox(cb, rb, a.bounds, out normal);
				normal = -normal;
				return touching;
			}
			Bounds A = a.bounds, B = b.bounds;
			normal = Vector3.zero;
			int axis = 0;
			float least = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float overlap = Mathf.Min(A.max[i], B.max[i]) - Mathf.Max(A.min[i], B.min[i]);
				if (overlap < -Skin) return false;
				if (overlap < least)
				{
					least = overlap;
					axis = i;
				}
			}
			normal[axis] = A.center[axis] >= B.center[axis] ? 1f : -1f;
			return true;
		}

		/// <summary>Normal points from the box toward the sphere's center.</summary>
		static bool SphereTouchesBox(Vector3 center, float radius, Bounds box, out Vector3 normal)
		{
			normal = Vector3.zero;
			Vector3 diff = center - box.ClosestPoint(center);
			float dist = diff.magnitude;
			if (dist > radius + Skin) return false;
			if (dist > 1e-6f)
			{
				normal = diff / dist;
				return true;
			}
			// The center is inside the box: push out through the nearest face.
			int axis = 0;
			float least = float.PositiveInfinity, sign = 1f;
			for (int i = 0; i < 3; i++)
			{
				float below = center[i] - box.min[i], above = box.max[i] - center[i];
				if (below < least)
				{
					least = below;
					axis = i;
					sign = -1f;
				}
				if (above < least)
				{
					least = above;
					axis = i;
					sign = 1f;
				}
			}
			normal[axis] = sign;
			return true;
		}

		static Vector3 ContactPointOf(Collider a, Collider b)
		{
			bool sa = a.GetSphere(out Vector3 ca, out float ra), sb = b.GetSphere(out Vector3 cb, out float rb);
			if (sa && sb) return cb + (ca - cb).normalized * rb;
			if (sa) return b.bounds.ClosestPoint(ca);
			if (sb) return a.bounds.ClosestPoint(cb);
			Bounds A = a.bounds, B = b.bounds;
			return (Vector3.Max(A.min, B.min) + Vector3.Min(A.max, B.max)) * 0.5f;
		}

		static bool Overlapping(Collider a, Collider b)
		{
			bool sa = a.GetSphere(out Vector3 ca, out float ra), sb = b.GetSphere(out Vector3 cb, out float rb);
			if (sa && sb) return (ca - cb).sqrMagnitude <= (ra + rb) * (ra + rb);
			if (sa) return b.bounds.SqrDistance(ca) <= ra * ra;
			if (sb) return a.bounds.SqrDistance(cb) <= rb * rb;
			return a.bounds.Intersects(b.bounds);
		}

		// ---- triggers ----

		/// <summary>Enter on the first step two colliders overlap, Stay on each later one, Exit when they part or
		/// one stops running. A pair needs a trigger and a Rigidbody on at least one side, and two different bodies.</summary>
		static void UpdateTriggers()
		{
			Collider[] list = colliders.ToArray();
			Rigidbody[] attached = Array.ConvertAll(list, c => c.attachedRigidbody);
			var now = new List<(Collider, Collider)>();
			for (int i = 0; i < list.Length; i++)
			{
				for (int j = i + 1; j < list.Length; j++)
				{
					Collider a = list[i], b = list[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (attached[i] == null && attached[j] == null) continue;
					if (attached[i] == attached[j] || a.gameObject == b.gameObject) continue;
					if (Overlapping(a, b)) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
				}
			}

			var before = new HashSet<(Collider, Collider)>(triggerPairs);
			var kept = new List<(Collider, Collider)>();
			foreach ((Collider a, Collider b) in now)
			{
				if (!a.IsRunning || !b.IsRunning) continue;
				kept.Add((a, b));
				string message = before.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
				SendMessage(a, message, b);
				SendMessage(b, message, a);
			}
			var after = new HashSet<(Collider, Collider)>(kept);
			List<(Collider, Collider)> ended = triggerPairs.FindAll(p => !after.Contains(p));
			triggerPairs = kept;
			foreach ((Collider a, Collider b) in ended)
			{
				SendMessage(a, "OnTriggerExit", b);
				SendMessage(b, "OnTriggerExit", a);
			}
		}

		/// <summary>To every MonoBehaviour on the collider's object and on its Rigidbody's object, disabled ones
		/// included as in Unity; nothing goes to an object that is gone or inactive.</summary>
		static void SendMessage(Collider self, string message, object arg)
		{
			GameObject go = self.gameObject;
			if (go == null || !go.activeInHierarchy) return;
			Rigidbody body = self.attachedRigidbody;
			SendToObject(go, message, arg);
			if (body != null && body.gameObject != go && body.gameObject.activeInHierarchy) SendToObject(body.gameObject, message, arg);
		}

		static void SendToObject(GameObject go, string message, object arg)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.destroyed) Messages.Send(mb, message, new[] { arg });
			}
		}
	}
}

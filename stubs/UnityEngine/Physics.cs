// Plain stand-in for UnityEngine, written from this project's calls.
// Physics: box and sphere colliders in world space (boxes follow rotation), raycasts, OverlapSphere, trigger and collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		[NonSerialized] internal int id = ++count;
		static int count;
		int shaped = -1;
		internal Vector3 c, h, ext;
		internal Quaternion q = Quaternion.identity;
		internal float r;

		// World shape: c center; box: q rotation, h half size; sphere: r radius; ext: half size of the world-aligned box around it.
		internal virtual void Shape() { }
		internal virtual bool Same() { return true; }
		internal virtual Vector3 Closest(Vector3 p) { return p; }
		internal virtual bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 n) { t = 0f; n = Vector3.zero; return false; }

		// The world shape is computed again only when the collider or a transform up its hierarchy changed.
		internal void Refresh()
		{
			bool same = Same();
			for (Transform t = transform; same && (object)t != null; t = t.parentT) same = t.stamp <= shaped;
			if (same) return;
			shaped = Transform.clock;
			Shape();
			ext = h == Vector3.zero ? new Vector3(r, r, r) : Abs(q * new Vector3(h.x, 0f, 0f)) + Abs(q * new Vector3(0f, h.y, 0f)) + Abs(q * new Vector3(0f, 0f, h.z));
		}

		internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		Vector3 lastCenter, lastSize;

		internal override bool Same() { return center == lastCenter && size == lastSize; }

		internal override void Shape()
		{
			lastCenter = center;
			lastSize = size;
			c = transform.TransformPoint(center);
			q = transform.rotation;
			h = Abs(Vector3.Scale(size, transform.lossyScale)) * 0.5f;
			r = 0f;
		}

		internal override Vector3 Closest(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(q) * (p - c);
			return c + q * new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
		}

		// Slab test in the box's frame; a ray starting inside does not hit, as in the engine.
		internal override bool Ray(Vector3 origin, Vector3 dir, out float t, out Vector3 n)
		{
			Quaternion inv = Quaternion.Inverse(q);
			Vector3 lo = inv * (origin - c), ld = inv * dir;
			float[] o = { lo.x, lo.y, lo.z }, d = { ld.x, ld.y, ld.z }, e = { h.x, h.y, h.z };
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = 0;
			float sign = 1f;
			t = 0f;
			n = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (Math.Abs(o[i]) > e[i]) return false;
					continue;
				}
				float a = (-e[i] - o[i]) / d[i], b = (e[i] - o[i]) / d[i];
				if (Math.Min(a, b) > near)
				{
					near = Math.Min(a, b);
					axis = i;
					sign = -Math.Sign(d[i]);
				}
				far = Math.Min(far, Math.Max(a, b));
			}
			if (near > far || near < 0f) return false;
			t = near;
			n = q * new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		Vector3 lastCenter;
		float lastRadius;

		internal override bool Same() { return center == lastCenter && radius == lastRadius; }

		internal override void Shape()
		{
			Vector3 s = Abs(transform.lossyScale);
			lastCenter = center;
			lastRadius = radius;
			c = transform.TransformPoint(center);
			r = radius * Math.Max(s.x, Math.Max(s.y, s.z));
			h = Vector3.zero;
		}

		internal override Vector3 Closest(Vector3 p)
		{
			Vector3 v = p - c;
			return v.magnitude <= r ? p : c + v.normalized * r;
		}

		internal override bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 n)
		{
			Vector3 m = o - c;
			float b = Vector3.Dot(m, d), k = m.sqrMagnitude - r * r, disc = b * b - k;
			t = -b - (float)Math.Sqrt(Math.Max(disc, 0f));
			n = (o + d * t - c).normalized;
			return k > 0f && b < 0f && disc >= 0f;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		internal static List<Collider> colliders = new List<Collider>();
		internal static HashSet<(Collider, Collider)> pairs = new HashSet<(Collider, Collider)>();
		const float Skin = 1e-4f;

		static List<Collider> Active(int mask)
		{
			List<Collider> l = new List<Collider>();
			colliders.RemoveAll(c => c.destroyed);
			foreach (Collider c in colliders)
			{
				if (c.enabled && !c.destroyed && (mask >> c.gameObject.layer & 1) != 0 && c.gameObject.activeInHierarchy)
				{
					c.Refresh();
					l.Add(c);
				}
			}
			return l;
		}

		/// <summary>
		/// With the default mask of -1 every layer is tested, unlike Unity, whose default raycast
		/// mask leaves out the Ignore Raycast layer.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -1)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			bool found = false;
			if (d == Vector3.zero) return false;
			foreach (Collider c in Active(layerMask))
			{
				Vector3 m = c.c - origin;
				float along = Vector3.Dot(m, d);
				if (m.sqrMagnitude - along * along > c.ext.sqrMagnitude) continue;
				if (c.Ray(origin, d, out float t, out Vector3 n) && t <= maxDistance && (!found || t < hitInfo.distance))
				{
					hitInfo = new RaycastHit { collider = c, distance = t, point = origin + d * t, normal = n };
					found = true;
				}
			}
			return found;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
		{
			return Active(layerMask).FindAll(c => (c.c - position).magnitude <= radius + c.ext.magnitude && (c.Closest(position) - position).magnitude <= radius).ToArray();
		}

		static bool Overlap(Collider a, Collider b)
		{
			if (b.h == Vector3.zero) return (a.Closest(b.c) - b.c).magnitude < b.r - Skin;
			if (a.h == Vector3.zero) return (b.Closest(a.c) - a.c).magnitude < a.r - Skin;
			// Two boxes count as touching when their world-aligned enclosing boxes overlap, so
			// rotated boxes can report contact where Unity, which tests the exact shapes, would
			// not.
			Vector3 d = Collider.Abs(a.c - b.c), e = a.ext + b.ext;
			return d.x < e.x - Skin && d.y < e.y - Skin && d.z < e.z - Skin;
		}

		static bool Related(Transform a, Transform b)
		{
			for (Transform t = a; t != null; t = t.parentT) if (t == b) return true;
			for (Transform t = b; t != null; t = t.parentT) if (t == a) return true;
			return false;
		}

		// After each fixed step: OnTriggerEnter/Stay/Exit when one of a pair is a trigger, OnCollisionEnter for two solid ones.
		internal static void Step()
		{
			List<Collider> all = Active(-1);
			all.Sort((a, b) => (a.c.x - a.ext.x).CompareTo(b.c.x - b.ext.x));
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count && all[j].c.x - all[j].ext.x < all[i].c.x + all[i].ext.x; j++)
				{
					Collider a = all[i].id < all[j].id ? all[i] : all[j], b = a == all[i] ? all[j] : all[i];
					Vector3 d = Collider.Abs(a.c - b.c), e = a.ext + b.ext;
					// Pairs get messages even when neither object has a Rigidbody, unlike Unity,
					// which sends trigger and collision messages only when a Rigidbody takes part.
					if (d.y < e.y && d.z < e.z && !Related(a.transform, b.transform) && Overlap(a, b)) now.Add((a, b));
				}
			}
			foreach ((Collider a, Collider b) in now)
			{
				bool stay = pairs.Contains((a, b));
				if (a.isTrigger || b.isTrigger)
				{
					Send(a, b, stay ? "OnTriggerStay" : "OnTriggerEnter");
				}
				else if (!stay)
				{
					// Only OnCollisionEnter is sent here; OnCollisionStay and OnCollisionExit
					// never are, and solid colliders are not pushed apart, unlike Unity.
					Send(a, b, "OnCollisionEnter");
				}
			}
			foreach ((Collider a, Collider b) in pairs)
			{
				if (!now.Contains((a, b)) && (a.isTrigger || b.isTrigger) && Live(a) && Live(b)) Send(a, b, "OnTriggerExit");
			}
			pairs = now;
		}

		static bool Live(Collider c) { return c.enabled && !c.destroyed && c.gameObject.activeInHierarchy; }

		static void Send(Collider a, Collider b, string message)
		{
			bool collision = message == "OnCollisionEnter";
			if (Live(a) && Live(b)) a.gameObject.SendMessage(message, collision ? Hit(a, b) : (object)b, SendMessageOptions.DontRequireReceiver);
			if (Live(a) && Live(b)) b.gameObject.SendMessage(message, collision ? Hit(b, a) : (object)a, SendMessageOptions.DontRequireReceiver);
		}

		static Collision Hit(Collider self, Collider other)
		{
			Vector3 p = other.Closest(self.c), n = (self.c - p).normalized;
			return new Collision { collider = other, contacts = new[] { new ContactPoint { point = p, normal = n == Vector3.zero ? Vector3.up : n } } };
		}
	}
}

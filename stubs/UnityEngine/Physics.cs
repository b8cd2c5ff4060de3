// Stands in for the Unity engine's physics queries and contact messages: Physics (Raycast,
// OverlapSphere, the fixed step), RaycastHit, Collision, ContactPoint. Every shape is its collider's world
// axis-aligned box; overlapping boxes are contacts, and nothing is pushed apart.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

	public struct RaycastHit
	{
		Vector3 m_point, m_normal;
		float m_distance;
		Collider m_collider;

		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
		{
			m_collider = collider; m_point = point; m_normal = normal; m_distance = distance;
		}

		public Vector3 point { get { return m_point; } set { m_point = value; } }
		public Vector3 normal { get { return m_normal; } set { m_normal = value; } }
		public float distance { get { return m_distance; } set { m_distance = value; } }
		public Collider collider { get { return m_collider; } }
		public Transform transform
		{
			get
			{
				if(m_collider == null) return null;
				Rigidbody rb = m_collider.attachedRigidbody;
				return rb != null ? rb.transform : m_collider.transform;
			}
		}
	}

	public struct ContactPoint
	{
		Vector3 m_point, m_normal;
		Collider m_thisCollider, m_otherCollider;
		float m_separation;

		internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider, float separation)
		{
			m_point = point; m_normal = normal; m_thisCollider = thisCollider; m_otherCollider = otherCollider; m_separation = separation;
		}

		public Vector3 point { get { return m_point; } }
		public Vector3 normal { get { return m_normal; } }
		public Collider thisCollider { get { return m_thisCollider; } }
		public Collider otherCollider { get { return m_otherCollider; } }
		public float separation { get { return m_separation; } }
	}

	// what one side of a contact is told about the other side
	public class Collision
	{
		Collider m_collider;
		Rigidbody m_rigidbody;
		ContactPoint[] m_contacts;
		Vector3 m_relativeVelocity;

		internal Collision(Collider other, ContactPoint[] contacts, Vector3 relativeVelocity)
		{
			m_collider = other;
			m_rigidbody = other != null ? other.attachedRigidbody : null;
			m_contacts = contacts;
			m_relativeVelocity = relativeVelocity;
		}

		public Collider collider { get { return m_collider; } }
		public GameObject gameObject { get { return m_rigidbody != null ? m_rigidbody.gameObject : (m_collider != null ? m_collider.gameObject : null); } }
		public Transform transform { get { return m_rigidbody != null ? m_rigidbody.transform : (m_collider != null ? m_collider.transform : null); } }
		public ContactPoint[] contacts { get { return m_contacts; } }
		public Vector3 relativeVelocity { get { return m_relativeVelocity; } }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public static bool queriesHitTriggers = true;
		static readonly HashSet<int> s_ignoredLayerPairs = new HashSet<int>();

		// The layer collision matrix of the project's physics settings: colliders on these layers never touch.
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			// The layers are not range-checked here, while Unity rejects layer numbers outside 0
			// to 31.
			int key = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
			if(ignore) s_ignoredLayerPairs.Add(key); else s_ignoredLayerPairs.Remove(key);
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			return s_ignoredLayerPairs.Contains(Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2));
		}

		// ---- queries ----

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask, queryTriggerInteraction);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach(RaycastHit h in Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction))
			{
				if(!found || h.distance < hitInfo.distance) hitInfo = h;
				found = true;
			}
			return found;
		}
		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Raycast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			List<Collider> result = new List<Collider>();
			foreach(Collider c in LiveColliders())
			{
				if(!Matches(c, layerMask, queryTriggerInteraction)) continue;
				if(c.bounds.SqrDistance(position) <= radius * radius) result.Add(c);
			}
			return result.ToArray();
		}

		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction qti)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if(direction.sqrMagnitude < 1e-12f) return hits;
			Vector3 dir = direction.normalized;
			foreach(Collider c in LiveColliders())
			{
				if(!Matches(c, layerMask, qti)) continue;
				float d;
				Vector3 n;
				if(RayBox(origin, dir, c.bounds, out d, out n) && d <= maxDistance)
					hits.Add(new RaycastHit(c, origin + dir * d, n, d));
			}
			return hits;
		}

		static bool Matches(Collider c, int layerMask, QueryTriggerInteraction qti)
		{
			if((layerMask & (1 << c.gameObject.layer)) == 0) return false;
			if(c.isTrigger)
			{
				if(qti == QueryTriggerInteraction.Ignore) return false;
				if(qti == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers) return false;
			}
			return true;
		}

		// slab test against a box; a ray starting inside the box does not hit it (as in Unity)
		internal static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 lo = b.min, hi = b.max;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			for(int i = 0; i < 3; i++)
			{
				if(Math.Abs(d[i]) < 1e-12f)
				{
					if(o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if(t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if(t1 > tmin) { tmin = t1; axis = i; }
				if(t2 < tmax) tmax = t2;
				if(tmin > tmax) return false;
			}
			if(axis < 0 || tmin < 0f) return false;
			distance = tmin;
			normal[axis] = d[axis] > 0f ? -1f : 1f;
			return true;
		}

		// enabled colliders on active objects
		static List<Collider> LiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach(Collider c in Object.FindObjectsOfType<Collider>())
				if(c != null && c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
			return list;
		}

		// ---- the fixed step ----

		class Contact
		{
			public Collider a, b;
			public bool trigger;
		}

		static Dictionary<long, Contact> s_contacts = new Dictionary<long, Contact>();

		static long Key(Collider a, Collider b) { return ((long)a.GetInstanceID() << 32) ^ (uint)b.GetInstanceID(); }

		// called by the player loop once per fixed step, after FixedUpdate
		public static void Simulate(float step)
		{
			foreach(Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
				if(rb != null && rb.gameObject.activeInHierarchy) rb.Step(step);

			List<Collider> cols = LiveColliders();
			int n = cols.Count;
			Bounds[] bounds = new Bounds[n];
			Rigidbody[] bodies = new Rigidbody[n];
			for(int i = 0; i < n; i++) { bounds[i] = cols[i].bounds; bodies[i] = cols[i].attachedRigidbody; }
			// sweep along z: sort by the boxes' near end
			int[] order = new int[n];
			for(int i = 0; i < n; i++) order[i] = i;
			Array.Sort(order, (p, q) => bounds[p].min.z.CompareTo(bounds[q].min.z));

			Dictionary<long, Contact> now = new Dictionary<long, Contact>();
			for(int oi = 0; oi < n; oi++)
			{
				int i = order[oi];
				float maxZ = bounds[i].max.z;
				for(int oj = oi + 1; oj < n; oj++)
				{
					int j = order[oj];
					if(bounds[j].min.z > maxZ) break;
					if(!bounds[i].Intersects(bounds[j])) continue;
					Rigidbody ri = bodies[i], rj = bodies[j];
					if(ri == null && rj == null) continue;
					if(ri != null && ri == rj) continue;
					if(GetIgnoreLayerCollision(cols[i].gameObject.layer, cols[j].gameObject.layer)) continue;
					bool trigger = cols[i].isTrigger || cols[j].isTrigger;
					// contacts between solid colliders need a body that physics moves
					if(!trigger && (ri == null || ri.isKinematic) && (rj == null || rj.isKinematic)) continue;
					Collider a = cols[i], b = cols[j];
					if(a.GetInstanceID() > b.GetInstanceID()) { Collider t = a; a = b; b = t; }
					now[Key(a, b)] = new Contact { a = a, b = b, trigger = trigger };
				}
			}

			Dictionary<long, Contact> before = s_contacts;
			s_contacts = now;
			foreach(KeyValuePair<long, Contact> kv in now)
			{
				Contact c = kv.Value;
				Contact old;
				bool stay = before.TryGetValue(kv.Key, out old) && old.trigger == c.trigger;
				if(!stay && old != null) Send(old, "Exit");
				Send(c, stay ? "Stay" : "Enter");
			}
			// As in Unity, a pair ends without an exit message when one side was destroyed, deactivated or disabled.
			foreach(KeyValuePair<long, Contact> kv in before)
				if(!now.ContainsKey(kv.Key) && Live(kv.Value.a) && Live(kv.Value.b)) Send(kv.Value, "Exit");
		}

		static bool Live(Collider c)
		{
			return c != null && c.enabled && c.gameObject.activeInHierarchy;
		}

		static void Send(Contact c, string phase)
		{
			if(c.trigger)
			{
				SendTo(c.a, "OnTrigger" + phase, c.b);
				SendTo(c.b, "OnTrigger" + phase, c.a);
			}
			else
			{
				SendTo(c.a, "OnCollision" + phase, MakeCollision(c.a, c.b, phase != "Exit"));
				SendTo(c.b, "OnCollision" + phase, MakeCollision(c.b, c.a, phase != "Exit"));
			}
		}

		// what `self` is told about touching `other`: one contact at the middle of the overlap,
		// its normal pointing from other to self along the axis of least overlap
		static Collision MakeCollision(Collider self, Collider other, bool withContacts)
		{
			if(self == null) return null;
			Rigidbody rs = self.attachedRigidbody, ro = other != null ? other.attachedRigidbody : null;
			Vector3 rel = (ro != null ? ro.velocity : Vector3.zero) - (rs != null ? rs.velocity : Vector3.zero);
			if(!withContacts || other == null) return new Collision(other, new ContactPoint[0], rel);
			Bounds bs = self.bounds, bo = other.bounds;
			Vector3 lo = Vector3.Max(bs.min, bo.min), hi = Vector3.Min(bs.max, bo.max);
			Vector3 overlap = hi - lo;
			int axis = 0;
			for(int i = 1; i < 3; i++) if(overlap[i] < overlap[axis]) axis = i;
			Vector3 normal = Vector3.zero;
			normal[axis] = bs.center[axis] >= bo.center[axis] ? 1f : -1f;
			ContactPoint cp = new ContactPoint((lo + hi) * 0.5f, normal, self, other, -overlap[axis]);
			return new Collision(other, new ContactPoint[] { cp }, rel);
		}

		// the message goes to every MonoBehaviour of the collider's object, and of its rigidbody's object
		// if that is another one; disabled behaviours get it too, inactive or destroyed objects don't
		static void SendTo(Collider self, string message, object arg)
		{
			if(self == null) return;
			GameObject go = self.gameObject;
			Deliver(go, message, arg);
			Rigidbody rb = self.attachedRigidbody;
			if(rb != null && rb.gameObject != go) Deliver(rb.gameObject, message, arg);
		}

		static void Deliver(GameObject go, string message, object arg)
		{
			if(go == null || !go.activeInHierarchy) return;
			foreach(MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			{
				if(mb == null) continue;
				MethodInfo m = FindMessage(mb.GetType(), message);
				if(m == null) continue;
				try
				{
					m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { arg });
				}
				catch(TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
			}
		}

		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_messageCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		static MethodInfo FindMessage(Type type, string message)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, message);
			MethodInfo found;
			if(s_messageCache.TryGetValue(key, out found)) return found;
			Type argType = message.StartsWith("OnTrigger") ? typeof(Collider) : typeof(Collision);
			for(Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach(MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if(m.Name != message) continue;
					ParameterInfo[] ps = m.GetParameters();
					if(ps.Length == 0 || (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argType))) { found = m; break; }
				}
			}
			s_messageCache[key] = found;
			return found;
		}
	}
}

// Stands in for the Unity engine's physics components: Collider (Box, Sphere, Capsule, Mesh) and Rigidbody.
// A collider's shape is its world axis-aligned box; a rigidbody moves its transform, with no solver.
using System;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		[SerializeField] bool m_enabled = true;
		[SerializeField] bool m_isTrigger;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool isTrigger { get { return m_isTrigger; } set { m_isTrigger = value; } }

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		// the shape in the transform's space: centre and half size along the local axes
		internal abstract void LocalBox(out Vector3 center, out Vector3 halfSize);

		public Bounds bounds
		{
			get
			{
				Vector3 c, h;
				LocalBox(out c, out h);
				Transform t = transform;
				Vector3 s = t.lossyScale;
				h = new Vector3(Math.Abs(h.x * s.x), Math.Abs(h.y * s.y), Math.Abs(h.z * s.z));
				// world box around the rotated box
				Quaternion r = t.rotation;
				Vector3 ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
				Vector3 e = new Vector3(
					Math.Abs(ax.x) * h.x + Math.Abs(ay.x) * h.y + Math.Abs(az.x) * h.z,
					Math.Abs(ax.y) * h.x + Math.Abs(ay.y) * h.y + Math.Abs(az.y) * h.z,
					Math.Abs(ax.z) * h.x + Math.Abs(ay.z) * h.y + Math.Abs(az.z) * h.z);
				return new Bounds(t.TransformPoint(c), e * 2f);
			}
		}

		public Vector3 ClosestPoint(Vector3 position) { return bounds.ClosestPoint(position); }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float distance;
			Vector3 normal;
			if(!Physics.RayBox(ray.origin, ray.direction, bounds, out distance, out normal) || distance > maxDistance) return false;
			hitInfo = new RaycastHit(this, ray.GetPoint(distance), normal, distance);
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_center = Vector3.zero;
		[SerializeField] Vector3 m_size = Vector3.one;

		public Vector3 center { get { return m_center; } set { m_center = value; } }
		public Vector3 size { get { return m_size; } set { m_size = value; } }

		internal override void LocalBox(out Vector3 center, out Vector3 halfSize) { center = m_center; halfSize = m_size * 0.5f; }
	}

	public class SphereCollider : Collider
	{
		[SerializeField] Vector3 m_center = Vector3.zero;
		[SerializeField] float m_radius = 0.5f;

		public Vector3 center { get { return m_center; } set { m_center = value; } }
		public float radius { get { return m_radius; } set { m_radius = value; } }

		internal override void LocalBox(out Vector3 center, out Vector3 halfSize)
		{
			// a sphere stays round under non-uniform scale: the largest scale axis sets its size
			Vector3 s = transform.lossyScale;
			float m = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			center = m_center;
			halfSize = new Vector3(m_radius * m / Nz(s.x), m_radius * m / Nz(s.y), m_radius * m / Nz(s.z));
		}

		internal static float Nz(float f) { f = Math.Abs(f); return f < 1e-6f ? 1e-6f : f; }
	}

	public class CapsuleCollider : Collider
	{
		[SerializeField] Vector3 m_center = Vector3.zero;
		[SerializeField] float m_radius = 0.5f;
		[SerializeField] float m_height = 2f;
		[SerializeField] int m_direction = 1;

		public Vector3 center { get { return m_center; } set { m_center = value; } }
		public float radius { get { return m_radius; } set { m_radius = value; } }
		public float height { get { return m_height; } set { m_height = value; } }
		// 0, 1, 2: the capsule's axis is local x, y, z
		public int direction { get { return m_direction; } set { m_direction = value; } }

		internal override void LocalBox(out Vector3 center, out Vector3 halfSize)
		{
			Vector3 s = transform.lossyScale;
			int a = Mathf.Clamp(m_direction, 0, 2);
			// the radius scales with the larger of the two other axes
			float rs = 0f;
			for(int i = 0; i < 3; i++) if(i != a) rs = Math.Max(rs, Math.Abs(s[i]));
			float r = m_radius * rs;
			float halfLen = Math.Max(m_height * 0.5f * Math.Abs(s[a]), r);
			halfSize = Vector3.zero;
			for(int i = 0; i < 3; i++) halfSize[i] = (i == a ? halfLen : r) / SphereCollider.Nz(s[i]);
			center = m_center;
		}
	}

	// a mesh collider's shape is taken as a box of the size the scene gives it
	public class MeshCollider : Collider
	{
		[SerializeField] Vector3 m_center = Vector3.zero;
		[SerializeField] Vector3 m_size = Vector3.one;

		public Vector3 center { get { return m_center; } set { m_center = value; } }
		public Vector3 size { get { return m_size; } set { m_size = value; } }

		internal override void LocalBox(out Vector3 center, out Vector3 halfSize) { center = m_center; halfSize = m_size * 0.5f; }
	}

	public class Rigidbody : Component
	{
		[SerializeField] Vector3 m_velocity;
		[SerializeField] bool m_isKinematic;
		[SerializeField] bool m_useGravity = true;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }
		public bool isKinematic { get { return m_isKinematic; } set { m_isKinematic = value; } }
		public bool useGravity { get { return m_useGravity; } set { m_useGravity = value; } }

		// one fixed step of free motion
		internal void Step(float dt)
		{
			if(m_isKinematic) return;
			if(m_useGravity) m_velocity += Physics.gravity * dt;
			if(m_velocity.sqrMagnitude > 0f) transform.position += m_velocity * dt;
		}
	}
}

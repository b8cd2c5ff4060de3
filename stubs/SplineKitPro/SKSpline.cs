// Stands in for SplineKit Pro's SKSpline: a path through control points, with commands placed
// along it. The control points are m_points (in the local space of the spline's GameObject) or,
// when that list is empty, the positions of the GameObject's children in order. The path runs
// through every point, by Catmull-Rom segments (or straight ones when m_linear is set).
// Positions along it are asked for by t in 0..1 = the fraction of the path's length travelled.
// Build one in code: add an SKSpline to a GameObject, fill m_points and m_commands.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SplineKitPro
{
	/// <summary>A command placed at t (0..1) along a spline; the animator sends functionName to its
	/// own GameObject when it passes t (delay seconds later if delay > 0), with gameObj as the
	/// SKCmd's GameObj.</summary>
	[Serializable]
	public class SKSplineCommand
	{
		public float t;
		public string functionName;
		public GameObject gameObj;
		public float delay;

		public SKSplineCommand() { }
		public SKSplineCommand(float t, string functionName, GameObject gameObj = null, float delay = 0f)
		{
			this.t = t;
			this.functionName = functionName;
			this.gameObj = gameObj;
			this.delay = delay;
		}
	}

	public class SKSpline : MonoBehaviour
	{
		public List<Vector3> m_points = new List<Vector3>();
		public bool m_linear = false;
		public List<SKSplineCommand> m_commands = new List<SKSplineCommand>();

		const int kSamplesPerSegment = 16;

		/// <summary>World length of the path.</summary>
		public float Length
		{
			get
			{
				Vector3[] pts = WorldPoints();
				float[] cum = Table(pts);
				return cum.Length == 0 ? 0f : cum[cum.Length - 1];
			}
		}

		/// <summary>Unit direction of travel at t (zero for a path with fewer than two distinct points).</summary>
		public Vector3 GetTangent(float t)
		{
			Vector3 pos, tangent;
			Sample(t, out pos, out tangent);
			return tangent;
		}

		public void Sample(float t, out Vector3 position, out Vector3 tangent)
		{
			Vector3[] pts = WorldPoints();
			tangent = Vector3.zero;
			if(pts.Length == 0) { position = transform.position; return; }
			if(pts.Length == 1) { position = pts[0]; return; }

			float[] cum = Table(pts);
			float total = cum[cum.Length - 1];
			float u = Param(cum, Mathf.Clamp01(t) * total);
			position = Point(pts, u);

			// direction from a short step back to a short step ahead along the path
			float step = total > 0f ? Mathf.Min(0.01f, 0.5f / total) : 0.01f;
			float ta = Mathf.Clamp01(t - step), tb = Mathf.Clamp01(t + step);
			Vector3 a = Point(pts, Param(cum, ta * total));
			Vector3 b = Point(pts, Param(cum, tb * total));
			Vector3 d = b - a;
			if(d.sqrMagnitude > 1e-12f) tangent = d.normalized;
		}

		Vector3[] WorldPoints()
		{
			if(m_points != null && m_points.Count > 0)
			{
				Vector3[] w = new Vector3[m_points.Count];
				for(int i = 0; i < w.Length; i++) w[i] = transform.TransformPoint(m_points[i]);
				return w;
			}
			Vector3[] c = new Vector3[transform.childCount];
			for(int i = 0; i < c.Length; i++) c[i] = transform.GetChild(i).position;
			return c;
		}

		// cumulative length at each sample; sample k is at parameter k / kSamplesPerSegment
		float[] Table(Vector3[] pts)
		{
			if(pts.Length < 2) return new float[0];
			int n = (pts.Length - 1) * kSamplesPerSegment;
			float[] cum = new float[n + 1];
			Vector3 prev = pts[0];
			for(int k = 1; k <= n; k++)
			{
				Vector3 p = Point(pts, (float)k / kSamplesPerSegment);
				cum[k] = cum[k - 1] + (p - prev).magnitude;
				prev = p;
			}
			return cum;
		}

		// segment parameter (0..points-1) at a distance along the path
		static float Param(float[] cum, float dist)
		{
			int n = cum.Length - 1;
			if(dist <= 0f || cum[n] <= 0f) return 0f;
			if(dist >= cum[n]) return (float)n / kSamplesPerSegment;
			int k = 1;
			while(k < n && cum[k] < dist) k++;
			float seg = cum[k] - cum[k - 1];
			float f = seg > 0f ? (dist - cum[k - 1]) / seg : 0f;
			return (k - 1 + f) / kSamplesPerSegment;
		}

		// point at segment parameter u: segment floor(u), local fraction u - floor(u)
		Vector3 Point(Vector3[] pts, float u)
		{
			int last = pts.Length - 1;
			int i = Mathf.Clamp((int)Mathf.Floor(u), 0, last - 1);
			float f = Mathf.Clamp01(u - i);
			Vector3 p1 = pts[i], p2 = pts[i + 1];
			if(m_linear) return p1 + (p2 - p1) * f;
			Vector3 p0 = i > 0 ? pts[i - 1] : p1;
			Vector3 p3 = i + 2 <= last ? pts[i + 2] : p2;
			float f2 = f * f, f3 = f2 * f;
			return 0.5f * ((2f * p1) + (p2 - p0) * f + (2f * p0 - 5f * p1 + 4f * p2 - p3) * f2 + (3f * p1 - p0 - 3f * p2 + p3) * f3);
		}
	}
}

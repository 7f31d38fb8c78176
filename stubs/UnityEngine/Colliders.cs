// Stand-in for the Unity engine (Collider, SphereCollider, BoxCollider, CapsuleCollider, Collision,
// ContactPoint): plain shapes for the stand-in physics, written from the project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		static readonly List<Collider> g_all = new List<Collider>();

		public bool enabled = true;
		public bool isTrigger;

		public Collider()
		{
			g_all.Add(this);
		}

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null)
					{
						return rb;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Gives the shape's box even for a disabled collider or an inactive object, where Unity
		/// gives an empty box.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				Shape s;
				return GetShape(out s) ? s.GetBounds() : new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			return Physics.CastAgainst(this, ray.origin, ray.direction, distance, 0f, out hitInfo);
		}

		// The world shape of this collider: a segment with a radius, or an oriented box.
		internal virtual bool GetShape(out Shape shape)
		{
			shape = new Shape();
			return false;
		}

		// The colliders that take part in physics now: alive, enabled, on an active scene object.
		internal static List<Collider> Live()
		{
			List<Collider> live = new List<Collider>();
			g_all.RemoveAll(c => c.m_destroyed);
			foreach (Collider c in g_all)
			{
				if (c.enabled && !ReferenceEquals(c.gameObject, null) && !c.gameObject.m_isAsset && c.gameObject.activeInHierarchy)
				{
					live.Add(c);
				}
			}
			return live;
		}

		internal static float MaxAbs(float a, float b)
		{
			return Math.Max(Math.Abs(a), Math.Abs(b));
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override bool GetShape(out Shape shape)
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			Vector3 c = t.TransformPoint(center);
			shape = Shape.Capsule(c, c, radius * Math.Max(Math.Abs(s.x), MaxAbs(s.y, s.z)));
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override bool GetShape(out Shape shape)
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			Quaternion r = t.rotation;
			shape = Shape.Box(t.TransformPoint(center), r * Vector3.right, r * Vector3.up, r * Vector3.forward,
				new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f);
			return true;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		internal override bool GetShape(out Shape shape)
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
			float axisScale = Math.Abs(s[direction]);
			float r = radius * (direction == 0 ? MaxAbs(s.y, s.z) : direction == 2 ? MaxAbs(s.x, s.y) : MaxAbs(s.x, s.z));
			float half = Math.Max(0f, height * axisScale * 0.5f - r);
			Vector3 c = t.TransformPoint(center);
			Vector3 d = (t.rotation * axis) * half;
			shape = Shape.Capsule(c - d, c + d, r);
			return true;
		}
	}

	public struct ContactPoint
	{
		internal Vector3 m_point;
		internal Vector3 m_normal;

		public Vector3 point { get { return m_point; } }
		public Vector3 normal { get { return m_normal; } }
	}

	// What one side of a contact is told about the other side.
	public class Collision
	{
		internal Collider m_collider;
		internal ContactPoint[] m_contacts;

		public Collider collider { get { return m_collider; } }
		public Rigidbody rigidbody { get { return m_collider != null ? m_collider.attachedRigidbody : null; } }
		public GameObject gameObject { get { return m_collider != null ? m_collider.gameObject : null; } }
		public ContactPoint[] contacts { get { return m_contacts; } }
	}

	// A segment a-b swept by radius r (a sphere when a == b), or a box with centre c, unit axes and
	// half extents e.
	internal struct Shape
	{
		public bool isBox;
		public Vector3 a, b;
		public float r;
		public Vector3 c;
		public Vector3 ax, ay, az;
		public Vector3 e;

		public static Shape Capsule(Vector3 a, Vector3 b, float r)
		{
			Shape s = new Shape();
			s.a = a;
			s.b = b;
			s.r = r;
			return s;
		}

		public static Shape Box(Vector3 c, Vector3 ax, Vector3 ay, Vector3 az, Vector3 e)
		{
			Shape s = new Shape();
			s.isBox = true;
			s.c = c;
			s.ax = ax.normalized;
			s.ay = ay.normalized;
			s.az = az.normalized;
			s.e = e;
			return s;
		}

		public Vector3 Axis(int i) { return i == 0 ? ax : i == 1 ? ay : az; }

		public Bounds GetBounds()
		{
			if (!isBox)
			{
				Bounds bb = new Bounds(a, Vector3.one * (2f * r));
				bb.Encapsulate(new Bounds(b, Vector3.one * (2f * r)));
				return bb;
			}
			Vector3 ext = new Vector3(
				Math.Abs(ax.x) * e.x + Math.Abs(ay.x) * e.y + Math.Abs(az.x) * e.z,
				Math.Abs(ax.y) * e.x + Math.Abs(ay.y) * e.y + Math.Abs(az.y) * e.z,
				Math.Abs(ax.z) * e.x + Math.Abs(ay.z) * e.y + Math.Abs(az.z) * e.z);
			return new Bounds(c, ext * 2f);
		}

		public Vector3 ToLocal(Vector3 p)
		{
			Vector3 d = p - c;
			return new Vector3(Vector3.Dot(d, ax), Vector3.Dot(d, ay), Vector3.Dot(d, az));
		}

		public Vector3 ToWorld(Vector3 l) { return c + ax * l.x + ay * l.y + az * l.z; }

		public Vector3 ClosestOnBox(Vector3 p)
		{
			Vector3 l = ToLocal(p);
			return ToWorld(new Vector3(Mathf.Clamp(l.x, -e.x, e.x), Mathf.Clamp(l.y, -e.y, e.y), Mathf.Clamp(l.z, -e.z, e.z)));
		}
	}

	internal static class Geometry
	{
		public static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float len2 = ab.sqrMagnitude;
			if (len2 < 1e-12f)
			{
				return a;
			}
			return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
		}

		// Nearest points of the segments p1-q1 and p2-q2.
		public static void ClosestSegments(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
		{
			Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
			float a = d1.sqrMagnitude, e = d2.sqrMagnitude, f = Vector3.Dot(d2, r);
			float s, t;
			if (a < 1e-12f && e < 1e-12f)
			{
				c1 = p1;
				c2 = p2;
				return;
			}
			if (a < 1e-12f)
			{
				s = 0f;
				t = Mathf.Clamp01(f / e);
			}
			else
			{
				float c = Vector3.Dot(d1, r);
				if (e < 1e-12f)
				{
					t = 0f;
					s = Mathf.Clamp01(-c / a);
				}
				else
				{
					float b = Vector3.Dot(d1, d2);
					float denom = a * e - b * b;
					s = denom > 1e-12f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
					t = (b * s + f) / e;
					if (t < 0f)
					{
						t = 0f;
						s = Mathf.Clamp01(-c / a);
					}
					else if (t > 1f)
					{
						t = 1f;
						s = Mathf.Clamp01((b - c) / a);
					}
				}
			}
			c1 = p1 + d1 * s;
			c2 = p2 + d2 * t;
		}

		// Nearest points of the segment a-b and a box, by alternating projections (both convex).
		public static void ClosestSegmentBox(Vector3 a, Vector3 b, ref Shape box, out Vector3 onSegment, out Vector3 onBox)
		{
			onSegment = (a + b) * 0.5f;
			onBox = box.ClosestOnBox(onSegment);
			for (int i = 0; i < 12; i++)
			{
				Vector3 s = ClosestOnSegment(a, b, onBox);
				Vector3 q = box.ClosestOnBox(s);
				bool done = (s - onSegment).sqrMagnitude < 1e-10f && (q - onBox).sqrMagnitude < 1e-10f;
				onSegment = s;
				onBox = q;
				if (done)
				{
					break;
				}
			}
		}

		// Whether two shapes overlap; normal points from B towards A, depth is how far A must move
		// along it to part, point lies on B's surface.
		public static bool Penetration(ref Shape A, ref Shape B, out Vector3 normal, out float depth, out Vector3 point)
		{
			normal = Vector3.up;
			depth = 0f;
			point = Vector3.zero;
			if (!A.isBox && !B.isBox)
			{
				Vector3 pa, pb;
				ClosestSegments(A.a, A.b, B.a, B.b, out pa, out pb);
				Vector3 d = pa - pb;
				float dist = d.magnitude;
				if (dist > A.r + B.r)
				{
					return false;
				}
				normal = dist > 1e-6f ? d / dist : Vector3.up;
				depth = A.r + B.r - dist;
				point = pb + normal * B.r;
				return true;
			}
			if (A.isBox && B.isBox)
			{
				return BoxBox(ref A, ref B, out normal, out depth, out point);
			}
			bool flip = A.isBox;
			Shape cap = flip ? B : A;
			Shape box = flip ? A : B;
			Vector3 ps, pq;
			ClosestSegmentBox(cap.a, cap.b, ref box, out ps, out pq);
			Vector3 dd = ps - pq;
			float dist2 = dd.magnitude;
			if (dist2 > cap.r)
			{
				return false;
			}
			if (dist2 > 1e-6f)
			{
				normal = dd / dist2;
				depth = cap.r - dist2;
				point = pq;
			}
			else
			{
				// The segment reaches inside: leave by the nearest face.
				Vector3 l = box.ToLocal(ps);
				int best = 0;
				float bestGap = float.MaxValue;
				for (int i = 0; i < 3; i++)
				{
					float gap = box.e[i] - Math.Abs(l[i]);
					if (gap < bestGap)
					{
						bestGap = gap;
						best = i;
					}
				}
				normal = box.Axis(best) * (l[best] >= 0f ? 1f : -1f);
				depth = bestGap + cap.r;
				point = ps + normal * bestGap;
			}
			if (flip)
			{
				point = point - normal * depth;
				normal = -normal;
			}
			return true;
		}

		static bool BoxBox(ref Shape A, ref Shape B, out Vector3 normal, out float depth, out Vector3 point)
		{
			normal = Vector3.up;
			depth = float.MaxValue;
			point = B.ClosestOnBox(A.c);
			Vector3 t = A.c - B.c;
			for (int i = 0; i < 15; i++)
			{
				Vector3 axis;
				if (i < 3)
				{
					axis = A.Axis(i);
				}
				else if (i < 6)
				{
					axis = B.Axis(i - 3);
				}
				else
				{
					axis = Vector3.Cross(A.Axis((i - 6) / 3), B.Axis((i - 6) % 3));
					if (axis.sqrMagnitude < 1e-8f)
					{
						continue;
					}
					axis = axis.normalized;
				}
				float ra = Math.Abs(Vector3.Dot(A.ax, axis)) * A.e.x + Math.Abs(Vector3.Dot(A.ay, axis)) * A.e.y + Math.Abs(Vector3.Dot(A.az, axis)) * A.e.z;
				float rb = Math.Abs(Vector3.Dot(B.ax, axis)) * B.e.x + Math.Abs(Vector3.Dot(B.ay, axis)) * B.e.y + Math.Abs(Vector3.Dot(B.az, axis)) * B.e.z;
				float dist = Vector3.Dot(t, axis);
				float overlap = ra + rb - Math.Abs(dist);
				if (overlap < 0f)
				{
					return false;
				}
				if (overlap < depth)
				{
					depth = overlap;
					normal = dist >= 0f ? axis : -axis;
				}
			}
			return true;
		}

		// First entry of the ray o + d*t (d unit, 0 <= t <= maxDist) into the shape grown by extra;
		// a ray that starts inside does not hit, as in Unity.
		public static bool Cast(ref Shape s, Vector3 o, Vector3 d, float maxDist, float extra, out float hitT, out Vector3 hitNormal)
		{
			hitT = 0f;
			hitNormal = Vector3.zero;
			if (s.isBox)
			{
				Vector3 lo = s.ToLocal(o);
				Vector3 ld = new Vector3(Vector3.Dot(d, s.ax), Vector3.Dot(d, s.ay), Vector3.Dot(d, s.az));
				float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
				int axis = -1;
				float sign = 0f;
				for (int i = 0; i < 3; i++)
				{
					float ext = s.e[i] + extra;
					if (Math.Abs(ld[i]) < 1e-9f)
					{
						if (lo[i] < -ext || lo[i] > ext)
						{
							return false;
						}
						continue;
					}
					float t1 = (-ext - lo[i]) / ld[i], t2 = (ext - lo[i]) / ld[i];
					float sg = -1f;
					if (t1 > t2)
					{
						float tmp = t1;
						t1 = t2;
						t2 = tmp;
						sg = 1f;
					}
					if (t1 > tMin)
					{
						tMin = t1;
						axis = i;
						sign = sg;
					}
					tMax = Math.Min(tMax, t2);
					if (tMin > tMax)
					{
						return false;
					}
				}
				if (axis < 0 || tMin < 0f || tMin > maxDist)
				{
					return false;
				}
				hitT = tMin;
				hitNormal = s.Axis(axis) * sign;
				return true;
			}
			float r = s.r + extra;
			if ((o - ClosestOnSegment(s.a, s.b, o)).sqrMagnitude < r * r)
			{
				return false;
			}
			bool found = false;
			float best = maxDist;
			// The end spheres.
			for (int k = 0; k < 2; k++)
			{
				Vector3 c = k == 0 ? s.a : s.b;
				Vector3 m = o - c;
				float bq = Vector3.Dot(m, d), cq = m.sqrMagnitude - r * r;
				float disc = bq * bq - cq;
				if (disc >= 0f)
				{
					float t = -bq - (float)Math.Sqrt(disc);
					if (t >= 0f && t <= best)
					{
						best = t;
						found = true;
					}
				}
			}
			// The side of the cylinder between them.
			Vector3 ab = s.b - s.a;
			float len2 = ab.sqrMagnitude;
			if (len2 > 1e-12f)
			{
				Vector3 u = ab / (float)Math.Sqrt(len2);
				Vector3 mo = o - s.a;
				Vector3 dp = d - u * Vector3.Dot(d, u), mp = mo - u * Vector3.Dot(mo, u);
				float qa = dp.sqrMagnitude, qb = Vector3.Dot(dp, mp), qc = mp.sqrMagnitude - r * r;
				float disc = qb * qb - qa * qc;
				if (qa > 1e-12f && disc >= 0f)
				{
					float t = (-qb - (float)Math.Sqrt(disc)) / qa;
					float along = Vector3.Dot(mo + d * t, u);
					if (t >= 0f && t <= best && along >= 0f && along * along <= len2)
					{
						best = t;
						found = true;
					}
				}
			}
			if (!found)
			{
				return false;
			}
			hitT = best;
			Vector3 p = o + d * best;
			hitNormal = (p - ClosestOnSegment(s.a, s.b, p)).normalized;
			return true;
		}
	}
}

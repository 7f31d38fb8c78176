// Stand-in for the Unity engine (Physics, RaycastHit): queries against the plain collider shapes,
// contact messages and rigidbody motion, written from the project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider m_collider;
		internal Vector3 m_point;
		internal Vector3 m_normal;
		internal float m_distance;

		public Collider collider { get { return m_collider; } }
		public Vector3 point { get { return m_point; } }
		public Vector3 normal { get { return m_normal; } }
		public float distance { get { return m_distance; } }
		public Transform transform { get { return m_collider != null ? m_collider.transform : null; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		static readonly bool[,] g_ignoredLayers = new bool[32, 32];

		// Pairs touching at the last step, keyed by the two colliders; the value says trigger or not.
		static Dictionary<(Collider, Collider), bool> g_contacts = new Dictionary<(Collider, Collider), bool>();

		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
			IgnoreLayerCollision(layer1, layer2, true);
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
			{
				Debug.LogError("layer numbers must be between 0 and 31");
				return;
			}
			g_ignoredLayers[layer1, layer2] = ignore;
			g_ignoredLayers[layer2, layer1] = ignore;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Cast(ray.origin, ray.direction, distance, 0f, layerMask, out hitInfo);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Cast(origin, direction.normalized, distance, 0f, layerMask, out hitInfo);
		}

		public static bool SphereCast(Ray ray, float radius, float distance, int layerMask)
		{
			RaycastHit hitInfo;
			return Cast(ray.origin, ray.direction, distance, radius, layerMask, out hitInfo);
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Cast(ray.origin, ray.direction, distance, radius, layerMask, out hitInfo);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Cast(origin, direction.normalized, distance, radius, layerMask, out hitInfo);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> found = new List<Collider>();
			// Colliders are tested by their exact shapes here; Unity 4 checked only their bounding
			// boxes in this query.
			Shape probe = Shape.Capsule(position, position, radius);
			foreach (Collider c in Collider.Live())
			{
				if (InMask(c, layerMask) && Touches(c, ref probe))
				{
					found.Add(c);
				}
			}
			return found.ToArray();
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask)
		{
			Shape probe = Shape.Capsule(position, position, radius);
			foreach (Collider c in Collider.Live())
			{
				if (InMask(c, layerMask) && Touches(c, ref probe))
				{
					return true;
				}
			}
			return false;
		}

		static bool InMask(Collider c, int layerMask)
		{
			return (layerMask & (1 << c.gameObject.layer)) != 0;
		}

		static bool Touches(Collider c, ref Shape probe)
		{
			Shape s;
			if (!c.GetShape(out s))
			{
				return false;
			}
			Vector3 n, p;
			float depth;
			return Geometry.Penetration(ref s, ref probe, out n, out depth, out p);
		}

		static bool Cast(Vector3 origin, Vector3 direction, float distance, float radius, int layerMask, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			float best = distance;
			foreach (Collider c in Collider.Live())
			{
				RaycastHit h;
				if (InMask(c, layerMask) && CastAgainst(c, origin, direction, best, radius, out h))
				{
					best = h.m_distance;
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}

		internal static bool CastAgainst(Collider c, Vector3 origin, Vector3 direction, float distance, float radius, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			Shape s;
			direction = direction.normalized;
			if (direction == Vector3.zero || !c.GetShape(out s))
			{
				return false;
			}
			float t;
			Vector3 n;
			if (!Geometry.Cast(ref s, origin, direction, distance, radius, out t, out n))
			{
				return false;
			}
			hitInfo.m_collider = c;
			hitInfo.m_distance = t;
			hitInfo.m_normal = n;
			hitInfo.m_point = origin + direction * t - n * radius;
			return true;
		}

		// One physics step: rigidbodies move by their velocity, then overlapping pairs are pushed
		// apart and told of their contacts (OnTrigger*/OnCollision* Enter, Stay and Exit). Called by
		// the frame loop.
		internal static void Step(float dt)
		{
			// Bodies move by velocity alone, with no gravity, drag, mass or rotation, where
			// Unity's rigidbodies fall under gravity by default.
			foreach (Rigidbody rb in Rigidbody.Live())
			{
				if (!rb.isKinematic)
				{
					rb.transform.position += rb.velocity * dt;
				}
			}
			List<Collider> live = Collider.Live();

			int n = live.Count;
			Shape[] shapes = new Shape[n];
			Bounds[] boxes = new Bounds[n];
			Rigidbody[] bodies = new Rigidbody[n];
			bool[] valid = new bool[n];
			for (int i = 0; i < n; i++)
			{
				valid[i] = live[i].GetShape(out shapes[i]);
				boxes[i] = shapes[i].GetBounds();
				Rigidbody body = live[i].attachedRigidbody;
				bodies[i] = body != null ? body : null;
			}

			Dictionary<(Collider, Collider), bool> now = new Dictionary<(Collider, Collider), bool>();
			List<Action> messages = new List<Action>();
			// Each pair once, with the side holding a rigidbody first: a pair with no body is skipped.
			for (int i = 0; i < n; i++)
			{
				if (!valid[i] || ReferenceEquals(bodies[i], null))
				{
					continue;
				}
				for (int j = 0; j < n; j++)
				{
					bool jHasBody = !ReferenceEquals(bodies[j], null);
					if (j == i || !valid[j] || (jHasBody && j < i) || ReferenceEquals(bodies[i], bodies[j]))
					{
						continue;
					}
					Collider a = live[i], b = live[j];
					if (g_ignoredLayers[a.gameObject.layer, b.gameObject.layer] || !boxes[i].Intersects(boxes[j]))
					{
						continue;
					}
					bool trigger = a.isTrigger || b.isTrigger;
					bool dynamicA = bodies[i] != null && !bodies[i].isKinematic;
					bool dynamicB = bodies[j] != null && !bodies[j].isKinematic;
					if (!trigger && !dynamicA && !dynamicB)
					{
						continue;
					}
					Vector3 normal, point;
					float depth;
					if (!Geometry.Penetration(ref shapes[i], ref shapes[j], out normal, out depth, out point))
					{
						continue;
					}
					(Collider, Collider) key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
					now[key] = trigger;
					bool entered = !g_contacts.ContainsKey(key);
					if (trigger)
					{
						string msg = entered ? "OnTriggerEnter" : "OnTriggerStay";
						messages.Add(() => { Send(a, msg, b); Send(b, msg, a); });
						continue;
					}
					Separate(bodies[i], dynamicA, bodies[j], dynamicB, normal, depth);
					Collision toA = MakeCollision(b, point, normal);
					Collision toB = MakeCollision(a, point, -normal);
					string cmsg = entered ? "OnCollisionEnter" : "OnCollisionStay";
					messages.Add(() => { Send(a, cmsg, toA); Send(b, cmsg, toB); });
				}
			}

			// Pairs that parted while both stay live are told so; a collider disabled or destroyed
			// while touching sends no exit, as in Unity 4.
			HashSet<Collider> liveSet = new HashSet<Collider>(live);
			foreach (KeyValuePair<(Collider, Collider), bool> pair in g_contacts)
			{
				Collider a = pair.Key.Item1, b = pair.Key.Item2;
				if (now.ContainsKey(pair.Key) || !liveSet.Contains(a) || !liveSet.Contains(b))
				{
					continue;
				}
				if (pair.Value)
				{
					messages.Add(() => { Send(a, "OnTriggerExit", b); Send(b, "OnTriggerExit", a); });
				}
				else
				{
					// An exit collision here carries one contact at the object's position with a
					// zero normal; Unity gives an exit collision no contact points.
					Collision toA = MakeCollision(b, a.transform.position, Vector3.zero);
					Collision toB = MakeCollision(a, b.transform.position, Vector3.zero);
					messages.Add(() => { Send(a, "OnCollisionExit", toA); Send(b, "OnCollisionExit", toB); });
				}
			}
			g_contacts = now;
			foreach (Action m in messages)
			{
				m();
			}
		}

		// Moves the dynamic side(s) out of the overlap, leaving a thin skin so that a resting contact
		// stays one, and drops their velocity into each other.
		static void Separate(Rigidbody a, bool dynamicA, Rigidbody b, bool dynamicB, Vector3 normal, float depth)
		{
			depth = Math.Max(0f, depth - 0.005f);
			// The push-out is split evenly between two dynamic bodies whatever their mass, and
			// only velocity into the contact is removed, with none of the bounce or friction
			// Unity's solver would apply.
			float shareA = dynamicA && dynamicB ? 0.5f : dynamicA ? 1f : 0f;
			if (dynamicA)
			{
				a.transform.position += normal * (depth * shareA);
				float into = Vector3.Dot(a.velocity, normal);
				if (into < 0f)
				{
					a.velocity -= normal * into;
				}
			}
			if (dynamicB)
			{
				b.transform.position -= normal * (depth * (1f - shareA));
				float into = Vector3.Dot(b.velocity, -normal);
				if (into < 0f)
				{
					b.velocity += normal * into;
				}
			}
		}

		static Collision MakeCollision(Collider other, Vector3 point, Vector3 normal)
		{
			Collision c = new Collision();
			c.m_collider = other;
			ContactPoint cp = new ContactPoint();
			cp.m_point = point;
			cp.m_normal = normal;
			c.m_contacts = new ContactPoint[] { cp };
			return c;
		}

		// To the collider's object, and to its rigidbody's object when that is another one.
		static void Send(Collider target, string message, object arg)
		{
			if (!Object.IsAlive(target) || target.gameObject == null)
			{
				return;
			}
			GameObject go = target.gameObject;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = target.attachedRigidbody;
			if (rb != null && rb.gameObject != go)
			{
				rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}

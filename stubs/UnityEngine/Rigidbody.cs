// Stand-in for the Unity engine (Rigidbody): moved by its velocity in Physics.Step, written from the
// project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		static readonly List<Rigidbody> g_all = new List<Rigidbody>();

		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;

		public Rigidbody()
		{
			g_all.Add(this);
		}

		public void Sleep()
		{
			velocity = Vector3.zero;
			angularVelocity = Vector3.zero;
		}

		// The bodies that move now: alive, on an active scene object.
		internal static List<Rigidbody> Live()
		{
			g_all.RemoveAll(b => b.m_destroyed);
			return g_all.FindAll(b => !ReferenceEquals(b.gameObject, null) && b.gameObject.activeInHierarchy);
		}
	}
}

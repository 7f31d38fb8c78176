// Stand-in for the Unity engine (Bounds): an axis-aligned box, written from the project's callers.
namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.extents = size * 0.5f; }

		public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		public bool Intersects(Bounds other)
		{
			Vector3 a0 = min, a1 = max, b0 = other.min, b1 = other.max;
			return a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y && a0.z <= b1.z && a1.z >= b0.z;
		}

		public void Encapsulate(Vector3 p)
		{
			Vector3 a0 = Vector3.Min(min, p), a1 = Vector3.Max(max, p);
			center = (a0 + a1) * 0.5f;
			extents = (a1 - a0) * 0.5f;
		}

		public void Encapsulate(Bounds b)
		{
			Encapsulate(b.min);
			Encapsulate(b.max);
		}

		public override string ToString() { return "Center: " + center + ", Extents: " + extents; }
	}
}

// Stand-in for the Unity engine (Random): written from the project's callers.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random g_random = new System.Random();

		/// <summary>The host's reset gives a fixed sequence, so that runs repeat.</summary>
		internal static void Reset()
		{
			g_random = new System.Random(0);
		}

		// Integers: max is excluded (min when max <= min). Floats: both ends included.
		public static int Range(int min, int max)
		{
			return max > min ? g_random.Next(min, max) : min;
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		public static float value { get { return (float)(g_random.Next(0, 16777217) / 16777216.0); } }

	}
}

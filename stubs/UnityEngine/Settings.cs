// Stand-in for the Unity engine (QualitySettings): data held in memory, written from the project's callers.
namespace UnityEngine
{
	public sealed class QualitySettings
	{
		static int g_level = 3;

		public static string[] names = new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

		public static int GetQualityLevel()
		{
			return g_level;
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			g_level = System.Math.Max(0, System.Math.Min(index, names.Length - 1));
		}
	}
}

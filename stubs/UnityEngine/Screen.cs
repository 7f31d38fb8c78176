// Stand-in for the Unity engine (Screen, Resolution, SleepTimeout): plain data, written from the
// project's callers. The host sizes the screen with SetResolution.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width;
		public int height;
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		static int g_width = 1280;
		static int g_height = 720;

		public static int width { get { return g_width; } }
		public static int height { get { return g_height; } }
		public static bool fullScreen;
		public static bool showCursor = true;
		public static int sleepTimeout = -2;

		public static Resolution[] resolutions
		{
			get
			{
				int[] sizes = { 800, 600, 1024, 768, 1280, 720, 1366, 768, 1600, 900, 1920, 1080 };
				Resolution[] list = new Resolution[sizes.Length / 2];
				for (int i = 0; i < list.Length; i++)
				{
					list[i].width = sizes[i * 2];
					list[i].height = sizes[i * 2 + 1];
				}
				return list;
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			g_width = width;
			g_height = height;
			fullScreen = fullscreen;
		}
	}
}

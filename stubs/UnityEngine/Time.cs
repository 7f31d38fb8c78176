// Stand-in for the Unity engine (Time): simulated time advanced by Engine.Step.
namespace UnityEngine
{
	public static class Time
	{
		internal static float g_time;
		internal static float g_deltaTime;
		internal static float g_unscaledDeltaTime;
		internal static float g_realtime;
		internal static float g_fixedTime;
		internal static float g_levelLoadTime;
		internal static int g_frameCount;
		internal static bool g_inFixedUpdate;
		static float g_timeScale = 1.0f;

		public static float time
		{
			get { return g_inFixedUpdate ? g_fixedTime : g_time; }
		}

		public static float deltaTime
		{
			get { return g_inFixedUpdate ? fixedDeltaTime : g_deltaTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return g_unscaledDeltaTime; }
		}

		public static float realtimeSinceStartup
		{
			// This returns a stored value, not the wall clock that Unity reads. In this file only
			// Reset writes it.
			get { return g_realtime; }
		}

		public static float timeSinceLevelLoad
		{
			get { return time - g_levelLoadTime; }
		}

		public static int frameCount
		{
			get { return g_frameCount; }
		}

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float timeScale
		{
			get { return g_timeScale; }
			set { g_timeScale = value < 0.0f ? 0.0f : value; }
		}

		internal static void Reset()
		{
			g_time = 0.0f;
			g_deltaTime = 0.0f;
			g_unscaledDeltaTime = 0.0f;
			g_realtime = 0.0f;
			g_fixedTime = 0.0f;
			g_levelLoadTime = 0.0f;
			g_frameCount = 0;
			g_inFixedUpdate = false;
			g_timeScale = 1.0f;
			fixedDeltaTime = 0.02f;
		}
	}
}

// Stand-in for the Unity engine (immediate-mode GUI, GL, Gizmos): written from the project's callers; nothing is drawn.
namespace UnityEngine
{
	public class GUI
	{
		public static void Box(Rect position, string text) { }
		public static void Label(Rect position, string text) { }
	}

	public class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void Space(float pixels) { }
		public static void Label(string text) { }
		/// <summary>
		/// Always false here, where Unity returns true on the frame of a click.
		/// </summary>
		public static bool Button(string text) { return false; }
		/// <summary>
		/// Returns its input unchanged, as the slider below does, where Unity returns the user's
		/// choice.
		/// </summary>
		public static int SelectionGrid(int selected, string[] texts, int xCount) { return selected; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue) { return value; }
	}

	public sealed class GL
	{
		public const int LINES = 1;
		public const int QUADS = 7;

		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex3(float x, float y, float z) { }
		public static void TexCoord2(float x, float y) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadPixelMatrix() { }
		public static void Viewport(Rect pixelRect) { }
	}

	public sealed class Gizmos
	{
		public static Color color = UnityEngine.Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}

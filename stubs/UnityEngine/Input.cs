// Stand-in for the Unity engine (Input, KeyCode): state fed by the host through Engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		A = 97,
		D = 100,
		M = 109,
		R = 114,
		S = 115,
		W = 119,
		Delete = 127,
		KeypadEnter = 271,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Insert = 277,
		Home = 278,
		End = 279,
		PageUp = 280,
		PageDown = 281,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325,
		JoystickButton0 = 330,
		JoystickButton1 = 331,
		JoystickButton2 = 332,
		JoystickButton3 = 333,
		JoystickButton4 = 334,
		JoystickButton5 = 335,
		JoystickButton6 = 336,
		JoystickButton7 = 337,
		JoystickButton8 = 338,
		JoystickButton9 = 339,
		JoystickButton10 = 340,
		JoystickButton11 = 341,
		JoystickButton12 = 342,
		JoystickButton13 = 343,
		JoystickButton14 = 344,
		JoystickButton15 = 345,
		JoystickButton16 = 346,
		JoystickButton17 = 347,
		JoystickButton18 = 348,
		JoystickButton19 = 349,
		Joystick1Button0 = 350,
		Joystick1Button1 = 351,
		Joystick1Button2 = 352,
		Joystick1Button3 = 353,
		Joystick1Button4 = 354,
		Joystick1Button5 = 355,
		Joystick1Button6 = 356,
		Joystick1Button7 = 357,
		Joystick2Button2 = 372,
		Joystick2Button3 = 373,
		Joystick2Button4 = 374,
		Joystick2Button6 = 376,
		Joystick2Button7 = 377,
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> g_held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> g_down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> g_up = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> g_releaseNext = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> g_axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; internal set; }

		/// <summary>The host types no text.</summary>
		public static string inputString
		{
			get { return ""; }
		}

		public static int touchCount
		{
			// Fixed at 0, where Unity counts the touches on the screen.
			get { return 0; }
		}

		public static bool anyKeyDown
		{
			get { return g_down.Count > 0; }
		}

		/// <summary>The frame's presses and releases are dropped for the rest of the frame.</summary>
		public static void ResetInputAxes()
		{
			// Held keys and axis values stay as they were, unlike Unity, where all axes and
			// buttons read 0 for one frame.
			g_down.Clear();
			g_up.Clear();
		}

		public static bool GetKey(KeyCode key)
		{
			return g_held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return g_down.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return g_up.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return GetKey(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return GetKeyDown(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return GetKeyUp(KeyCode.Mouse0 + button);
		}

		public static float GetAxis(string axisName)
		{
			float v;
			// An axis that was never set reads 0, unlike Unity, which throws for an axis that is
			// not set up.
			return g_axes.TryGetValue(axisName, out v) ? v : 0.0f;
		}

		public static float GetAxisRaw(string axisName)
		{
			// Gives the same value as GetAxis, while in Unity GetAxis applies smoothing that
			// GetAxisRaw leaves out.
			return GetAxis(axisName);
		}

		public static string[] GetJoystickNames()
		{
			return new string[0];
		}

		internal static void SetKey(KeyCode key, bool held)
		{
			if (held && g_held.Add(key))
			{
				g_down.Add(key);
			}
			else if (!held && g_held.Remove(key))
			{
				g_up.Add(key);
			}
		}

		internal static void PressKey(KeyCode key)
		{
			SetKey(key, true);
			g_releaseNext.Add(key);
		}

		internal static void SetAxis(string axisName, float value)
		{
			g_axes[axisName] = value;
		}

		/// <summary>Clears the one-frame states; keys pressed for one frame are released for the next.</summary>
		internal static void EndFrame()
		{
			g_down.Clear();
			g_up.Clear();
			foreach (KeyCode key in g_releaseNext)
			{
				SetKey(key, false);
			}
			g_releaseNext.Clear();
		}

		internal static void Reset()
		{
			g_held.Clear();
			g_down.Clear();
			g_up.Clear();
			g_releaseNext.Clear();
			g_axes.Clear();
			mousePosition = Vector3.zero;
		}
	}
}

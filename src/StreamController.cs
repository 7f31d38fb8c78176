/*
 * Reads Steam Controller input through Steamworks and exposes it as one PadState snapshot per
 * controller. Init must run after SteamManager is initialised; it loads the controller config and
 * sizes the state array. Update then polls each controller every frame and decodes the button
 * bitmask only when the packet number changes. Rumble starts a coroutine that keeps sending haptic
 * pulses until the requested time ends, and OnDestroy shuts the controller API down.
 */
using UnityEngine;

public class StreamController : MonoBehaviour
{
	/// <summary>
	/// Instances are updated in place by Update, so a reference returned by GetPadState always
	/// shows the latest decoded packet.
	/// </summary>
	public class PadState
	{
		public uint packetNum;

		public bool lt;
		public bool rt;
		public bool lb;
		public bool rb;
		/// <summary>
		/// Four entries each, matching the four BUTTON and TOUCH masks below.
		/// </summary>
		public bool[] button = new bool[4];
		public bool[] touch = new bool[4];
		public bool menu;
		public bool steam;
		public bool escape;
		public bool backL;
		public bool backR;

		public bool lPadClick;
		public bool rPadClick;
		public bool lPadDown;
		public bool rPadDown;
		public short lPadX;
		public short lPadY;
		public short rPadX;
		public short rPadY;
	}

	// Button masks of the controller state
	const ulong MASK_RIGHT_TRIGGER = 1ul;
	const ulong MASK_LEFT_TRIGGER = 2ul;
	const ulong MASK_RIGHT_BUMPER = 4ul;
	const ulong MASK_LEFT_BUMPER = 8ul;
	const ulong MASK_BUTTON_0 = 16ul;
	const ulong MASK_BUTTON_1 = 32ul;
	const ulong MASK_BUTTON_2 = 64ul;
	const ulong MASK_BUTTON_3 = 128ul;
	const ulong MASK_TOUCH_0 = 256ul;
	const ulong MASK_TOUCH_1 = 512ul;
	const ulong MASK_TOUCH_2 = 1024ul;
	const ulong MASK_TOUCH_3 = 2048ul;
	const ulong MASK_MENU = 4096ul;
	const ulong MASK_STEAM = 8192ul;
	const ulong MASK_ESCAPE = 16384ul;
	const ulong MASK_BACK_LEFT = 32768ul;
	const ulong MASK_BACK_RIGHT = 65536ul;
	const ulong MASK_LEFT_PAD_CLICK = 131072ul;
	const ulong MASK_RIGHT_PAD_CLICK = 262144ul;
	const ulong MASK_LEFT_PAD_TOUCH = 524288ul;
	const ulong MASK_RIGHT_PAD_TOUCH = 1048576ul;

	bool m_initialised;
	PadState[] m_padStates;

	/// <summary>
	/// Does nothing if already initialised or if Steam is not ready, so it can be called again
	/// later. On failure m_padStates stays unset and GetPadState returns null.
	/// </summary>
	public void Init(int maxControllers = 1)
	{
		if (!m_initialised && SteamManager.Initialised)
		{
			m_initialised = Steamworks.SteamController.Init(Application.dataPath + @"/controller.vdf");
			if (m_initialised)
			{
				m_padStates = new PadState[maxControllers];
				for (int i = 0; i < maxControllers; i++)
				{
					m_padStates[i] = new PadState();
				}
			}
			else
			{
				Debug.LogWarning("SteamController: Init failed");
			}
		}
	}

	public void Shutdown()
	{
		if (m_initialised)
		{
			if (!Steamworks.SteamController.Shutdown())
			{
				Debug.LogWarning("SteamController: Shutdown failed");
			}
			m_initialised = false;
		}
	}

	/// <summary>
	/// Returns the live object, or null when not initialised or when the index is outside 0 to
	/// maxControllers - 1.
	/// </summary>
	public PadState GetPadState(int controllerIndex)
	{
		if (m_initialised && controllerIndex >= 0 && controllerIndex < m_padStates.Length)
		{
			return m_padStates[controllerIndex];
		}
		return null;
	}

	public void Rumble(int controllerIndex, bool leftMotor, ushort durationInMs = 1000)
	{
		if (m_initialised)
		{
			StartCoroutine(RumbleRoutine((uint)controllerIndex, leftMotor ? Steamworks.ESteamControllerPad.k_ESteamControllerPad_Left : Steamworks.ESteamControllerPad.k_ESteamControllerPad_Right, durationInMs));
		}
	}

	/// <summary>
	/// For 1000 ms the end time is one second ahead; the first pulse asks for 1,000,000 µs, which
	/// is clamped to 65,535, and a pulse is sent every frame until the end time or until Shutdown
	/// clears m_initialised. Unscaled time keeps timeScale from stretching the rumble.
	/// </summary>
	private System.Collections.IEnumerator RumbleRoutine(uint controllerIndex, Steamworks.ESteamControllerPad pad, ushort durationInMs)
	{
		// Steam takes the pulse length in microseconds, so long rumbles are repeated each frame.
		float endTime = Time.unscaledTime + durationInMs / 1000f;
		while (m_initialised && Time.unscaledTime < endTime)
		{
			ushort remainingMicroSec = (ushort)Mathf.Min((endTime - Time.unscaledTime) * 1000000f, ushort.MaxValue);
			Steamworks.SteamController.TriggerHapticPulse(controllerIndex, pad, remainingMicroSec);
			yield return null;
		}
	}

	void Update()
	{
		if (!m_initialised)
		{
			return;
		}

		Steamworks.SteamControllerState_t state;

		for (int i = 0; i < m_padStates.Length; i++)
		{
			if (Steamworks.SteamController.GetControllerState((uint)i, out state))
			{
				// An unchanged packet number means no new input, so the previous snapshot is kept.
				if (state.unPacketNum == m_padStates[i].packetNum)
				{
					continue;
				}

				m_padStates[i].packetNum = state.unPacketNum;

				// A non-zero AND result means that bit is set, and the control is read as pressed.
				m_padStates[i].lt = !((state.ulButtons & MASK_LEFT_TRIGGER) == 0ul);
				m_padStates[i].rt = !((state.ulButtons & MASK_RIGHT_TRIGGER) == 0ul);
				m_padStates[i].lb = !((state.ulButtons & MASK_LEFT_BUMPER) == 0ul);
				m_padStates[i].rb = !((state.ulButtons & MASK_RIGHT_BUMPER) == 0ul);

				m_padStates[i].button[0] = !((state.ulButtons & MASK_BUTTON_0) == 0ul);
				m_padStates[i].button[1] = !((state.ulButtons & MASK_BUTTON_1) == 0ul);
				m_padStates[i].button[2] = !((state.ulButtons & MASK_BUTTON_2) == 0ul);
				m_padStates[i].button[3] = !((state.ulButtons & MASK_BUTTON_3) == 0ul);

				m_padStates[i].touch[0] = !((state.ulButtons & MASK_TOUCH_0) == 0ul);
				m_padStates[i].touch[1] = !((state.ulButtons & MASK_TOUCH_1) == 0ul);
				m_padStates[i].touch[2] = !((state.ulButtons & MASK_TOUCH_2) == 0ul);
				m_padStates[i].touch[3] = !((state.ulButtons & MASK_TOUCH_3) == 0ul);

				m_padStates[i].menu = !((state.ulButtons & MASK_MENU) == 0ul);
				m_padStates[i].steam = !((state.ulButtons & MASK_STEAM) == 0ul);
				m_padStates[i].escape = !((state.ulButtons & MASK_ESCAPE) == 0ul);
				m_padStates[i].backL = !((state.ulButtons & MASK_BACK_LEFT) == 0ul);
				m_padStates[i].backR = !((state.ulButtons & MASK_BACK_RIGHT) == 0ul);

				m_padStates[i].lPadClick = !((state.ulButtons & MASK_LEFT_PAD_CLICK) == 0ul);
				m_padStates[i].rPadClick = !((state.ulButtons & MASK_RIGHT_PAD_CLICK) == 0ul);
				m_padStates[i].lPadDown = !((state.ulButtons & MASK_LEFT_PAD_TOUCH) == 0ul);
				m_padStates[i].rPadDown = !((state.ulButtons & MASK_RIGHT_PAD_TOUCH) == 0ul);
				// Raw signed pad coordinates are copied without scaling.
				m_padStates[i].lPadX = state.sLeftPadX;
				m_padStates[i].lPadY = state.sLeftPadY;
				m_padStates[i].rPadX = state.sRightPadX;
				m_padStates[i].rPadY = state.sRightPadY;
			}
		}
	}

	/// <summary>
	/// Shutdown checks m_initialised itself, so this is harmless when Init never succeeded.
	/// </summary>
	void OnDestroy()
	{
		Shutdown();
	}
}

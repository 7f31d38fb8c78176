using UnityEngine;
using Steamworks;

/// <summary>
/// Starts the Steam API and runs its callbacks every frame. StatsAndAchievements and
/// SteamLeaderboards require it on their object; only the first one awake initialises Steam, so a
/// second required copy does nothing. Every Steam call elsewhere waits for Initialised.
/// </summary>
public class SteamManager : MonoBehaviour
{
	private static SteamManager g_instance = null;

	private bool m_initialised = false;

	public static bool Initialised
	{
		get { return g_instance != null && g_instance.m_initialised; }
	}

	void Awake()
	{
		if (g_instance != null)
		{
			return;
		}
		g_instance = this;

		m_initialised = SteamAPI.Init();
		if (!m_initialised)
		{
			Log("SteamAPI.Init() failed", true);
		}
	}

	void Update()
	{
		if (g_instance == this && m_initialised)
		{
			SteamAPI.RunCallbacks();
		}
	}

	void OnDestroy()
	{
		if (g_instance != this)
		{
			return;
		}
		g_instance = null;

		if (m_initialised)
		{
			SteamAPI.Shutdown();
			m_initialised = false;
		}
	}

	public static void Log(string message, bool isError)
	{
		if (isError)
		{
			Debug.LogError("SteamManager: " + message);
		}
		else
		{
			Debug.Log("SteamManager: " + message);
		}
	}

	/// <summary>
	/// Adds the persona names of the user's friends to the recruit name pool. Does nothing before
	/// Steam is initialised or without a roster; the roster keeps each name once.
	/// </summary>
	public static void InjectFriendsIntoRoster()
	{
		if (!Initialised || SoldierRoster.Instance() == null)
		{
			return;
		}

		int numFriends = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate);
		for (int i = 0; i < numFriends; i++)
		{
			string friendName = SteamFriends.GetFriendPersonaName(SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagImmediate));
			if (!string.IsNullOrEmpty(friendName))
			{
				SoldierRoster.Instance().AddNameToRoster(friendName);
			}
		}
	}
}

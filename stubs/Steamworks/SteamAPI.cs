// Stand-in for the Steamworks plug-in (SteamAPI, SteamUser, SteamUtils, SteamFriends): written from the project's callers.
namespace Steamworks
{
	/// <summary>
	/// Nothing is contacted: the client is always running, the local user is one fixed account with
	/// no friends, and results are handed out by RunCallbacks.
	/// </summary>
	public static class SteamAPI
	{
		internal const uint APP_ID = 1;
		internal const ulong LOCAL_USER = 76561197960265729UL;
		internal const string PERSONA_NAME = "Player";

		internal static bool g_initialised;

		public static bool Init()
		{
			g_initialised = true;
			return true;
		}

		public static void Shutdown()
		{
			g_initialised = false;
			CallbackDispatcher.Clear();
		}

		public static void RunCallbacks()
		{
			CallbackDispatcher.Run();
		}
	}

	public static class SteamUser
	{
		public static CSteamID GetSteamID()
		{
			return new CSteamID(SteamAPI.LOCAL_USER);
		}
	}

	public static class SteamUtils
	{
		public static AppId_t GetAppID()
		{
			return new AppId_t(SteamAPI.APP_ID);
		}
	}

	public static class SteamFriends
	{
		public static int GetFriendCount(EFriendFlags iFriendFlags)
		{
			return 0;
		}

		public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags)
		{
			return new CSteamID(0);
		}

		public static string GetFriendPersonaName(CSteamID steamIDFriend)
		{
			return steamIDFriend.m_SteamID == SteamAPI.LOCAL_USER ? SteamAPI.PERSONA_NAME : string.Empty;
		}
	}
}

// Stand-in for the Steamworks plug-in (handles, result structs and enums): written from the project's callers.
namespace Steamworks
{
	public enum EResult
	{
		k_EResultOK = 1,
		k_EResultFail = 2,
		k_EResultInvalidParam = 8,
	}

	public enum ELeaderboardDataRequest
	{
		k_ELeaderboardDataRequestGlobal = 0,
	}

	public enum ELeaderboardSortMethod
	{
		k_ELeaderboardSortMethodAscending = 1,
		k_ELeaderboardSortMethodDescending = 2,
	}

	public enum ELeaderboardDisplayType
	{
		k_ELeaderboardDisplayTypeNumeric = 1,
	}

	public enum ELeaderboardUploadScoreMethod
	{
		k_ELeaderboardUploadScoreMethodKeepBest = 1,
		k_ELeaderboardUploadScoreMethodForceUpdate = 2,
	}

	public enum EFriendFlags
	{
		k_EFriendFlagImmediate = 4,
	}

	public struct AppId_t
	{
		public uint m_AppId;

		public AppId_t(uint value)
		{
			m_AppId = value;
		}
	}

	public struct CGameID
	{
		public ulong m_GameID;

		public CGameID(AppId_t appId)
		{
			m_GameID = appId.m_AppId;
		}

		public static explicit operator ulong(CGameID id)
		{
			return id.m_GameID;
		}
	}

	public struct CSteamID
	{
		public ulong m_SteamID;

		public CSteamID(ulong value)
		{
			m_SteamID = value;
		}

		public static bool operator ==(CSteamID a, CSteamID b)
		{
			return a.m_SteamID == b.m_SteamID;
		}

		public static bool operator !=(CSteamID a, CSteamID b)
		{
			return a.m_SteamID != b.m_SteamID;
		}

		public override bool Equals(object other)
		{
			return other is CSteamID && ((CSteamID)other).m_SteamID == m_SteamID;
		}

		public override int GetHashCode()
		{
			return m_SteamID.GetHashCode();
		}
	}

	public struct SteamAPICall_t
	{
		public ulong m_SteamAPICall;

		public SteamAPICall_t(ulong value)
		{
			m_SteamAPICall = value;
		}
	}

	public struct SteamLeaderboard_t
	{
		public ulong m_SteamLeaderboard;

		public SteamLeaderboard_t(ulong value)
		{
			m_SteamLeaderboard = value;
		}

		public static bool operator ==(SteamLeaderboard_t a, SteamLeaderboard_t b)
		{
			return a.m_SteamLeaderboard == b.m_SteamLeaderboard;
		}

		public static bool operator !=(SteamLeaderboard_t a, SteamLeaderboard_t b)
		{
			return a.m_SteamLeaderboard != b.m_SteamLeaderboard;
		}

		public override bool Equals(object other)
		{
			return other is SteamLeaderboard_t && ((SteamLeaderboard_t)other).m_SteamLeaderboard == m_SteamLeaderboard;
		}

		public override int GetHashCode()
		{
			return m_SteamLeaderboard.GetHashCode();
		}
	}

	public struct SteamLeaderboardEntries_t
	{
		public ulong m_SteamLeaderboardEntries;

		public SteamLeaderboardEntries_t(ulong value)
		{
			m_SteamLeaderboardEntries = value;
		}
	}

	public struct UGCHandle_t
	{
		public ulong m_UGCHandle;

		public UGCHandle_t(ulong value)
		{
			m_UGCHandle = value;
		}
	}

	/// <summary>
	/// Has no m_cDetails or m_hUGC fields, which Steamworks.NET's LeaderboardEntry_t carries.
	/// </summary>
	public struct LeaderboardEntry_t
	{
		public CSteamID m_steamIDUser;
		public int m_nGlobalRank;
		public int m_nScore;
	}

	public struct UserStatsReceived_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct UserStatsStored_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct UserAchievementStored_t
	{
		public ulong m_nGameID;
		public string m_rgchAchievementName;
		public uint m_nCurProgress;
		public uint m_nMaxProgress;
	}

	public struct LeaderboardFindResult_t
	{
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public byte m_bLeaderboardFound;
	}

	/// <summary>
	/// Like LeaderboardUGCSet_t below, it lacks the m_hSteamLeaderboard field that Steamworks.NET's
	/// result carries.
	/// </summary>
	public struct LeaderboardScoresDownloaded_t
	{
		public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
		public int m_cEntryCount;
	}

	/// <summary>
	/// Carries only the success flag, while the Steamworks.NET struct also reports the board, the
	/// score, whether it changed and the new and previous global ranks.
	/// </summary>
	public struct LeaderboardScoreUploaded_t
	{
		public byte m_bSuccess;
	}

	public struct LeaderboardUGCSet_t
	{
		public EResult m_eResult;
	}
}

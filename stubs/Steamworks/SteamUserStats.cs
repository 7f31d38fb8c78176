// Stand-in for the Steamworks plug-in (SteamUserStats): written from the project's callers.
using System.Collections.Generic;

namespace Steamworks
{
	/// <summary>
	/// The local user's stats, achievements and leaderboards, kept in memory for the run. Every
	/// stat and achievement name is accepted. The game's own boards are set up beforehand by the
	/// developer on the real service, so FindLeaderboard finds every name, making a board
	/// (highest score first) the first time it is asked for.
	/// </summary>
	public static class SteamUserStats
	{
		private class Leaderboard
		{
			public string m_name;
			public ELeaderboardSortMethod m_sort;
			public List<LeaderboardEntry_t> m_entries = new List<LeaderboardEntry_t>();
		}

		private static Dictionary<string, int> g_stats = new Dictionary<string, int>();
		private static Dictionary<string, bool> g_achievements = new Dictionary<string, bool>();
		private static List<string> g_unstoredAchievements = new List<string>();
		private static List<Leaderboard> g_leaderboards = new List<Leaderboard>();
		private static Dictionary<ulong, List<LeaderboardEntry_t>> g_downloads = new Dictionary<ulong, List<LeaderboardEntry_t>>();
		private static ulong g_nextDownload = 1;

		public static bool RequestCurrentStats()
		{
			if (!SteamAPI.g_initialised)
			{
				return false;
			}
			UserStatsReceived_t result = new UserStatsReceived_t();
			result.m_nGameID = SteamAPI.APP_ID;
			result.m_eResult = EResult.k_EResultOK;
			CallbackDispatcher.QueueCallback(result);
			return true;
		}

		/// <summary>
		/// Steamworks gives false for an unknown name or before the stats have been received; this
		/// stub always gives true, with 0 for a name never set.
		/// </summary>
		public static bool GetStat(string pchName, out int pData)
		{
			g_stats.TryGetValue(pchName, out pData);
			return true;
		}

		public static bool SetStat(string pchName, int nData)
		{
			g_stats[pchName] = nData;
			return true;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			g_achievements.TryGetValue(pchName, out pbAchieved);
			return true;
		}

		public static bool SetAchievement(string pchName)
		{
			bool achieved;
			if (!g_achievements.TryGetValue(pchName, out achieved) || !achieved)
			{
				g_achievements[pchName] = true;
				g_unstoredAchievements.Add(pchName);
			}
			return true;
		}

		/// <summary>
		/// No achievement definitions are loaded, so every display attribute is empty.
		/// </summary>
		public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
		{
			return string.Empty;
		}

		public static bool StoreStats()
		{
			if (!SteamAPI.g_initialised)
			{
				return false;
			}
			foreach (string name in g_unstoredAchievements)
			{
				UserAchievementStored_t stored = new UserAchievementStored_t();
				stored.m_nGameID = SteamAPI.APP_ID;
				stored.m_rgchAchievementName = name;
				CallbackDispatcher.QueueCallback(stored);
			}
			g_unstoredAchievements.Clear();
			UserStatsStored_t result = new UserStatsStored_t();
			result.m_nGameID = SteamAPI.APP_ID;
			result.m_eResult = EResult.k_EResultOK;
			CallbackDispatcher.QueueCallback(result);
			return true;
		}

		public static bool ResetAllStats(bool bAchievementsToo)
		{
			g_stats.Clear();
			if (bAchievementsToo)
			{
				g_achievements.Clear();
				g_unstoredAchievements.Clear();
			}
			return true;
		}

		public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
		{
			return FindOrCreateLeaderboard(pchLeaderboardName, ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);
		}

		public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType)
		{
			int index = g_leaderboards.FindIndex(b => b.m_name == pchLeaderboardName);
			if (index < 0)
			{
				Leaderboard board = new Leaderboard();
				board.m_name = pchLeaderboardName;
				board.m_sort = eLeaderboardSortMethod;
				g_leaderboards.Add(board);
				index = g_leaderboards.Count - 1;
			}
			return QueueFindResult(index);
		}

		/// <summary>
		/// KeepBest keeps the user's old score unless the new one ranks higher; the board stays
		/// sorted with ranks from 1.
		/// </summary>
		public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
		{
			LeaderboardScoreUploaded_t result = new LeaderboardScoreUploaded_t();
			Leaderboard board = GetBoard(hSteamLeaderboard);
			if (board != null)
			{
				bool ascending = board.m_sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending;
				int index = board.m_entries.FindIndex(e => e.m_steamIDUser.m_SteamID == SteamAPI.LOCAL_USER);
				bool better = index < 0 || (ascending ? nScore < board.m_entries[index].m_nScore : nScore > board.m_entries[index].m_nScore);
				if (better || eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate)
				{
					if (index >= 0)
					{
						board.m_entries.RemoveAt(index);
					}
					// The score's details are not stored: pScoreDetails and its count are ignored,
					// while Steamworks keeps them with the entry.
					LeaderboardEntry_t entry = new LeaderboardEntry_t();
					entry.m_steamIDUser = SteamUser.GetSteamID();
					entry.m_nScore = nScore;
					board.m_entries.Add(entry);
					board.m_entries.Sort((a, b) => ascending ? a.m_nScore.CompareTo(b.m_nScore) : b.m_nScore.CompareTo(a.m_nScore));
					for (int i = 0; i < board.m_entries.Count; i++)
					{
						LeaderboardEntry_t ranked = board.m_entries[i];
						ranked.m_nGlobalRank = i + 1;
						board.m_entries[i] = ranked;
					}
				}
				result.m_bSuccess = 1;
			}
			return CallbackDispatcher.QueueCallResult(result);
		}

		/// <summary>
		/// eLeaderboardDataRequest is ignored, so the range is always read as global ranks,
		/// inclusive at both ends (1 and 10 give ranks 1 to 10), while Steamworks reads it relative
		/// to the user for GlobalAroundUser.
		/// </summary>
		public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
		{
			Leaderboard board = GetBoard(hSteamLeaderboard);
			return QueueDownload(board == null ? null : board.m_entries.FindAll(e => e.m_nGlobalRank >= nRangeStart && e.m_nGlobalRank <= nRangeEnd));
		}

		public static SteamAPICall_t DownloadLeaderboardEntriesForUsers(SteamLeaderboard_t hSteamLeaderboard, CSteamID[] prgUsers, int cUsers)
		{
			Leaderboard board = GetBoard(hSteamLeaderboard);
			List<CSteamID> users = new List<CSteamID>(prgUsers);
			users.RemoveRange(cUsers, users.Count - cUsers);
			return QueueDownload(board == null ? null : board.m_entries.FindAll(e => users.Contains(e.m_steamIDUser)));
		}

		/// <summary>
		/// pDetails and cDetailsMax are ignored and no details are written, while Steamworks copies
		/// up to cDetailsMax of them.
		/// </summary>
		public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
		{
			List<LeaderboardEntry_t> entries;
			if (g_downloads.TryGetValue(hSteamLeaderboardEntries.m_SteamLeaderboardEntries, out entries) && index >= 0 && index < entries.Count)
			{
				pLeaderboardEntry = entries[index];
				return true;
			}
			pLeaderboardEntry = new LeaderboardEntry_t();
			return false;
		}

		/// <summary>
		/// hUGC is ignored and only the board handle is checked, so nothing is attached, while
		/// Steamworks attaches the file to the user's entry.
		/// </summary>
		public static SteamAPICall_t AttachLeaderboardUGC(SteamLeaderboard_t hSteamLeaderboard, UGCHandle_t hUGC)
		{
			LeaderboardUGCSet_t result = new LeaderboardUGCSet_t();
			result.m_eResult = GetBoard(hSteamLeaderboard) != null ? EResult.k_EResultOK : EResult.k_EResultFail;
			return CallbackDispatcher.QueueCallResult(result);
		}

		private static SteamAPICall_t QueueFindResult(int index)
		{
			LeaderboardFindResult_t result = new LeaderboardFindResult_t();
			if (index >= 0)
			{
				result.m_hSteamLeaderboard = new SteamLeaderboard_t((ulong)index + 1);
				result.m_bLeaderboardFound = 1;
			}
			return CallbackDispatcher.QueueCallResult(result);
		}

		private static SteamAPICall_t QueueDownload(List<LeaderboardEntry_t> entries)
		{
			LeaderboardScoresDownloaded_t result = new LeaderboardScoresDownloaded_t();
			if (entries != null)
			{
				ulong handle = g_nextDownload++;
				g_downloads[handle] = entries;
				result.m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t(handle);
				result.m_cEntryCount = entries.Count;
			}
			return CallbackDispatcher.QueueCallResult(result);
		}

		private static Leaderboard GetBoard(SteamLeaderboard_t handle)
		{
			ulong index = handle.m_SteamLeaderboard;
			return index >= 1 && index <= (ulong)g_leaderboards.Count ? g_leaderboards[(int)index - 1] : null;
		}
	}
}

/*
 * Wraps Steamworks leaderboard calls for a Unity object that needs a SteamManager. Start waits for
 * Steam to initialise, then builds the CallResult objects that route each asynchronous Steam reply
 * to its handler. SetCurrentLeaderboard must find a board first. Until it does, fetch, upload and
 * attach do nothing, because they compare m_steamLeaderboard with the invalid handle. Replies
 * arrive later through the handlers: the find handler stores the handle and fires the pending
 * callback, downloads fill m_downloadedScores, and upload and UGC failures are only logged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Steamworks;

#region MonoBehaviour
	[RequireComponent(typeof(SteamManager))]
	class SteamLeaderboards : MonoBehaviour {
		bool m_initialised = false;
		SteamLeaderboard_t m_steamLeaderboard = new SteamLeaderboard_t (0);
		/// <summary>
		/// Both handles start at 0, so the zero handle serves as the "no leaderboard" sentinel in
		/// every comparison.
		/// </summary>
		SteamLeaderboard_t m_steamLeaderboardInvalid = new SteamLeaderboard_t (0);
		
		public delegate void FinishedCallback(bool success);
		/// <summary>
		/// Holds at most one pending find callback. While it is non-null, new SetCurrentLeaderboard
		/// requests are ignored. A null callback leaves it null, so it blocks no later request.
		/// </summary>
		FinishedCallback m_callback;
		
		CallResult<LeaderboardFindResult_t> LeaderboardFindResult = null;
		CallResult<LeaderboardScoresDownloaded_t> LeaderboardScoresDownloaded = null;
		CallResult<LeaderboardScoreUploaded_t> LeaderboardScoreUploaded = null;
		CallResult<LeaderboardUGCSet_t> LeaderboardUGCSet = null;
		
		List <LeaderboardEntry_t> m_downloadedScores = new List<LeaderboardEntry_t>();
		
		//---
		
		static SteamLeaderboards g_instance = null;
		
		IEnumerator Start ()
		{
			g_instance = this;
			while (!SteamManager.Initialised)
			{
				// Yields once per frame. Until the loop ends, m_initialised stays false and the
				// CallResults stay null, so every public method is a no-op.
				yield return 0;
			}
			
			m_steamLeaderboard = m_steamLeaderboardInvalid;
			
			LeaderboardFindResult = new CallResult<LeaderboardFindResult_t>(OnLeaderboardFindResult);
			LeaderboardScoresDownloaded = new CallResult<LeaderboardScoresDownloaded_t>(OnLeaderboardScoresDownloaded);
			LeaderboardScoreUploaded = new CallResult<LeaderboardScoreUploaded_t>(OnLeaderboardScoreUploaded);
			LeaderboardUGCSet = new CallResult<LeaderboardUGCSet_t>(OnLeaderboardUGCSet);
			
			m_initialised = true;
		}
		
		//---
		
		public bool SetCurrentLeaderboard(string lbName, bool createIfNotFound=false, FinishedCallback callback=null)
		{
			// The return value reports only initialisation. It is still true when the request was
			// skipped because a callback was pending.
			if (m_initialised&&(m_callback == null))
			{
				m_callback = callback;
				SteamAPICall_t hSteamAPICall;
				if (createIfNotFound)
				{
					// A missing board is created with ascending sort and numeric display.
					hSteamAPICall = SteamUserStats.FindOrCreateLeaderboard(lbName, ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);
				}
				else
				{
					hSteamAPICall = SteamUserStats.FindLeaderboard(lbName);
				}
				// Binding the call handle makes Steam invoke OnLeaderboardFindResult when the
				// lookup completes.
				LeaderboardFindResult.Set(hSteamAPICall);
			}
			return m_initialised;
		}
		
		//---
		
		public void FetchLeaderboardEntries(int rangeStart=1, int rangeEnd=5, ELeaderboardDataRequest type=ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal)
		{
			if (m_initialised&&(m_steamLeaderboard != m_steamLeaderboardInvalid))
			{
				SteamAPICall_t hSteamAPICall = SteamUserStats.DownloadLeaderboardEntries(m_steamLeaderboard, type, rangeStart, rangeEnd);
				LeaderboardScoresDownloaded.Set(hSteamAPICall);
			}
		}
		public void FetchLeaderboardEntries(CSteamID[] users)
		{
			if (m_initialised&&(m_steamLeaderboard != m_steamLeaderboardInvalid))
			{
				SteamAPICall_t hSteamAPICall = SteamUserStats.DownloadLeaderboardEntriesForUsers(m_steamLeaderboard, users, users.Length);
				LeaderboardScoresDownloaded.Set(hSteamAPICall);
			}
		}
		
		//---
		
		public void UploadScore(int score, bool onlyIfBetter=true)
		{
			if (m_initialised&&(m_steamLeaderboard != m_steamLeaderboardInvalid))
			{
				int[] scoreDetails = new int[1];
				// onlyIfBetter picks KeepBest; otherwise ForceUpdate overwrites the stored score.
				// A count of 0 means no score details are sent.
				SteamAPICall_t hSteamAPICall = SteamUserStats.UploadLeaderboardScore(m_steamLeaderboard, onlyIfBetter ? ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest : ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, score, scoreDetails, 0);
				LeaderboardScoreUploaded.Set(hSteamAPICall);
			}
		}
		
		//---
		
		void AttachUGC(UGCHandle_t hUGC)
		{
			if (m_steamLeaderboard != m_steamLeaderboardInvalid)
			{
				SteamAPICall_t hSteamAPICall = SteamUserStats.AttachLeaderboardUGC(m_steamLeaderboard, hUGC);
				LeaderboardUGCSet.Set(hSteamAPICall);
			}
		}
		
		//---
		
		void OnLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure)
		{
			// A nonzero m_bLeaderboardFound means found.
			if (pCallback.m_bLeaderboardFound != 0)
			{
				m_steamLeaderboard = pCallback.m_hSteamLeaderboard;
			}
			else
			{
				m_steamLeaderboard = m_steamLeaderboardInvalid;
			}
			
			if (m_callback != null)
			{
				m_callback(m_steamLeaderboard != m_steamLeaderboardInvalid);
			}
			// Clearing the callback after invoking it lets the next SetCurrentLeaderboard proceed.
			m_callback = null;
		}
		
		void OnLeaderboardScoresDownloaded(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
		{
			// On I/O failure the list is left untouched, so earlier results remain.
			if (!bIOFailure)
			{
				m_downloadedScores.Clear();
				// At most 10 entries are kept: with 25 downloaded, only indices 0 to 9 are read.
				int max = Mathf.Min(pCallback.m_cEntryCount, 10);
				for (int i=0; i<max; ++i)
				{
					LeaderboardEntry_t entry = new LeaderboardEntry_t();
					SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, i, out entry, null, 0);
					
					m_downloadedScores.Add(entry);
				}
			}
		}
		
		void OnLeaderboardScoreUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure)
		{
			// Any value other than 1 is treated as a failed upload.
			if (pCallback.m_bSuccess != 1)
			{
				Debug.Log("SteamLeaderboards: Failed to upload score");
			}
		}
		
		void OnLeaderboardUGCSet(LeaderboardUGCSet_t pCallback, bool bIOFailure)
		{
			if (pCallback.m_eResult != EResult.k_EResultOK)
			{
				Debug.Log("SteamLeaderboards: UGC set returned: "+pCallback.m_eResult);
			}
		}
		
		//---
		
		public static SteamLeaderboards Instance()
		{
			// Returns null until some instance's Start has run; the most recently started instance
			// wins.
			return g_instance;
		}
	}
#endregion

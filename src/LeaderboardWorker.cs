/*
 * Uploads scores to Steam leaderboards one at a time: UploadScore selects a leaderboard by name
 * and stores the score, and the asynchronous callback uploads it only if the selection succeeded.
 * Calls made while busy are dropped, not queued.
 */
using UnityEngine;

public class LeaderboardWorker : MonoBehaviour
{
    private bool m_busy = false;
    private int m_score;

    /// OnLeaderboardSet() is a callback from SteamLeaderboards script
    public void UploadScore(string lbName, int score)
    {
        if (!m_busy && SteamLeaderboards.Instance() != null)
        {
            m_busy = true;
            m_score = score;
            SteamLeaderboards.Instance().SetCurrentLeaderboard(lbName, false, OnLeaderboardSet);
        }
    }

    private void OnLeaderboardSet(bool success)
    {
        if (success)
        {
            SteamLeaderboards.Instance().UploadScore(m_score, true);
        }
        // Cleared on failure as well, so a failed selection does not block later uploads.
        m_busy = false;
    }

    private static LeaderboardWorker g_instance = null;
    /// <summary>
    /// The instance that ran Awake most recently is the one Instance returns.
    /// </summary>
    void Awake() { g_instance = this; }
    public static LeaderboardWorker Instance() { return g_instance; }
}

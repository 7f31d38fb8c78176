/*
 * Stores two saved map locations as a scene singleton: a campaign location that is always treated
 * as set, and a leaderboard location guarded by a validity flag. Setters overwrite longitude,
 * latitude and name together, and OnSerialise persists all seven fields.
 */
using UnityEngine;

public class PlayerLocationData : MonoBehaviour
{
	private static PlayerLocationData g_instance = null;

	private float m_campaignLong;

	private float m_campaignLat;

	private string m_campaignLocationName = string.Empty;

	/// <summary>
	/// Only SetLeaderboardLocation sets this. The getters return the stored values regardless, so
	/// callers check IsLeaderboardValid first.
	/// </summary>
	private bool m_isValidLeaderboardLocation;

	private float m_leaderboardLong;

	private float m_leaderboardLat;

	private string m_leaderboardLocationName = string.Empty;

	public static PlayerLocationData Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
	}

	public void Reset()
	{
		m_campaignLong = 0f;
		m_campaignLat = 0f;
		m_campaignLocationName = string.Empty;
		m_isValidLeaderboardLocation = false;
		m_leaderboardLong = 0f;
		// Reset clears the coordinates and the campaign name but leaves m_leaderboardLocationName
		// as it was, unlike SetLeaderboardLocationInvalid.
		m_leaderboardLat = 0f;
	}

	private void OnSerialise( HashTableSerialiser profile )
	{
		profile.Serialise( "m_campaignLong", ref m_campaignLong );
		profile.Serialise( "m_campaignLat", ref m_campaignLat );
		profile.Serialise( "m_campaignLocationName", ref m_campaignLocationName );
		profile.Serialise( "m_isValidLeaderboardLocation", ref m_isValidLeaderboardLocation );
		profile.Serialise( "m_leaderboardLong", ref m_leaderboardLong );
		profile.Serialise( "m_leaderboardLat", ref m_leaderboardLat );
		profile.Serialise( "m_leaderboardLocationName", ref m_leaderboardLocationName );
	}

	/// <summary>
	/// Arguments come longitude first, then latitude, matching the fields they fill;
	/// SetCampaignLocation uses the same order.
	/// </summary>
	public void SetLeaderboardLocation( float longC, float latC, string locationName )
	{
		m_isValidLeaderboardLocation = true;
		m_leaderboardLong = longC;
		m_leaderboardLat = latC;
		m_leaderboardLocationName = locationName;
	}

	/// <summary>
	/// Returns the leaderboard fields to their empty defaults, so stale coordinates are not saved
	/// alongside a false flag.
	/// </summary>
	public void SetLeaderboardLocationInvalid()
	{
		m_isValidLeaderboardLocation = false;
		m_leaderboardLong = 0f;
		m_leaderboardLat = 0f;
		m_leaderboardLocationName = string.Empty;
	}

	public bool IsLeaderboardValid()
	{
		return m_isValidLeaderboardLocation;
	}

	public string GetLeaderboardLocationName()
	{
		return m_leaderboardLocationName;
	}

	public float GetLeaderboardLat()
	{
		return m_leaderboardLat;
	}

	public float GetLeaderboardLong()
	{
		return m_leaderboardLong;
	}

	public void SetCampaignLocation( float longC, float latC, string locationName )
	{
		m_campaignLong = longC;
		m_campaignLat = latC;
		m_campaignLocationName = locationName;
	}

	public string GetCampaignLocationName()
	{
		return m_campaignLocationName;
	}

	public float GetCampaignLat()
	{
		return m_campaignLat;
	}

	public float GetCampaignLong()
	{
		return m_campaignLong;
	}
}

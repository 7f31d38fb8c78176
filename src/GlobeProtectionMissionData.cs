/*
 * A protection mission spec whose rewards are set on start and paid out on finish, and which binds
 * itself to a location by its spec index.
 */
using UnityEngine;

public class GlobeProtectionMissionData : MonoBehaviour 
{
	private int m_specIndex = -1;
	
	[HideInInspector]
	public int		m_numCredits = 0;
	[HideInInspector]
	public int		m_numResearchPoints = 0;	
	[HideInInspector]
	public float	m_hoursToCollect = 0.5f;
	
	public void Init( int specIndex )
	{
		m_specIndex = specIndex;
	}
	
	public int GetIndex()
	{
		return m_specIndex;
	}
	
	public void MissionStarted( GlobeLocationData location, float hours, int credits, int research )
	{
		m_numResearchPoints = research;
		m_numCredits = credits;
		m_hoursToCollect = hours;
		
		// The location stores this spec's index, which lets the controller tell used specs apart.
		location.SignUpForProtectionMission( m_specIndex, m_hoursToCollect );
	}
	
	public void MissionFinished( GlobeLocationData location )
	{
		// Credits and research come from the values stored at start or loaded by Serialise.
		PlayerData15.Instance().AwardCredits( m_numCredits );
		PlayerData15.Instance().AwardResearchPoints( m_numResearchPoints );
		
		location.StopProtectionMission();
	}
	
	public void Serialise( int index, HashTableSerialiser profile )
	{
		// Keys are prefixed by index, so each spec gets its own entries in a shared profile.
		profile.Serialise( index+"RP_", ref m_numResearchPoints );
		profile.Serialise( index+"Credits_", ref m_numCredits );
	}
}

/*
 * Drives a payday coin's PlayMaker machine for a location, polling each frame for changes in
 * infection and in the coin level earned by its protection mission.
 */
using UnityEngine;

public class PayDayCoin : MonoBehaviour
{
	private GlobeLocationData m_data;
	private PlayMakerFSM m_fsm;
	
	private bool m_infected;
	/// <summary>
	/// -1 differs from every real level, so the first Update sends ON_CHANGED unless an infection
	/// change comes first.
	/// </summary>
	private int m_coinLevel = -1;
	
	public void Init( GlobeLocationData data )
	{
		m_data = data;
		m_fsm = gameObject.GetComponent<PlayMakerFSM>();
		UpdateVariables( GetCoinLevel() );
		m_fsm.SendEvent("ON_INITIALIZE");
	}
	
	// This is seriously hacky - we need to poll because we dent get any events signalling an increase in the coins - dodgy!
	void Update()
	{
		int level = GetCoinLevel();
		// An infection change takes precedence; a coin level change in the same frame is sent on
		// the next frame.
		if (m_infected != m_data.IsInfected())
		{
			UpdateVariables( level );
			m_infected = m_data.IsInfected();
			if (m_infected)
			{
				m_fsm.SendEvent("ON_INFECTED");
			}
			else
			{
				m_fsm.SendEvent("ON_UNINFECTED");
			}
		}
		else
		if (level != m_coinLevel)
		{
			UpdateVariables( level );
			m_coinLevel = level;
			m_fsm.SendEvent("ON_CHANGED");
		}
	}
	
	private int GetCoinLevel()
	{
		// 0.99 or more gives 3, above 0.75 gives 2, above 0.5 gives 1, else 0, so 0.8 gives 2 and
		// 0.75 gives 1.
		if (m_data.IsProtectionMission())
		{
			float percentage = m_data.GetProtectionMissionPercentage();
			if (percentage >= 0.99f)
			{
				return 3;
			}
			if (percentage > 0.75f)
			{
				return 2;
			}
			if (percentage > 0.5f)
			{
				return 1;
			}
		}
		return 0;
	}
	
	private void UpdateVariables( int coinLevel )
	{
		m_fsm.Fsm.GetFsmBool("isInfected").Value = m_data.IsInfected();	
		m_fsm.Fsm.GetFsmInt("coinAmount").Value = coinLevel;
	}
	
	public void Collect()
	{
		// Resetting to 0 means a nonzero level still reported after collecting sends ON_CHANGED on
		// the next Update.
		m_coinLevel = 0;
		MusicManager.Instance().OnPayday();
		m_fsm.SendEvent("ON_COLLECT");
	}
}

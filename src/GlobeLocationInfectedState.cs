/*
 * Shows an infected location by passing an infection level to a PlayMaker machine, and plays a
 * feeding animation while the location is linked to a feeding location.
 */
using UnityEngine;

public class GlobeLocationInfectedState : MonoBehaviour
{
	private Animation m_feedingAnimation;
	
	void Awake()
	{
		m_feedingAnimation = GameObjectUtils.GetChildComponent<Animation>(transform, "Location_Infected", true);
	}
	
	
	private GlobeLocationData m_data;
	private PlayMakerFSM m_fsm;
	
	public void Init( GlobeLocationData data )
	{
		m_data = data;
		m_fsm = gameObject.GetComponent<PlayMakerFSM>();
		
		// The level is set before ON_INITIALIZE, so the machine starts with it.
		UpdateState();
		
		m_fsm.SendEvent("ON_INITIALIZE");
	}
	
	private int m_infectionLevel = -1;
	public void UpdateState()
	{
		// The level is 0 when the location is not linked to a zompod; otherwise it is 1 to 3 by
		// infection, so 0.5 gives 1, 0.6 gives 2 and 0.8 gives 3.
		int level = 0;
		if (m_data.IsLinkedToZomPod())
		{
			float infection = m_data.GetInfectionLevel();
			if (infection > 0.75f)
			{
				level = 3;
			}
			else
			if (infection > 0.5f)
			{
				level = 2;
			}
			else
			{
				level = 1;
			}
		}
		
		if (m_data.IsLinkedToFeedingLocation())
		{
			if (!m_feedingAnimation.isPlaying)
			{
				m_feedingAnimation.Play();
			}
		}
		else
		{
			m_feedingAnimation.Stop();
		}


		// m_infectionLevel starts at -1, so the first call always sends ON_CHANGED; later calls
		// send it only when the level moves.
		if (level != m_infectionLevel)
		{
			m_fsm.Fsm.GetFsmInt("infectionLevel").Value = level;
			m_fsm.SendEvent("ON_CHANGED");
			m_infectionLevel = level;
		}
	}
}

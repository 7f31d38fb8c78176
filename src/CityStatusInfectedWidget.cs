/*
 * Maps a location's infection level onto a three-step threat state machine, with a separate
 * "DYING" state for locations not linked to a zompod. Init stores the location and Update
 * re-evaluates it every frame.
 */
using UnityEngine;

class CityStatusInfectedWidget : MonoBehaviour
{
	private const float MEDIUM_THREAT_PERCENTAGE = 0.3f;
	private const float HIGH_THREAT_PERCENTAGE = 0.5f;

	SimpleStateMachine m_threatLevel;
	GlobeLocationData m_locationData;

	// Use this for initialization
	void Awake() 
	{		
		m_threatLevel = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform, "THREAT_LEVEL", true);
	}

	public void Init(GlobeLocationData data)
	{
		m_locationData = data;
		Update();
	}

	private void Update()
	{
		if (m_locationData == null)
			return;

		if (!m_locationData.IsLinkedToZomPod())
		{
			m_threatLevel.SetState("DYING");
			return;
		}

        float infectionLevel = m_locationData.GetInfectionLevel();
		// A zompod starts one step higher, "2" below 0.3 and "3" from there up, while other linked
		// locations cut at 0.3 and 0.5, e.g. 0.4 gives "2".
		if (m_locationData.IsZompod())
		{
			if (infectionLevel < MEDIUM_THREAT_PERCENTAGE)
			{
				m_threatLevel.SetState("2");
			}
			else
			{
				m_threatLevel.SetState("3");
			}
		}
		else
		{
			if (infectionLevel < MEDIUM_THREAT_PERCENTAGE)
			{
				m_threatLevel.SetState("1");
			}
			else if (infectionLevel < HIGH_THREAT_PERCENTAGE)
			{
				m_threatLevel.SetState("2");
			}
			else
			{
				m_threatLevel.SetState("3");
			}
		}
	}
}

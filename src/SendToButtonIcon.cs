/*
 * Sets the icon's state machine to the state matching the helicopter's type when that type can act
 * at the location, and to "Default" otherwise. The state machine is fetched in Awake, so Set must
 * come after that.
 */
using UnityEngine;

public class SendToButtonIcon : MonoBehaviour
{
	private SimpleStateMachine m_iconState;
	
	private void Awake()
	{
		m_iconState = GetComponent<SimpleStateMachine>();
	}
	
	public void Set(HelicopterData helicopter, GlobeLocationData location)
	{
		if(LocationMissionUtils.CanHelicopterTypePerformActionAtLocation(location, helicopter.GetHelicopterType()))
		{
			switch(helicopter.GetHelicopterType())
			{
				case HelicopterData.eType.SQUAD:
					m_iconState.SetState("GroundAssault", false);
					break;
				case HelicopterData.eType.AIRSTRIKE:
					m_iconState.SetState("AirAttack", false);
					break;
				case HelicopterData.eType.CLEANUP:
					m_iconState.SetState("Cleanup", false);
					break;
				// Any other type shows the same Default icon as the disallowed case.
				default:
					m_iconState.SetState("Default", false);
					break;
			}
		}
		else
		{
			m_iconState.SetState("Default", false);
		}
	}
}

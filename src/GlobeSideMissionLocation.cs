/*
 * Shows a side-mission location's "ActiveState" child only while a mission exists there. OnInit
 * stores the data, marks the type, points the button here and hides the child; mission messages
 * then toggle it, and a profile update sets it from the data. Clicks go to the front-end
 * controller.
 */
using UnityEngine;

public class GlobeSideMissionLocation : MonoBehaviour
{
	GlobeLocationData		m_data;
	
	GameObject 				m_activeState;
	
	public void Awake()
	{
		m_activeState = GameObjectUtils.FindChildTransform(transform,"ActiveState").gameObject;
	}

	private void OnInit(GlobeLocationData data)
	{
		m_data = data;
		m_data.SetLocationType(GlobeLocationData.eLocationType.SIDE_MISSION);
		
		UIButtonMessage buttonMessage = gameObject.GetComponentInChildren<UIButtonMessage>();
		if (buttonMessage != null)
		{
			buttonMessage.target = gameObject;
		}
		
		GameObjectUtils.SetActiveRecursively(m_activeState,false);
	}
	
	
	private void OnProfileUpdated()
	{
		// Needs OnInit to have run first, since m_data is read without a check.
		GameObjectUtils.SetActiveRecursively(m_activeState,m_data.IsSideMissionActive());
	}
	
	private void OnMissionCreated()
	{
		GameObjectUtils.SetActiveRecursively(m_activeState,true);
	}
	
	private void OnMissionCancelled()
	{
		GameObjectUtils.SetActiveRecursively(m_activeState,false);
	}
	
	private void OnMissionFinished()
	{
		GameObjectUtils.SetActiveRecursively(m_activeState,false);
	}
	
	private void OnMissionClicked()
	{
		FrontEndStateController.Instance().OnSideMissionNodeSelected(m_data);
	}
}

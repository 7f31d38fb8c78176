/*
 * Each time it is enabled, deactivates its own GameObject unless a FlowController exists and is in
 * m_enabledState.
 */
using UnityEngine;

public class PauseWidget_EnableInFlowState : MonoBehaviour
{
	public FlowController.eState m_enabledState = FlowController.eState.FRONTEND;
	
	private void OnEnable()
	{
		if ( FlowController.Instance() == null || FlowController.Instance().GetState() != m_enabledState )
		{
			gameObject.SetActive( false );
		}
	}
}

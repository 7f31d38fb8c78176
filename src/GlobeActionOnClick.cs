/*
 * Passes this object's configured globe action to the shared AvailableGlobeActions instance when
 * OnClick is invoked.
 */
using UnityEngine;

public class GlobeActionOnClick : MonoBehaviour 
{
	public AvailableGlobeActions.Action	m_action;

	void OnClick()
	{
		AvailableGlobeActions.Instance().DoAction(m_action);
	}
}

/*
 * When the transition in starts, rebuilds the panel if a rebuilder is assigned.
 */
using UnityEngine;

class ResearchTreeLayer : MonoBehaviour
{
	UIPanelRebuilder m_panelRebuilder;

	private void Awake()
    {
	}

	private void OnTransitionInStarted()
	{
		if(m_panelRebuilder != null)
		{
			m_panelRebuilder.Rebuild();
        }
    }
}

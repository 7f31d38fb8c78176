/*
 * Each frame, sets its child label to the localized text found by appending the helicopter's
 * status to a fixed key prefix, or clears it when no helicopter is assigned.
 */
using UnityEngine;

class HelicopterStatusWidget : MonoBehaviour
{
	private HelicopterData	m_helicopter;
	private UILabel			m_text;
	
	private void Awake()
	{
		m_text = gameObject.GetComponentInChildren<UILabel>();
	}
	
	public void Init(HelicopterData helicopter)
	{
		m_helicopter = helicopter;
		Update();
	}
	
	private void Update()
	{
		if(m_helicopter != null)
		{
			m_text.text = Localization.Get("TEXT_HelicopterStatus_" + m_helicopter.GetStatus());
		}
		else
		{
			m_text.text = string.Empty;
		}
	}
}

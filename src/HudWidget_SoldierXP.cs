using UnityEngine;

/*
class: HudWidget_SoldierXP
description: Behavior the widget with the Soldier's earned Experience
*/
public class HudWidget_SoldierXP : MonoBehaviour
{
	#region VARIABLES

	// pointer to the instance of the Ticker
	private UILabelNumberTicker m_ticker = null;

	// pointer to the player's soldier
	private LocalPlayer m_soldier = null;

	// last experience earned 
	private int m_lastValue = -1;

	#endregion // VARIABLES
	
	#region CLASS METHODS

	/*
	method: Awake
	description: Get pointer to the Ticker
	args: -missing
	return: -void
	*/
	void Awake()
	{
		m_ticker = GetComponentInChildren<UILabelNumberTicker>();
	}// ---------------------------------------------------------------------------
	

	/*
	method: SetSoldierData
	description: Get pointer to the Soldier
	args: -data: Provider of the data
	return: -void
	*/
	void SetSoldierData( LocalPlayer data )
	{
		m_soldier = data;
	}// ---------------------------------------------------------------------------
	
	
	/*
	method: Update
	description: Update the Experience Count
	args: -missing
	return: -void
	*/
	void Update()
	{
		// Stays idle until a soldier is set; a ticker missing at Awake is never looked up again.
		if ( m_ticker != null && m_soldier != null )
		{
			int currentValue = m_soldier.GetXpEarnt();
			// m_lastValue starts at -1, so the first checked frame starts the ticker from -1
			// unless the earned XP is also -1.
			if ( currentValue != m_lastValue)
			{	
				// Runs before m_lastValue is overwritten so the ticker rolls from the old value.
				m_ticker.Go( m_lastValue, currentValue );
				m_lastValue = currentValue;
			}
		}	
	}// ---------------------------------------------------------------------------
	
	#endregion
}

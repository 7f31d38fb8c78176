using UnityEngine;

/// <summary>
/// Shows the player's zomberries and animates the label over one second whenever the count changes.
/// </summary>
class ZomberriesLabel : MonoBehaviour {
	
	private UILabelNumberTicker m_numberTicker;
	private int m_showingNum;
	
	void Awake() {
		m_numberTicker = gameObject.AddComponent<UILabelNumberTicker>();
		m_numberTicker.m_time = 1.0f;
		
		// Set the initial value on the label
		m_numberTicker.Set(PlayerData15.Instance().GetNumZomberries());
		m_showingNum = PlayerData15.Instance().GetNumZomberries();
	}
	
	void Update() {
		int currNum = PlayerData15.Instance().GetNumZomberries();
		
		// Update the number on the label if it has changed
		if (m_showingNum != currNum) {
			// Ticks from the last shown value to the new one, then remembers the new value so each
			// change animates only once.
			m_numberTicker.Go(m_showingNum, currNum);
			m_showingNum = currNum;
		}
	}	
}

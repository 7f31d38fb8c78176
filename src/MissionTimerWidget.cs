/*
 * Shows the game-mode timer's time to extraction as formatted text each frame, and hides itself
 * when no timer exists.
 */
using UnityEngine;

class MissionTimerWidget : MonoBehaviour
{
	GameModeTimer m_timer;
	UILabel m_label;

	void Start()
	{
		m_label = gameObject.GetComponentInChildren<UILabel>();
		m_timer = GameObject.FindObjectOfType( typeof(GameModeTimer) ) as GameModeTimer;

		if( m_timer == null )
		{
			GameObjectUtils.SetActiveRecursively( gameObject, false );
		}
	}

	void Update()
	{
		m_label.text = m_timer.NiceTime( m_timer.GetTimeToExtraction() );
	}
}

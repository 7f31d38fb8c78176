/*
 * Shows timed help text through one globally reachable widget. Awake stores the instance and finds
 * the message label and the PlayMaker FSM. ShowMessage writes the text, sets the FSM's duration
 * variable and fires the configured event, which leaves showing and hiding to the FSM.
 */
using UnityEngine;

public class HudWidget_HelpMessage : MonoBehaviour
{
	public string m_fsmMessageEvent = string.Empty;
	private UILabel m_messageLabel = null;
	
	private PlayMakerFSM m_stateMachine = null;
	
	private HutongGames.PlayMaker.FsmFloat m_messageTimeVariable = null;
	
	/// <summary>
	/// Set in every Awake, so the last widget to wake is the one Instance returns.
	/// </summary>
	private static HudWidget_HelpMessage g_instance = null;
	
	private void Awake()
	{
		g_instance = this;
		
		m_messageLabel = GameObjectUtils.GetChildComponent<UILabel>(this.transform, "CODE_MessageText", true);
		
		m_stateMachine = this.gameObject.GetComponent<PlayMakerFSM>();
		if(m_stateMachine != null)
		{
			m_messageTimeVariable = m_stateMachine.FsmVariables.FindFsmFloat("messageDuration");
		}
	}
	
	/// <summary>
	/// With no label nothing happens; with no FSM the text changes but no event is sent.
	/// </summary>
	public void ShowMessage(string message, float messageTime = 3.0f)
	{
		if(m_messageLabel != null)
		{
			m_messageLabel.text = message;
			
			if(m_stateMachine != null)
			{
				//set the message display time
				if(m_messageTimeVariable != null)
				{
					// If the FSM has no "messageDuration" float, the time argument is ignored.
					m_messageTimeVariable.Value = messageTime;
				}
				
				// The event name comes from m_fsmMessageEvent as set on the component.
				m_stateMachine.SendEvent(m_fsmMessageEvent);
			}
		}
	}
	
	public static HudWidget_HelpMessage Instance()
	{
		return g_instance;
	}
}

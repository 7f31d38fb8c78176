using UnityEngine;

/// <summary>
/// Sends m_event to the front-end flow when the back button reaches this screen; disabled, it lets
/// the button through unanswered.
/// </summary>
public class SendFlowEventOnBackButton : MonoBehaviour
{
	public string m_event = "ON_CANCEL";

	private void OnBackButton()
	{
		if (enabled)
		{
			FEFlowController.Instance().SendFlowEvent(m_event);
		}
	}
}

using UnityEngine;

/// <summary>
/// Sends m_event to the front-end flow when the back button reaches this screen, and uses the key up
/// for the frame, so that nothing else answers the same press; disabled, it lets the button through
/// unanswered.
/// </summary>
public class SendFlowEventOnBackButton : MonoBehaviour
{
	public string m_event = "ON_CANCEL";

	private void OnBackButton()
	{
		if (enabled)
		{
			FEFlowController.Instance().SendFlowEvent(m_event);
			Input.ResetInputAxes();
		}
	}
}

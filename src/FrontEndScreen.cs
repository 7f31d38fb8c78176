/*
 * Relays screen lifecycle events (transition to, transition away, resume) as messages broadcast to
 * every MonoBehaviour on this GameObject and its children; DontRequireReceiver lets objects
 * without a matching handler ignore them.
 */
using UnityEngine;

public class FrontEndScreen : MonoBehaviour
{
	public bool m_isOverlay;

	public void SendMessageToScreen(string message)
	{
		base.gameObject.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
	}

	public void TransitionToScreenStarted()
	{
		this.SendMessageToScreen("OnTransitionToScreenStarted");
	}

	public void TransitionToScreenFinished()
	{
		this.SendMessageToScreen("OnTransitionToScreenFinished");
	}

	public void TransitionAwayFromScreenStarted()
	{
		this.SendMessageToScreen("OnTransitionAwayFromScreenStarted");
	}

	public void ScreenResumed()
	{
		this.SendMessageToScreen("OnScreenResumed");
	}

	public void TransitionAwayFromScreenFinished()
	{
		this.SendMessageToScreen("OnTransitionAwayFromScreenFinished");
	}
}

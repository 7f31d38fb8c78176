/*
 * A single-button message screen. InitScreen stores its text and optional callback in statics
 * before the screen is pushed, and the text is put on MessageLabel at transition-in. A click or
 * the back button removes the screen and then runs the callback, if there is one.
 */
using UnityEngine;

delegate void ContinueCallback();

internal class ContinueDialog : MonoBehaviour
{
	static string g_textMessage = string.Empty;
	static ContinueCallback g_callback = null;

	public static void InitScreen(string message, ContinueCallback callback = null)
	{
		g_textMessage = message;
		g_callback = callback;
	}

	public void OnTransitionInStarted()
	{
		UILabel messageLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageLabel");
		messageLabel.text = g_textMessage;
	}

	private void OnNoClicked()
	{
		FEScreenManager.Instance().RemoveScreen(name);
		if (g_callback != null)
		{
			g_callback();
		}
	}

	private void OnClick()
	{
		OnNoClicked();
	}

	private void OnBackButton()
	{
		OnNoClicked();
	}
}

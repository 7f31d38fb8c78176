/*
 * Single-button message dialog: Init writes the message and stores a callback, and clicking
 * continue hides the dialog and then runs the callback if one was given.
 */
using UnityEngine;

internal class ContinueDialogOld : MonoBehaviour
{
	private UILabel m_messageLabel;

	private ContinueCallback m_callback;

	private void Awake()
	{
		this.m_messageLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "MessageLabel", true);
	}

	public void Init(string message, string buttonString, ContinueCallback callback)
	{
		this.m_messageLabel.text = message;
		this.m_callback = callback;
	}

	private void OnContinueClicked()
	{
		GameObjectUtils.SetActiveRecursively(base.gameObject, false);
		if (this.m_callback != null)
		{
			this.m_callback();
		}
	}
}

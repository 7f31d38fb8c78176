/*
 * Shows a message in a dialog, either set on the label at once or revealed by a ticker component
 * added to the label on first use. Awake must run before Init, which finds no child objects
 * itself. Init shows and configures the dialog. Update counts down an automatic close and shows
 * the buttons only once the ticker has displayed all text. The dialog closes by continue, by goto
 * after running the callback, or by fast-forward when all text is shown.
 */
using UnityEngine;

class CharacterDialog : MonoBehaviour {

	GameObject m_continueButton;
	GameObject m_gotoButton;
	UILabel m_messageLabel;
	UILabelTicker m_messageTicker;
	float m_delayBeforeContinue;
	ContinueCallback m_gotoCallback;

	void Awake ()
	{
		m_messageLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageLabel", true);
		m_continueButton = GameObjectUtils.FindChildGameObject(transform, "ContinueButton");
		m_gotoButton = GameObjectUtils.FindChildGameObject(transform, "GotoButton");
	}

	public void Init(string message, bool tickerText, float autoContinueAfterTime, string gotoButtonText = null, ContinueCallback callback = null)
	{
		gameObject.SetActive (true);

		if (tickerText) {
			if (m_messageTicker == null) {
				m_messageTicker = m_messageLabel.gameObject.AddComponent<UILabelTicker>();
				m_messageTicker.Setup(m_messageLabel);
			}
			m_messageTicker.SetText(message);
			m_messageTicker.enabled = true;
			// A non-positive time leaves the ticker with no practical disable limit.
			m_messageTicker.m_disableAfterSeconds = autoContinueAfterTime > 0 ? autoContinueAfterTime : float.MaxValue;
			// For 5 seconds this yields float.Epsilon, so Update closes the dialog about one frame
			// after the ticker is disabled; zero or negative never auto-closes.
			m_delayBeforeContinue = Mathf.Min(float.Epsilon, autoContinueAfterTime);
		} else {
			m_messageLabel.text = message;
			if (m_messageTicker != null) {
				m_messageTicker.enabled = false;
			}
			m_delayBeforeContinue = autoContinueAfterTime;
		}

		m_gotoCallback = callback;
		m_gotoButton.SetActive (m_gotoCallback != null);
	}

	public void Hide()
	{
		gameObject.SetActive (false);
	}

	void OnContinueClicked()
	{
		Hide();
	}

	void OnGotoClicked()
	{
		m_gotoCallback();
		Hide();
	}
	
	void Update()
	{
		if (m_delayBeforeContinue > 0) {
			// The countdown pauses while an enabled ticker exists.
			if(m_messageTicker == null || !m_messageTicker.enabled)
			{
				m_delayBeforeContinue -= Time.deltaTime;
				if(m_delayBeforeContinue <= 0)
				{
					OnContinueClicked();
					return;
				}
			}
		}

		bool canContinue = true;
		if (m_messageTicker != null && m_messageTicker.enabled) {

			if( !m_messageTicker.AllTextDisplayed() )
			{
				canContinue = false;
			}
		}

		// did we change the state?

		if (m_continueButton.activeInHierarchy != canContinue) {
			m_continueButton.SetActive(canContinue);
			m_gotoButton.SetActive(canContinue && m_gotoCallback != null);
		}
	}

	void OnFastForward()
	{
		if (m_messageTicker) {
			if( m_messageTicker.AllTextDisplayed())
			{
				OnContinueClicked();
			}
			else {
				m_messageTicker.FastForward(20);
			}
		}
	}
}

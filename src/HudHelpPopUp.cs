using UnityEngine;

/// <summary>
/// Help popup that pauses the game while it shows a message, optionally with the boss portrait,
/// until it is closed. Its children are the popup; the object itself stays active.
/// </summary>
public class HudHelpPopUp : MonoBehaviour
{
	/// <summary>
	/// When not set, the first UILabel under the popup.
	/// </summary>
	public UILabel m_messageLabel;
	public GameObject m_bossPortrait;

	private static HudHelpPopUp g_instance = null;

	private bool m_showing = false;

	public static HudHelpPopUp Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
		if (m_messageLabel == null)
		{
			UILabel[] labels = GetComponentsInChildren<UILabel>(true);
			m_messageLabel = labels.Length > 0 ? labels[0] : null;
		}
		GameObjectUtils.SetChildrenActive(transform, false);
	}

	private void OnDestroy()
	{
		Close();
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	/// <summary>
	/// A message shown while another is up replaces it.
	/// </summary>
	public void ShowMessage(string message, bool useTheBoss)
	{
		GameObjectUtils.SetChildrenActive(transform, true);
		if (m_messageLabel != null)
		{
			m_messageLabel.text = message;
		}
		if (m_bossPortrait != null)
		{
			m_bossPortrait.SetActive(useTheBoss);
		}
		if (!m_showing && TimeScaleController.Instance() != null)
		{
			TimeScaleController.Instance().AddPauseRequest(gameObject, 0.0f);
		}
		m_showing = true;
	}

	public bool IsShowing()
	{
		return m_showing;
	}

	public void Close()
	{
		if (!m_showing)
		{
			return;
		}
		m_showing = false;
		if (TimeScaleController.Instance() != null)
		{
			TimeScaleController.Instance().RemovePauseRequest(gameObject);
		}
		GameObjectUtils.SetChildrenActive(transform, false);
	}

	private void OnContinueClicked()
	{
		Close();
	}

	private void OnClick()
	{
		Close();
	}
}

using UnityEngine;

/// <summary>
/// Types its text out on a label at m_charsPerSecond (real time), keeping NGUI [..] tags whole.
/// Once all the text is shown it disables itself after m_disableAfterSeconds; SetText and AddText
/// enable it again.
/// </summary>
public class UILabelTicker : MonoBehaviour
{
	public float m_charsPerSecond = 30.0f;
	public float m_disableAfterSeconds = 3.0f;

	private UILabel m_label;
	private string m_text = string.Empty;
	private float m_numShown;
	private float m_timeAllShown;

	/// <summary>
	/// Ticks out the label's current text from the start.
	/// </summary>
	public void Setup(UILabel label)
	{
		m_label = label;
		SetText(label.text);
	}

	public void SetText(string text)
	{
		m_text = text ?? string.Empty;
		m_numShown = 0.0f;
		m_timeAllShown = 0.0f;
		enabled = true;
		ApplyText();
	}

	/// <summary>
	/// Appends a new line to the text; what is already shown stays.
	/// </summary>
	public void AddText(string text)
	{
		m_text = m_text.Length > 0 ? m_text + "\n" + text : text;
		m_timeAllShown = 0.0f;
		enabled = true;
		ApplyText();
	}

	public bool AllTextDisplayed()
	{
		return m_numShown >= m_text.Length;
	}

	public void FastForward(int numChars)
	{
		m_numShown = Mathf.Min(m_text.Length, m_numShown + numChars);
		ApplyText();
	}

	private void Update()
	{
		if (AllTextDisplayed())
		{
			m_timeAllShown += Time.unscaledDeltaTime;
			if (m_timeAllShown >= m_disableAfterSeconds)
			{
				enabled = false;
			}
			return;
		}
		m_numShown = Mathf.Min(m_text.Length, m_numShown + m_charsPerSecond * Time.unscaledDeltaTime);
		ApplyText();
	}

	private void ApplyText()
	{
		if (m_label == null)
		{
			m_label = GetComponent<UILabel>();
			if (m_label == null)
			{
				return;
			}
		}
		int length = Mathf.Min(m_text.Length, (int)m_numShown);
		// A cut inside a tag such as [ff0000] is moved past its closing bracket.
		int open = m_text.LastIndexOf('[', Mathf.Max(0, length - 1), length);
		if (open >= 0 && m_text.IndexOf(']', open, length - open) < 0)
		{
			int close = m_text.IndexOf(']', open);
			if (close >= 0 && close - open <= 8)
			{
				length = close + 1;
				m_numShown = Mathf.Max(m_numShown, length);
			}
		}
		m_label.text = m_text.Substring(0, length);
	}
}

using UnityEngine;

/// <summary>
/// Counts the label on its object from one number to another over m_time seconds (real time).
/// </summary>
public class UILabelNumberTicker : MonoBehaviour
{
	public float m_time = 1.0f;

	private UILabel m_label;
	private int m_from;
	private int m_to;
	private float m_elapsed;
	private bool m_updating;

	/// <summary>
	/// Shows the number at once, stopping any count.
	/// </summary>
	public void Set(int value)
	{
		m_updating = false;
		m_to = value;
		ShowNumber(value);
	}

	public void Go(int from, int to)
	{
		m_from = from;
		m_to = to;
		m_elapsed = 0.0f;
		m_updating = true;
		ShowNumber(from);
		// An inactive ticker gets no updates, so it ends at once rather than never.
		if (m_time <= 0.0f || !gameObject.activeInHierarchy || !enabled)
		{
			Set(to);
		}
	}

	public bool IsUpdating()
	{
		return m_updating;
	}

	private void Update()
	{
		if (!m_updating)
		{
			return;
		}
		m_elapsed += Time.unscaledDeltaTime;
		if (m_elapsed >= m_time)
		{
			Set(m_to);
		}
		else
		{
			ShowNumber(Mathf.RoundToInt(Mathf.Lerp(m_from, m_to, m_elapsed / m_time)));
		}
	}

	private void OnDisable()
	{
		if (m_updating)
		{
			Set(m_to);
		}
	}

	private void ShowNumber(int value)
	{
		if (m_label == null)
		{
			m_label = GetComponent<UILabel>();
		}
		if (m_label != null)
		{
			m_label.text = value.ToString();
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// HUD text lines. Primary and secondary messages queue, each shown alone on its label for its
/// duration (game seconds); tertiary messages show together, keep their id until they expire and
/// can be rewritten through it.
/// </summary>
public class MessageManager2d : MonoBehaviour
{
	class Message
	{
		public int m_id;
		public string m_text;
		public float m_timeLeft;

		public Message(int id, string text, float duration)
		{
			m_id = id;
			m_text = text;
			m_timeLeft = duration;
		}
	}

	public UILabel m_primaryLabel;
	public UILabel m_secondaryLabel;
	public UILabel m_tertiaryLabel;

	private static MessageManager2d g_instance = null;

	private List<Message> m_primary = new List<Message>();
	private List<Message> m_secondary = new List<Message>();
	private List<Message> m_tertiary = new List<Message>();
	private int m_nextID = 0;

	public static MessageManager2d Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
		UpdateLabels();
	}

	private void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public void AddPrimaryMessage(string text, float duration)
	{
		m_primary.Add(new Message(m_nextID++, text, duration));
		UpdateLabels();
	}

	public void AddSecondaryMessage(string text, float duration)
	{
		m_secondary.Add(new Message(m_nextID++, text, duration));
		UpdateLabels();
	}

	public int AddTertiaryMessage(string text, float duration)
	{
		Message message = new Message(m_nextID++, text, duration);
		m_tertiary.Add(message);
		UpdateLabels();
		return message.m_id;
	}

	/// <summary>
	/// An id that has expired is ignored.
	/// </summary>
	public void UpdateTertiaryMessage(int id, string text)
	{
		Message message = m_tertiary.Find(m => m.m_id == id);
		if (message != null)
		{
			message.m_text = text;
			UpdateLabels();
		}
	}

	/// <summary>
	/// Blanks the tertiary messages; their ids stay valid until they expire.
	/// </summary>
	public void ClearTertiaryMessages()
	{
		foreach (Message message in m_tertiary)
		{
			message.m_text = string.Empty;
		}
		UpdateLabels();
	}

	public void Clear()
	{
		m_primary.Clear();
		m_secondary.Clear();
		ClearTertiaryMessages();
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		bool changed = Tick(m_primary, deltaTime);
		changed |= Tick(m_secondary, deltaTime);
		int removed = m_tertiary.RemoveAll(m => (m.m_timeLeft -= deltaTime) <= 0.0f);
		if (changed || removed > 0)
		{
			UpdateLabels();
		}
	}

	/// <summary>
	/// Only the front message of a queue counts down.
	/// </summary>
	private static bool Tick(List<Message> queue, float deltaTime)
	{
		if (queue.Count == 0)
		{
			return false;
		}
		queue[0].m_timeLeft -= deltaTime;
		if (queue[0].m_timeLeft > 0.0f)
		{
			return false;
		}
		queue.RemoveAt(0);
		return true;
	}

	private void UpdateLabels()
	{
		if (m_primaryLabel != null)
		{
			m_primaryLabel.text = m_primary.Count > 0 ? m_primary[0].m_text : string.Empty;
		}
		if (m_secondaryLabel != null)
		{
			m_secondaryLabel.text = m_secondary.Count > 0 ? m_secondary[0].m_text : string.Empty;
		}
		if (m_tertiaryLabel != null)
		{
			List<string> lines = new List<string>();
			foreach (Message message in m_tertiary)
			{
				if (!string.IsNullOrEmpty(message.m_text))
				{
					lines.Add(message.m_text);
				}
			}
			m_tertiaryLabel.text = string.Join("\n", lines.ToArray());
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Floating labels at world positions: each rises at m_riseSpeed, follows its position on screen
/// through the world camera, and is destroyed after its duration (game seconds).
/// </summary>
public class MessageManager3d : MonoBehaviour
{
	class Message
	{
		public UILabel m_label;
		public Vector3 m_position;
		public float m_timeLeft;
	}

	/// <summary>
	/// Copied for each message; a bare UILabel is made when it is not set.
	/// </summary>
	public GameObject m_messagePrefab;
	public float m_riseSpeed = 1.0f;
	/// <summary>
	/// When not set, Camera.main.
	/// </summary>
	public Camera m_worldCamera;

	private static MessageManager3d g_instance = null;

	private List<Message> m_messages = new List<Message>();

	public static MessageManager3d Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
	}

	private void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	/// <summary>
	/// size scales the label.
	/// </summary>
	public void AddMessage(string text, Vector3 position, float duration, Color color, int size)
	{
		GameObject labelObject = m_messagePrefab != null ? Instantiate(m_messagePrefab) as GameObject : new GameObject("Message3d");
		UILabel label = labelObject.GetComponentInChildren<UILabel>();
		if (label == null)
		{
			label = labelObject.AddComponent<UILabel>();
		}
		Vector3 scale = labelObject.transform.localScale;
		labelObject.transform.parent = transform;
		labelObject.transform.localScale = scale * size;
		label.text = text;
		label.color = color;

		Message message = new Message();
		message.m_label = label;
		message.m_position = position;
		message.m_timeLeft = duration;
		m_messages.Add(message);
		Place(message);
	}

	public void Clear()
	{
		foreach (Message message in m_messages)
		{
			if (message.m_label != null)
			{
				Destroy(message.m_label.gameObject);
			}
		}
		m_messages.Clear();
	}

	private void Update()
	{
		for (int i = m_messages.Count - 1; i >= 0; --i)
		{
			Message message = m_messages[i];
			message.m_timeLeft -= Time.deltaTime;
			if (message.m_timeLeft <= 0.0f || message.m_label == null)
			{
				if (message.m_label != null)
				{
					Destroy(message.m_label.gameObject);
				}
				m_messages.RemoveAt(i);
				continue;
			}
			message.m_position += Vector3.up * (m_riseSpeed * Time.deltaTime);
			Place(message);
		}
	}

	/// <summary>
	/// Puts the label over its world position in the view of the UI camera above this object;
	/// a position behind the world camera hides it.
	/// </summary>
	private void Place(Message message)
	{
		Camera worldCamera = m_worldCamera != null ? m_worldCamera : Camera.main;
		Camera uiCamera = GameObjectUtils.FindComponentInParents<Camera>(transform);
		if (worldCamera == null || uiCamera == null)
		{
			return;
		}
		Vector3 viewportPosition = worldCamera.WorldToViewportPoint(message.m_position);
		message.m_label.gameObject.SetActive(viewportPosition.z > 0.0f);
		viewportPosition.z = 0.0f;
		Vector3 labelPosition = uiCamera.ViewportToWorldPoint(viewportPosition);
		labelPosition.z = transform.position.z;
		message.m_label.transform.position = labelPosition;
	}
}

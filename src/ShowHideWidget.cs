using UnityEngine;

/// <summary>
/// Fades the AnimatedAlpha under it (one is added when there is none) in on Show and out on Hide,
/// from wherever the alpha stands. When a hide finishes, OnHidden is sent to this object and its
/// parents.
/// </summary>
public class ShowHideWidget : MonoBehaviour
{
	enum eState
	{
		SHOWN,
		SHOWING,
		HIDING,
		HIDDEN
	}

	public float m_showTime = 0.25f;
	public float m_hideTime = 0.25f;

	private eState m_state = eState.SHOWN;
	private AnimatedAlpha m_alpha;

	private AnimatedAlpha GetAlpha()
	{
		if (m_alpha == null)
		{
			m_alpha = GetComponentInChildren<AnimatedAlpha>();
			if (m_alpha == null)
			{
				m_alpha = gameObject.AddComponent<AnimatedAlpha>();
			}
		}
		return m_alpha;
	}

	public void Show()
	{
		if (m_state == eState.SHOWN || m_state == eState.SHOWING)
		{
			return;
		}
		m_state = eState.SHOWING;
		FinishIfInactive();
	}

	/// <summary>
	/// Hiding an already hidden widget reports OnHidden again on the next frame, so a caller
	/// waiting for it is never left waiting.
	/// </summary>
	public void Hide()
	{
		if (m_state == eState.HIDING)
		{
			return;
		}
		m_state = eState.HIDING;
		FinishIfInactive();
	}

	public bool IsBusy()
	{
		return m_state == eState.SHOWING || m_state == eState.HIDING;
	}

	public bool IsHidden()
	{
		return m_state == eState.HIDDEN;
	}

	private void Update()
	{
		if (IsBusy())
		{
			Step(Time.unscaledDeltaTime);
		}
	}

	private void OnDisable()
	{
		FinishIfInactive();
	}

	/// <summary>
	/// An inactive widget cannot animate, so its transition ends at once.
	/// </summary>
	private void FinishIfInactive()
	{
		if (IsBusy() && (!enabled || !gameObject.activeInHierarchy))
		{
			Step(float.MaxValue);
		}
	}

	private void SendHidden()
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			t.SendMessage("OnHidden", SendMessageOptions.DontRequireReceiver);
		}
	}

	private void Step(float deltaTime)
	{
		AnimatedAlpha alpha = GetAlpha();
		bool showing = m_state == eState.SHOWING;
		float duration = showing ? m_showTime : m_hideTime;
		float change = duration > 0.0f ? deltaTime / duration : 1.0f;
		alpha.alpha = Mathf.Clamp01(alpha.alpha + (showing ? change : -change));

		if (showing && alpha.alpha >= 1.0f)
		{
			m_state = eState.SHOWN;
		}
		else if (!showing && alpha.alpha <= 0.0f)
		{
			m_state = eState.HIDDEN;
			SendHidden();
		}
	}
}

using UnityEngine;

/// <summary>
/// One animation event: when the Animator's bool parameter turns to value, the message goes to
/// target (set by the script that wants the events, e.g. SoldierAnimator).
/// </summary>
[System.Serializable]
public class AnimEvent
{
	public string parameter = string.Empty;
	public bool value = true;
	public string message = string.Empty;
	public Transform target;
}

/// <summary>
/// Sends messages on the transitions of the Animator beside it, e.g. OnGunUp when WantsGunUp turns
/// true and OnGunDown when it turns false. Checked after the Updates that set the parameters, as
/// Mecanim evaluates after them.
/// </summary>
public class AnimatorEvents : MonoBehaviour
{
	public AnimEvent[] Events = new AnimEvent[0];

	Animator m_animator;
	bool[] m_lastValues = new bool[0];

	void LateUpdate()
	{
		if (m_animator == null)
		{
			m_animator = GetComponent<Animator>();
			if (m_animator == null)
			{
				return;
			}
		}
		if (m_lastValues.Length != Events.Length)
		{
			m_lastValues = new bool[Events.Length];
		}
		for (int i = 0; i < Events.Length; i++)
		{
			AnimEvent animEvent = Events[i];
			bool current = m_animator.GetBool(animEvent.parameter);
			if (current == m_lastValues[i])
			{
				continue;
			}
			m_lastValues[i] = current;
			if (current == animEvent.value && animEvent.target != null)
			{
				animEvent.target.SendMessage(animEvent.message, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}

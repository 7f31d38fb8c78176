using UnityEngine;

/// <summary>
/// Each direct child is a state named after it; setting a state shows that child and hides the
/// others. Before the first SetState the current state is the first active child.
/// </summary>
public class SimpleStateMachine : MonoBehaviour
{
	private Transform m_currentState;
	private bool m_stateSet;

	public void SetState(string stateName)
	{
		SetState(stateName, false);
	}

	/// <summary>
	/// Setting the current state again only re-hides the others; force also turns the state off
	/// and on again, so its effects and FSMs restart. An unknown name hides every state.
	/// </summary>
	public void SetState(string stateName, bool force)
	{
		Transform newState = transform.Find(stateName);
		if (newState == null)
		{
			Debug.LogWarning(name + ": no state named " + stateName, this);
		}

		foreach (Transform child in transform)
		{
			if (child != newState && child.gameObject.activeSelf)
			{
				child.gameObject.SetActive(false);
			}
		}

		if (newState != null)
		{
			if (force && newState.gameObject.activeSelf)
			{
				newState.gameObject.SetActive(false);
			}
			if (!newState.gameObject.activeSelf)
			{
				newState.gameObject.SetActive(true);
			}
		}

		m_currentState = newState;
		m_stateSet = true;
	}

	public bool IsState(string stateName)
	{
		Transform current = GetCurrentStateTransform();
		return current != null && current.name == stateName;
	}

	public Transform GetCurrentStateTransform()
	{
		if (!m_stateSet)
		{
			foreach (Transform child in transform)
			{
				if (child.gameObject.activeSelf)
				{
					return child;
				}
			}
			return null;
		}
		return m_currentState;
	}

	public GameObject GetCurrentStateGameObject()
	{
		Transform current = GetCurrentStateTransform();
		return current != null ? current.gameObject : null;
	}

	/// <summary>
	/// The state's object whether or not it is the current one; null for an unknown name.
	/// </summary>
	public GameObject GetStateObject(string stateName)
	{
		Transform state = transform.Find(stateName);
		return state != null ? state.gameObject : null;
	}
}

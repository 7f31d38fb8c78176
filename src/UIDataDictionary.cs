using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named values for the objects under it: UpdateVariables puts each value on the objects named
/// after its variable, as the text of a UILabel and as the state of a SimpleStateMachine.
/// </summary>
public class UIDataDictionary : MonoBehaviour
{
	private Dictionary<string, string> m_variables = new Dictionary<string, string>();

	public void SetVariable(string variableName, object value, bool updateNow = false)
	{
		m_variables[variableName] = value != null ? value.ToString() : string.Empty;
		if (updateNow)
		{
			UpdateVariables();
		}
	}

	public void UpdateVariables()
	{
		foreach (Transform child in GetComponentsInChildren<Transform>(true))
		{
			string value;
			if (!m_variables.TryGetValue(child.name, out value))
			{
				continue;
			}
			SimpleStateMachine state = child.GetComponent<SimpleStateMachine>();
			if (state != null)
			{
				state.SetState(value);
			}
			UILabel label = child.GetComponent<UILabel>();
			if (label != null)
			{
				label.text = value;
			}
		}
	}
}

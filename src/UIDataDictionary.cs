using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named values for the objects under it: UpdateVariables puts each value on the objects named
/// after its variable, as the text of a UILabel and as the state of a SimpleStateMachine. A value
/// that changes is also sent to them at once, with the variable's name between On and Changed and
/// without its underscores: Infection_State calls OnInfectionStateChanged(value).
/// </summary>
public class UIDataDictionary : MonoBehaviour
{
	private Dictionary<string, string> m_variables = new Dictionary<string, string>();

	public void SetVariable(string variableName, object value, bool updateNow = false)
	{
		string text = value != null ? value.ToString() : string.Empty;
		string old;
		if (!m_variables.TryGetValue(variableName, out old) || old != text)
		{
			m_variables[variableName] = text;
			BroadcastMessage("On" + variableName.Replace("_", "") + "Changed", text, SendMessageOptions.DontRequireReceiver);
		}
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

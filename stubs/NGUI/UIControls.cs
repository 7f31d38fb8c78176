// Stand-in for the NGUI plug-in (progress bar, slider, toggle, input, button message): written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

/// A 0..1 value, snapped to numberOfSteps when there are more than one; a change runs onChange
/// with UIProgressBar.current set to this bar.
public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	public int numberOfSteps = 0;
	float m_value = 1f;

	public float value
	{
		get
		{
			if (numberOfSteps > 1)
			{
				return Mathf.Round(m_value * (numberOfSteps - 1)) / (numberOfSteps - 1);
			}
			return m_value;
		}
		set
		{
			float before = this.value;
			m_value = Mathf.Clamp01(value);
			if (before != this.value)
			{
				UIProgressBar previous = current;
				current = this;
				try
				{
					EventDelegate.Execute(onChange);
				}
				finally
				{
					current = previous;
				}
			}
		}
	}
}

public class UISlider : UIProgressBar
{
}

/// A check box. In a group (group != 0) turning one on turns the others off, and clicking the
/// one that is on leaves it on unless optionCanBeNone. A change runs onChange with
/// UIToggle.current set; the value is applied (and onChange run) at Start.
public class UIToggle : MonoBehaviour
{
	public static UIToggle current;
	static readonly List<UIToggle> g_all = new List<UIToggle>();

	public List<EventDelegate> onChange = new List<EventDelegate>();
	public int group = 0;
	public bool startsActive = false;
	public bool optionCanBeNone = false;
	public UIWidget activeSprite;
	bool m_isActive = true;
	bool m_started;

	public bool value
	{
		get { return m_started ? m_isActive : startsActive; }
		set
		{
			if (!m_started)
			{
				startsActive = value;
			}
			else if (group == 0 || value || optionCanBeNone)
			{
				Set(value);
			}
		}
	}

	void OnEnable()
	{
		g_all.Add(this);
	}

	void OnDisable()
	{
		g_all.Remove(this);
	}

	void Start()
	{
		m_isActive = !startsActive;
		m_started = true;
		Set(startsActive);
	}

	void OnClick()
	{
		if (enabled)
		{
			value = !value;
		}
	}

	void Set(bool state)
	{
		if (m_isActive == state)
		{
			return;
		}
		if (group != 0 && state)
		{
			foreach (UIToggle other in g_all.ToArray())
			{
				if (other != null && other != this && other.group == group && other.m_started)
				{
					other.Set(false);
				}
			}
		}
		m_isActive = state;
		if (activeSprite != null)
		{
			activeSprite.alpha = state ? 1f : 0f;
		}
		UIToggle previous = current;
		current = this;
		try
		{
			EventDelegate.Execute(onChange);
		}
		finally
		{
			current = previous;
		}
	}
}

/// A text field: text typed while it is selected goes through onValidate; Return runs onSubmit
/// with UIInput.current set. The value starts empty (the label's first text is only a prompt);
/// once set or typed, the label shows it.
public class UIInput : MonoBehaviour
{
	public delegate char OnValidate(string text, int charIndex, char addedChar);

	public static UIInput current;

	public UILabel label;
	public OnValidate onValidate;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	string m_value = "";

	public string value
	{
		get { return m_value; }
		set
		{
			m_value = value ?? "";
			UILabel l = Label();
			if (l != null)
			{
				l.text = m_value;
			}
		}
	}

	UILabel Label()
	{
		if (label == null)
		{
			label = GetComponentInChildren<UILabel>();
		}
		return label;
	}

	public void Submit()
	{
		UIInput previous = current;
		current = this;
		try
		{
			EventDelegate.Execute(onSubmit);
		}
		finally
		{
			current = previous;
		}
	}

	/// Typed text from UICamera: '\b' deletes the last character, '\n' or '\r' submits.
	void OnInput(string text)
	{
		string val = value;
		foreach (char ch in text)
		{
			if (ch == '\b')
			{
				if (val.Length > 0)
				{
					val = val.Substring(0, val.Length - 1);
				}
			}
			else if (ch == '\n' || ch == '\r')
			{
				value = val;
				Submit();
				return;
			}
			else
			{
				char c = onValidate != null ? onValidate(val, val.Length, ch) : ch;
				if (c != 0)
				{
					val += c;
				}
			}
		}
		value = val;
	}

	void OnKey(KeyCode key)
	{
		if (key == KeyCode.Return || key == KeyCode.KeypadEnter)
		{
			Submit();
		}
	}
}

/// Sends functionName (with this object as the argument) to target, or to this object when no
/// target is set, on the chosen trigger; includeChildren sends it to every child of the target.
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;

	void OnHover(bool isOver)
	{
		if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)))
		{
			Send();
		}
	}

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)))
		{
			Send();
		}
	}

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
		{
			Send();
		}
	}

	void OnDoubleClick()
	{
		if (enabled && trigger == Trigger.OnDoubleClick)
		{
			Send();
		}
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName))
		{
			return;
		}
		GameObject to = target != null ? target : gameObject;
		if (includeChildren)
		{
			foreach (Transform t in to.GetComponentsInChildren<Transform>())
			{
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			to.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}

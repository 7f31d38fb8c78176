using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Multiplies the alpha of the widgets under it by alpha (and by the alpha of any AnimatedAlpha
/// above it); widgets under a nested AnimatedAlpha are left to that one. An alpha that other code
/// sets on a widget becomes that widget's own alpha.
/// </summary>
public class AnimatedAlpha : MonoBehaviour
{
	class WidgetAlpha
	{
		public float m_own;
		public float m_applied;
	}

	public float alpha = 1.0f;

	private Dictionary<UIWidget, WidgetAlpha> m_widgets = new Dictionary<UIWidget, WidgetAlpha>();
	private float m_appliedFactor = 1.0f;

	private void OnEnable()
	{
		Apply();
	}

	private void LateUpdate()
	{
		Apply();
	}

	private float GetFinalAlpha()
	{
		AnimatedAlpha parent = transform.parent != null ? GameObjectUtils.FindComponentInParents<AnimatedAlpha>(transform.parent) : null;
		return parent != null ? alpha * parent.GetFinalAlpha() : alpha;
	}

	private void Apply()
	{
		float factor = GetFinalAlpha();
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
		if (m_widgets.Count > widgets.Length)
		{
			// Forgets the widgets that have been destroyed.
			List<UIWidget> destroyed = new List<UIWidget>();
			foreach (UIWidget widget in m_widgets.Keys)
			{
				if (widget == null)
				{
					destroyed.Add(widget);
				}
			}
			foreach (UIWidget widget in destroyed)
			{
				m_widgets.Remove(widget);
			}
		}
		foreach (UIWidget widget in widgets)
		{
			if (GameObjectUtils.FindComponentInParents<AnimatedAlpha>(widget.transform) != this)
			{
				continue;
			}
			WidgetAlpha state;
			if (!m_widgets.TryGetValue(widget, out state))
			{
				state = new WidgetAlpha();
				state.m_own = widget.alpha;
				m_widgets[widget] = state;
			}
			else if (widget.alpha != state.m_applied)
			{
				state.m_own = m_appliedFactor > 0.0f ? Mathf.Clamp01(widget.alpha / m_appliedFactor) : widget.alpha;
			}
			state.m_applied = state.m_own * factor;
			widget.alpha = state.m_applied;
		}
		m_appliedFactor = factor;
	}
}

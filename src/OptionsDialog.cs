/*
 * Multiple-choice dialog: Init clones a hidden button template once per option, stacks the clones
 * under the message label, and wires each clone to a numbered click handler that hides the dialog
 * and passes that option's text to the callback. OnDisable destroys the clones, so each Init
 * starts from an empty button set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

delegate void OptionsCallback(string option);

internal class OptionsDialog : MonoBehaviour
{
	private OptionsCallback m_callback;

	private GameObject m_optionButtonPrefab;

	private List<string> m_options;

	public float m_spacing = 35f;

	/// <summary>
	/// Five slots, matching the five OnOptionClicked handlers, cap the number of options.
	/// </summary>
	private GameObject[] m_buttons = new GameObject[5];

	private void Awake()
	{
		this.m_optionButtonPrefab = GameObjectUtils.FindChildTransform(base.transform, "OptionButtonPrefab").gameObject;
		// The template stays inactive and serves only as the source for clones.
		GameObjectUtils.SetActiveRecursively(this.m_optionButtonPrefab, false);
	}

	private void OnDisable()
	{
		for (int i = 0; i < this.m_buttons.Length; i++)
		{
			if (this.m_buttons[i] != null)
			{
				UnityEngine.Object.Destroy(this.m_buttons[i]);
				this.m_buttons[i] = null;
			}
		}
	}

	public void Init(string message, List<string> options, OptionsCallback callback)
	{
		this.m_callback = callback;
		this.m_options = options;
		UILabel messageLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "MessageLabel", true);
		messageLabel.text = message;
		// The layout is centred on zero: with three options and spacing 35, rows is 4, the label
		// sits at y 70 and the buttons at 35, 0 and -35.
		float rows = options.Count + 1;
		float y = rows * 0.5f * this.m_spacing;
		Vector3 localPosition = messageLabel.transform.localPosition;
		localPosition.y = y;
		messageLabel.transform.localPosition = localPosition;
		y -= this.m_spacing;
		for (int i = 0; i < options.Count; i++)
		{
			this.m_buttons[i] = (UnityEngine.Object.Instantiate(this.m_optionButtonPrefab) as GameObject);
			// Clones share the template's parent, and their scale and rotation are reset after the
			// reparent.
			this.m_buttons[i].transform.parent = this.m_optionButtonPrefab.transform.parent;
			this.m_buttons[i].transform.localScale = Vector3.one;
			this.m_buttons[i].transform.localRotation = Quaternion.identity;
			GameObjectUtils.SetActiveRecursively(this.m_buttons[i], true);
			UIButtonMessage buttonMessage = this.m_buttons[i].GetComponent<UIButtonMessage>();
			// UIButtonMessage calls its handler by this name, so button i reaches the
			// OnOptionClicked handler with the same index.
			buttonMessage.functionName = "OnOptionClicked" + i;
			UILabel optionLabel = this.m_buttons[i].GetComponentInChildren<UILabel>();
			optionLabel.text = options[i];
			this.m_buttons[i].transform.localPosition = Vector3.up * y;
			y -= this.m_spacing;
		}
		GameObjectUtils.SetActiveRecursively(this.m_optionButtonPrefab, false);
	}

	private void OnOptionClicked0()
	{
		GameObjectUtils.SetActiveRecursively(base.gameObject, false);
		// Hides the dialog first, then reports the option text at this index.
		this.m_callback(this.m_options[0]);
	}

	private void OnOptionClicked1()
	{
		GameObjectUtils.SetActiveRecursively(base.gameObject, false);
		this.m_callback(this.m_options[1]);
	}

	private void OnOptionClicked2()
	{
		GameObjectUtils.SetActiveRecursively(base.gameObject, false);
		this.m_callback(this.m_options[2]);
	}

	private void OnOptionClicked3()
	{
		GameObjectUtils.SetActiveRecursively(base.gameObject, false);
		this.m_callback(this.m_options[3]);
	}

	private void OnOptionClicked4()
	{
		GameObjectUtils.SetActiveRecursively(base.gameObject, false);
		this.m_callback(this.m_options[4]);
	}
}

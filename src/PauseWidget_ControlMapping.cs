/*
 * One row of the control remapping screen. SetOperation binds the row to one player's primary and
 * secondary mapping for an operation and shows both. Clicking either side starts WaitForInput,
 * which captures the next key, button or joystick axis movement while NGUI input, the back-button
 * handler and ButtonConfig input are switched off. The captured value is written into the mapping
 * and ButtonConfig is saved. One frame later input is restored and the label is redrawn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PauseWidget_ControlMapping : MonoBehaviour 
{
	/// <summary>
	/// Mac bundles don't include the axis definitions - support doesn't exist in Unity to load confidiurations from the code externally.
	/// Therefore to support reverse mapping of axis we need to hard code the axis definition names.  It sucks, but there's a low chance of it
	/// ever changing
	/// </summary>
	private const int NUM_JOYPADS = 4;
	private const int NUM_AXES = 10;	
	
	private UILabel m_operationLabel;
	private UILabel m_primaryMappingLabel;
	private UILabel m_secondaryMappingLabel;
	
	private SendFlowEventOnBackButton m_backButtonHandler;
	
	private ButtonConfig.DoubleMapping mapping;
	/// <summary>
	/// Every axis name the capture loop polls: Joystick1Axis1 through Joystick4Axis10, 40 names in
	/// all, filled in Awake.
	/// </summary>
	private List<string> knownAxes = new List<string>(); 
	/// <summary>
	/// The generic JoystickButton0 to JoystickButton19 codes, skipped when scanning for the pressed
	/// key so that a pad press is matched by a per-joystick code such as Joystick1Button0.
	/// </summary>
	private List<KeyCode> excludedButtons = new List<KeyCode>();
	
	void Awake() {
		m_operationLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_Operation", true);
		m_primaryMappingLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_Primary", true);
		m_secondaryMappingLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_Secondary", true);
		
		m_backButtonHandler = GameObjectUtils.FindComponentInParents<SendFlowEventOnBackButton>(transform);
		
		for (int j = 1; j <= NUM_JOYPADS; ++j)
		{
			for (int i = 1; i <= NUM_AXES; ++i)
			{
				knownAxes.Add("Joystick" + j + "Axis" + i);
			}
		}
		
		for (int i = 0; i < 20; ++i) {
			excludedButtons.Add((KeyCode)Enum.Parse(typeof(KeyCode), "JoystickButton" + i));
		}
	}
	
	public void SetOperation(ButtonConfig.ControlOperation operation, int player) {		
		m_operationLabel.text = Localization.Get("TEXT_Control_" + operation);
		mapping = ButtonConfig.Instance ().m_players [player].mappingLookup [operation];		
		SetMappingLabel(m_primaryMappingLabel, mapping.input[0]);
		SetMappingLabel(m_secondaryMappingLabel, mapping.input[1]);
	}
	
	public void PrimaryClicked() {
		StartCoroutine(WaitForInput(true));
	}
	
	public void SecondaryClicked() {
		StartCoroutine(WaitForInput(false));
	}
	
	/// <summary>
	/// Coroutines stop when this object is disabled, so a capture cut short never reaches its own
	/// SupressInput(false); this call releases it.
	/// </summary>
	void OnDisable() {
		ButtonConfig.Instance().SupressInput(false);
	}
	
	private IEnumerator WaitForInput(bool primary) {
		UILabel label = primary ? m_primaryMappingLabel : m_secondaryMappingLabel;
		ButtonConfig.AxisOrButton input = primary ? mapping.input [0] : mapping.input [1];
		Color oldColor = label.color;
		label.color = Color.white;
		label.text = "Press a key";
		
		// Blocks NGUI clicks, the back-button flow event and game input so the key being captured
		// does nothing else.
		UICamera.ignoreInput = true;
		m_backButtonHandler.enabled = false;
		ButtonConfig.Instance().SupressInput(true);
		
		// this frame sets the idle values for axes so we don't double-register one axis
		yield return 0;
		
		// Axis values at rest. An axis only registers when it crosses 0.5 away from this baseline,
		// so an axis already past 0.5 in one direction (a trigger resting at 1, for example) is
		// never captured in that direction.
		Dictionary<string, float> idleAxisValue = new Dictionary<string, float>();
		foreach (string axis in knownAxes) {
			idleAxisValue[axis] = Input.GetAxisRaw(axis);
		}
		
		while (true) {
			// Escape is tested first because it also sets anyKeyDown; it clears the binding to no
			// key instead of being bound.
			if (Input.GetKey(KeyCode.Escape)) {
				input.m_axis = string.Empty;
				input.m_type = ButtonConfig.ControlType.Button;
				input.m_key = KeyCode.None;
				break;
			}
			else if (Input.anyKeyDown) {
				input.m_axis = string.Empty;
				input.m_type = ButtonConfig.ControlType.Button;
				
				var enumNames = (System.Enum.GetValues(typeof(KeyCode)) as KeyCode[]);
				// The first non-excluded code that reports GetKeyDown wins. If none does, m_key
				// keeps its previous value while the type is still set to Button.
				foreach (var keyVal in enumNames) {
					if (excludedButtons.Contains(keyVal)) {
						continue;
					}
					
					if (Input.GetKeyDown(keyVal)) {
						input.m_key = keyVal;
						break;
					}
				}
				break;
			}
			else {
				bool axisDetected = false;
				
				// The loop does not stop at a match, so when several axes cross in the same frame
				// the last one in knownAxes order is kept.
				foreach (string axis in knownAxes) {
					float value = Input.GetAxisRaw(axis);
					
					if (value > 0.5f && idleAxisValue[axis] <= 0.5f) {
						// positive axis
						if (ShouldIgnoreAxis(axis)) {
							continue;
						}
						
						input.m_axis = axis;
						input.m_type = ButtonConfig.ControlType.PositiveAxis;						
						input.m_key = KeyCode.None;
						axisDetected = true;
					}
					else if (value < -0.5f && idleAxisValue[axis] >= -0.5f) {
						// negative axis
						if (ShouldIgnoreAxis(axis)) {
							continue;
						}
						
						input.m_axis = axis;
						input.m_type = ButtonConfig.ControlType.NegativeAxis;						
						input.m_key = KeyCode.None;
						axisDetected = true;
					}
				}
				
				if (axisDetected) {
					break;
				}
			}
		
			yield return 0;
		}
		
		ButtonConfig.Instance().Save();
		
		// this frame skips the rest of the processing for the key that was pressed
		yield return 0;
		
		ButtonConfig.Instance().SupressInput(false);
		UICamera.ignoreInput = false;
		m_backButtonHandler.enabled = true;
		label.color = oldColor;
		
		SetMappingLabel(label, input);
	}
	
	private void SetMappingLabel(UILabel label, ButtonConfig.AxisOrButton mapping) {
		label.text = ButtonConfig.Instance().GetMappingDescription(mapping, true);
	}
	
	/// <summary>
	/// Filters out the XBOX 360 controller axis that doesn't actually exist on OSX.
	/// </summary>
	private bool ShouldIgnoreAxis(string axisName) {
		if (axisName.EndsWith("Axis3")) {
 			int joyNum = 1;
			// The joystick number is the single digit after "Joystick", e.g. Joystick2Axis3 gives
			// 2, used as a 1-based index into GetJoystickNames.
			int.TryParse(axisName.Substring("Joystick".Length, 1), out joyNum);
			string[] devices = Input.GetJoystickNames();
			if (devices.Length >= joyNum) {
				if (devices[joyNum - 1] == "XBOX 360 For Windows (Controller)" || devices[joyNum -1] == "Controller (XBOX 360 For Windows)") {
					return true;
				}
			}
		}
		
		return false;
	}
}

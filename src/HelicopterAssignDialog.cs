/*
 * Yes/no dialog that shows a location's ground report above a message. Init fills both, and either
 * button reports the choice through the callback.
 */
using UnityEngine;

internal class HelicopterAssignDialog : MonoBehaviour
{
	private YesNoCallback m_callback;

	private GroundReportWidget m_report;

	private void Awake()
	{
		this.m_report = base.gameObject.GetComponentInChildren<GroundReportWidget>();
	}

	public void Init(string message, GlobeLocationData location, YesNoCallback callback)
	{
		this.m_callback = callback;
		this.m_report.Init(location);
		UILabel messageLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "MessageLabel", true);
		messageLabel.text = message;
	}

	private void OnYesClicked()
	{
		// The callback runs before the dialog is hidden, so it sees the dialog still active.
		this.m_callback(true);
		GameObjectUtils.SetActiveRecursively(base.gameObject, false);
	}

	private void OnNoClicked()
	{
		this.m_callback(false);
		GameObjectUtils.SetActiveRecursively(base.gameObject, false);
	}
}

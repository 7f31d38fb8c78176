/*
 * Wraps a GroundReportWidget found among its children: Init passes the location to the widget, and
 * continue simply hides the dialog.
 */
using UnityEngine;

internal class GroundReportDialog : MonoBehaviour
{
	private GroundReportWidget m_report;

	private void Awake()
	{
		this.m_report = base.gameObject.GetComponentInChildren<GroundReportWidget>();
	}

	public void Init(GlobeLocationData location)
	{
		this.m_report.Init(location);
	}

	private void OnContinueClicked()
	{
		GameObjectUtils.SetActiveRecursively(base.gameObject, false);
	}
}

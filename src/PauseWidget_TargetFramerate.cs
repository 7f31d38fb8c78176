/*
 * A pause-menu widget that shows Unity's current target framerate in a child label. The player can
 * step the framerate up or down through DeviceTweaks, and the label is refreshed on enable and
 * after each change.
 */
using UnityEngine;

public class PauseWidget_TargetFramerate : MonoBehaviour 
{
	private UILabel m_FramerateLabel			= null;

	//-----------------------------------------------------------------------
	private void Awake()
	{
		// The label may not be found; UpdateView checks for null before writing.
		m_FramerateLabel	= GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_FramerateCap", true);
	}

	//-----------------------------------------------------------------------
	private void OnEnable()
	{
		UpdateView();
	}

	//-----------------------------------------------------------------------
	private void OnIncreaseFramerateCap()
	{
		DeviceTweaks.Instance().IncreaseTargetFramerate();
		UpdateView();
	}

	//-----------------------------------------------------------------------
	private void OnDecreaseFramerateCap()
	{
		DeviceTweaks.Instance().DecreaseTargetFramerate();
		UpdateView();
	}

	//-----------------------------------------------------------------------
	private void UpdateView()
	{
		if ( m_FramerateLabel != null )
		{
			// Reads the live Application.targetFrameRate, so the label shows whatever DeviceTweaks
			// actually applied rather than a stored value.
			m_FramerateLabel.text	= Application.targetFrameRate.ToString();
		}
	}
}

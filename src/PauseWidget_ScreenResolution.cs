/*
 * Lets the player step through Screen.resolutions and switch between windowed and fullscreen.
 * m_currentRes indexes Screen.resolutions: OnEnable sets it from the current screen size, the step
 * handlers clamp and apply it, and UpdateView shows it along with the windowed toggle.
 */
using UnityEngine;

public class PauseWidget_ScreenResolution : MonoBehaviour
{
	private UILabel m_resolutionLabel;
	private UIToggle m_windowedToggle;
	private int m_currentRes;
	
	void Awake()
	{
		m_resolutionLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_DisplaySize", true);
		m_windowedToggle = GameObjectUtils.GetChildComponent<UIToggle>(transform, "AssignToggle", true);
	}
	
	void OnEnable()
	{
		// The first entry matching the current size wins. With no match, m_currentRes keeps its
		// last value, which is 0 at first.
		for (int i = 0; i < Screen.resolutions.Length; ++i) {
			if (Screen.resolutions[i].width == Screen.width && Screen.resolutions[i].height == Screen.height) {
				m_currentRes = i;
				break;
			}
		}
		
		if ( m_windowedToggle != null )
		{
			EventDelegate.Add(m_windowedToggle.onChange, OnToggleFullscreen);
		}
		
		UpdateView();
	}
	
	void OnDisable() 
	{
		if ( m_windowedToggle != null )
		{
			EventDelegate.Remove(m_windowedToggle.onChange, OnToggleFullscreen);
		}
	}
	
	void OnIncreaseResolution() {
		// Clamped to the list, e.g. index 4 + 1 with 5 entries stays 4, and nothing is applied.
		int newRes = Mathf.Clamp(m_currentRes + 1, 0, Screen.resolutions.Length - 1);
		if (newRes != m_currentRes) {
			m_currentRes = newRes;			
			Screen.SetResolution(Screen.resolutions[m_currentRes].width, Screen.resolutions[m_currentRes].height, Screen.fullScreen);
			UpdateView();
		}
	}
	
	void OnDecreaseResolution() {
		int newRes = Mathf.Clamp(m_currentRes - 1, 0, Screen.resolutions.Length - 1);
		if (newRes != m_currentRes) {
			m_currentRes = newRes;			
			Screen.SetResolution(Screen.resolutions[m_currentRes].width, Screen.resolutions[m_currentRes].height, Screen.fullScreen);
			UpdateView();
		}
	}
	
	void OnToggleFullscreen() {
		// The toggle means windowed, so fullscreen is its inverse. When UpdateView sets the toggle
		// to match the current mode, this check makes the change event a no-op.
		bool isFullscreen = !UIToggle.current.value;
		
		if (isFullscreen != Screen.fullScreen) {
			Screen.SetResolution(Screen.resolutions[m_currentRes].width, Screen.resolutions[m_currentRes].height, isFullscreen);
		}
	}
	
	private void UpdateView() {
		if (m_resolutionLabel != null) {
			m_resolutionLabel.text = Screen.resolutions[m_currentRes].width + "x" + Screen.resolutions[m_currentRes].height;
		}
		if ( m_windowedToggle != null )
		{
			m_windowedToggle.value = !Screen.fullScreen;
		}
	}
}

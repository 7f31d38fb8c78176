/*
 * Binds a UISlider on the same object to either the music or the SFX volume in PlayerPreferences,
 * chosen by m_type. On enable it loads the stored volume into the slider. While enabled it writes
 * each slider change back to the preferences.
 */
using UnityEngine;

public class PauseWidget_VolumeSlider : MonoBehaviour 
{
	public enum eSliderType
	{
		MUSIC,
		SFX
	};
	public eSliderType m_type;

	//-----------------------------------------------------------------------
	private UISlider m_slider = null;

	//-----------------------------------------------------------------------
	void Awake()
	{
		m_slider = gameObject.GetComponent<UISlider>();
	}
	
	//-----------------------------------------------------------------------
	void OnEnable()
	{
		if ( m_slider != null )
		{
			// The handler is attached before the stored volume is loaded, so setting the value
			// below may fire OnVolumeChanged, which writes the same value back.
			EventDelegate.Add( m_slider.onChange, new EventDelegate.Callback( OnVolumeChanged ) );  
			if ( PlayerPreferences.Instance() != null )
			{
				if( m_type == eSliderType.MUSIC )
				{
					m_slider.value = PlayerPreferences.Instance().musicVolume;
				}
				else
				{
					m_slider.value = PlayerPreferences.Instance().sfxVolume;
				}
			}
		}
	}

	//-----------------------------------------------------------------------
	void OnDisable()
	{
		if ( m_slider != null )
		{
			// Pairs with the Add in OnEnable so the handler is detached while the widget is
			// inactive.
			EventDelegate.Remove( m_slider.onChange, new EventDelegate.Callback( OnVolumeChanged ) );  
		}
	}

	//-----------------------------------------------------------------------
	void OnVolumeChanged()
	{
		if ( PlayerPreferences.Instance() != null )
		{
			if( m_type == eSliderType.MUSIC )
			{
				// UIProgressBar.current is the slider whose change is being reported, so the new
				// value is read from it.
				PlayerPreferences.Instance().musicVolume = UIProgressBar.current.value;
			}
			else
			{
				PlayerPreferences.Instance().sfxVolume = UIProgressBar.current.value;
			}
		}
	}
}

/*
 * Binds a slider to the stored sound-effects volume, loading it on enable and writing back each
 * change.
 */
using UnityEngine;

class PauseSFXSlider : MonoBehaviour
{
	void OnEnable()
	{
		UISlider slider = gameObject.GetComponent<UISlider>();
		EventDelegate.Add(slider.onChange, OnSliderChange);

		slider.value = PlayerPreferences.Instance().sfxVolume;
	}

	void OnSliderChange()
	{
		PlayerPreferences.Instance().sfxVolume = UIProgressBar.current.value;
	}
}

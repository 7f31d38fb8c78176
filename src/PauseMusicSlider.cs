/*
 * Binds a slider to the stored music volume, loading it on enable and writing back each change.
 */
using UnityEngine;

class PauseMusicSlider : MonoBehaviour
{
	void OnEnable()
	{
		UISlider slider = gameObject.GetComponent<UISlider>();
		EventDelegate.Add(slider.onChange, OnSliderChange);

		slider.value = PlayerPreferences.Instance().musicVolume;
	}

	void OnSliderChange()
	{
		PlayerPreferences.Instance().musicVolume = UIProgressBar.current.value;
	}
}

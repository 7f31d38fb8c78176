using UnityEngine;

/// <summary>
/// Plays m_clip through an AudioSource on this object when the button is clicked.
/// </summary>
public class UIButtonAudioClip : MonoBehaviour
{
	public AudioClip m_clip;

	private void OnClick()
	{
		if (m_clip == null)
		{
			return;
		}
		AudioSource source = GetComponent<AudioSource>();
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
		}
		source.clip = m_clip;
		source.Play();
	}
}

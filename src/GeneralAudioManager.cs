using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Front-end sounds by name: each clip of m_clips plays on its own source, found by the clip's
/// name. A name with no clip plays nothing.
/// </summary>
public class GeneralAudioManager : MonoBehaviour
{
	private static GeneralAudioManager g_instance = null;

	public AudioClip[] m_clips;

	private Dictionary<string, AudioSource> m_sources = new Dictionary<string, AudioSource>();

	public static GeneralAudioManager Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public AudioSource PlayClip(string id, float volume = 1f, bool loop = false)
	{
		AudioSource source;
		if (!m_sources.TryGetValue(id, out source))
		{
			source = gameObject.AddComponent<AudioSource>();
			source.clip = System.Array.Find(m_clips, a => a != null && a.name == id);
			m_sources[id] = source;
		}
		source.volume = volume * ((PlayerPreferences.Instance() != null) ? PlayerPreferences.Instance().sfxVolume : 1f);
		source.loop = loop;
		if (source.clip != null)
		{
			source.Play();
		}
		return source;
	}

	public void StopClip(string id)
	{
		AudioSource source;
		if (m_sources.TryGetValue(id, out source))
		{
			source.Stop();
		}
	}
}

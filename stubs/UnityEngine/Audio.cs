// Stand-in for the Unity engine (audio): plain data holders written from the project's callers; no sound is made.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioListener : Behaviour
	{
	}

	public class AudioSource : Behaviour
	{
		bool m_playing;

		public AudioClip clip;
		public float volume = 1.0f;
		public float pitch = 1.0f;
		public bool loop;
		public bool playOnAwake = true;
		public float time;

		public bool isPlaying { get { return m_playing; } }

		public void Play()
		{
			m_playing = true;
			time = 0.0f;
		}

		public void Stop()
		{
			m_playing = false;
			time = 0.0f;
		}

		public void PlayOneShot(AudioClip oneShot)
		{
		}

		public void PlayOneShot(AudioClip oneShot, float volumeScale)
		{
		}
	}
}

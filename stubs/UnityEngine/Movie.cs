// Stand-in for the Unity engine (MovieTexture): a data holder written from the project's callers; no frame is decoded.
// A playing movie ends once its duration has passed in real time (a blank one at once).
namespace UnityEngine
{
	public class MovieTexture : Texture
	{
		bool m_playing;
		float m_startTime;

		public float duration;
		public AudioClip audioClip;
		public bool loop;

		public bool isPlaying
		{
			get
			{
				if (m_playing && !loop && Time.realtimeSinceStartup - m_startTime > duration)
				{
					m_playing = false;
				}
				return m_playing;
			}
		}

		public void Play()
		{
			m_playing = true;
			m_startTime = Time.realtimeSinceStartup;
		}

		public void Stop()
		{
			m_playing = false;
		}
	}
}

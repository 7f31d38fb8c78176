using UnityEngine;

/// <summary>
/// Plays m_movie on this widget, once or looping.
/// </summary>
public class UIMovieTexture : MonoBehaviour
{
	public MovieTexture m_movie;
	public bool m_looping = true;

	public void OnPlay()
	{
		if (m_movie == null)
		{
			return;
		}
		m_movie.loop = m_looping;
		m_movie.Play();
	}
}

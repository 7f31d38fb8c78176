/*
 * Holds audio volume and camera zoom preferences as a scene singleton. They are read from Unity
 * PlayerPrefs in Awake and written back only on application quit. Music and sound effects each run
 * a small fade state machine: FadeIn and FadeOut set a state, Update moves a fade scale between 0
 * and 1, and the volume getters multiply the stored volume by that scale.
 */
using UnityEngine;

internal class PlayerPreferences : MonoBehaviour
{
	public enum eFadeMask
	{
		MUSIC_ONLY = 0,
		SFX_ONLY = 1,
		BOTH = 2,
		NEITHER = 3,
	}

	private enum eState
	{
		NORMAL = 0,
		FADING_OUT = 1,
		MUTED = 2,
		FADING_IN = 3,
	}

	private static PlayerPreferences g_instance = null;

	public float m_playerCameraZoomScale = 0.7f;

	private eState m_musicState;

	private eState m_sfxState;

	private float m_musicVolume = 1f;

	private float m_sfxVolume = 1f;

	/// <summary>
	/// Fade multiplier applied by the volume getters. The setters change only the base volume, so a
	/// fade never overwrites the player's setting.
	/// </summary>
	private float m_musicFadeScale = 1f;

	private float m_sfxFadeScale = 1f;

	private void Awake()
	{
		g_instance = this;
		m_musicVolume = PlayerPrefs.GetFloat( "PlayerPrefs_MusicVolume", 1f );
		m_sfxVolume = PlayerPrefs.GetFloat( "PlayerPrefs_SfxVolume", 1f );
		m_playerCameraZoomScale = PlayerPrefs.GetFloat( "PlayerPrefs_PlayerCameraZoomScale", 0.7f );
	}

	public void Reset()
	{
	}

	private void OnSerialise( HashTableSerialiser profile )
	{
	}

	private void OnApplicationQuit()
	{
		PlayerPrefs.SetFloat( "PlayerPrefs_MusicVolume", m_musicVolume );
		PlayerPrefs.SetFloat( "PlayerPrefs_SfxVolume", m_sfxVolume );
		PlayerPrefs.SetFloat( "PlayerPrefs_PlayerCameraZoomScale", m_playerCameraZoomScale );
		PlayerPrefs.Save();
	}

	public float musicVolume
	{
		get
		{
			return m_musicVolume * m_musicFadeScale;
		}
		set
		{
			m_musicVolume = value;
		}
	}

	public float sfxVolume
	{
		get
		{
			return m_sfxVolume * m_sfxFadeScale;
		}
		set
		{
			m_sfxVolume = value;
		}
	}

	public void FadeIn( eFadeMask fadeMask = eFadeMask.BOTH )
	{
		// NEITHER matches no branch, so it leaves both states unchanged.
		if( fadeMask == eFadeMask.BOTH || fadeMask == eFadeMask.MUSIC_ONLY )
		{
			m_musicState = eState.FADING_IN;
		}
		if( fadeMask == eFadeMask.BOTH || fadeMask == eFadeMask.SFX_ONLY )
		{
			m_sfxState = eState.FADING_IN;
		}
	}

	public void FadeOut( eFadeMask fadeMask = eFadeMask.BOTH )
	{
		if( fadeMask == eFadeMask.BOTH || fadeMask == eFadeMask.MUSIC_ONLY )
		{
			m_musicState = eState.FADING_OUT;
		}
		if( fadeMask == eFadeMask.BOTH || fadeMask == eFadeMask.SFX_ONLY )
		{
			m_sfxState = eState.FADING_OUT;
		}
	}

	private void Update()
	{
		if( m_musicState == eState.FADING_IN )
		{
			// Steps use unscaled time, so a full fade takes about one second even when
			// Time.timeScale is zero. Clamp01 returns exactly 1 or 0 at the ends, which makes the
			// equality tests reliable.
			if( ( m_musicFadeScale = Mathf.Clamp01( m_musicFadeScale + Time.unscaledDeltaTime ) ) == 1f )
			{
				m_musicState = eState.NORMAL;
			}
		}
		else if( m_musicState == eState.FADING_OUT )
		{
			if( ( m_musicFadeScale = Mathf.Clamp01( m_musicFadeScale - Time.unscaledDeltaTime ) ) == 0f )
			{
				// MUTED holds the scale at 0 until FadeIn is called; Update does nothing in NORMAL
				// or MUTED.
				m_musicState = eState.MUTED;
			}
		}
		if( m_sfxState == eState.FADING_IN )
		{
			if( ( m_sfxFadeScale = Mathf.Clamp01( m_sfxFadeScale + Time.unscaledDeltaTime ) ) == 1f )
			{
				m_sfxState = eState.NORMAL;
			}
		}
		else if( m_sfxState == eState.FADING_OUT && ( m_sfxFadeScale = Mathf.Clamp01( m_sfxFadeScale - Time.unscaledDeltaTime ) ) == 0f )
		{
			m_sfxState = eState.MUTED;
		}
	}

	public static PlayerPreferences Instance()
	{
		return g_instance;
	}

}

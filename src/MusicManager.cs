/*
 * Plays background music through two AudioSources added in Awake, moving between menu, in-game,
 * extraction, result, level-up and death tracks in response to the public On... calls. Each state
 * call first runs OnChangingState to cancel any running fade, then starts one coroutine that
 * swaps, cross-fades or fades the sources, while m_state records which phase is playing. Clip
 * volumes are given relative to the player's music volume, which Update reads from
 * PlayerPreferences and applies by rescaling both sources. m_isTransitioning is raised while a
 * coroutine is moving volumes, and FadeTo waits for it to clear before it starts.
 */
using UnityEngine;
using System.Collections;

class MusicManager : MonoBehaviour
{
	public AudioClip m_intensity1;
	public AudioClip m_intensity2;
	public AudioClip m_intensity3;
	
	public AudioClip m_inGameIntensity1;
	public AudioClip m_inGameIntensity2;
	public AudioClip m_inGameIntensity3;
	
	public AudioClip m_extraction;
	public AudioClip m_success;
	public AudioClip m_failure;
	public AudioClip m_levelUp;
	public AudioClip m_playerDead;
	
	/// <summary>
	/// The two sources trade roles in each cross-fade or fade-out-and-in: after a swap
	/// m_primarySource holds the incoming track and m_secondarySource the outgoing one.
	/// </summary>
	AudioSource m_primarySource;
	AudioSource m_secondarySource;
	
	/// <summary>
	/// Set while a fade coroutine is changing volumes; OnChangingState clears it, and FadeTo waits
	/// for it to go false before starting.
	/// </summary>
	bool m_isTransitioning;
	
	/// <summary>
	/// Music phases; the three FRONT_END values are the menu intensities checked by
	/// IsPlayingFrontendMusic.
	/// </summary>
	enum eState
	{
		INTRO_SCENE,
		FRONT_END_LOW,
		FRONT_END_MID,
		FRONT_END_HIGH,
		IN_GAME,
		EXTRACTION,
		SUCCESSFULL_RESULTS,
		FAILED_RESULTS
	}
	
	/// <summary>
	/// Starts as FRONT_END_LOW to match the clip Awake starts, so a first OnFrontEndLowIntensity
	/// call returns without restarting it.
	/// </summary>
	eState m_state = eState.FRONT_END_LOW;
	
	/// <summary>
	/// Set in Awake, so the most recently awoken instance is the one returned.
	/// </summary>
	static MusicManager	g_instance =  null;
	public static MusicManager	Instance(){return g_instance;}
	
	
	/// <summary>
	/// Player music volume last applied to the sources; the targets in CrossFadeToNewTrack,
	/// FadeOutAndInToNewTrack, FadeTo and FadeIn are multiplied by it.
	/// </summary>
	float m_musicVolume = 1.0f;

	void Awake()
	{
		g_instance = this;
		m_primarySource = gameObject.AddComponent<AudioSource>();
		m_secondarySource = gameObject.AddComponent<AudioSource>();
		
		m_primarySource.clip = m_intensity1;
		m_primarySource.loop = true;
		m_primarySource.volume = 0.6f;
		m_primarySource.Play();
		
		m_secondarySource.loop = true;
	}

	void Update()
	{
		// Rescales rather than overwrites, so each source keeps its level relative to the music
		// volume: going from 1.0 to 0.5 gives a ratio of 0.5, and a source at 0.6 drops to 0.3.
		if(m_musicVolume != PlayerPreferences.Instance().musicVolume)
		{
			if(PlayerPreferences.Instance().musicVolume > 0.05f)
			{
				if(m_musicVolume > 0)
				{
					float ratio = PlayerPreferences.Instance().musicVolume / m_musicVolume;
					m_musicVolume = PlayerPreferences.Instance().musicVolume;
					m_primarySource.volume *= ratio;
					m_secondarySource.volume *= ratio;
				}
				else
				{
					// Coming back from a recorded 0.0 there is no ratio to use, so both sources
					// are set straight to the preference value.
					m_musicVolume = PlayerPreferences.Instance().musicVolume;
					m_primarySource.volume = m_musicVolume;
					m_secondarySource.volume = m_musicVolume;
				}
			}
			else
			{
				// Preferences at or below 0.05 mute both sources and record 0, which sends the
				// next rise through the branch above.
				m_musicVolume = 0.0f;
				m_primarySource.volume = 0.0f;
				m_secondarySource.volume = 0.0f;
			}
		}
	}
	
	public bool IsTransitioning()
	{
		return m_isTransitioning;
	}
	
	public bool IsInGame()
	{
		return m_state == eState.IN_GAME;
	}
	
	public bool IsPlayingFrontendMusic()
	{
		return m_state == eState.FRONT_END_LOW 
				|| m_state == eState.FRONT_END_MID 
				|| m_state == eState.FRONT_END_HIGH;
	}
	
	/// <summary>
	/// Stopping all coroutines first keeps an abandoned fade from writing volumes after the new one
	/// begins; the secondary source, loop flags and transition flag are then reset before the
	/// caller starts its own coroutine.
	/// </summary>
	void OnChangingState()
	{
		StopAllCoroutines();
		m_secondarySource.Stop();
		m_primarySource.loop = true;
		m_secondarySource.loop = true;
		m_isTransitioning = false;
	}
	
	public void OnFrontEndLowIntensity()
	{
		if(m_state == eState.FRONT_END_LOW)
		{
			return;
		}
		
		OnChangingState();
		
		// Between menu intensities the tracks are cross-faded over one second; from any other
		// state the old track fades out fully before m_intensity1 fades in from its start.
		if(m_state == eState.FRONT_END_MID
			|| m_state == eState.FRONT_END_HIGH)
		{
			StartCoroutine(CrossFadeToNewTrack(m_intensity1, 0.6f, 1.0f));			
		}
		else
		{
			StartCoroutine(FadeOutAndInToNewTrack(m_intensity1, 0.6f, 0.0f, 3.0f));
		}
		
		m_state = eState.FRONT_END_LOW;
	}
	
	public void OnFrontEndMidIntensity()
	{
		if(m_state == eState.FRONT_END_MID)
		{
			return;
		}
		
		OnChangingState();
		// Mid and high always cross-fade, whatever state they come from.
		StartCoroutine(CrossFadeToNewTrack(m_intensity2, 0.8f, 1.0f));
		m_state = eState.FRONT_END_MID;
	}
	
	public void OnFrontEndHighIntensity()
	{
		if(m_state == eState.FRONT_END_HIGH)
		{
			return;
		}
		
		OnChangingState();
		StartCoroutine(CrossFadeToNewTrack(m_intensity3, 1.0f, 1.0f));
		
		m_state = eState.FRONT_END_HIGH;
	}
	
	public void OnHelicopterDropOff()
	{
		OnChangingState();

		// Entering IN_GAME uses a slower four-second cross-fade to the first in-game track at
		// relative volume 0.5.
		StartCoroutine(CrossFadeToNewTrack(m_inGameIntensity1, 0.5f, 4.0f));
		m_state = eState.IN_GAME;
	}
	
	/// <summary>
	/// The in-game intensity calls leave m_state unchanged; volume is relative and scaled by
	/// m_musicVolume inside the cross-fade, and a call for the clip already playing only moves its
	/// volume.
	/// </summary>
	public void OnInGameLowIntenisty(float volume)
	{
		OnChangingState();
		StartCoroutine(CrossFadeToNewTrack(m_inGameIntensity1, volume, 2.0f));
	}
	
	public void OnInGameMidIntenisty(float volume)
	{
		OnChangingState();
		StartCoroutine(CrossFadeToNewTrack(m_inGameIntensity2, volume, 2.0f));
	}
	
	public void OnInGameHighIntenisty(float volume)
	{
		OnChangingState();
		StartCoroutine(CrossFadeToNewTrack(m_inGameIntensity3, volume, 2.0f));
	}
	
	public void OnExtractionCalled()
	{
		OnChangingState();
		StartCoroutine(FadeOutAndInToNewTrack(m_extraction, 1.0f, 1.0f, 0.5f));
		// StartCoroutine runs the coroutine up to its first yield before returning, so when the
		// clip changed the sources are already swapped and this flag lands on the source holding
		// m_extraction.
		m_primarySource.loop = false;
		AudioManager.Instance().SetMix(0.35f);
		m_state = eState.EXTRACTION;
	}
	
	public void OnSuccessfullMission()
	{
		OnChangingState();
		StartCoroutine(FadeOutAndInToNewTrack(m_success, 1.0f, 0.0f, 0.5f));
		m_primarySource.loop = false;
		m_state = eState.SUCCESSFULL_RESULTS;
	}
	
	public void OnFailedMission()
	{
		OnChangingState();
		StartCoroutine(CrossFadeToNewTrack(m_failure, 1.0f,0.5f));
		m_primarySource.loop = false;
		m_state = eState.FAILED_RESULTS;
	}
	
	public void OnRestartMission()
	{
		OnChangingState();
		// Fades the current track to silence and stops it without starting another, so no music
		// plays until a later call starts one.
		StartCoroutine(FadeOut(5.0f));
		AudioManager.Instance().RestoreMix();
		m_state = eState.IN_GAME;
	}
	
	public void OnLevelUp()
	{
		// Level-up music only interrupts in-game play; the purchase, payday and gold-reward calls
		// below play the same jingle from any state.
		if(m_state != eState.IN_GAME)
		{
			return;
		}
		
		OnChangingState();
		StartCoroutine(PlayLevelUpMusic());
	}
	
	public void OnIAP()
	{
		OnChangingState();
		StartCoroutine(PlayLevelUpMusic());
	}
	
	public void OnPayday()
	{
		OnChangingState();
		StartCoroutine(PlayLevelUpMusic());
	}
	
	public void OnRandomGoldReward()
	{
		OnChangingState();
		StartCoroutine(PlayLevelUpMusic());
	}
	
	public void OnPlayerDead()
	{
		OnChangingState();
		StartCoroutine(PlayDeathMusic());
	}
	
	/// <summary>
	/// After the secondary source falls silent, each clip is set on it, started and stopped at
	/// once, so every clip has been started once before it is needed; m_playerDead is left as the
	/// secondary clip.
	/// </summary>
	IEnumerator PreloadMusic()
	{
		while(m_secondarySource.isPlaying)
		{
			yield return 0;
		}
		
		PreloadClip(m_intensity1);
		PreloadClip(m_intensity2);
		PreloadClip(m_intensity3);
		
		PreloadClip(m_inGameIntensity1);
		PreloadClip(m_inGameIntensity2);
		PreloadClip(m_inGameIntensity3);
		
		PreloadClip(m_extraction);
		PreloadClip(m_success);
		PreloadClip(m_failure);
		PreloadClip(m_levelUp);
		PreloadClip(m_playerDead);
	}
	
	void PreloadClip(AudioClip clip)
	{
		m_secondarySource.clip = clip;
		m_secondarySource.Play();
		m_secondarySource.Stop();		
	}
	
	/// <summary>
	/// The mix is set to 0, the current track is cut and m_playerDead plays once at 1.0, not scaled
	/// by m_musicVolume; afterwards the primary is left stopped with looping back on.
	/// </summary>
	IEnumerator PlayDeathMusic()
	{
		m_isTransitioning = true;
		
		AudioManager.Instance().SetMix(0.0f);
		
		m_primarySource.Stop();
		m_primarySource.clip = m_playerDead;
		m_primarySource.volume = 1.0f;
		m_primarySource.loop = false;
		m_primarySource.Play();
		
		while(m_primarySource.isPlaying)
		{
			yield return 0;
		}
		
		m_primarySource.Stop();
		m_primarySource.loop = true;
		
		m_isTransitioning = false;
	}
	
	/// <summary>
	/// Ducks the current track at 4 volume units per second (0.6 reaches 0 in 0.15 seconds), plays
	/// m_levelUp once on the secondary source, then restores the mix and fades the primary back up
	/// at the same rate.
	/// </summary>
	IEnumerator PlayLevelUpMusic()
	{
		m_isTransitioning = true;
		
		if(AudioManager.Instance() != null)
		{
			AudioManager.Instance().SetMix(0.0f);
		}
		
		// Saved so the track returns to its own level after the jingle.
		float originalVolume = m_primarySource.volume;
		
		while(m_primarySource.volume > 0.0f)
		{
			m_primarySource.volume = Mathf.MoveTowards(m_primarySource.volume, 0.0f, 4.0f * Time.deltaTime);
			yield return 0;
		}
		m_primarySource.Stop();
		
		m_secondarySource.clip = m_levelUp;
		m_secondarySource.volume = 1.0f;
		m_secondarySource.loop = false;
		m_secondarySource.Play();
		
		// Waits until the clip has finished playing.
		while(m_secondarySource.isPlaying)
		{
			yield return 0;
		}
		
		m_secondarySource.Stop();
		m_secondarySource.loop = true;
		
		if(AudioManager.Instance() != null)
		{
			AudioManager.Instance().RestoreMix();
		}
		m_primarySource.Play();
		
		while(m_primarySource.volume < originalVolume)
		{
			m_primarySource.volume = Mathf.MoveTowards(m_primarySource.volume, originalVolume, 4.0f * Time.deltaTime);
			yield return 0;
		}
		
		m_isTransitioning = false;
		
	}
	
	IEnumerator CrossFadeToNewTrack(AudioClip clip
		, float targetVolume
		, float timeToChange
	)
	{
		// The unscaled value is kept for FadeTo, which applies m_musicVolume itself; passing the
		// scaled one would apply it twice.
		float relativeVolume = targetVolume;
		targetVolume *= m_musicVolume;
		
		if(m_primarySource.clip != clip)
		{
			m_isTransitioning = true;
			
			AudioSource newPrimary = m_secondarySource;
			m_secondarySource = m_primarySource;
			m_primarySource = newPrimary;

				m_primarySource.clip = clip;
				m_primarySource.volume = 0.0f;
				
				// Aligns the new track with the old one: within a second the time is copied; a
				// longer new clip is offset so both end together (old 60 s at 10 s, new 62 s gives
				// 12 s); a shorter one is pulled back (old 62 s at 10 s, new 60 s gives 8 s),
				// clamped at 0.
				float lengthDifference = Mathf.Abs(m_primarySource.clip.length - m_secondarySource.clip.length);
				
				if(m_secondarySource.isPlaying)
				{
					if(lengthDifference < 1.0f)
					{
						m_primarySource.time = m_secondarySource.time;
					}
					else if(m_primarySource.clip.length > m_secondarySource.clip.length)
					{
						m_primarySource.time =  lengthDifference + m_secondarySource.time;
					}
					else
					{
						m_primarySource.time = Mathf.Max(m_secondarySource.time - lengthDifference, 0.0f);
					}
				}
				else
				{
					m_primarySource.time = 0.0f;
				}
			
			m_primarySource.Play();
			
			// The new primary starts at 0, so the rate is targetVolume per timeToChange seconds,
			// e.g. 0.8 over 1 second is 0.8 per second.
			float volumeInc = Mathf.Abs((targetVolume  - m_primarySource.volume)/ timeToChange);
			
			// With a target of 0, as when music is muted, this loop is skipped and the old track
			// stops at once.
			while(m_primarySource.volume < targetVolume)
			{
				m_primarySource.volume = Mathf.MoveTowards(m_primarySource.volume
													, targetVolume, Time.deltaTime * volumeInc);
				
				// Caps the old track so the pair never sums above the target: with target 0.8 and
				// the new track at 0.3 the old one is held at 0.5 or less.
				m_secondarySource.volume = Mathf.Min(m_secondarySource.volume, targetVolume - m_primarySource.volume);
				yield return 0;
			}
			
			m_secondarySource.Stop();
			m_isTransitioning = false;
		}
		else
		{
			// Started as its own coroutine, so StopAllCoroutines in OnChangingState also cancels
			// it.
			StartCoroutine(FadeTo(relativeVolume, timeToChange));
		}
	}
	
	// Targt volume relative to main volume
	IEnumerator FadeOutAndInToNewTrack(AudioClip clip
		, float targetVolume
		, float startTime
		, float time
	)
	{
		targetVolume *= m_musicVolume;
		
		// Speed is in volume units per second, so time is how long a change of 1.0 takes: with
		// time 3 an old track at 0.6 fades out in 1.8 seconds, and only then does the new one
		// rise.
		float speed = 1.0f/time;
		
		m_isTransitioning = true;
		
		// If the clip is already the primary's, only the flag is toggled and volumes are left as
		// they are.
		if(m_primarySource.clip != clip)
		{
			AudioSource newPrimary = m_secondarySource;
			m_secondarySource = m_primarySource;
			m_primarySource = newPrimary;
			
			m_primarySource.clip = clip;
			m_primarySource.time = startTime;
			m_primarySource.volume = 0.0f;
			
			m_primarySource.Play();
			
			while(m_secondarySource.volume > 0.0f)
			{
				m_secondarySource.volume = Mathf.MoveTowards(m_secondarySource.volume, 0.0f, Time.deltaTime * speed);
				yield return 0;
			}
			
			while(m_primarySource.volume < targetVolume)
			{
				m_primarySource.volume = Mathf.MoveTowards(m_primarySource.volume, targetVolume, Time.deltaTime * speed);
				yield return 0;
			}
			
			m_secondarySource.Stop();
		}
		
		m_isTransitioning = false;
	}
	
	IEnumerator FadeTo(float targetVolume, float time)
	{
		// Waits for any running fade so the two do not fight over the primary volume.
		while(m_isTransitioning)
		{
			yield return 0;
		}
		
		targetVolume *= m_musicVolume;
		
		// Restarts a stopped primary, such as one silenced by FadeOut, so a same-clip call brings
		// the track back.
		if(!m_primarySource.isPlaying)
		{
			m_primarySource.Play();
		}
		m_isTransitioning = true;
		float volumeDelta = Mathf.Abs((targetVolume  - m_primarySource.volume)/ time);
		
		// Stops within 0.05 of the target, so the final volume can differ from it by up to that
		// much.
		while(Mathf.Abs(m_primarySource.volume - targetVolume) > 0.05f)
		{
			m_primarySource.volume = Mathf.MoveTowards(m_primarySource.volume
													, targetVolume, volumeDelta * Time.deltaTime);
			
			yield return 0;
		}
		m_isTransitioning = false;
	}
	
	IEnumerator FadeOut(float time)
	{
		m_isTransitioning = true;
		
		// A rate of 1/time per second: from 1.0 the fade takes time seconds, and from 0.5 with
		// time 5 it takes 2.5 seconds.
		float volumeDelta = 1.0f/time;

		while(m_primarySource.volume > 0.0f)
		{
			m_primarySource.volume = Mathf.MoveTowards(m_primarySource.volume
													, 0.0f, volumeDelta * Time.deltaTime);
			
			yield return 0;
		}
		
		m_primarySource.Stop();
		m_isTransitioning = false;
	}
	
	IEnumerator FadeIn(AudioClip clip, float targetVolume, float timeToFadeIn)
	{
		m_isTransitioning = true;
		
		targetVolume *= m_musicVolume;
		float volumeDelta = 1.0f/timeToFadeIn;
		
		m_primarySource.clip = clip;
		m_primarySource.time = 0.0f;
		m_primarySource.Play();
		
		float intepT = 0.0f;
		
		while(m_primarySource.volume < targetVolume)
		{
			intepT = Mathf.MoveTowards(intepT, targetVolume, volumeDelta * Time.deltaTime);
			// Volume is the square of a value moving toward targetVolume at 1/timeToFadeIn per
			// second, so the rise starts slowly and speeds up.
			m_primarySource.volume = intepT * intepT;
			yield return 0;
		}
		
		m_isTransitioning = false;
	}
}

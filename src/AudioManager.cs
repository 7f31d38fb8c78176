using UnityEngine;

/// <summary>
/// The mission's sound effects, loaded by LevelBootup15: the named effects play their clip once
/// on one source, scaled by the mix and the player's sound volume. Sounds placed in the world fade
/// out linearly from minDistance to maxDistance away from the listener.
/// </summary>
public class AudioManager : MonoBehaviour
{
	private static AudioManager g_instance = null;

	public AudioClip m_bullAttack;
	public AudioClip m_bombAttack;
	public AudioClip m_blenderAttack;
	public AudioClip m_zombieAttack;
	public AudioClip m_spottedByZombie;
	public AudioClip m_intelPickup;
	public AudioClip m_ammoPickup;
	public AudioClip m_changeWeapon;
	public AudioClip m_manualReload;
	public AudioClip m_autoReload;
	public AudioClip m_doorOpen;
	public AudioClip m_doorClose;
	public AudioClip m_specialWeaponDrop;
	public AudioClip m_invalidSpecialWeaponDrop;

	private AudioSource m_source;
	private float m_mix = 1f;

	public static AudioManager Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
		m_source = gameObject.AddComponent<AudioSource>();
	}

	void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public float GetMasterSFXVolume()
	{
		return m_mix * ((PlayerPreferences.Instance() != null) ? PlayerPreferences.Instance().sfxVolume : 1f);
	}

	public void SetMix(float mix)
	{
		m_mix = mix;
	}

	public void RestoreMix()
	{
		m_mix = 1f;
	}

	public void PreloadClip(AudioClip clip)
	{
	}

	public void PlayClip(AudioClip clip, float volume, bool is2D)
	{
		if (clip != null)
		{
			m_source.PlayOneShot(clip, volume * GetMasterSFXVolume());
		}
	}

	/// <summary>
	/// Beyond maxDistance the sound is dropped unless alwaysPlay.
	/// </summary>
	public void PlayOneShotRelativeToPlayer(AudioClip clip, float volume, Vector3 position, float minDistance, float maxDistance, bool alwaysPlay)
	{
		AudioListener listener = FindObjectOfType(typeof(AudioListener)) as AudioListener;
		float distance = (listener != null) ? (listener.transform.position - position).magnitude : 0f;
		if (distance <= maxDistance || alwaysPlay)
		{
			PlayClip(clip, volume * (1f - Mathf.InverseLerp(minDistance, maxDistance, distance)), false);
		}
	}

	public void OnDoorOpen(Vector3 position)
	{
		PlayOneShotRelativeToPlayer(m_doorOpen, 1f, position, 5f, 30f, false);
	}

	public void OnDoorClose(Vector3 position)
	{
		PlayOneShotRelativeToPlayer(m_doorClose, 1f, position, 5f, 30f, false);
	}

	/// <summary>
	/// The blender's and the drone's engine loops are not played.
	/// </summary>
	public void SetBlenderToPlayerDistanceSq(float distanceSq)
	{
	}

	public void SetDroneDistance(float distance)
	{
	}

	public void PlayManualReload(float reloadTime)
	{
		PlayClip(m_manualReload, 1f, true);
	}

	public void PlayAutoReload(float reloadTime)
	{
		PlayClip(m_autoReload, 1f, true);
	}

	public void OnBullAttack()
	{
		PlayClip(m_bullAttack, 1f, true);
	}

	public void OnBombAttack()
	{
		PlayClip(m_bombAttack, 1f, true);
	}

	public void OnBlenderAttack()
	{
		PlayClip(m_blenderAttack, 1f, true);
	}

	public void OnZombieAttack()
	{
		PlayClip(m_zombieAttack, 1f, true);
	}

	public void SpottedByZombie()
	{
		PlayClip(m_spottedByZombie, 1f, true);
	}

	public void PlayIntelPickup()
	{
		PlayClip(m_intelPickup, 1f, true);
	}

	public void PlayAmmoPickup()
	{
		PlayClip(m_ammoPickup, 1f, true);
	}

	public void PlayChangeWeapon()
	{
		PlayClip(m_changeWeapon, 1f, true);
	}

	public void OnSpecialWeaponDrop()
	{
		PlayClip(m_specialWeaponDrop, 1f, true);
	}

	public void OnInvalidSpecialWeaponDrop()
	{
		PlayClip(m_invalidSpecialWeaponDrop, 1f, true);
	}
}

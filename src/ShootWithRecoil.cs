/*
 * Fires continuously while SetShooting holds the trigger on, spacing the shots by the spec's fire
 * pattern. After each shot, the next pattern entry becomes the delay before another shot may fire,
 * and the index cycles through the array. Aiming, bullet spawning, spray, hit damage and the
 * SoldierGunState output follow the same steps as ShootSingleShot, while the fire sounds rotate
 * through every AudioSource on the gun. The pattern restarts at its first entry during a reload or
 * after a pause longer than m_maxRecoilTime plus one second.
 */
using UnityEngine;

public class ShootWithRecoil : MonoBehaviour
{
    GameObject m_owningGameObject;
    AutomaticGunSpec m_spec;
    BulletManager m_effect;
    Muzzle m_muzzle;
    GunAmmo m_gunAmmo;
    AutomaticGunAccuracy m_accuracy;
    CanBeAttackedByEnemy m_canBeAttackedByEnemyBehaviour;
    PlayerState m_playerState;
    SoldierGunState m_gunState;
    AudioSource[] m_fireAudioSources;
    int m_fireSourceIndex;
    /// <summary>
    /// OnApplySpec raises this to at least the largest pattern delay plus 1; it is never lowered.
    /// </summary>
    float m_maxRecoilTime = 2.0f;
    float m_resetRecoilIndexTimer;
    /// <summary>
    /// Seconds until the next shot may fire. It keeps falling while the gun is idle, so the first
    /// shot after a pause fires at once.
    /// </summary>
    float m_currentRecoil;
    int m_recoilIndex;
    bool m_shooting;

    void Awake()
    {
        m_spec = gameObject.GetComponent<AutomaticGunSpec>();
        m_effect = gameObject.GetComponentInChildren<BulletManager>();
        m_effect.transform.parent = WorldGrid.Instance().transform;
        m_muzzle = gameObject.GetComponentInChildren<Muzzle>();
        m_fireAudioSources = gameObject.GetComponents<AudioSource>();
        m_gunAmmo = gameObject.GetComponent<GunAmmo>();
    }

    void Start()
    {
        m_playerState = GameObjectUtils.FindComponentInParents(transform, typeof(PlayerState)) as PlayerState;
        m_canBeAttackedByEnemyBehaviour = GameObjectUtils.FindComponentInParents(transform, typeof(CanBeAttackedByEnemy)) as CanBeAttackedByEnemy;
        m_gunState = gameObject.GetComponent<SoldierGunState>();
        m_accuracy = gameObject.GetComponent<AutomaticGunAccuracy>();
        m_owningGameObject = GameObjectUtils.FindComponentInParents(transform, typeof(CanBeAttackedByEnemy)).gameObject;
        m_effect.m_layerMask = LayerManager.m_playerBulletCollisionLayers;
    }

    void OnApplySpec(GunStats.UpdateGunSpecData specData)
    {
        foreach (float time in m_spec.m_firePattern)
        {
            // Example: pattern {0.1, 0.1, 3} lifts this from 2 to 4, so the index resets after 5
            // quiet seconds.
            m_maxRecoilTime = Mathf.Max(m_maxRecoilTime, time + 1.0f);
        }

        m_effect.ApplySpec(specData.m_gunGO);
    }

    public void SetShooting(bool toggle)
    {
        m_shooting = toggle;
    }


    void PlayFireAudio()
    {
        float volumeScalar;
        // Other players' shots play at about 40% of the local player's volume.
        if (m_playerState.gameObject != LocalPlayer.Instance().gameObject)
        {
            volumeScalar = Random.Range(0.2f, 0.3f);
        }
        else
        {
            volumeScalar = Random.Range(0.6f, 0.7f);
        }

        AudioSource audioSource = m_fireAudioSources[m_fireSourceIndex];
        if (m_spec.m_replayAudioOnEveryShot || !audioSource.isPlaying || audioSource.time > audioSource.clip.length * 0.5f)
        {
            audioSource.volume = AudioManager.Instance().GetMasterSFXVolume() * volumeScalar;
            audioSource.pitch = Random.Range(0.9f, 1.1f);
            audioSource.Play();
        }

        // The index advances even when the selected source was not restarted, so consecutive shots
        // cycle across all sources; the gun needs at least one AudioSource.
        ++m_fireSourceIndex;
        if (m_fireSourceIndex >= m_fireAudioSources.Length)
        {
            m_fireSourceIndex = 0;
        }
    }

    void Update()
    {
        Vector3 targetPosition = m_playerState.GetTargetPosition();

        bool firedShot = false;
        bool hasAimed = false;

        if (m_gunAmmo.IsReloading())
        {
            // While reloading, the pattern starts over from its first entry and the recoil
            // countdown pauses.
            m_recoilIndex = 0;
        }
        else
        {
            m_currentRecoil -= Time.deltaTime;

            if (m_owningGameObject.activeInHierarchy && m_shooting && m_playerState.m_isGunUp)
            {
                Vector3 difference = targetPosition - m_owningGameObject.transform.position;
                Vector3 differenceNormalized = difference.normalized;
                float distance = Vector3.Dot(difference, differenceNormalized);
                if (distance < 10.0f)
                {
                    targetPosition = m_owningGameObject.transform.position + differenceNormalized * 10;
                }
                hasAimed = Vector3.Dot(differenceNormalized, m_owningGameObject.transform.forward) > 0.95f;
                // A shot needs the trigger held, the owner facing within about 18 degrees, the
                // countdown below 0 and a loaded round.
                if (m_shooting && hasAimed && m_currentRecoil < 0 && m_gunAmmo.GetAmmo() > 0)
                {
                    // The pattern must hold at least one entry. Example: {0.1, 0.1, 0.3} gives
                    // shots about 0.1 s apart, then a 0.3 s gap, then repeats.
                    m_currentRecoil = m_spec.m_firePattern[m_recoilIndex];
                    ++m_recoilIndex;
                    if (m_recoilIndex > m_spec.m_firePattern.Length - 1)
                    {
                        m_recoilIndex = 0;
                    }

                    targetPosition.y += 1.5f;
                    Vector3 effectPosition = m_muzzle.transform.position;
                    Vector3 right = Vector3.Cross(Vector3.up, differenceNormalized);
                    Vector3 pos = targetPosition + right * m_accuracy.GetAccuracy();
                    m_effect.Shoot(effectPosition, m_owningGameObject.transform.position, pos, OnBulletHitCallback);

                    if (m_spec.m_shotgunSprayBullets > 0)
                    {
                        float accuracy = m_accuracy.GetBaseAccuracy();
                        float start = -accuracy * 0.5f;
                        float interval = (accuracy / m_spec.m_shotgunSprayBullets);
                        for (int i = 0; i < m_spec.m_shotgunSprayBullets; ++i)
                        {
                            Vector3 sprayTargetPosition = targetPosition;
                            sprayTargetPosition += right * Random.Range(start - interval * 0.4f, start + interval * 0.4f);
                            m_effect.Shoot(effectPosition, m_owningGameObject.transform.position, sprayTargetPosition, OnBulletHitCallback);
                            start += interval;
                        }
                    }

                    PlayFireAudio();

                    m_muzzle.PlayAnimation();

                    m_canBeAttackedByEnemyBehaviour.OnSpotted(distance * distance);

                    // Each shot restarts the idle timer; once the timer drops below zero, the
                    // index goes back to 0.
                    m_resetRecoilIndexTimer = m_maxRecoilTime + 1.0f;

                    firedShot = true;
                    m_gunAmmo.FireShot();
                }
            }
        }

        // Counts down every frame, whether reloading or not.
        m_resetRecoilIndexTimer -= Time.deltaTime;
        if (m_resetRecoilIndexTimer < 0.0f)
        {
            m_recoilIndex = 0;
        }

        m_gunState.m_targetPosition = targetPosition;
        m_gunState.m_firedShotThisFrame = firedShot;
        // Unlike ShootSingleShot, this reports the held trigger, even on frames where no shot
        // fires.
        m_gunState.m_shooting = m_shooting;
    }

    /// <summary>
    /// Follows the same damage path as ShootSingleShot: scaled spec damage goes to any
    /// CanBeShotByPlayer target, then damage, kill and landed-shot reports go to the owner and
    /// StatsData.
    /// </summary>
    void OnBulletHitCallback(GameObject hitObject, Vector3 hitPoint, Vector3 hitNormal, Vector3 bulletDirection)
    {
        CanBeShotByPlayer canBeShotByPlayer = hitObject.GetComponent<CanBeShotByPlayer>();
        if (canBeShotByPlayer)
        {
            float scale = GlobalGunStats.Instance().GetAccuracyDamageScale(bulletDirection, hitObject.transform.position, hitPoint);
            float dmg = m_spec.m_damage * scale;
            float damageDone = canBeShotByPlayer.Damage(hitPoint, hitNormal, m_owningGameObject, dmg, true);
            m_owningGameObject.SendMessage("OnCausedEnemyDamage", damageDone, SendMessageOptions.DontRequireReceiver);
            if (canBeShotByPlayer.IsDead())
            {
                StatsData.Instance().OnGunKill(name);
                m_owningGameObject.SendMessage("OnKilledEnemy", SendMessageOptions.DontRequireReceiver);
            }
            StatsData.Instance().OnShotLanded();
        }
    }
}

/*
 * Fires one volley per request. Shoot sets a pending flag, and a later Update fires if the gun is
 * not reloading, the owner is active with its gun up and facing the target, and a round is loaded.
 * Firing sends bullets through the BulletManager, plays the sound and muzzle effect, spends ammo
 * and clears the flag. Each non-reloading frame publishes the target, fired and shooting state to
 * SoldierGunState, and hits come back through OnBulletHitCallback.
 */
using UnityEngine;

public class ShootSingleShot : MonoBehaviour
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
    AudioSource m_fireAudioSource;
    bool m_shoot;

	void Awake ()
    {
        m_spec = gameObject.GetComponent<AutomaticGunSpec>();
        m_effect = gameObject.GetComponentInChildren<BulletManager>();
        // Moves the bullet pool under WorldGrid, so the pool and its bullets stop following the
        // gun's transform.
        m_effect.transform.parent = WorldGrid.Instance().transform;
        m_muzzle = gameObject.GetComponentInChildren<Muzzle>();
        AudioSource[] audioSources = gameObject.GetComponents<AudioSource>();
        m_fireAudioSource = audioSources[0];
        m_gunAmmo = gameObject.GetComponent<GunAmmo>();
	}

    void Start()
    {
        m_playerState = GameObjectUtils.FindComponentInParents(transform, typeof(PlayerState)) as PlayerState;
        m_canBeAttackedByEnemyBehaviour = GameObjectUtils.FindComponentInParents(transform, typeof(CanBeAttackedByEnemy)) as CanBeAttackedByEnemy;
        m_gunState = gameObject.GetComponent<SoldierGunState>();
        m_accuracy = gameObject.GetComponent<AutomaticGunAccuracy>();
        // The shot origin, the facing check and damage attribution all use the object that holds
        // CanBeAttackedByEnemy.
        m_owningGameObject = GameObjectUtils.FindComponentInParents(transform, typeof(CanBeAttackedByEnemy)).gameObject;
        m_effect.m_layerMask = LayerManager.m_playerBulletCollisionLayers;
    }

    void OnApplySpec(GunStats.UpdateGunSpecData specData)
    {
        m_effect.ApplySpec(specData.m_gunGO);
    }

    public void Shoot()
    {
        m_shoot = true;
    }

    public void CancelShot()
    {
        m_shoot = false;
    }

    void Update()
    {
        Vector3 targetPosition = m_playerState.GetTargetPosition();

        bool firedShot = false;
        bool hasAimed = false;

        if (m_gunAmmo.IsReloading())
        {
            // Returns before writing SoldierGunState, so its fields keep last frame's values,
            // apart from the fired flag that its LateUpdate clears.
            return;
        }

        if (m_owningGameObject.activeInHierarchy && m_shoot && m_playerState.m_isGunUp)
        {
            Vector3 difference = targetPosition - m_owningGameObject.transform.position;
            Vector3 differenceNormalized = difference.normalized;
            float distance = Vector3.Dot(difference, differenceNormalized);
            // The dot product of the offset with its own unit vector is the 3D distance. Targets
            // closer than 10 are pushed out to 10 along the same line, so 4 becomes 10.
            if (distance < 10.0f)
            {
                targetPosition = m_owningGameObject.transform.position + differenceNormalized * 10;
            }
            // A dot product above 0.95 means the owner faces within about 18 degrees of the
            // target.
            hasAimed = Vector3.Dot(differenceNormalized, m_owningGameObject.transform.forward) > 0.95f;
            if (m_shoot && hasAimed && m_gunAmmo.GetAmmo() > 0)
            {
                // Bullet flattens its hit ray, so this lift changes only the slope of the drawn
                // tracer.
                targetPosition.y += 1.5f;
                Vector3 effectPosition = m_muzzle.transform.position;
                // The cross product of up with the aim direction gives the sideways axis along
                // which the accuracy value offsets the aim point.
                Vector3 right = Vector3.Cross(Vector3.up, differenceNormalized);
                Vector3 pos = targetPosition + right * m_accuracy.GetAccuracy();
                m_effect.Shoot(effectPosition, m_owningGameObject.transform.position, pos, OnBulletHitCallback);

                if (m_spec.m_shotgunSprayBullets > 0)
                {
                    float accuracy = m_accuracy.GetBaseAccuracy();
                    // Spray bullets are added to the main one, and each is jittered within 40% of
                    // its own slot: base accuracy 4 over 4 bullets gives slots centred at -2, -1,
                    // 0 and 1.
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

                if (!m_fireAudioSource.isPlaying || m_fireAudioSource.time > m_fireAudioSource.clip.length * 0.5f || m_spec.m_replayAudioOnEveryShot)
                {
                    m_fireAudioSource.volume = AudioManager.Instance().GetMasterSFXVolume() * 0.9f;
                    m_fireAudioSource.pitch = Random.Range(0.97f, 1.03f);
                    m_fireAudioSource.Play();
                }

                m_muzzle.PlayAnimation();

                // Passes the squared distance measured before the 10-unit clamp.
                m_canBeAttackedByEnemyBehaviour.OnSpotted(distance * distance);

                firedShot = true;
                m_gunAmmo.FireShot();

                // Clearing the flag limits each Shoot call to one volley.
                m_shoot = false;
            }
        }

        m_gunState.m_targetPosition = targetPosition;
        m_gunState.m_firedShotThisFrame = firedShot;
        // Shooting stays true while a request is pending and on the frame a shot fires.
        m_gunState.m_shooting = m_shoot || firedShot;
    }

    void OnBulletHitCallback(GameObject hitObject, Vector3 hitPoint, Vector3 hitNormal, Vector3 bulletDirection)
    {
        CanBeShotByPlayer canBeShotByPlayer = hitObject.GetComponent<CanBeShotByPlayer>();
        if (canBeShotByPlayer)
        {
            // Damage is the spec damage times a scale from GlobalGunStats based on the travel
            // direction, the target position and the hit point. Only objects with
            // CanBeShotByPlayer take damage or count as landed shots.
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

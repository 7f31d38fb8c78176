/*
 * Lets an escorted soldier shoot automatically at the target its Escortee has chosen, firing after
 * a random recoil delay when the target is within bullet range and roughly ahead. Each shot plays
 * the muzzle animation and gun sound and sends a bullet through the BulletManager, whose hit
 * callback applies damage scaled by mission progression.
 */
using UnityEngine;

class EscortGun : MonoBehaviour
{
    BulletManager m_effect;
    Muzzle m_muzzle;
    Escortee m_soldier;
    AudioSource m_gunSound;

	float m_recoilTime = 0.5f;
    bool m_firedThisFrame;
    float m_currentRecoil;
        
    float m_minGunDamage = 0.1f;
    float m_maxGunDamage = 0.2f;

    float m_damage = 0.05f;

	void Start()
	{
		m_effect = this.gameObject.GetComponentInChildren<BulletManager>();
        // Unparented, so the effect object no longer moves or turns with the gun.
        m_effect.transform.parent = null;

		m_muzzle = this.gameObject.GetComponentInChildren<Muzzle>();
        m_soldier = GameObjectUtils.FindComponentInParents(this.transform, typeof(Escortee)) as Escortee;
		m_soldier.SetCanFight ();
        m_effect.m_layerMask = (int)LayerManager.m_playerBulletCollisionLayers;
        m_gunSound = this.gameObject.GetComponent<AudioSource>();

        float progLevel = CurrentMissionSetup.Instance().GetProgressionLevel();
        float progLevelFactor = progLevel * progLevel;

        // Damage grows with the square of progression; at level 0.5 it is Lerp(0.1, 0.2, 0.25) =
        // 0.125.
        m_damage = Mathf.Lerp(m_minGunDamage, m_maxGunDamage, progLevelFactor);
	}
	
	void OnEnable()
	{
		
	}

	void Update()
	{
        m_firedThisFrame = false;

		m_currentRecoil -= Time.deltaTime;
		if( m_currentRecoil < 0.0f )
		{
			GameObject enemy = m_soldier.GetObjectToAttack();
			if( enemy != null )
			{
				Vector3 enemyPos = enemy.transform.position;

				Vector3 displacement = enemyPos - m_soldier.transform.position;
				if( displacement.sqrMagnitude < m_effect.m_range * m_effect.m_range )
				{
					Vector3 direction = displacement.normalized;
					// A dot product above 0.95 means the enemy is within about 18 degrees of the
					// soldier's facing.
					if( Vector3.Dot (direction, m_soldier.transform.forward ) > 0.95f )
					{
                        m_firedThisFrame = true;
                        // The next shot comes 0.25 to 0.75 seconds later.
                        m_currentRecoil = Random.Range(m_recoilTime * 0.5f, m_recoilTime * 1.5f);

						m_muzzle.PlayAnimation();
                        m_gunSound.volume = AudioManager.Instance().GetMasterSFXVolume() * 0.3f;
                        m_gunSound.Play();
                        m_gunSound.pitch = Random.Range(0.9f, 1.1f);

						Vector3 targetPos = enemyPos;
                        float dist = Vector3.Dot(direction, displacement);
                        // The miss offset grows with distance, reaching up to 1.5 units at 15
                        // units and 3 units at 30. It is applied sideways and only to one side,
                        // since error is never negative.
                        float error = Random.Range(0.0f, 3.0f * (dist/30.0f));
						targetPos += Vector3.Cross(Vector3.up, direction) * error;
						targetPos.y += 0.5f;

						Vector3 startPos = m_muzzle.transform.position;

                        m_effect.Shoot(startPos, m_soldier.transform.position, targetPos, new BulletHitCallback(OnBulletHitCallback));
					}
				}
			}
		}
	}    

    void OnBulletHitCallback(GameObject hitObject, Vector3 hitPoint, Vector3 hitNormal, Vector3 bulletDirection)
    {
        CanBeShotByPlayer shootable = hitObject.GetComponent<CanBeShotByPlayer>();

        if (shootable)
        {
            // Credits the escortee's object as the damage source.
            shootable.Damage(hitPoint, hitNormal, m_soldier.gameObject, m_damage, false);
        }
    }

    public bool HasFiredThisFrame()
    {
        return m_firedThisFrame;
    }
}

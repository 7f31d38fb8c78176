/*
 * Drives an enemy soldier's automatic gun. Each frame a countdown runs down. Once it passes zero,
 * the gun asks its parent SoldierEnemy for a target and fires through the BulletManager if the
 * target is within bullet range. Damage is applied from the hit callback. Start must run before
 * Update, since it finds the muzzle, bullet manager, soldier and sound that later calls use.
 */
using UnityEngine;

class AIAutomaticGun : MonoBehaviour 
{
	public float m_recoilTime = 0.1f;
	
	BulletManager m_effect;
	Muzzle m_muzzle;
	SoldierEnemy m_soldier;
	AudioSource m_gunSound;
	float m_currentRecoil = 0.0f;
	
	public float m_damage = 0.05f;
	
	void Start()
	{
		m_effect = gameObject.GetComponentInChildren(typeof(BulletManager)) as BulletManager;
		// Moving the bullet manager under the world grid means its transform no longer follows
		// this gun's hierarchy.
		m_effect.transform.parent = WorldGrid.Instance().transform;
		
		// In hardcore mode, bullets fly 20 to 40 percent faster and the base recoil shrinks by up
		// to 20 percent.
		if ( InGameProgressionData.Instance().IsHardcoreMode() )
		{
			m_effect.m_bulletSpeed *= UnityEngine.Random.Range( 1.2f, 1.4f );
			m_recoilTime *= UnityEngine.Random.Range( 0.8f, 1.0f );
		}
		
		m_muzzle = gameObject.GetComponentInChildren(typeof(Muzzle)) as Muzzle;
		m_soldier = GameObjectUtils.FindComponentInParents(transform, typeof(SoldierEnemy)) as SoldierEnemy;
		m_soldier.SetAttackRange( m_effect.m_range );
	
		m_effect.m_layerMask = LayerManager.m_enemyBulletCollisionLayers;

		m_gunSound = gameObject.GetComponent<AudioSource>();
	}

	void OnDisable()
	{
		if ( m_gunSound != null )
			m_gunSound.Stop();
	}
	
	void OnDefectedToPlayersSide()
	{
		m_effect.m_layerMask = LayerManager.m_playerBulletCollisionLayers;
	}
	
	void Update ()
	{
		
		// fire descision
		m_currentRecoil -= Time.deltaTime;
		if ( m_currentRecoil < 0.0f )
		{
			CanBeAttackedByEnemy objToAttack = m_soldier.GetObjectToAttack();
			if ( objToAttack != null )
			{
			
				Vector3 attackPos = objToAttack.transform.position;
				
				// Comparing squared distances avoids a square root. With a range of 10, the target
				// must be under 100 squared units away.
				if ( (attackPos - transform.position).sqrMagnitude < m_effect.m_range * m_effect.m_range )
				{
					// The next shot's delay is random around the base value: a base of 0.1 gives
					// 0.05 to 0.15 seconds.
					m_currentRecoil = UnityEngine.Random.Range( m_recoilTime * 0.5f, m_recoilTime * 1.5f );
					m_muzzle.PlayAnimation();
					m_gunSound.pitch = UnityEngine.Random.Range( 0.9f, 1.1f );
					m_gunSound.volume = AudioManager.Instance().GetMasterSFXVolume();
					m_gunSound.Play();

					Vector3 targetPos = attackPos;
					targetPos.y += 0.5f;
					Vector3 startPos = m_muzzle.transform.position;
					m_effect.Shoot( startPos, transform.parent.position, targetPos, new BulletHitCallback( OnBulletHitCallback ) );
				}
			}
		}
	}
	
	void OnBulletHitCallback( GameObject hitObject, Vector3 hitPoint, Vector3 hitNormal, Vector3 bulletDirection )
	{	
		CanBeAttackedByEnemy m_canBeAttackedByEnemy = hitObject.GetComponent<CanBeAttackedByEnemy>();
		if ( m_canBeAttackedByEnemy ) 
		{
			m_canBeAttackedByEnemy.Damage( hitPoint, hitNormal, m_soldier.gameObject, m_damage );
		}
	}	
}

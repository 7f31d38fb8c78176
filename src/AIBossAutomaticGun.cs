/*
 * Fires a boss's automatic gun the same way as the ordinary enemy gun, with three differences. The
 * delay between shots cycles through a fixed list instead of being random. The first shot waits
 * five seconds. The firing sound starts only when it is not already playing, so one long clip is
 * not restarted on every shot.
 */
using UnityEngine;

class AIBossAutomaticGun : MonoBehaviour 
{
	/// <summary>
	/// Delays between shots, used in cycling order. The array needs at least one entry.
	/// </summary>
	public float[] m_recoilTimes;
	
	BulletManager m_effect;
	Muzzle m_muzzle;
	SoldierEnemy m_soldier;
	AudioSource m_gunSound;
	float m_currentRecoil = 0.0f;
	int m_currentRecoilIndex = 0;
	
	public float m_damage = 0.05f;
	
	void Start()
	{
		m_effect = gameObject.GetComponentInChildren(typeof(BulletManager)) as BulletManager;
		m_effect.transform.parent = WorldGrid.Instance().transform;
		
		m_muzzle = gameObject.GetComponentInChildren(typeof(Muzzle)) as Muzzle;
		m_soldier = GameObjectUtils.FindComponentInParents(transform, typeof(SoldierEnemy)) as SoldierEnemy;
		m_soldier.SetAttackRange( m_effect.m_range );
	
		m_effect.m_layerMask = LayerManager.m_enemyBulletCollisionLayers;

		m_gunSound = gameObject.GetComponent<AudioSource>();
		
		m_currentRecoil = 5.0f;
	}

	void OnDisable()
	{
	
	}
	
	void OnDefectedToPlayersSide()
	{
		// Switches bullet collisions to the player's layer set, so after defecting, this gun's
		// shots collide like player bullets.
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
				
				if ( (attackPos - transform.position).sqrMagnitude < m_effect.m_range * m_effect.m_range )
				{
					// The index advances before it is read, so with three entries the delays used
					// follow entries 1, 2, 0, 1 and so on.
					m_currentRecoilIndex++;
					if ( m_currentRecoilIndex >= m_recoilTimes.Length )
					{
						m_currentRecoilIndex = 0;
					}
					
					m_currentRecoil = m_recoilTimes[ m_currentRecoilIndex ];
					m_muzzle.PlayAnimation();
					
					if ( !m_gunSound.isPlaying )
					{
						m_gunSound.volume = AudioManager.Instance().GetMasterSFXVolume();
						m_gunSound.pitch = UnityEngine.Random.Range( 0.9f, 1.1f );
						m_gunSound.Play();
					}

					Vector3 targetPos = attackPos;
					// Aims half a unit above the target's origin.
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

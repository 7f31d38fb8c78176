/*
 * Automatic gun for a reinforcement soldier. It fires at whatever the soldier currently targets,
 * paced by a cycling recoil pattern, and applies damage through the bullet hit callback.
 */
using UnityEngine;

class ReinforcementGun : MonoBehaviour
{
	public AudioClip[] m_soundClips;
	public float[] m_recoilTimes = new float[] { 0.5f, 0.5f, 0.5f, 1.25f };
	int m_currentRecoilIndex;

	float m_minGunDamage = 0.01f;
	float m_maxGunDamage = 0.15f;
	float m_damage = 0.05f;

	BulletManager m_effect;
	Muzzle m_muzzle;
	
	ReinforcementSoldier m_soldier;
	
	AudioSource m_gunSound;

	bool m_firedThisFrame;
	
	float m_currentRecoil;

	void Start()
	{
		m_effect = gameObject.GetComponentInChildren<BulletManager>();
		// Detached so the bullet effect no longer follows the gun's transform.
		m_effect.transform.parent = null;
		m_muzzle = gameObject.GetComponentInChildren<Muzzle>();
		
		m_soldier = GameObjectUtils.FindComponentInParents(transform, typeof(ReinforcementSoldier)) as ReinforcementSoldier;
	
		m_effect.m_layerMask = LayerManager.m_playerBulletCollisionLayers;
		m_gunSound = gameObject.GetComponent<AudioSource>();
		
		m_gunSound.clip = m_soundClips[Random.Range(0, m_soundClips.Length)];
		
		float t = CurrentMissionSetup.Instance().GetProgressionLevel();
		// Damage scales with mission progression and is then reduced by up to 20% at full
		// difficulty. For example, t = 0.5 gives 0.08, which becomes 0.064 at difficulty 1.
		m_damage = Mathf.Lerp(m_minGunDamage, m_maxGunDamage, t);
		m_damage *= Mathf.Lerp(1f, 0.8f, CurrentMissionSetup.Instance().GetLevelSpec().m_difficultyScale);

		if (InGameProgressionData.Instance().IsHardcoreMode())
		{
			for (int i = 0; i < m_recoilTimes.Length; i++)
			{
				// Scales the public array in place. At difficulty 0 the recoils become 20%
				// shorter, so shots come faster.
				m_recoilTimes[i] *= Mathf.Lerp(0.8f, 1f, CurrentMissionSetup.Instance().GetLevelSpec().m_difficultyScale);
			}
		}
	}
	
	void OnEnable()
	{
	}
	
	void Update()
	{	
		// Reset every frame, so HasFiredThisFrame is true only in the frame a shot happens.
		m_firedThisFrame = false;
		
		m_currentRecoil -= Time.deltaTime;
		
		if (m_currentRecoil < 0f)
		{
			GameObject target = m_soldier.GetObjectToAttack();
			
			if (target != null)
			{
				Vector3 targetPosition = target.transform.position;
				
				Vector3 toTarget = targetPosition - m_soldier.transform.position;
			
				if (toTarget.sqrMagnitude < m_effect.m_range * m_effect.m_range)
				{
					Vector3 toTargetNormalized = toTarget.normalized;
					
					// Fires only when the target is within about 18° of the soldier's facing (cos
					// 0.95).
					if (Vector3.Dot(toTargetNormalized, m_soldier.transform.forward) > 0.95f)
					{	
						m_firedThisFrame = true;
						
						// Cycles the pattern 0.5, 0.5, 0.5, 1.25, with each value jittered ±20%,
						// which gives three quick shots and a pause.
						m_currentRecoil = m_recoilTimes[m_currentRecoilIndex];
					
						m_currentRecoil *= Random.Range(0.8f, 1.2f);
						
						m_currentRecoilIndex++;
						
						if (m_currentRecoilIndex >= m_recoilTimes.Length)
						{
							m_currentRecoilIndex = 0;
						}
						
						m_muzzle.PlayAnimation();
						
						m_gunSound.volume = AudioManager.Instance().GetMasterSFXVolume() * 0.2f;
						m_gunSound.Play();
						m_gunSound.pitch = Random.Range(0.9f, 1.1f);
						
						Vector3 aimPoint = targetPosition;
						
						float distance = Vector3.Dot(toTargetNormalized, toTarget);
					
						// Sideways spread grows with range. At 20 units the aim point shifts up to
						// 1 unit to one side, plus 0.5 units up.
						float directionVariance = Random.Range(0f, 2f * (distance/40f));
						
						aimPoint += Vector3.Cross(Vector3.up, toTargetNormalized) * directionVariance;
						aimPoint += new Vector3(0f, 0.5f, 0f);
						
						Vector3 gunDirection = m_muzzle.transform.position;
						
						m_effect.Shoot(gunDirection, m_soldier.transform.position, aimPoint, OnBulletHitCallback);
					}
				}
			}
		}
	}
	
	void OnBulletHitCallback(GameObject hitObject, Vector3 hitPoint, Vector3 hitNormal, Vector3 bulletDirection)
	{
		CanBeShotByPlayer attackedBy = hitObject.GetComponent<CanBeShotByPlayer>();
		
		if (attackedBy)
		{			
			// Only objects with CanBeShotByPlayer take damage, and the soldier is credited as the
			// attacker.
			attackedBy.Damage(hitPoint, hitNormal, m_soldier.gameObject, m_damage, false);
		}
	}
	
	public bool HasFiredThisFrame()
	{
		return m_firedThisFrame;
	}
}

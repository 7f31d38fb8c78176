/*
 * Drives the globe view of a gun turret tower from its GlobeGunTurretTowerData. OnInit stores the
 * data and shows the damaged or repaired look, and it must arrive before the first Update, which
 * reads the turret data every frame. Each frame, the turret aims at the current attack node. While
 * it is attacking, its effects, sound and animations are started, and the ammo animation is posed
 * to match the ammo level.
 */
using UnityEngine;

public class TowerGunTurretMapObject : MonoBehaviour {

	public GameObject m_damageState;
	public GameObject[] m_attackingGOs;
	public Animation[] m_attackingAnimations;
	public Animation m_ammoAnimation;
	private AnimationState m_ammoAnimationState = null;
	private GlobeAudioClipWithRandomisedParams m_fireAudio;

	private GlobeTowerData m_towerData;
	private GlobeGunTurretTowerData m_turretData;

	private Transform m_turretTransform;
	
	/// <summary>
	/// Starts at -1 so the first Update, and the first one after a repair, resamples the ammo pose.
	/// </summary>
	private float m_ammoScale = -1.0f;

	// Use this for initialization
	void Awake () {

		m_turretTransform = GameObjectUtils.FindChildTransform(transform, "Turret");
		m_turretTransform.localRotation = Quaternion.Euler(0, Random.Range(0.0f, 360.0f), 0);

		m_ammoAnimationState = m_ammoAnimation["AmmoCountdown"];

		m_fireAudio = gameObject.GetComponent<GlobeAudioClipWithRandomisedParams>();

	}

	void OnEnable() {

		// Turns all attack visuals off each time the object is enabled; Update switches them back
		// on while attacking.
		foreach(Animation currAnimation in m_attackingAnimations)
		{
			currAnimation.wrapMode = WrapMode.Once;
			currAnimation.Stop();
		}

		foreach(GameObject currAttackGO in m_attackingGOs)
		{
			GameObjectUtils.SetActiveRecursively(currAttackGO, false);
		}

	}

	void OnInit(GlobeTowerData data) {

		m_towerData = data;
		m_turretData = data.GetComponent<GlobeGunTurretTowerData>();

		if(m_turretData.IsDamaged()) {
			OnTowerDamaged();
		} else {
			OnTowerRepaired();
		}

	}

	public GlobeTowerData GetData() {

		return m_towerData;

	}
	
	// Update is called once per frame
	void Update () {

		InfectionNodeData attackTarget = m_turretData.GetAttackNode();

		if(attackTarget != null) {
			Vector3 attackPosition = attackTarget.GetCurrentPosition();
			m_turretTransform.rotation = Quaternion.LookRotation(attackPosition - transform.position, transform.up);
		}

		if(m_turretData.IsAttacking()) {

			foreach(GameObject currAttackGO in m_attackingGOs)
			{
				if(!currAttackGO.activeInHierarchy) {
					GameObjectUtils.SetActiveRecursively(currAttackGO, true);
			
				}
			}

			if(!m_fireAudio.IsPlaying()) {
				m_fireAudio.PlayOneShot();
			}

			foreach(Animation currAnimation in m_attackingAnimations)
			{
				if(!currAnimation.isPlaying) {
					currAnimation.Play();
				}
			}

		}


		if(m_ammoScale != m_turretData.GetAmmoStateScale()) {

			m_ammoScale = m_turretData.GetAmmoStateScale();

			// Poses the countdown clip at a fraction of its length without playing it. With a 2
			// second clip and a scale of 0.5 it samples at 1 second, then the component is
			// disabled so the pose holds.
			m_ammoAnimationState.time = m_ammoAnimation.clip.length * m_ammoScale;
			m_ammoAnimation.enabled = true;
			m_ammoAnimation.Sample();
			m_ammoAnimation.enabled = false;

		}

	}

	void OnTowerDamaged() {

		if(m_damageState != null) {
			GameObjectUtils.SetActiveRecursively(m_damageState, true);
		}

		GameObjectUtils.SetActiveRecursively(m_ammoAnimation.gameObject, false);

	}

	void OnTowerRepaired() {

		if(m_damageState != null) {
			GameObjectUtils.SetActiveRecursively(m_damageState, false);
		}
		
		GameObjectUtils.SetActiveRecursively(m_ammoAnimation.gameObject, true);

		m_ammoScale = -1.0f;

	}

	void OnClick() {

		GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData(m_towerData.GetLocationID());
		FrontEndStateController.Instance().OnTurretNodeSelected(locationData);

	}


}

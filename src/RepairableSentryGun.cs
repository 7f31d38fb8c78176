/*
 * Scrubs a repair animation in step with the RepairableObject on the same object, and keeps the
 * child sentry gun disabled until the repair completes. Zero playback speed lets Update set the
 * clip time directly, so a repair level of 0.5 shows the clip's midpoint.
 */
using UnityEngine;

public class RepairableSentryGun : MonoBehaviour {

	Animation m_repairAnimation;
	AnimationState m_animationState;

	RepairableObject m_masterObject;
	SentryGun m_gun;

	void Awake() {
		m_gun = gameObject.GetComponentInChildren<SentryGun>();
		m_gun.enabled = false;

		m_repairAnimation = gameObject.GetComponentInChildren<Animation>();		
		m_masterObject = gameObject.GetComponent<RepairableObject>();

		m_animationState = m_repairAnimation["Take 001"];
		m_animationState.speed = 0.0f;
		m_repairAnimation.Play();
	}

	void Update () {
		if (!m_masterObject.IsRepaired()) {
			m_animationState.time = m_animationState.length * m_masterObject.GetRepairLevel();
		}
		else {
			m_repairAnimation.Stop();
			if (!m_gun.enabled) {
				m_gun.enabled = true;
			}
		}
	}
}

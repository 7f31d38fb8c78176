/*
 * Keeps one HUD slider over a target. Init sets the Health to follow and a world offset.
 * LateUpdate then copies the target's health into the slider and moves the bar to the target's
 * screen position. PlayMaker events play the damage and death reactions.
 */
using UnityEngine;

public class HudWidget_FloatingHealthBar : MonoBehaviour
{
	private Health m_target = null;
	private UISlider m_slider = null;
	private Camera m_camera = null;
	private Vector3 m_worldPosOffset = Vector3.zero;
	
	private PlayMakerFSM m_fsm;
	
	private void Awake()
	{
		// Needs the controller instance to exist already, which HasFloatingHealthBar waits for
		// before creating the bar; the scale is reset to one after reparenting.
		transform.parent = HudWidget_FloatingHealthBarController.Instance().transform;
		transform.localScale = Vector3.one;
		m_camera = GameObjectUtils.FindComponentInParents<Camera>(transform);
		m_slider = this.GetComponent<UISlider>();
		m_fsm = this.GetComponent<PlayMakerFSM>();
	}
	
	public void Init(Health target, Vector3 worldPosOffset)
	{
		m_target = target;
		m_worldPosOffset = worldPosOffset;
	}
	
	private void LateUpdate()
	{
		// Needs Init to have set m_target first.
		m_slider.value = m_target.GetHealth();
		
		// The target point is projected to viewport coordinates with the game camera and its z is
		// set to 0. It is then mapped back to world space with the HUD camera found among the
		// parents, which places the bar at zero depth from that camera at the matching screen
		// spot.
		Vector3 viewportPos = InGameCamera.Instance().GetCamera().WorldToViewportPoint(m_target.transform.position + m_worldPosOffset);
		viewportPos.z = 0.0f;
		Vector3 newPos = m_camera.ViewportToWorldPoint(viewportPos);
		transform.position = newPos;
	}
	
	private void OnHurt(OnHurtParams info)
	{
		m_fsm.SendEvent("ON_DAMAGE");
	}
	
	private void OnKilled(bool causedByPlayer)
	{
		m_fsm.SendEvent("ON_DEAD");
	}
}

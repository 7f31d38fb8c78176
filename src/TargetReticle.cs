/*
 * Places a HUD reticle over the player's shooting target and poses its spread and colour
 * animations from the current gun's accuracy.
 */
using UnityEngine;

class TargetReticle : MonoBehaviour
{
	public Animation[] m_colourAnimations;

	AnimationState[] m_colourAnimStates;

	Animation m_animation;
	AnimationState m_animState;

	// worldspace reticle
	public float m_scale = 0.1f;

	void Awake()
	{
		m_animation = animation;
		m_animState = m_animation[ "TargetReticle_Accuracy" ];
 		m_animation.Play( "TargetReticle_Accuracy" );
		m_animation.Stop();

		m_colourAnimStates = new AnimationState[m_colourAnimations.Length];

		for (int i = 0; i < m_colourAnimations.Length; ++i )
		{
			m_colourAnimStates[i] = m_colourAnimations[i]["TargetReticle_Colour"];
		}
	}

	void Update()
	{
		PlayerState playerState = LocalPlayer.Instance().GetState();
		PlayerGunManager gunManager = LocalPlayer.Instance().GetGunManager();
		SoldierGunState gunState = gunManager.GetCurrentGunState();

		float distance = (playerState.m_desiredShootingTarget - playerState.transform.position).magnitude;
		// Spread is scaled by distance: 0.1 at 0.25 units or closer, 1.0 at 10 units or farther,
		// and 0.55 at 5.125 units.
		float far = 0.1f + 0.9f*Mathf.InverseLerp(0.25f, 10.0f, distance);

		// position
		Vector3 screenPoint = InGameCamera.Instance().GetCamera().WorldToScreenPoint( playerState.m_desiredShootingTarget + Vector3.up * 1.5f );
		// The target, raised 1.5 units, is projected to the screen by the game camera and then
		// back to world space by the HUD camera.
		transform.position = HUDCamera.Instance().GetCamera().ScreenToWorldPoint( screenPoint );

		// accuracy
		m_animation.Play();
		// Playing, setting the time, sampling and then stopping poses the clip at that time
		// without letting it run.
		m_animState.time = gunState.m_accuracy * m_scale * far;
		m_animation.Sample();
		m_animation.Stop();

		// colour
		float colourT = Mathf.InverseLerp(gunState.m_bestAccuracy*1.1f, gunState.m_bestAccuracy*2.5f, gunState.m_accuracy);
		// With a best accuracy of 1, an accuracy of 1.1 or less gives colour time 0, 1.8 gives
		// 0.5, and 2.5 or more gives 1.
		for (int i = 0; i < m_colourAnimations.Length; ++i )
		{
			m_colourAnimations[i].Play();
			m_colourAnimStates[i].time = colourT;
			m_colourAnimations[i].Sample();
			m_colourAnimations[i].Stop();
		}
	}
}

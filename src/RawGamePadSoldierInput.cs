/*
 * Each frame, this polls the gamepad axes and one button into cached move, aim and firing states
 * that the getters return. While PlayerControls asks to ignore input, every state is cleared. The
 * two target methods return false.
 */
using UnityEngine;

class RawGamePadSoldierInput : MonoBehaviour{

	bool m_shooting = false;
	bool m_aiming = false;
	bool m_allShooting = false;
	Vector3 m_shootDirection = Vector3.zero;
	Vector3 m_moveDirection = Vector3.zero;
    
    public KeyCode m_allShootButton = KeyCode.Joystick1Button5;

	// Update is called once per frame
	void Update () {

        
        if( PlayerControls.Instance() != null && PlayerControls.Instance().m_ignorePlayerInput )
		{	
			m_shooting = false;
			m_aiming = false;
			m_allShooting = false;
			m_shootDirection = Vector3.zero;
			m_moveDirection = Vector3.zero;
			return;
		}
		
		m_moveDirection.y = 0.0f;
		m_moveDirection.x = Input.GetAxis( "MoveX" );
		m_moveDirection.z = Input.GetAxis( "MoveY" ); ;

		m_shootDirection.y = 0.0f;
		m_shootDirection.x = Input.GetAxis( "AimX" );
		m_shootDirection.z = Input.GetAxis( "AimY" ); ;

		// This is a dead zone: aim below a magnitude of about 0.707 (squared 0.5) counts as no
		// aim. Larger input is scaled to unit length, so (0.6,0,0.6), squared 0.72, becomes about
		// (0.707,0,0.707).
		if ( m_shootDirection.sqrMagnitude > 0.5f ) {
			m_shootDirection.Normalize();
		} else {
			m_shootDirection = Vector3.zero;
		}

		// Analog triggers count as pressed only above 0.2.
		m_aiming = Input.GetAxis( "Aim" ) > 0.2f;
		m_shooting = Input.GetAxis( "Shoot" ) > 0.2f;

        m_allShooting = Input.GetKey( m_allShootButton );

	}

	public Vector3 GetShootDirection()
	{
		return m_shootDirection;
	}

	public Vector3 GetMoveDirection()
	{
		return m_moveDirection;
	}

	public bool IsShooting()
	{
		return( m_shooting || m_allShooting );
	}

	public bool IsAllShooting()
	{
		return( m_allShooting );
	}

	public bool IsAiming()
	{
		return( m_aiming );
	}

	public bool ClearTargets() {
		return false;
	}

	public bool IsSelectingSecondaryTargets() {
		return false;
	}
}

/*
 * Each frame, this samples keyboard and mouse into cached movement, firing, weapon, reload and map
 * states, which the getters expose until the next Update. Held keys give continuous states, while
 * GetKeyDown flags stay true only in the frame a key goes down. While PlayerControls asks to
 * ignore input, most states are cleared and sampling is skipped.
 */
using UnityEngine;

class RawKeySoldierInput : MonoBehaviour{
	
	public KeyCode m_left = KeyCode.A;
	public KeyCode m_right = KeyCode.D;
	public KeyCode m_up = KeyCode.W;
	public KeyCode m_down = KeyCode.S;

	public KeyCode m_shoot = KeyCode.Mouse0;
	public KeyCode m_aim = KeyCode.Mouse1;
	/// <summary>
	/// These share buttons with shoot and aim, so one mouse press both shoots and selects targets.
	/// </summary>
	public KeyCode m_selectTargets = KeyCode.Mouse0;
	public KeyCode m_clearTargets = KeyCode.Mouse1;
    

	public KeyCode m_allShoot = KeyCode.Space;
    
    public KeyCode m_primaryWeapon = KeyCode.Alpha1;
    public KeyCode m_secondaryWeapon = KeyCode.Alpha2;
    public KeyCode m_fallbackWeapon = KeyCode.Alpha3;
    public KeyCode m_grenadeLauncher = KeyCode.Alpha4;
    
    public KeyCode m_cycleSoldier = KeyCode.Tab;
    
    public KeyCode m_reloadButton = KeyCode.R;
    
    public KeyCode m_mapButton = KeyCode.M;
    
	bool m_shooting = false;
	bool m_aiming = false;
	bool m_allShooting = false;
	
	Vector3 m_moveDirection = Vector3.zero;
    /// <summary>
    /// -1 means no weapon key is held this frame.
    /// </summary>
    int m_newWeaponIndex = -1;
    bool m_toggleGrenadeLauncher = false;
    bool m_nextSoldier = false;
    bool m_reload = false;
    bool m_map = false;
    
    void Awake(){
    }

    void OnDrag( Vector2 delta ) {
    }

	// Update is called once per frame
	void Update () {
        // Calls PlayerControls.Instance() with no null check, so PlayerControls must exist before
        // this component updates.
        if ( PlayerControls.Instance().m_ignorePlayerInput )
		{	
            m_moveDirection = Vector3.zero;
            m_shooting = false;
            m_allShooting = false;
            m_aiming = false;
            m_toggleGrenadeLauncher = false;
            m_nextSoldier = false;
            m_reload = false;
            return;
		}
		
		// Handle movement
		m_moveDirection = Vector3.zero;
		
		// The movement keys add up, so opposite keys cancel to zero, and W plus D gives (1,0,1).
		if ( ( Input.GetKey( KeyCode.A )) ) {
			m_moveDirection = Vector3.left;
		}
		
		if ( ( Input.GetKey( KeyCode.D )) ) {
			m_moveDirection += Vector3.right;
		}

		if ( ( Input.GetKey( KeyCode.W )) ) {
			m_moveDirection += Vector3.forward;
		}
		
		if ( ( Input.GetKey( KeyCode.S )) ) {
			m_moveDirection += Vector3.back;
		}
		
		// Diagonals are scaled to unit length, so (1,0,1) becomes about (0.707,0,0.707) and moves
		// no faster than a single direction. A zero sum stays zero.
		if ( m_moveDirection.sqrMagnitude > float.Epsilon ) {
            m_moveDirection.y = 0.0f;
			m_moveDirection = m_moveDirection.normalized;
		} else {
			m_moveDirection = Vector3.zero;
		}
		
		// Handle Firing
        m_allShooting = Input.GetKey( m_allShoot );
        m_shooting = Input.GetKey( m_shoot );
        m_aiming = Input.GetKey( m_aim );
        
        // Handle weapon selection
        if ( Input.GetKey( m_primaryWeapon ) ) {
            // Recomputed every frame, so the index holds only while the key stays down. The
            // primary key wins when several are held.
            m_newWeaponIndex = 0;
        } else if ( Input.GetKey( m_secondaryWeapon ) ) {
            m_newWeaponIndex = 1;
        } else if ( Input.GetKey( m_fallbackWeapon ) ) {
            m_newWeaponIndex = 2;
        } else {
            m_newWeaponIndex = -1;
        }
        
        // These are one-frame edge flags, so a caller must read them in the same frame.
        m_toggleGrenadeLauncher = Input.GetKeyDown( m_grenadeLauncher );
        m_nextSoldier = Input.GetKeyDown( m_cycleSoldier );
        
        m_reload = Input.GetKeyDown( m_reloadButton );
        
        m_map = Input.GetKeyDown( m_mapButton );
	}

	public bool IsShooting()
	{
		return( m_shooting || m_allShooting );
	}

	public bool IsAiming()
	{
		return( m_aiming );
	}

	public bool IsAllShooting()
	{
		return( m_allShooting );
	}

	public bool ClearTargets() {
		return Input.GetKeyDown( m_clearTargets );
	}

	public bool IsSelectingSecondaryTargets() {
		return Input.GetKey( m_selectTargets );
	}

    public Vector3 GetMoveDirection() {
        return m_moveDirection;
    }
    
	public int GetNewWeaponIndex() {
		return m_newWeaponIndex;
	}
    
    public bool ToggleGrenadeLauncher() {
        return m_toggleGrenadeLauncher;
    }
    
    public bool SelectNextSoldier() {
        return m_nextSoldier;
    }
    
    public bool Reload() {
        return m_reload;
    }
    
    public bool ShowMap() {
        return m_map;
    }
}

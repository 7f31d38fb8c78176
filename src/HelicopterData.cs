/*
 * Models one helicopter on the globe. A private travel state moves it between its outpost and a
 * mission location. ApplyTimeLapse, called with elapsed time, advances that travel, charges fuel
 * for distance flown and for hovering, and while on site runs evacuation, air attack and cleanup
 * against the location's GlobeLocationData. Fuel is a fraction of a full turn of the globe, so
 * movement in degrees is divided by 360. SendToMission and ReturnToBase change the state and the
 * next time lapse acts on it, while Serialise saves the core fields and rebuilds derived ones when
 * reading.
 */
using UnityEngine;

//--- Class Definition ------------------------------------------------------------------------

public class HelicopterData : MonoBehaviour
{
	/// <summary>
	/// Air attack damage per unit of dt at firepower 0 and 1. AttackInfection lerps between them,
	/// so firepower 0.5 gives 1/300 + 0.5 × (1/60 − 1/300) = 0.01, before the infection curve
	/// scales it.
	/// </summary>
	const float MIN_ATTACK_DAMAGE_PER_SECOND = ( 1.0f / 300.0f );
	const float MAX_ATTACK_DAMAGE_PER_SECOND = ( 1.0f / 60.0f );
	/// <summary>
	/// Cleanup damage per unit of dt, lerped by m_maxCleanupPower; a power of 0.5 gives 1/480 + 0.5
	/// × (1/240 − 1/480) = 0.003125.
	/// </summary>
	const float MIN_CLEANUP_DAMAGE_PER_SECOND = ( 1.0f / 480.0f );
	const float MAX_CLEANUP_DAMAGE_PER_SECOND = ( 1.0f / 240.0f );
	/// <summary>
	/// Bounds of the wait between evacuations, on the TimeData clock. Evacuate lerps from the
	/// maximum down to the minimum as m_evacuationSpeed rises, so speed 0.5 waits 7.5.
	/// </summary>
	const float MIN_EVACUATION_TIME = 5.0f;
	const float MAX_EVACUATION_TIME = 10.0f;

	/// <summary>
	/// Degrees of travel that one whole unit of fuel buys, so fuel 0.25 reaches 90 degrees from the
	/// current position.
	/// </summary>
	public const float MAX_FUEL_ANGLE = 360.0f;
	/// <summary>
	/// Turns a travelled angle in degrees into fuel used.
	/// </summary>
	const float MAX_FUEL_ANGLE_RECIP = 1.0f / MAX_FUEL_ANGLE;

	/// <summary>
	/// Fuel burned per unit of dt while hovering on site; a full tank of 0.75 lasts 0.75 × 5400 =
	/// 4050 units of dt.
	/// </summary>
	const float HOVER_FUEL_DECREMENT = (1.0f / 5400.0f);
	/// <summary>
	/// Fraction of m_maxFuel that OnMissionFinished takes away.
	/// </summary>
	const float FUEL_GOING_INTO_MISSION = 0.0f;

	public string 	m_niceName 						= "Helicopter Name";
	/// <summary>
	/// When set and localised strings are on, GetNiceName shows this text entry instead of
	/// m_niceName.
	/// </summary>
	public string 	m_niceNameTextID 				= string.Empty;
	public string	m_modelName 					= "Helicopter01";
	public float 	m_speed 						= 1.0f;				// Number of earth revolutions per hour
	public int 		m_capacity 						= 4; 				// how many people it can hold

	/// <summary>
	/// Any value above zero makes the hover step run AttackInfection, where it is the Lerp factor
	/// for damage; Lerp clamps, so values above 1 act as 1.
	/// </summary>
	public float 	m_maxFirepower 					= 0.5f;
	/// <summary>
	/// Maps the location's infection level to a multiplier on air attack damage.
	/// </summary>
	public AnimationCurve 	m_infectionToFirepowerScale 		= new AnimationCurve();
	/// <summary>
	/// Above zero enables CleanupInfection on each hover step and sets the cleanup damage Lerp
	/// factor.
	/// </summary>
	public float 	m_maxCleanupPower 				= 0.5f;
	/// <summary>
	/// Above zero enables Evacuate on each hover step; higher values shorten the wait between
	/// evacuations.
	/// </summary>
	public float	m_evacuationSpeed				= 0.0f;

	/// <summary>
	/// Tank size in fuel units; 0.75 gives a range of 270 degrees from the current position.
	/// </summary>
	public float 	m_maxFuel 						= 0.75f;

	/// <summary>
	/// Travel state that drives ApplyTimeLapse; READY_FOR_MISSION means hovering at the mission
	/// location.
	/// </summary>
	enum eState
	{
		AT_BASE,
		ON_ROUTE_TO_MISSION,
		READY_FOR_MISSION,
		RETURNING_TO_BASE
	};

	/// <summary>
	/// Display status worked out by GetStatus from the travel state, fuel, ground-team readiness
	/// and the action flags; GetStatus never returns INVALID.
	/// </summary>
	public enum eStatus
	{
		INVALID,
		RETURNING_TO_BASE,
		OUT_OF_FUEL,
		ON_ROUTE,
		EVACUATING,
		ATTACKING_FROM_AIR,
		CLEANING_UP,
		GROUND_TEAM_READY_TO_ENGAGE_ZOMPOD,
		GROUND_TEAM_READY_TO_ENGAGE_INFECTION,
		GROUND_TEAM_READY_FOR_SIDE_MISSION,
		ZOMPOD_OUTBREAKING,
		ZOMPOD_FEEDING,
		WAITING_FOR_ORDERS,
	};

	/// <summary>
	/// Role chosen by GetHelicopterType from capacity and power settings.
	/// </summary>
	public enum eType
	{
		SQUAD,
		AIRSTRIKE,
		CLEANUP,
		EVACUATION
	};

	/// <summary>
	/// Assigned through Init and used as the key in signals and soldier lookups.
	/// </summary>
	int						m_id 							= -1;
	string					m_squadName 					= string.Empty;
	/// <summary>
	/// Rotations that place points on the globe. Current moves toward the mission or outpost, and
	/// target records the last destination handed to HeadToPosition.
	/// </summary>
	Quaternion				m_missionCoords 				= Quaternion.identity;
	Quaternion				m_outpostCoords 				= Quaternion.identity;
	Quaternion				m_currentCoords 				= Quaternion.identity;
	Quaternion				m_targetCoords 					= Quaternion.identity;
	Quaternion				m_lastFuelCoords 				= Quaternion.identity;		// Coords we last updated the fuel from
	/// <summary>
	/// May go negative: hovering can push it to −0.2 and a forced return sets −1, while GetFuel
	/// clamps it to 0 for display.
	/// </summary>
	float					m_fuel 							= 0.0f;
	/// <summary>
	/// Location id of the home outpost; m_locationID holds the mission location and is −1 when none
	/// is assigned.
	/// </summary>
	int						m_outpostLocationID 			= -1;
	int						m_locationID 					= -1;
	eState 					m_state 						= eState.AT_BASE;
	/// <summary>
	/// Action flags set by AttackInfection, CleanupInfection and Evacuate on each hover step and
	/// rebuilt on load; they are not saved.
	/// </summary>
	bool 					m_isAttacking					= false;
	bool 					m_isCleaningUp					= false;
	bool					m_isEvacuating 					= false;

	/// <summary>
	/// Four slots of special weapon ids with counts. The m_lastSet copies are snapshotted by
	/// SendToMission when leaving the base.
	/// </summary>
	string[]				m_specialWeapons 				= { string.Empty, string.Empty, string.Empty, string.Empty }; 
	int[]					m_numSpecialWeapons 			= new int[4];
												
	string[]				m_lastSetSpecialWeapons 		= { string.Empty, string.Empty, string.Empty, string.Empty };
	int[]					m_lastNumSpecialWeapons 		= new int[4];
	string 					m_equipmentID 					= string.Empty;
	/// <summary>
	/// TimeData time after which the next evacuation may happen; starting at −1 lets the first one
	/// happen at once.
	/// </summary>
	float					m_nextEvacuationTime			= -1.0f;

	// -----------------------------------------------------------------------------------------

	void Awake()
	{

	}

	// -----------------------------------------------------------------------------------------

	public void Serialise( HashTableSerialiser profile )
	{
		// Reads or writes the saved fields in the same key order. m_outpostCoords, the action
		// flags and m_equipmentID are not stored here: they are rebuilt below or supplied through
		// Init.
		profile.Serialise( "m_squadName", ref m_squadName );
		profile.Serialise( "m_missionCoords", ref m_missionCoords );
		profile.Serialise( "m_currentCoords", ref m_currentCoords );
		profile.Serialise( "m_targetCoords", ref m_targetCoords );
		profile.Serialise( "m_lastFuelCoords", ref m_lastFuelCoords );
		profile.Serialise( "m_id", ref m_id );
		profile.Serialise( "m_outpostLocationID", ref m_outpostLocationID );
		profile.Serialise( "m_locationID", ref m_locationID );
		profile.Serialise( "m_specialWeapons", ref m_specialWeapons );
		profile.Serialise( "m_numSpecialWeapons", ref m_numSpecialWeapons );
		// The state goes through SerialiseEnum, which returns the value to assign instead of
		// taking a ref.
		m_state = (eState)profile.SerialiseEnum( "m_state", m_state );
		profile.Serialise( "m_fuel", ref m_fuel );

		if( profile.IsReading() )
		{
			// Set changed properties
			GlobeLocationData outpost = GlobeDataController.Instance().GetLocationData( m_outpostLocationID );
			// Outpost coords come from the location data, so the outpost id must already have been
			// read above.
			m_outpostCoords = outpost.GetCoords();
			// A helicopter at base, or one whose saved coords are NaN, is placed back at its
			// outpost.
			if( m_state == eState.AT_BASE || float.IsNaN( m_currentCoords.x ) )
			{
				m_currentCoords = m_outpostCoords;
			}

			// The action flags are recomputed from the location's current condition, so status is
			// right before the next time lapse.
			if( IsAtLocation() )
			{
				GlobeLocationData location = GlobeDataController.Instance().GetLocationData( m_locationID );
				m_isAttacking  =  m_maxFirepower > 0.0f && location.CanBeAttackedFromAir() ;
				m_isCleaningUp = m_maxCleanupPower > 0.0f && location.CanBeDisinfected();
				m_isEvacuating = m_evacuationSpeed > 0.0f && location.IsEvacuating();
			}
		}
	}

	// -----------------------------------------------------------------------------------------

	public void Init( string squadName, int id, string equipName, int outpostLocationID, Quaternion outpostCoords )
	{
		// Starts the helicopter at its outpost with a full tank in the AT_BASE state. The fuel
		// reference point is the outpost, so the first trip is charged from there.
		m_id 			= id;
		m_squadName 	= squadName;
		m_equipmentID	= equipName;
		m_outpostLocationID = outpostLocationID;
		m_fuel 			= m_maxFuel;

		m_outpostCoords	= outpostCoords;
		m_currentCoords = outpostCoords;
		m_lastFuelCoords = outpostCoords;
		m_state 		= eState.AT_BASE;
	}

	// -----------------------------------------------------------------------------------------

	public string GetState()
	{
		return m_state.ToString();
	}

	// -----------------------------------------------------------------------------------------

	public float GetFirepower()
	{
		// Returns the configured maximum, the same value as GetMaxFirepower.
		return m_maxFirepower;
	}

	// -----------------------------------------------------------------------------------------

	public float GetMaxFirepower()
	{
		return m_maxFirepower;
	}

	// -----------------------------------------------------------------------------------------

	public float GetMaxCleanupPower()
	{
		return m_maxCleanupPower;
	}

	// -----------------------------------------------------------------------------------------

	// Fuel is a fraction of the angular distance that the helicopter can go

	public float GetFuel()
	{
		// Hides the negative values used to mark an emptied tank.
		return Mathf.Max( m_fuel, 0.0f );
	}

	// -----------------------------------------------------------------------------------------

	public void FillFuel()
	{
		// Tops up at once, unlike the gradual refuel in ApplyTimeLapse.
		m_fuel 			= m_maxFuel;
	}

	// -----------------------------------------------------------------------------------------

	public bool HasEnoughFuel( Vector3 position )
	{
		// Negative fuel means an empty tank, so nothing is in range.
		if( m_fuel < 0.0f )
		{
			return false;
		}
		// Compares the angle to the target with the remaining range in degrees. Vector3.Angle is
		// at most 180, so fuel of 0.5 or more puts almost any point in range, while fuel 0.25
		// allows only targets under 90 degrees away.
		Vector3 currentPos = Globe.Instance().GetLocalPosition( m_currentCoords );
		float angle = Vector3.Angle( position, currentPos );
		return angle < m_fuel * MAX_FUEL_ANGLE;
	}

	// -----------------------------------------------------------------------------------------

	public bool IsInMaxFuelRange( Vector3 position )
	{
		// Same test against a full tank, ignoring the current fuel.
		Vector3 currentPos = Globe.Instance().GetLocalPosition( m_currentCoords );
		float angle = Vector3.Angle( position, currentPos );
		return angle < m_maxFuel * MAX_FUEL_ANGLE;
	}

	// -----------------------------------------------------------------------------------------

	public void ReturnToBase()
	{
		// The signal goes out before m_locationID is cleared, so listeners receive the location
		// being left.
		SigslotController.SendSignal( "OnHelicopterReturningToBase", m_id, m_locationID );
		m_state 		= eState.RETURNING_TO_BASE;
		m_locationID 	= -1;
		m_isCleaningUp	= false;
	}

	// -----------------------------------------------------------------------------------------

	public void SendToMission( int locationID, Quaternion missionCoords )
	{
		// Works from any state. From base it also snaps the position to the outpost and snapshots
		// the special weapons; otherwise the helicopter turns toward the new mission from wherever
		// it is.
		m_missionCoords = missionCoords;
		m_locationID 	= locationID;

		if( m_state == eState.AT_BASE )
		{
			m_currentCoords = m_outpostCoords;

			for ( int loop = 0; loop < m_lastSetSpecialWeapons.Length; ++loop )
			{
				m_lastSetSpecialWeapons[loop] = m_specialWeapons[loop];
				m_lastNumSpecialWeapons[loop] = m_numSpecialWeapons[loop];
			}
		}
		m_state 		= eState.ON_ROUTE_TO_MISSION;
	}

	// -----------------------------------------------------------------------------------------

	public int GetLocationID()
	{
		return m_locationID;
	}

	// -----------------------------------------------------------------------------------------
	
	public int GetOutpostLocationID()
	{
		return m_outpostLocationID;
	}

	// -----------------------------------------------------------------------------------------
	
	public string GetSquadName()
	{
		return m_squadName;
	}

	// -----------------------------------------------------------------------------------------

	public bool IsOnMission()
	{
		// True in every state but AT_BASE, including the flight home; this gives the same result
		// as IsActive.
		return m_state != eState.AT_BASE;
	}

	public bool IsReturningToBase()
	{
		return m_state == eState.RETURNING_TO_BASE;
	}

	// -----------------------------------------------------------------------------------------

	public bool IsOnRouteToMission()
	{
		return m_state == eState.ON_ROUTE_TO_MISSION;
	}

	// -----------------------------------------------------------------------------------------

	public bool IsAtLocation()
	{
		// READY_FOR_MISSION is the state of hovering over the mission location.
		return m_state == eState.READY_FOR_MISSION;
	}

	// -----------------------------------------------------------------------------------------

	public bool IsPerformingAction()
	{
		// Any air action counts. Failing that, a squad with soldiers on site counts as busy when
		// the location lets a ground team go in, which keeps a hovering helicopter on site while
		// fuel is between 0 and −0.2.
		if( m_isAttacking || m_isCleaningUp || m_isEvacuating  )
		{
			return true;
		}
		if( m_capacity == 0 || !IsReadyForGroundMission() )
		{
			return false;
		}
		GlobeLocationData location = GlobeDataController.Instance().GetLocationData( m_locationID );
		return location.CanAGroundTeamGoIn();
	}

	// -----------------------------------------------------------------------------------------

	public int GetNumSoldiers()
	{
		// The soldier count comes from SoldierRoster, looked up by this helicopter's id.
		return SoldierRoster.Instance().GetNumSoldiersOnHelicopter( GetID() );
	}

	// -----------------------------------------------------------------------------------------

	public bool IsReadyForGroundMission()
	{
		// Needs to be on site, able to carry people and actually carrying soldiers.
		return m_state == eState.READY_FOR_MISSION && m_capacity > 0 && GetNumSoldiers() > 0;
	}

	// -----------------------------------------------------------------------------------------

	public bool IsActive()
	{
		return m_state != eState.AT_BASE;
	}

	// -----------------------------------------------------------------------------------------

	public bool IsAttacking()
	{
		return m_isAttacking;
	}

	// -----------------------------------------------------------------------------------------

	public bool IsCleaningUp()
	{
		return m_isCleaningUp;
	}

	// -----------------------------------------------------------------------------------------

	public bool IsEvacuating()
	{
		return m_isEvacuating;
	}

	// -----------------------------------------------------------------------------------------

	public bool IsAtBase()
	{
		return m_state == eState.AT_BASE;
	}

	// -----------------------------------------------------------------------------------------

	public bool IsOutOfFuel()
	{
		// Zero already counts as out of fuel.
		return m_fuel <= 0.0f;
	}

	// -----------------------------------------------------------------------------------------

	public void ApplyTimeLapse( float dt )
	{
		// The attack flag is cleared on each call and only AttackInfection sets it again, so the
		// previous value is kept to detect the end of an attack.
		bool prevIsAttacking = m_isAttacking;
		m_isAttacking = false;

		// Find out where to go...
		if( m_state == eState.AT_BASE )
		{
			// Fuel up now
			bool justRefilled = m_fuel < m_maxFuel;
			// Refuels at 0.2 per unit of dt without going past the tank size: from 0 to 0.75 takes
			// 3.75 units, and from the −1 of a forced return it takes 8.75.
			m_fuel = Mathf.MoveTowards( m_fuel, m_maxFuel, dt * 0.2f );
			// The signal fires once, on the call that reaches a full tank from below.
			if( justRefilled && m_fuel == m_maxFuel )
			{
				// If we've just refulled, send signal so hud can update
				SigslotController.SendSignal( "OnHelicopterFullyRefueled", this );
			}
			return;
		}
		else if( m_state == eState.ON_ROUTE_TO_MISSION )
		{
			// On arrival the state becomes READY_FOR_MISSION, and because this branch does not
			// return, the hover block below runs in the same call.
			if( HeadToPosition( m_missionCoords, eState.READY_FOR_MISSION, 1.0f, dt ) )
			{
				// Tell the HUD that we're ready so it can update the helicopter list appropriately
				SigslotController.SendSignal( "OnHelicopterReadyForMission", m_id );
			}
		}
		else if( m_state == eState.RETURNING_TO_BASE )
		{
			// Passes 0.1 as targetAngle here, against 1.0 for a mission.
			HeadToPosition( m_outpostCoords, eState.AT_BASE, 0.1f, dt );

			// HeadToPosition switches the state on arrival, so this catches an arrival on this
			// call.
			if( m_state == eState.AT_BASE )
			{
				ReturnSpecialWeaponsToBase();
				SigslotController.SendSignal( "OnHelicopterReturnedToBase", m_id );
			}

			return;
		}

		// Hovering over the mission: the heading turns toward the mission coords and fuel burns at
		// the hover rate.
		if( m_state == eState.READY_FOR_MISSION )
		{
			// Aim at the mission
			m_currentCoords = Quaternion.RotateTowards( m_currentCoords, m_missionCoords, 2*Time.deltaTime );

			// Hover for a little bit...
			m_fuel -= HOVER_FUEL_DECREMENT * dt;

			// Leaves when fuel falls under −0.2, or when it reaches zero and nothing keeps the
			// helicopter busy; −0.2 is the reserve that an ongoing action may use.
			if( m_fuel < -0.2f || (m_fuel <= 0.0f && !IsPerformingAction()) )
			{
				m_fuel = -1.0f;	// Make sure this is < 0
				ReturnToBase();
			}
			else
			{
				// The order is evacuate, attack, cleanup, and each runs only for helicopters with
				// that capability.
				GlobeLocationData location = GlobeDataController.Instance().GetLocationData( m_locationID );
				if( m_evacuationSpeed > 0.0f )
				{
					Evacuate( location, dt );
				}
				if( m_maxFirepower > 0.0f )
				{
					AttackInfection( location, dt , prevIsAttacking );
				}
				if( m_maxCleanupPower > 0.0f )
				{
					// m_isCleaningUp still holds the last call's value here, since only the attack
					// flag was cleared at the top.
					CleanupInfection( location, dt, m_isCleaningUp );
				}
			}
			
		}
	}

	// -----------------------------------------------------------------------------------------

	void AttackInfection( GlobeLocationData location, float dt, bool wasAttacking )
	{
		// Damage per call is Lerp(1/300, 1/60, firepower) × dt × curve(infection); firepower 0.5,
		// dt 2 and a curve value of 1.5 give 0.01 × 2 × 1.5 = 0.03.
		m_isAttacking = location.CanBeAttackedFromAir();

		if( m_isAttacking )
		{
			float infectionMod = m_infectionToFirepowerScale.Evaluate( location.GetInfectionLevel() );

			location.AttackInfectionFromAir( Mathf.Lerp( MIN_ATTACK_DAMAGE_PER_SECOND, MAX_ATTACK_DAMAGE_PER_SECOND, m_maxFirepower ) * dt * infectionMod );
		}
		else
		{
			// Signals once, when the location stops being attackable while an attack was running.
			if( wasAttacking )
			{
				SigslotController.SendSignal( "OnHelicopterAttackFinished", this );
			}
		}
	}

	// -----------------------------------------------------------------------------------------

	void CleanupInfection( GlobeLocationData location, float dt, bool wasCleaningUp )
	{
		m_isCleaningUp = location.CanBeDisinfected();

		if( m_isCleaningUp )
		{
			// Damage scales with dt; power 0.5 and dt 4 give 0.003125 × 4 = 0.0125.
			float damage = Mathf.Lerp( MIN_CLEANUP_DAMAGE_PER_SECOND, MAX_CLEANUP_DAMAGE_PER_SECOND, m_maxCleanupPower ) * dt;
			location.CleanupInfection( damage );
		}
		else if( wasCleaningUp )
		{
			// The end of cleanup is signalled and counted as a cleaned infection once, on the
			// first call after it stops.
			SigslotController.SendSignal( "OnHelicopterDisinfectFinished", this );
			StatsAndAchievements.Instance().OnInfectionCleaned();
		}
	}

	// -----------------------------------------------------------------------------------------

	void Evacuate( GlobeLocationData location, float dt )
	{
		// Evacuation runs while there are people and the location allows it. It is timed on the
		// TimeData clock rather than by dt, with one location.Evacuate call per interval.
		m_isEvacuating = location.GetCurrentPopulation() > 0.0f && location.CanEvacuate( 0.0f );

		if( m_isEvacuating )
		{
			float timePassed = TimeData.Instance().GetTimePassed();
			if( timePassed > m_nextEvacuationTime )
			{
				location.Evacuate();
				// The interval shrinks from 10 to 5 as speed goes from 0 to 1, so speed 0.5
				// schedules the next one at now + 7.5.
				m_nextEvacuationTime = timePassed + Mathf.Lerp( MAX_EVACUATION_TIME, MIN_EVACUATION_TIME, m_evacuationSpeed );
			}
		}
	}

	// -----------------------------------------------------------------------------------------

	public void OnMissionFinished()
	{
		// Charges FUEL_GOING_INTO_MISSION of a full tank.
		m_fuel -= FUEL_GOING_INTO_MISSION * m_maxFuel;

		// With no soldiers left aboard, the helicopter heads home.
		if( GetNumSoldiers() == 0 )
		{
			// Squad killed, come on back
			ReturnToBase();
		}
	}

	// -----------------------------------------------------------------------------------------

	bool HeadToPosition( Quaternion target, eState stateOnArrival, float targetAngle, float dt )
	{
		// Without a globe nothing moves and no fuel is used.
		if( Globe.Instance() == null )
		{
			return false;
		}

		// The step is m_speed times dt in hours times 1000, passed with targetAngle; the returned
		// flag decides arrival.
		bool arrived 	= Globe.Instance().MoveTowardsLinear( ref m_currentCoords, target, m_speed * MathUtils.SecondsToHours( dt ) * 1000.0f, targetAngle );
		// Fuel used is the angle between the last charged point and the current point, divided by
		// 360.
		float dist 		= Vector3.Angle( m_lastFuelCoords * Vector3.back, m_currentCoords *  Vector3.back ) * MAX_FUEL_ANGLE_RECIP;

		// Our reference fuel position is sitting back somewhat from our position. ie. where there
		// might not be any fuel. This is to make sure we don't use up 1 lovely revolution of
		// the planet to cross 360 degrees of it. NOTE: This has a precision flaw that could be
		// compoundered when doing rapid time passes.

 		if( dist > 0.005f )
    	{
	       // Charged only once the angle passes 0.005 of a turn (1.8 degrees), so smaller steps
	       // add up until then; 3.6 degrees since the last charge costs 0.01 fuel and moves the
	       // reference point.
	       m_fuel -= dist;
	       m_lastFuelCoords = m_currentCoords;
      	}

		// Recorded on every call, so GetTargetCoords reflects the current leg.
		m_targetCoords 		= target;

	    if( arrived )
	    {
	        m_state = stateOnArrival;
	        return true;
	    }
	    return false;
    }

	// -----------------------------------------------------------------------------------------

	public int GetID()
	{
		return m_id;
	}

	// -----------------------------------------------------------------------------------------

	public int GetNumSpecialWeaponSlots()
	{
		// Four slots, fixed by the field initialisers.
		return m_specialWeapons.Length;
	}
		
	// -----------------------------------------------------------------------------------------
	
	public Equipment GetSpecialWeapon( int i )
	{
		// Slot index runs from 0 to 3; the id is looked up in EquipmentDatabase on each call.
		return EquipmentDatabase.Instance().FindEquipment( m_specialWeapons[i] );
	}

	// -----------------------------------------------------------------------------------------
	
	public int GetNumSpecialWeaponsArmed( int slot )
	{
		return m_numSpecialWeapons[slot];
	}

	// -----------------------------------------------------------------------------------------
	
	public bool IsSpecialWeaponOnBoard( string id )
	{
		for( int loop = 0; loop < m_specialWeapons.Length; ++loop )
		{
			if ( m_specialWeapons[loop] == id )
			{
				return true;
			}
		}
		return false;
	}
	// -----------------------------------------------------------------------------------------
	
	public void SetSpecialWeaponSlot( int i, string weaponID ) {}

	// -----------------------------------------------------------------------------------------
	
	public void SetNumSpecialWeaponsInSlot( int i, int num ) {}

	// -----------------------------------------------------------------------------------------
	
	public void ReturnSpecialWeaponsToBase() {}

	// -----------------------------------------------------------------------------------------
	
	public void AttemptSpecialWeaponRestock() {}

	// -----------------------------------------------------------------------------------------
	
	public string GetEquipmentID()
	{
		return m_equipmentID;
	}

	// -----------------------------------------------------------------------------------------

	public Quaternion GetCurrentCoords()
	{
		return m_currentCoords;
	}

	// -----------------------------------------------------------------------------------------

	public Quaternion GetTargetCoords()
	{
		return m_targetCoords;
	}

	// -----------------------------------------------------------------------------------------

	public string GetNiceName()
	{
		// Uses the localised text only when localisation is enabled and an id is set; otherwise it
		// returns the plain name.
		if ( BuildSettings.UseLocalisedStrings() && !string.IsNullOrEmpty( m_niceNameTextID ) )
		{
			return Localization.Get( m_niceNameTextID );
		}

		return m_niceName;
	}

	// -----------------------------------------------------------------------------------------

	public eStatus GetStatus()
	{
		// Checks run in priority order: travel states first, then ground-team situations at the
		// location, then evacuate, attack and cleanup. A squad with soldiers over an infected
		// non-zompod location reports GROUND_TEAM_READY_TO_ENGAGE_INFECTION even while attacking.
		if( IsAtBase() )
		{
			return eStatus.WAITING_FOR_ORDERS;
		}
		else if( IsReturningToBase() ) 
		{
			// Returning with fuel at or below zero, as after a forced return, shows as
			// OUT_OF_FUEL.
			if( IsOutOfFuel() )
			{
				return eStatus.OUT_OF_FUEL;
			}
			else
			{
				return eStatus.RETURNING_TO_BASE;
			}
		}
		else if( IsOnRouteToMission() )
		{
			return eStatus.ON_ROUTE;
		}

		GlobeLocationData location = GlobeDataController.Instance().GetLocationData( GetLocationID() );

		if( IsReadyForGroundMission() )
		{
			if( location.IsZompod() )
			{
				if( location.IsOutbreakInProgress() )
				{
					return eStatus.ZOMPOD_OUTBREAKING;
				}
				else if( location.IsLinkedToFeedingLocation() )
				{
					return eStatus.ZOMPOD_FEEDING;
				}
				else
				{
					return eStatus.GROUND_TEAM_READY_TO_ENGAGE_ZOMPOD;
				}
			}
			else if( location.IsInfected() )
			{
				return eStatus.GROUND_TEAM_READY_TO_ENGAGE_INFECTION; 
			}
			else if( location.IsSideMissionActive() )
			{
				return eStatus.GROUND_TEAM_READY_FOR_SIDE_MISSION;
			}
		}

		if( IsEvacuating() )
		{
			return eStatus.EVACUATING;
		}

		if ( IsAttacking() )
		{
			return eStatus.ATTACKING_FROM_AIR;
		}

		if( IsCleaningUp() )
		{
			return eStatus.CLEANING_UP;
		}

		// On site with nothing to do.
		return eStatus.WAITING_FOR_ORDERS;
	}

	// -----------------------------------------------------------------------------------------

	public eType GetHelicopterType()
	{
		// Capacity wins, so a helicopter that carries people and also has firepower counts as
		// SQUAD; one with none of the capabilities falls through to EVACUATION.
		if( m_capacity > 0 )
		{
			return eType.SQUAD;
		}
		if( m_maxFirepower > 0.0f )
		{
			return eType.AIRSTRIKE;
		}
		if( m_maxCleanupPower > 0.0f )
		{
			return eType.CLEANUP;
		}
		return eType.EVACUATION;
	}

}

//--- End of File -----------------------------------------------------------------------------

/*
 * Tutorial goals that answer Complete() by polling the singleton controllers (outbreak,
 * helicopters, equipment, towers, soldiers, flow and time) each time they are asked.
 * TutorialGoalLogic combines child goals with NOT, AND or OR. TutorialGoalWaitForTime keeps its
 * own timer that grows on every poll. TutorialLocation subclasses search the globe for a rotation
 * to point at, such as a helicopter, a city that needs cleaning or a feeding site near the
 * airstrike. They return Quaternion.identity when nothing fits.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialGoalAllZompodsDestroyed : TutorialGoal 
{
	public override bool Complete()
	{
		// Complete only while the outbreak controller reports no zompods at all.
		return OutbreakDataController.Instance().GetNumZomPods() == 0;
	}
}

public class TutorialGoalCanBuildTower : TutorialGoal 
{
	string m_towerID;

	public TutorialGoalCanBuildTower( string towerID )
	{
		m_towerID = towerID;
	}

	public override bool Complete()
	{
		int numBuilt = TowerLocationDataController.Instance().GetInstancesOfTowerType( m_towerID );

		// The last helicopter builds outposts - we generally will only build 1 outpost per turn
		//  so use that as the max number of allowed instances
		int maxAllowed = 0;
		// For outposts the limit is the total of the owned helicopter equipment's instance limits.
		// Any other tower uses its own equipment limit.
		Equipment equipment = EquipmentDatabase.Instance().FindEquipment( m_towerID );
		if( equipment.GetComponent<TowerEquipment>().m_towerType == TowerEquipment.eTowerType.OUTPOST )
		{
			for( int i=0; i<EquipmentDatabase.Instance().GetNumOwnedEquipment(); i++ )
			{
				Equipment currEquipment = EquipmentDatabase.Instance().GetOwnedEquipment(i);
				if( currEquipment.m_type == Equipment.eType.HELICOPTER )
				{
					// For example, two owned helicopter items that each allow one instance give a
					// limit of 2, so a second outpost already built makes the goal false.
					maxAllowed += currEquipment.GetMaxAllowedInstances();
				}
			}
		}
		else
		{
			maxAllowed = equipment.GetMaxAllowedInstances();
		}

		// True while one more tower of this type could still be built.
		return numBuilt < maxAllowed;
	}
}

public class TutorialGoalFlowControllerState : TutorialGoal
{
	FlowController.eState m_targetState;

	public TutorialGoalFlowControllerState( FlowController.eState targetState )
	{
		m_targetState = targetState;
	}

	public override bool Complete()
	{
		return FlowController.Instance().GetState() == m_targetState;
	}
}

public class TutorialGoalHasOutpost : TutorialGoal 
{
	public override bool Complete()
	{
		return TowerLocationDataController.Instance().GetInstancesOfTowerType( "OutpostTower" ) > 0;
	}
}

public class TutorialGoalHasSoldiersAssigned : TutorialGoal 
{
	public override bool Complete()
	{
		foreach( SoldierData soldierData in SoldierRoster.Instance().m_soldiers )
		{
			if( soldierData.IsAssigned() )
			{
				return true;
			}
		}
		return false;
	}
}

public class TutorialGoalHelicopterAtZompod : TutorialGoal 
{
	public override bool Complete()
	{
		// Only squad helicopters count, and only those ready for a ground mission. The first one
		// whose location lets a ground team in completes the goal.
		List<HelicopterData> heliList = HelicopterDataController.Instance().GetHelicoptersOfType( HelicopterData.eType.SQUAD );
		foreach( HelicopterData heli in heliList )
		{
			if( heli.IsReadyForGroundMission() )
			{			
				GlobeLocationData loc = GlobeDataController.Instance().GetLocationData( heli.GetLocationID() );
				if( loc.CanAGroundTeamGoIn() )
				{
					return true;
				}
			}
		}

		return false;
	}
}

public class TutorialGoalHelicopterInState : TutorialGoal 
{
	HelicopterData.eStatus m_heliStatus;
	
	public TutorialGoalHelicopterInState( HelicopterData.eStatus heliStatus )
	{
		m_heliStatus = heliStatus;
	}

	public override bool Complete()
	{
		for( int i=0; i<HelicopterDataController.Instance().GetNumHelicopters(); i++ )
		{
			if( HelicopterDataController.Instance().GetHelicopterByIndex(i).GetStatus() == m_heliStatus )
			{
				return true;
			}
		}
		return false;
	}
}

public class TutorialGoalHelicopterTypeBuilt : TutorialGoal 
{
	HelicopterData.eType m_heliType;
	
	public TutorialGoalHelicopterTypeBuilt( HelicopterData.eType heliType )
	{
		m_heliType = heliType;
	}

	public override bool Complete()
	{
		// Checks helicopters in play through the data controller, whereas
		// TutorialGoalHelicopterTypeOwned checks owned equipment.
		List<HelicopterData> helis = HelicopterDataController.Instance().GetHelicoptersOfType( m_heliType );
		return helis.Count > 0;
	}
}

public class TutorialGoalHelicopterTypeOwned : TutorialGoal 
{
	HelicopterData.eType m_heliType;
	
	public TutorialGoalHelicopterTypeOwned( HelicopterData.eType heliType )
	{
		m_heliType = heliType;
	}

	public override bool Complete()
	{
		for( int i=0; i<EquipmentDatabase.Instance().GetNumOwnedEquipment(); i++ )
		{
			Equipment equipment = EquipmentDatabase.Instance().GetOwnedEquipment(i);
			if( equipment.m_type == Equipment.eType.HELICOPTER )
			{
				HelicopterEquipment heli = equipment.GetComponent<HelicopterEquipment>();
				// The type is read from the helicopter data component on the equipment's prefab,
				// so no helicopter needs to be in play.
				if( heli.m_helicopterDataPrefab.GetComponent<HelicopterData>().GetHelicopterType() == m_heliType )
				{
					return true;
				}
			}
		}
		return false;
	}
}

public class TutorialGoalLogic : TutorialGoal
{
	public enum eLogic
	{
		NOT,
		AND,
		OR
	}

	eLogic m_logicOp;
	List<TutorialGoal> m_goals = new List<TutorialGoal>();

	public TutorialGoalLogic( eLogic logicOp )
	{
		m_logicOp = logicOp;
	}

	public void AddGoal( TutorialGoal goal )
	{
		m_goals.Add( goal );
	}

	public override bool Complete()
	{
		// Every child goal is evaluated, with no early exit, so timer goals inside a combination
		// advance on each poll. With no children, NOT and OR give false and AND gives true.
		bool result = false;
		switch( m_logicOp )
		{
			// True if any goal is not complete
		case eLogic.NOT:
			result = true;
			foreach( TutorialGoal goal in m_goals )
			{
				if( !goal.Complete() )
				{
					result = false;
				}
			}
			// Swap the result
			result = !result;
			break;
		case eLogic.AND:
			result = true;
			foreach( TutorialGoal goal in m_goals )
			{
				// If any goal is not completed, then the AND logic is false
				if( !goal.Complete() )
				{
					result = false;
				}
			}
			break;
		case eLogic.OR:
			result = false;
			foreach( TutorialGoal goal in m_goals )
			{
				// If any goal is complete, then the OR logic is true
				if( goal.Complete() )
				{
					result = true;
				}
			}
			break;
		}
		return result;
	}
}

public class TutorialGoalMeteorDestroyed : TutorialGoal 
{
	/// <summary>
	/// Defaults to one meteor, but the only constructor always sets it.
	/// </summary>
	int m_numDestroyed = 1;

	public TutorialGoalMeteorDestroyed( int numDestroyed )
	{
		m_numDestroyed = numDestroyed;
	}

	public override bool Complete()
	{
		return OutbreakDataController.Instance().GetNumDestroyedMeteors() >= m_numDestroyed;
	}
}

public class TutorialGoalSideMissionAvailable : TutorialGoal 
{
	bool m_unlockMissionsOnly;

	public TutorialGoalSideMissionAvailable( bool unlockMissionsOnly )
	{
		m_unlockMissionsOnly = unlockMissionsOnly;
	}

	public override bool Complete()
	{
		if( m_unlockMissionsOnly )
		{
			return GlobeSideMissionDataController.Instance().GetNumActiveUnlockMissions() > 0;
		}
		else
		{
			return GlobeSideMissionDataController.Instance().GetNumActiveMissions() > 0;
		}
	}
}

public class TutorialGoalSoldierHealing : TutorialGoal 
{
	public override bool Complete()
	{
		foreach( SoldierData soldierData in SoldierRoster.Instance().m_soldiers )
		{
			if( soldierData.IsHealing() )
			{
				return true;
			}
		}
		return false;
	}
}

public class TutorialGoalSoldierHealth : TutorialGoal 
{
	Vector2 m_healthRange;

	public TutorialGoalSoldierHealth( float minHealth, float maxHealth )
	{
		// The range is inclusive at both ends; x holds the minimum and y the maximum.
		m_healthRange.Set( minHealth, maxHealth );
	}

	public override bool Complete()
	{
		foreach( SoldierData soldierData in SoldierRoster.Instance().m_soldiers )
		{
			// Only assigned soldiers are checked, so soldiers in the roster with no assignment
			// never complete this goal.
			if( soldierData.IsAssigned() )
			{
				float health = soldierData.GetHealth();
				if( health >= m_healthRange.x && health <= m_healthRange.y )
				{
					return true;
				}
			}
		}
		return false;
	}
}

public class TutorialGoalUsedTimeBar : TutorialGoal 
{
	public override bool Complete()
	{
		return TimeData.Instance().IsAccelerating();
	}
}

// waits until time (in seconds) has elapsed then signals complete
public class TutorialGoalWaitForTime : TutorialGoal 
{
	float m_seconds;
	float m_timeElapsed;

	public TutorialGoalWaitForTime( float seconds )
	{
		m_seconds = seconds;
	}

	public override bool Complete()
	{
		// The timer advances by the frame time on each call, so it counts only the frames in which
		// the goal is polled, and it is never reset.
		m_timeElapsed += Time.deltaTime;
		return m_timeElapsed >= m_seconds;
	}
}

public class TutorialGoalZompodAvailable : TutorialGoal 
{
	public enum eType
	{
		ANY,

		// Means "Any zompod with a neighbour that can be feeded and attacked by an airstrike"
		WITH_FEEDERS,

		// Means "Any zompod with no neighbour that can be feeded and attacked by an airstrike"
		WITHOUT_FEEDERS
	}
	eType m_type;

	public TutorialGoalZompodAvailable( eType type = eType.ANY )
	{
		m_type = type;
	}

	public override bool Complete()
	{
		// Type any zompod just checks if there are any zompods
		if( m_type == eType.ANY )
		{
			// ANY ignores the neighbour checks and only needs at least one zompod.
			return OutbreakDataController.Instance().GetNumZomPods() > 0;
		}
		else
		{
			// Get attackable zompods
			List<GlobeLocationData> zompods = OutbreakDataController.Instance().GetZompodLocations();
			foreach( GlobeLocationData zompod in zompods )
			{
				// A zompod counts as having feeders when it has a neighbour attackable by air. The
				// first zompod matching the requested type ends the search, and an empty list
				// gives false.
				if( m_type == eType.WITH_FEEDERS && zompod.GetFirstNeighbourAttackableByAir() != null )
				{
					return true;
				}

				if( m_type == eType.WITHOUT_FEEDERS && zompod.GetFirstNeighbourAttackableByAir() == null )
				{
					return true;
				}
			}
		}

		return false;
	}
}

public abstract class TutorialLocation
{	
	/// <summary>
	/// Returns a rotation on the globe; Quaternion.identity is the result every subclass here uses
	/// for "nothing found".
	/// </summary>
	public abstract Quaternion GetLocation();
}

public class TutorialLocationHelicopter : TutorialLocation
{
	HelicopterData.eType m_heliType;

	public TutorialLocationHelicopter( HelicopterData.eType heliType )
	{
		m_heliType = heliType;
	}

	public override Quaternion GetLocation()
	{
		List<HelicopterData> helis = HelicopterDataController.Instance().GetHelicoptersOfType( m_heliType );
		if( helis.Count > 0 )
		{
			// Uses the first helicopter of the type in the controller's order.
			return helis[0].GetCurrentCoords();
		}
		return Quaternion.identity;
	}
}

public class TutorialLocationInfectedCity : TutorialLocation
{
	public override Quaternion GetLocation()
	{
		List<GlobeLocationData> unlockLocations = new List<GlobeLocationData>();

		// Return the first location that needs cleaning
		List<GlobeLocationData> locations = GlobeDataController.Instance().GetLocations();
		// A trapped location returns at once as soon as one of its neighbours needs cleaning, even
		// if a location needing cleaning was found earlier in the list. That location is used only
		// after the whole list is scanned.
		foreach( GlobeLocationData loc in locations )
		{
			LocationMissionUtils.eLocationState locationState = LocationMissionUtils.CalculateLocationState( loc );
			// If we're trapped, check our neighbours
			if( locationState == LocationMissionUtils.eLocationState.TRAPPED )
			{
				// Check neighbours for cleaning
				for( int i=0; i<loc.GetNumLinksA(); i++ )
				{
					GlobeLocationData neighbour = loc.GetLinkA(i).GetLocationB();
					LocationMissionUtils.eLocationState neighbourLocationState = LocationMissionUtils.CalculateLocationState( neighbour );
					if( neighbourLocationState == LocationMissionUtils.eLocationState.REQUIRES_CLEANING )
					{
						// Links are stored in two directions, so the neighbour is the far end of
						// each link: B for A-links here and A for B-links below.
						return neighbour.GetCoords();
					}
				}
				for( int i=0; i<loc.GetNumLinksB(); i++ )
				{
					GlobeLocationData neighbour = loc.GetLinkB(i).GetLocationA();
					LocationMissionUtils.eLocationState neighbourLocationState = LocationMissionUtils.CalculateLocationState( neighbour );
					if( neighbourLocationState == LocationMissionUtils.eLocationState.REQUIRES_CLEANING )
					{
						return neighbour.GetCoords();
					}
				}
			}
			// Add any unlock locations as second choice
			else if( locationState == LocationMissionUtils.eLocationState.REQUIRES_CLEANING )
			{
				// Only the first collected location is ever used, but the loop keeps scanning for
				// trapped locations.
				unlockLocations.Add( loc );
			}
		}
		if( unlockLocations.Count > 0 )
		{
			return unlockLocations[0].GetCoords();
		}

		return Quaternion.identity;
	}
}

public class TutorialLocationNearestFeedingLocationToHelicopter : TutorialLocation
{
	public override Quaternion GetLocation()
	{
		// Get airstrike position
		Quaternion helicopterLocation = Quaternion.identity;
		// Without an airstrike helicopter, distances are measured from Quaternion.identity.
		List<HelicopterData> helis = HelicopterDataController.Instance().GetHelicoptersOfType( HelicopterData.eType.AIRSTRIKE );
		if( helis.Count > 0 )
		{
			helicopterLocation = helis[0].GetCurrentCoords();
		}

		// Get attackable zompods
		Quaternion result = Quaternion.identity;
		float nearestDistance = float.MaxValue;
		List<GlobeLocationData> zompods = OutbreakDataController.Instance().GetZompodLocations();
		foreach( GlobeLocationData zompod in zompods )
		{
			// Find neighbour
			for( int i=0; i<zompod.GetNumLinksA(); i++ )
			{
				if( zompod.GetLinkA(i).IsFeedingZompod() )
				{
					GlobeLocationData neighbour = zompod.GetLinkA(i).GetLocationB();
					// Only neighbours on links marked as feeding a zompod are considered; the
					// nearest one to the airstrike wins across every zompod.
					float distance = Globe.Instance().GetDistance( helicopterLocation, neighbour.GetCoords() );
					if( distance < nearestDistance )
					{
						nearestDistance = distance;
						result = neighbour.GetCoords();
					}
				}
			}
			for( int i=0; i<zompod.GetNumLinksB(); i++ )
			{
				if( zompod.GetLinkB(i).IsFeedingZompod() )
				{
					GlobeLocationData neighbour = zompod.GetLinkB(i).GetLocationA();
					float distance = Globe.Instance().GetDistance( helicopterLocation, neighbour.GetCoords() );
					if( distance < nearestDistance )
					{
						nearestDistance = distance;
						result = neighbour.GetCoords();
					}
				}
			}
		}
		// Fallback - get the closest zompod
		if( result == Quaternion.identity )
		{
			// Reached only if no feeding neighbour was found, so nearestDistance is still
			// float.MaxValue and the closest zompod itself is chosen.
			foreach( GlobeLocationData zompod in zompods )
			{
				float distance = Globe.Instance().GetDistance( helicopterLocation, zompod.GetCoords() );
				if( distance < nearestDistance )
				{
					nearestDistance = distance;
					result = zompod.GetCoords();
				}
			}
		}

		// With no zompods at all, this stays Quaternion.identity.
		return result;
	}
}

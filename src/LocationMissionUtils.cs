/*
 * Classifies a globe location into a single state and uses that state to decide which helicopter
 * kinds may act there. GetRequiredHelicopterType and CanHelicopterTypePerformActionAtLocation both
 * recompute the state through CalculateLocationState and look it up in STATUS_TO_HELICOPTER_TYPES.
 * TryToSendHelicopterToLocation checks fuel, an existing route and assigned soldiers. It then
 * cancels the helicopter's previous location, marks the new one and sends the helicopter and its
 * soldiers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocationMissionUtils
{
    /// <summary>
    /// These values follow the order in which TryToSendHelicopterToLocation runs its checks, so
    /// only the first failing check is reported.
    /// </summary>
    public enum SendHelicopterResult
    {
        Success,
        NotEnoughFuel,
        HelicopterAlreadyEnRoute,
        NoSoldiers
    }

    /// <summary>
    /// D_EVACUATION appears in no row of the lookup table, and NUM_TYPES is only a count.
    /// </summary>
    public enum eHelicopterTypes
    {
        A_GROUND_ASSAULT,
        B_AIR_ATTACK,
        C_CLEANUP,
        D_EVACUATION,
        NUM_TYPES
    }

    /// <summary>
    /// The integer value of each state indexes STATUS_TO_HELICOPTER_TYPES, so inserting or
    /// reordering a member shifts every lookup. NUM_STATES (17) equals the table's row count.
    /// </summary>
    public enum eLocationState
    {
        INVALID,
        SIDE_MISSION,
        PROTECTION,
        INFECTED_PROTECTION,
        ZOMPOD_OUTBREAKING,
        ZOMPOD_FEEDING,
        ZOMPOD_ATTACKABLE,
        INFECTED,
        INFECTED_FEEDING,
        INFECTED_LINKED_TO_FEEDING,
        REQUIRES_CLEANING,
        EVACUATING,
        TRAPPED,
        UNINFECTED,
        POTENTIAL_OUTBREAK,
        METEOR,
        CLEANUP_PROTECTION,
        NUM_STATES
    }

    /// <summary>
    /// Holds one row per eLocationState in declaration order. SIDE_MISSION and ZOMPOD_ATTACKABLE
    /// allow ground assault, INFECTED_PROTECTION and the three infected states allow air attack,
    /// and REQUIRES_CLEANING and CLEANUP_PROTECTION allow cleanup. An empty row means no listed
    /// helicopter type can act.
    /// </summary>
    private static eHelicopterTypes[][] STATUS_TO_HELICOPTER_TYPES = new eHelicopterTypes[][]{ 
        new eHelicopterTypes[0], 
        new eHelicopterTypes[] { eHelicopterTypes.A_GROUND_ASSAULT }, 
        new eHelicopterTypes[0], 
        new eHelicopterTypes[] { eHelicopterTypes.B_AIR_ATTACK }, 
        new eHelicopterTypes[0], 
        new eHelicopterTypes[0], 
        new eHelicopterTypes[] { eHelicopterTypes.A_GROUND_ASSAULT }, 
        new eHelicopterTypes[] { eHelicopterTypes.B_AIR_ATTACK }, 
        new eHelicopterTypes[] { eHelicopterTypes.B_AIR_ATTACK }, 
        new eHelicopterTypes[] { eHelicopterTypes.B_AIR_ATTACK }, 
        new eHelicopterTypes[] { eHelicopterTypes.C_CLEANUP }, 
        new eHelicopterTypes[0], 
        new eHelicopterTypes[0], 
        new eHelicopterTypes[0], 
        new eHelicopterTypes[0], 
        new eHelicopterTypes[0], 
        new eHelicopterTypes[] { eHelicopterTypes.C_CLEANUP }
    };

    /// <summary>
    /// Checks run in priority order: meteor first, then side mission, then non-city types are
    /// INVALID, then protection, zompod, infection and population states.
    /// </summary>
    public static eLocationState CalculateLocationState(GlobeLocationData locationData)
    {
        if (locationData.GetLocationType() == GlobeLocationData.eLocationType.METEOR)
        {
            return eLocationState.METEOR;
        }
        // A side mission wins even for a location whose type is not CITY, because this check
        // comes before the type filter.
        if (locationData.IsSideMissionActive())
        {
            return eLocationState.SIDE_MISSION;
        }
        if (locationData.GetLocationType() != GlobeLocationData.eLocationType.CITY)
        {
            return eLocationState.INVALID;
        }
        // Inside a protection mission, infection splits the state. A location linked to a zompod
        // gives INFECTED_PROTECTION, and an infected but unlinked one gives CLEANUP_PROTECTION.
        if (locationData.IsProtectionMission())
        {
            if (locationData.IsInfected())
            {
                if (locationData.IsLinkedToZomPod())
                {
                    return eLocationState.INFECTED_PROTECTION;
                }
                return eLocationState.CLEANUP_PROTECTION;
            }
            return eLocationState.PROTECTION;
        }
        if (locationData.IsZompod())
        {
            // Outbreak is tested before feeding, so a zompod that is both outbreaking and linked
            // to a feeding location reports ZOMPOD_OUTBREAKING.
            if (locationData.IsOutbreakInProgress())
            {
                return eLocationState.ZOMPOD_OUTBREAKING;
            }
            if (locationData.IsLinkedToFeedingLocation())
            {
                return eLocationState.ZOMPOD_FEEDING;
            }
            return eLocationState.ZOMPOD_ATTACKABLE;
        }
        if (locationData.IsInfected())
        {
            if (locationData.IsLinkedToFeedingLocation())
            {
                // A feeding-linked infected city with population above 0 is INFECTED_FEEDING. Once
                // its population reaches 0 it is only INFECTED_LINKED_TO_FEEDING.
                if (locationData.GetCurrentPopulation() > 0f)
                {
                    return eLocationState.INFECTED_FEEDING;
                }
                return eLocationState.INFECTED_LINKED_TO_FEEDING;
            }
            if (locationData.IsLinkedToZomPod())
            {
                return eLocationState.INFECTED;
            }
            // An infected city linked to neither a feeding location nor a zompod falls through to
            // REQUIRES_CLEANING.
            return eLocationState.REQUIRES_CLEANING;
        }
        // Waiting outbreak, trapped population and evacuation are tested in that order. A location
        // that is both trapped and evacuating therefore reports TRAPPED.
        if (locationData.IsOutbreakWaiting())
        {
            return eLocationState.POTENTIAL_OUTBREAK;
        }
        if (locationData.IsPopulationTrapped())
        {
            return eLocationState.TRAPPED;
        }
        if (locationData.IsEvacuating())
        {
            return eLocationState.EVACUATING;
        }
        return eLocationState.UNINFECTED;
    }

    public static HelicopterData.eType GetRequiredHelicopterType(GlobeLocationData location)
    {
        eLocationState state = CalculateLocationState(location);
        // Only the first allowed type is used, and every non-empty row holds exactly one entry.
        List<eHelicopterTypes> list = new List<eHelicopterTypes>(GetUsableHelicopterTypes(state));
        if (list.Count > 0)
        {
            switch (list[0])
            {
                case eHelicopterTypes.A_GROUND_ASSAULT:
                    return HelicopterData.eType.SQUAD;

                case eHelicopterTypes.B_AIR_ATTACK:
                    return HelicopterData.eType.AIRSTRIKE;

                case eHelicopterTypes.C_CLEANUP:
                    return HelicopterData.eType.CLEANUP;
            }
        }
        // States with an empty row, such as UNINFECTED, TRAPPED or EVACUATING, fall back to
        // EVACUATION.
        return HelicopterData.eType.EVACUATION;
    }

    public static eHelicopterTypes[] GetUsableHelicopterTypes(eLocationState locationState)
    {
        // The state is cast to int and used as the row index. NUM_STATES or any other value of 17
        // or more throws IndexOutOfRangeException.
        return STATUS_TO_HELICOPTER_TYPES[(int)locationState];
    }

    public static bool CanHelicopterTypePerformActionAtLocation(GlobeLocationData location, HelicopterData.eType type)
    {
        eLocationState state = CalculateLocationState(location);
        List<eHelicopterTypes> list = new List<eHelicopterTypes>(GetUsableHelicopterTypes(state));
        // Any helicopter type not handled here, such as EVACUATION, reaches the final return and
        // is refused at every location.
        switch (type)
        {
            case HelicopterData.eType.SQUAD:
                if (list.Contains(eHelicopterTypes.A_GROUND_ASSAULT))
                {
                    return true;
                }
                break;

            case HelicopterData.eType.AIRSTRIKE:
                if (list.Contains(eHelicopterTypes.B_AIR_ATTACK))
                {
                    return true;
                }
                break;

            case HelicopterData.eType.CLEANUP:
                if (list.Contains(eHelicopterTypes.C_CLEANUP))
                {
                    return true;
                }
                break;
        }
        return false;
    }

    public static SendHelicopterResult TryToSendHelicopterToLocation(HelicopterData helicopter, GlobeLocationData location)
    {
        // Fuel is checked first, so a helicopter without enough fuel reports NotEnoughFuel even if
        // it also has no soldiers.
        if (!helicopter.HasEnoughFuel(location.transform.position))
        {
            return SendHelicopterResult.NotEnoughFuel;
        }
        // This checks the target location, not the helicopter, so any helicopter already heading
        // there blocks a new one.
        if (location.IsHelicopterOnRoute())
        {
            return SendHelicopterResult.HelicopterAlreadyEnRoute;
        }
        List<SoldierData> soldiers = SoldierRoster.Instance().m_soldiers;
        List<SoldierData> assignedSoldiers = soldiers.FindAll((SoldierData a) => a.IsAssignedToHelicopter(helicopter.GetID()));
        // Only SQUAD helicopters need soldiers, and other types may leave with none assigned.
        if ((assignedSoldiers.Count == 0) && (helicopter.GetHelicopterType() == HelicopterData.eType.SQUAD))
        {
            return SendHelicopterResult.NoSoldiers;
        }
        int locationID = helicopter.GetLocationID();
        // A value of -1 means the helicopter has no current destination. Otherwise that location
        // is told the helicopter was cancelled before the new route is set.
        if (locationID != -1)
        {
            GlobeDataController.Instance().GetLocationData(locationID).OnHelicopterCancelled(helicopter.GetID());
        }
        location.OnHelicopterOnRoute(helicopter.GetID());
        helicopter.SendToMission(location.GetID(), location.GetCoords());
        // Soldiers are dispatched only after every check has passed, so a failed attempt changes
        // no helicopter, location or soldier state.
        foreach (SoldierData soldier in assignedSoldiers)
        {
            soldier.SendToMission();
        }
        return SendHelicopterResult.Success;
    }
}

/*
 * Each frame while a stage is in progress, picks one of three front-end music intensities and
 * reports it to MusicManager. High wins during an outbreak, or while the squad inventory screen is
 * on the stack in its pre-mission mode. Mid applies when outbreak pressure is above zero, or when
 * an outbreak or active side-mission location lies close to the globe camera's view direction. Low
 * applies otherwise. The intensity is re-sent every frame rather than only on change.
 */
using UnityEngine;
using System.Collections.Generic;

public class FEMusicManager : MonoBehaviour
{
    void Update()
    {
        // Outside a stage nothing is sent, so the last chosen intensity stays in effect.
        if ( GameStateDataController.Instance().IsStageInProgress() == false )
        {
            return;
        }

        if ( OutbreakDataController.Instance().IsOutbreakInProgress()
            || (FEScreenManager.Instance().IsScreenOnStack("SquadInventryScreen")
            && SquadInventryScreen.IsPreMission() == true))
        {
            // Branches are checked in order, so high intensity overrides any pressure or on-screen
            // activity.
            MusicManager.Instance().OnFrontEndHighIntensity();
        }
        else if ( ( OutbreakPressureControl.Instance() != null
            && OutbreakPressureControl.Instance().GetPressureLevel() > float.Epsilon )
            || IsSomethingExcitingOnScreen() == true )
        {
            MusicManager.Instance().OnFrontEndMidIntensity();
        }
        else
        {
            MusicManager.Instance().OnFrontEndLowIntensity();
        }
    }

    /// <summary>
    /// Treats the camera position and each location position as directions from the world origin. A
    /// location counts as on screen when the cosine of the angle between them is above 0.95, which
    /// is within about 18 degrees of the camera's line of sight.
    /// </summary>
    bool IsSomethingExcitingOnScreen()
    {
        Vector3 globeCenter = GlobeCamera.Instance().transform.position;
        Vector3 globeDirection = globeCenter.normalized;

        OutbreakDataController outbreakController = OutbreakDataController.Instance();
        List<GlobeLocationData> activeOutbreaks = outbreakController.GetZompodLocations();
        foreach ( GlobeLocationData outbreakLoc in activeOutbreaks )
        {
            Vector3 outbreakPos = outbreakLoc.transform.position;
            Vector3 outbreakPosDir = outbreakPos.normalized;
            float dot = Vector3.Dot( globeDirection, outbreakPosDir );
            if ( dot > 0.95f )
            {
                return true;
            }
        }

        // Side missions only store a location ID, so their globe position is looked up through
        // GlobeDataController before the same angle test.
        List<GlobeSideMissionData> sideMissions = GlobeSideMissionDataController.Instance().GetActiveMissions();
        GlobeDataController globeController = GlobeDataController.Instance();
        foreach ( GlobeSideMissionData missionData in sideMissions )
        {
            GlobeLocationData missionLoc = globeController.GetLocationData( missionData.GetLocationID() );
            Vector3 missionPosDir = missionLoc.transform.position.normalized;
            float dot = Vector3.Dot( globeDirection, missionPosDir );
            if ( dot > 0.95f )
            {
                return true;
            }
        }

        return false;
    }
}

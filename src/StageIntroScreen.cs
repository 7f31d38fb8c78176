/*
 * Runs a scripted briefing the first time the screen finishes its transition. It waits, waits out
 * any random reward popup, and shows dialogue while panning the globe over potential outbreak
 * locations. It then flies to each cluster of infected locations and finally pushes MissionScreen.
 * Later transitions go straight to MissionScreen until Reset clears the flag. Each coroutine
 * starts the next, so the StopAllCoroutines call at the start of a transition cancels whatever
 * stage is running. A tower placed through OnBuyTowerNodeSelected is removed on the next
 * transition back to this screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class StageIntroScreen : MonoBehaviour
{
    /// <summary>
    /// Set when the briefing starts, so later transitions skip it until Reset.
    /// </summary>
    bool m_shownBriefing = false;
    /// <summary>
    /// Location ID where OnBuyTowerNodeSelected built an outpost; -1 means none.
    /// </summary>
    int m_createdOutpostID = -1;

    public void Reset()
    {
        m_shownBriefing = false;
    }

    void OnTransitionToScreenFinished()
    {
        GlobeController.Instance().ShowGrid();
        // Cancels any briefing stage still running from an earlier transition before choosing what
        // to run.
        StopAllCoroutines();

        // Returning to this screen takes down the tower placed by OnBuyTowerNodeSelected and
        // clears the ID, so it is removed only once.
        if (m_createdOutpostID != -1)
        {
            TowerLocationDataController.Instance().RemoveTower(m_createdOutpostID);
            m_createdOutpostID = -1;
        }

        if (!m_shownBriefing)
        {
            m_shownBriefing = true;
            StartCoroutine(UpdateShowOutbreaks());
        }
        else
        {
            FrontEndStateController.Instance().PushScreen("MissionScreen");
        }
    }

    IEnumerator UpdateShowOutbreaks()
    {
        yield return new WaitForSeconds(3.0f);

        // Holds the dialogue back until the random reward popup has closed.
        while (RandomZomberryRewardWidget.Instance().IsShowing())
            yield return 0;

        if (BuildSettings.UseLocalisedStrings())
            DialogManager.Instance().ShowCharacter(Localization.Get("TEXT_Number_Of_New_Locations"), true);
        else
            DialogManager.Instance().ShowCharacter("Sir, We have a number of new locations where new cases have been reported.\nThe local authorities are working hard to keep the situation under control but we need to be prepared for more Outbreaks.", true);

        // Cycles the globe through the potential outbreak locations, 3 seconds each, restarting
        // from the first while the dialogue stays open. The inner condition stops the cycle as
        // soon as it is dismissed. With no locations, this just waits frame by frame for the
        // dismissal.
        while (DialogManager.Instance().IsShowing())
        {
            for (int i = 0; i < OutbreakDataController.Instance().GetNumPotentialOutbreakLocations() && DialogManager.Instance().IsShowing(); i++)
            {
                GlobeLocationData location = OutbreakDataController.Instance().GetPotentialOutbreakLocation(i);
                GlobeController.Instance().SetTarget(location.GetCoords(), Time.deltaTime * 5);
                GlobeController.Instance().SetTargetZoomScale(0.4f);
                yield return new WaitForSeconds(3.0f);
            }
            yield return 0;
        }

        StartCoroutine(UpdateShowInfections());
    }

    IEnumerator UpdateShowInfections()
    {
        GlobeDataController globeData = GlobeDataController.Instance();
        // 64 is only the starting capacity; the list grows past it if needed.
        List<GlobeLocationData> infectedLocations = new List<GlobeLocationData>(64);
        foreach (GlobeLocationData location in globeData.GetLocations())
        {
            if (location.IsInfected())
                infectedLocations.Add(location);
        }

        // With no infected locations, the cluster tour and its dialogue are skipped and only the
        // closing line is shown.
        if (infectedLocations.Count > 0)
        {
            if (BuildSettings.UseLocalisedStrings())
                DialogManager.Instance().ShowCharacter(Localization.Get("TEXT_Locations_Showing_You"), true);
            else
                DialogManager.Instance().ShowCharacter("The locations I'm showing you are already infected and needs our help immediately.\nThe civilians are evacuating but there are increasing casualties.", true);

            List<GlobeLocationData> currentCluster = new List<GlobeLocationData>(64);
            while (infectedLocations.Count > 0)
            {
                currentCluster.Clear();
                // Cluster growth starts from the first remaining location. Count is re-read on
                // every pass, so locations appended during the loop are expanded too.
                currentCluster.Add(infectedLocations[0]);
                for (int i = 0; i < currentCluster.Count; i++)
                    currentCluster[i].AddFullyInfectedLinkedCitiesToList(ref currentCluster);

                Quaternion mostInfectedCoord = Quaternion.identity;
                // Starting at -1 guarantees the first member is taken. Ties keep the earlier
                // member, so the camera aims at the first best-linked location.
                int mostLinks = -1;
                for (int i = 0; i < currentCluster.Count; i++)
                {
                    int links = currentCluster[i].GetNumFullyInfectedLinks();
                    if (links > mostLinks)
                    {
                        mostLinks = links;
                        mostInfectedCoord = currentCluster[i].GetCoords();
                    }
                }

                // A fixed -5 degree rotation about x is combined with the chosen coordinate before
                // it becomes the globe target.
                mostInfectedCoord *= Quaternion.Euler(-5.0f, 0.0f, 0.0f);

                GlobeController.Instance().SetTarget(mostInfectedCoord, Time.deltaTime * 5);
                // Zoom shrinks as the cluster grows: 1 location gives 0.633, 3 give 0.5, and 6 or
                // more clamp to 0.3, because Mathf.Lerp clamps its fraction.
                GlobeController.Instance().SetTargetZoomScale(Mathf.Lerp(0.7f, 0.3f, currentCluster.Count / 6.0f));
                while (!GlobeController.Instance().IsAtTarget())
                    yield return 0;

                // Dismissing the dialogue ends the tour after the current fly-to finishes.
                if (!DialogManager.Instance().IsShowing())
                    break;

                yield return new WaitForSeconds(3.0f);
                // Removes the shown cluster. The seed is always a member, so every pass shrinks
                // the list and the loop ends.
                for (int i = 0; i < currentCluster.Count; i++)
                    infectedLocations.Remove(currentCluster[i]);


            }
        }

        while (DialogManager.Instance().IsShowing())
            yield return 0;

        if (BuildSettings.UseLocalisedStrings())
            DialogManager.Instance().ShowCharacter(Localization.Get("TEXT_Clock_Is_Ticking"), true);
        else
            DialogManager.Instance().ShowCharacter("The clock is ticking towards Doomsday, when all remaining infections will be nuked. Our success will be judged on how many people we keep alive.", true);

        // MissionScreen is pushed right after the final line is shown, without waiting for it to
        // be dismissed.
        FrontEndStateController.Instance().PushScreen("MissionScreen");
    }

    /// <summary>
    /// Waits for any dialogue to close, then turns on the globe's tower buy buttons and asks the
    /// player to pick an outpost location.
    /// </summary>
    IEnumerator UpdateCreateOutpost()
    {
        while (DialogManager.Instance().IsShowing())
            yield return 0;

        GlobeTowerRenderer.Instance().TurnOnTowerBuyButtons();

        if (BuildSettings.UseLocalisedStrings())
            DialogManager.Instance().ShowCharacter(Localization.Get("TEXT_Clock_Is_Ticking"), true);
        else
            DialogManager.Instance().ShowCharacter("Scroll the globe and select a location for our first Outpost so we can put a squad together.", true);
    }

    /// <summary>
    /// Handles a picked location. It records the ID so the next transition back can remove the
    /// tower, and hides the buy buttons. It then instantly builds "OutpostTower" equipment there,
    /// selects the location and tower, aims the globe and moves on to HelicopterSelectScreen.
    /// </summary>
    void OnBuyTowerNodeSelected(GlobeLocationData locationData)
    {
        m_createdOutpostID = locationData.GetID();
        GlobeTowerRenderer.Instance().TurnOffTowerBuyButtons();
        TowerLocationDataController towers = TowerLocationDataController.Instance();
        Equipment equipment = EquipmentDatabase.Instance().FindEquipment("OutpostTower");
        GlobeTowerData towerData = towers.InstantBuildTower(m_createdOutpostID, equipment);
        FrontEndStateController.Instance().SetSelectedLocation(m_createdOutpostID);
        FrontEndStateController.Instance().SetSelectedTower(towerData);
        GlobeController.Instance().SetTarget(locationData.GetCoords(), Time.deltaTime * 5);
        FrontEndStateController.Instance().PushScreen("HelicopterSelectScreen");
    }
}

/*
 * Offers a button that cycles through helicopters suited to a location, nearest first. Init picks
 * the helicopter type from the first usable type for the location's state and sets the matching
 * visual state. It hides the widget when the location is null, IsHelicopterOnRoute is true, no
 * type is usable, or no helicopter of that type exists. Each OnNextHelicopterClicked picks the
 * closest helicopter not yet picked since Init, selects it and spins the globe to it.
 * m_previouslySelected carries this rotation from one click to the next, and Init clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuickHelicopterSelectionWidget : MonoBehaviour
{
    private ShowHideWidget m_showHide;
    GlobeLocationData m_locationData;

    /// <summary>
    /// Helicopters already cycled to; cleared by Init and again when every candidate has been used.
    /// </summary>
    List<HelicopterData> m_previouslySelected = new List<HelicopterData>();

    SimpleStateMachine m_helicopterType;
    HelicopterData.eType m_desiredHelicopterType;

    void Awake()
    {
        m_showHide = GetComponent<ShowHideWidget>();
        m_helicopterType = GetComponentInChildren<SimpleStateMachine>();
    }

    void Update()
    {

    }

    /// <summary>
    /// Kept as fields rather than locals, so the recursive call below overwrites them.
    /// </summary>
    List<HelicopterData> available;
    List<HelicopterData> unselected;
    HelicopterData next;
    /// <summary>
    /// Needs Init to have set m_locationData and m_desiredHelicopterType first.
    /// </summary>
    public void OnNextHelicopterClicked()
    {
        available = HelicopterDataController.Instance().GetHelicoptersOfType(m_desiredHelicopterType);

        if (available.Count == 0)
        {
            return;
        }

        unselected = available.FindAll(a => !m_previouslySelected.Contains(a));

        // If they are all excluded, clear exclusion list.
        if (unselected.Count == 0)
        {
            m_previouslySelected.Clear();
            unselected = available;
        }

        Quaternion location = m_locationData.GetCoords();

        // Nearest candidate by globe distance from the location, picked by GetMin with the
        // distance as its key.
        next = unselected.GetMin(a => Globe.Instance().GetDistance(location, a.GetCurrentCoords()));

        m_previouslySelected.Add(next);

        // The helicopter already selected is skipped. It is now marked as picked, so the recursive
        // call chooses another: with A selected and B also available, A is marked and the
        // recursion picks B. With a single helicopter, nothing happens.
        if (next == FrontEndStateController.Instance().GetSelectedHelicopter())
        {
            if (available.Count > 1)
            {
                OnNextHelicopterClicked();
            }
            return;
        }

        FrontEndStateController.Instance().OnHelicopterSelected(next);

        GlobeController.Instance().AutoSpinToLocation(next.GetCurrentCoords());
    }

    public void Init(int locationId)
    {
        if (locationId < 0)
        {
            m_showHide.Hide();
            return;
        }

        GlobeLocationData data = GlobeDataController.Instance().GetLocationData(locationId);
        Init(data);
    }

    public void Init(GlobeLocationData data)
    {
        if (data == null || data.IsHelicopterOnRoute())
        {
            m_showHide.Hide();
            return;
        }

        m_locationData = data;

        m_previouslySelected.Clear();

        LocationMissionUtils.eLocationState state = LocationMissionUtils.CalculateLocationState(m_locationData);
        List<LocationMissionUtils.eHelicopterTypes> helicopterTypes = new List<LocationMissionUtils.eHelicopterTypes>(LocationMissionUtils.GetUsableHelicopterTypes(state));

        if (helicopterTypes.Count == 0)
        {
            m_showHide.Hide();
            return;
        }

        // Only the first usable type decides the state; a value none of these cases match leaves
        // the desired type as the previous Init set it.
        switch (helicopterTypes[0])
        {
            case LocationMissionUtils.eHelicopterTypes.A_GROUND_ASSAULT:
                m_helicopterType.SetState("GroundAssault");
                m_desiredHelicopterType = HelicopterData.eType.SQUAD;
                break;
            case LocationMissionUtils.eHelicopterTypes.B_AIR_ATTACK:
                m_helicopterType.SetState("AirAttack");
                m_desiredHelicopterType = HelicopterData.eType.AIRSTRIKE;
                break;
            case LocationMissionUtils.eHelicopterTypes.C_CLEANUP:
                m_helicopterType.SetState("Cleanup");
                m_desiredHelicopterType = HelicopterData.eType.CLEANUP;
                break;
        }

        List<HelicopterData> available = HelicopterDataController.Instance().GetHelicoptersOfType(m_desiredHelicopterType);

        if (available.Count == 0)
        {
            m_showHide.Hide();
            return;
        }

        gameObject.SetActive(true);
        m_showHide.Show();
    }

}

/*
 * Shows one Researchable either as a research button or as an in-progress timer. Init binds the
 * item and builds the view. Update then polls every frame and reruns SetState whenever the item's
 * state or the player's research point total changes. While researching, it refreshes the progress
 * slider, the remaining-time label and the zomberries finish button. OnResearchClicked spends
 * points and starts research. OnZomberriesPaidForUpgrade logs an analytics event and finishes the
 * research instantly.
 */
using System.Collections.Generic;
using UnityEngine;

class ResearchableWidget : MonoBehaviour
{
    Researchable m_reserachable;

    GameObject m_researchableState;

    GameObject m_researchingState;

    UILabel m_levelETALabel;
    UISlider m_levelSlider;
    ZomberriesButton m_zomberriesButton;

    /// <summary>
    /// State machine on the ResearchableState child; SetState switches it between "Unavailable" and
    /// "UpgradeButton".
    /// </summary>
    SimpleStateMachine m_lockedState;

    /// <summary>
    /// Point total seen by the last SetState; Update compares against it to notice points being
    /// gained or spent.
    /// </summary>
    int m_numAvailablePoints = -1;
    Researchable.eState m_state;

    void Awake()
    {
        m_researchableState = GameObjectUtils.FindChildGameObject(transform, "ResearchableState");
        m_researchingState = GameObjectUtils.FindChildGameObject(transform, "ResearchingState");

        m_levelSlider = m_researchingState.GetComponentInChildren<UISlider>();
        m_levelETALabel = GameObjectUtils.GetChildComponent<UILabel>(m_researchingState.transform, "LevelETALabel", true);
        m_zomberriesButton = m_researchingState.GetComponentInChildren<ZomberriesButton>();

        m_lockedState = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform, "ResearchableState", true);
    }

    public void Init(Researchable researchable)
    {
        m_reserachable = researchable;
        SetState(m_reserachable.GetState());

        // Runs one Update straight away so the researching timer is filled in now rather than on
        // the next frame.
        Update();
    }

    void Update()
    {
        Researchable.eState newState = m_reserachable.GetState();

        // Check to see if state changed or if we can afford all the upgrades
        if (newState != m_state || m_numAvailablePoints != PlayerData15.Instance().GetNumResearchPoints())
        {
            // Example: with a cost of 5 and 3 points the view shows "Unavailable"; once points
            // reach 5 the stored 3 no longer matches, and SetState switches to "UpgradeButton".
            SetState(newState);
        }

        if (m_state == Researchable.eState.RESEARCHING)
        {
            // Update research timer and zomberries button
            m_levelSlider.value = m_reserachable.GetUpgradeTimePercentage();
            m_zomberriesButton.SetNumZomberriesNeeded(m_reserachable.GetNumZomberriesToFinish(), "Finish Research");

            m_levelETALabel.text = NGUIUtils.GetNiceTime(m_reserachable.GetRemainingTime());
        }
    }


    void OnZomberriesPaidForUpgrade()
    {
        Dictionary<string, string> dict = AnalyticsTracker.Instance().GetParamsDictionary();
        dict.Add("TimeInMinutes", TimeData.Instance().GetTotalMinutesPlayed().ToString());
        dict.Add("StageTimeInHours", MathUtils.SecondsToHours(TimeData.Instance().GetTotalStageTimePlayed()).ToString());
        dict.Add("Item", m_reserachable.GetItemName());
        dict.Add("UnlockNumber", m_reserachable.GetResearchableNumber().ToString());

        // Parameters are added to the tracker's dictionary before logging: total minutes played,
        // stage time converted from seconds to hours, item name and researchable number.
        AnalyticsTracker.Instance().LogEvent("GoldPaidForResearch", dict);
        m_reserachable.InstantFinish(false);
    }

    void OnResearchClicked()
    {
        int maxToBeResearched = m_reserachable.m_researchPoints;
        // Research starts only when the whole cost is covered; otherwise the click does nothing.
        // Points are spent before StartResearch, and the next Update picks up the new state.
        if (maxToBeResearched <= PlayerData15.Instance().GetNumResearchPoints())
        {
            PlayerData15.Instance().SpendResearchPoints(m_reserachable);

            m_reserachable.StartResearch();
        }
    }

    void SetState(Researchable.eState state)
    {
        m_state = state;
        // Stored together with the state so that Update's change check compares against the values
        // this view was built from.
        m_numAvailablePoints = PlayerData15.Instance().GetNumResearchPoints();

        // Set state active states
        m_researchableState.SetActive(m_state == Researchable.eState.RESEARCHABLE);
        m_researchingState.SetActive(m_state == Researchable.eState.RESEARCHING);

        if (m_state == Researchable.eState.RESEARCHABLE)
        {
            int maxToBeResearched = m_reserachable.m_researchPoints;

            // Check if button should be activated or locked
            if(maxToBeResearched > m_numAvailablePoints)
            {
                m_lockedState.SetState("Unavailable", false);
            }
            else
            {
                m_lockedState.SetState("UpgradeButton", false);
            }

            // The cost label is written under whichever state object is now current, so both
            // "Unavailable" and "UpgradeButton" show it.
            NGUIUtils.SetChildLabel(m_lockedState.GetCurrentStateTransform(), "RPLabel", "" + maxToBeResearched);
        }
    }
}

/*
 * Shows a protection-mission panel for a location: briefing text, credit and research rewards, and
 * a live countdown. The id overload hides the widget for negative ids; otherwise it looks up the
 * location and passes it to the data overload. That overload hides the widget for null or
 * non-protection locations, or stores the location and fills the labels. Update redraws the time
 * label from the stored location every frame.
 */
using UnityEngine;

class ProtectionCityStatusWidget : MonoBehaviour
{
    UILabel m_timeLabel;
    private ShowHideWidget m_showHide;

    GlobeLocationData m_locationData;

    void Awake()
    {
        m_timeLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_TimeLabel");
        m_showHide = gameObject.GetComponent<ShowHideWidget>();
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
        if (data == null || !data.IsProtectionMission())
        {
            m_showHide.Hide();
            return;
        }

        // Stored only after the checks pass; Update does nothing until a location has been stored.
        m_locationData = data;

        if (m_locationData.IsInfected())
        {
            NGUIUtils.SetChildLabel(transform, "CODE_BriefingLabel", Localization.Get("TEXT_Protection_Infected"));
        }
        else
        {
            NGUIUtils.SetChildLabel(transform, "CODE_BriefingLabel", Localization.Get("TEXT_ProtectionMission_Brief"));
        }

        GlobeProtectionMissionData mission = GlobeProtectionMissionDataController.Instance().GetMissionSpec(m_locationData.GetProtectionMissionSpecIndex());

        // Rewards come from the mission spec chosen by the location's spec index, each prefixed
        // with "+".
        NGUIUtils.SetChildLabel(transform, "CODE_CreditsLabel", "+" + NGUIUtils.GetNiceCredits(mission.m_numCredits));
        NGUIUtils.SetChildLabel(transform, "CODE_ResearchLabel", "+" + mission.m_numResearchPoints);

        m_showHide.Show();
    }

    void Update()
    {
        if (m_locationData == null)
        {
            return;
        }

        // Infected locations show " -" instead of a countdown; the same string is passed to
        // GetNiceTime as its second argument.
        if (m_locationData.IsInfected())
        {
            m_timeLabel.text = " -";
        }
        else
        {
            m_timeLabel.text = NGUIUtils.GetNiceTime(m_locationData.GetProtectionMissionTime(), " -");
        }
    }
}

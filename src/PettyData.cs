/*
 * Stores small per-player UI state behind a static instance set in Awake. That state is the globe
 * view's longitude, latitude and zoom, plus flags recording which hints and help screens have been
 * shown and a tip counter. OnSerialise loads and saves all of it through one set of name-keyed
 * calls, and when saving it first copies the live globe view into the fields.
 */
using System.Xml.Serialization;
using UnityEngine;

public class PettyData : MonoBehaviour
{
    public float m_globeZoomScale;
    public float m_globeLong;
    public float m_globeLat;
    public bool m_playerHasSeenResearchHelp;
    public bool m_shownHeathPackHint;
    public bool m_playedThroughTutorial;
    public bool m_playerHasSeenLittlebirdHelp;
    public bool m_shownEliteSolderIAPReminder;
    public bool m_shownMeleeHint;
    public bool m_shownGrenadesHint;
    public bool m_shownResearchReminder;
    public bool m_shownUseAccelerationBarReminder;
    public int m_timesShownAccelerationBarTimeout;
    public bool m_shownRubEnemiesHint;
    public bool m_shownBreakDownInfectionsHint;
    public bool m_shownUseAccelerationBarWillRefillHint;
    public int m_tipNumber = 0;
    private static PettyData g_instance;

    private void Awake()
    {
        g_instance = this;
    }

    public static PettyData Instance()
    {
        return g_instance;
    }

    private void OnSerialise(HashTableSerialiser profile)
    {
        // Live globe values are captured only when writing and only if a GlobeController exists.
        // On load, the saved values are used as they are.
        if (profile.IsWriting() && (GlobeController.Instance() != null))
        {
            // A reading of exactly 0 is treated as unset and keeps the previously stored value.
            // For example, a live longitude of 0 never replaces a stored 35.
            if (GlobeController.Instance().GetLong() != 0f)
            {
                m_globeLong = GlobeController.Instance().GetLong();
            }
            if (GlobeController.Instance().GetLat() != 0f)
            {
                m_globeLat = GlobeController.Instance().GetLat();
            }
            if (GlobeController.Instance().GetZoomScale() != 0f)
            {
                m_globeZoomScale = GlobeController.Instance().GetZoomScale();
            }
        }
        // The same call handles both load and save, keyed by name, so adding a persisted field
        // needs one line here with its own key.
        profile.Serialise("m_globeZoomScale", ref m_globeZoomScale);
        profile.Serialise("m_globeLong", ref m_globeLong);
        profile.Serialise("m_globeLat", ref m_globeLat);
        profile.Serialise("m_playerHasSeenResearchHelp", ref m_playerHasSeenResearchHelp);
        profile.Serialise("m_shownHeathPackHint", ref m_shownHeathPackHint);
        profile.Serialise("m_playedThroughTutorial", ref m_playedThroughTutorial);
        profile.Serialise("m_playerHasSeenLittlebirdHelp", ref m_playerHasSeenLittlebirdHelp);
        profile.Serialise("m_shownEliteSolderIAPReminder", ref m_shownEliteSolderIAPReminder);
        profile.Serialise("m_shownMeleeHint", ref m_shownMeleeHint);
        profile.Serialise("m_shownGrenadesHint", ref m_shownGrenadesHint);
        profile.Serialise("m_shownResearchReminder", ref m_shownResearchReminder);
        profile.Serialise("m_shownRubEnemiesHint", ref m_shownRubEnemiesHint);
        profile.Serialise("m_shownUseAccelerationBarReminder", ref m_shownUseAccelerationBarReminder);
        profile.Serialise("m_timesShownAccelerationBarTimeout", ref m_timesShownAccelerationBarTimeout);
        profile.Serialise("m_shownBreakDownInfectionsHint", ref m_shownBreakDownInfectionsHint);
        profile.Serialise("m_tipNumber", ref m_tipNumber);
        profile.Serialise("m_shownUseAccelerationBarWillRefillHint", ref m_shownUseAccelerationBarWillRefillHint);
    }

    /// <summary>
    /// Reset clears the hint and help flags and the tip counter. It leaves the globe position and
    /// zoom, m_playedThroughTutorial and m_timesShownAccelerationBarTimeout unchanged.
    /// </summary>
    public void Reset()
    {
        m_playerHasSeenResearchHelp = false;
        m_shownHeathPackHint = false;
        m_playerHasSeenLittlebirdHelp = false;
        m_shownEliteSolderIAPReminder = false;
        m_shownMeleeHint = false;
        m_shownGrenadesHint = false;
        m_shownResearchReminder = false;
        m_shownRubEnemiesHint = false;
        m_shownUseAccelerationBarReminder = false;
        m_shownBreakDownInfectionsHint = false;
        m_shownUseAccelerationBarWillRefillHint = false;
        m_tipNumber = 0;
    }
}

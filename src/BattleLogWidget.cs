/*
 * Drives a one-line news ticker and a character dialog on the front end. RoundRobinUpdate, started
 * on transition in, runs one check per eligible frame, but only once 20 seconds have passed since
 * the last message: fifty single-location checks (trapped, being killed, evacuating, infection
 * close, funds ready) and then one soldier check. Messages from other widgets either replace the
 * ticker at once through the public ShowTickerText overloads or wait in m_queuedText for the loop.
 * Each shown message stores one goto target that OnGotoClicked uses to move the globe or open a
 * screen, and stamps m_lastShowMessageTime, which paces the whole loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class BattleLogWidget : MonoBehaviour
{
    /// <summary>
    /// Minimum seconds a message stays up before the loop may replace or hide it.
    /// </summary>
    const float QUICK_SHOW_MESSAGE_TIME = 3.0f;
    /// <summary>
    /// With nothing queued, a message stays up this long before the ticker is hidden.
    /// </summary>
    const float LONG_SHOW_MESSAGE_TIME = 5.0f;

    /// <summary>
    /// Location and soldier checks only run once this many seconds have passed since any message
    /// was shown.
    /// </summary>
    const float TIME_BETWEEN_LOCATION_MESSAGES = 20.0f;

    bool m_isEnabled = true;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance() returns null before Awake or after
    /// destruction.
    /// </summary>
    static BattleLogWidget g_instance = null;
    public static BattleLogWidget Instance()
    {
        return g_instance;
    }

    List<GlobeLocationData> m_locations;

    UILabelTicker m_battleLogTicker;
    GlobeLocationData m_gotoLocation;
    SoldierData m_gotoSoldier;
    HelicopterData m_gotoHelicopter;

    CharacterDialog m_characterDialog;
    bool m_isShowingButtons;

    ShowHideWidget m_showHide;
    AnimatedAlpha m_animatedAlpha;

    /// <summary>
    /// Index of the next soldier to check; it is only ever incremented, so each soldier is visited
    /// once.
    /// </summary>
    int m_soldierRR;
    /// <summary>
    /// Set to float.MaxValue once the whole roster has been visited, which stops soldier checks
    /// from then on.
    /// </summary>
    float m_timeToCheckSoldier;

    /// <summary>
    /// Index of the location checked last; CheckLocation advances it before reading and wraps it to
    /// 0.
    /// </summary>
    int m_locationRR;
    /// <summary>
    /// Starts far in the past so the first passes of RoundRobinUpdate are not held back by the
    /// pacing tests.
    /// </summary>
    float m_lastShowMessageTime = -1000.0f;

    /// <summary>
    /// Locations already announced for a condition; CheckLocation consults the killed, evacuating
    /// and infection-close lists so each is announced once, until its condition clears.
    /// </summary>
    List<GlobeLocationData> m_infectionCloseReported = new List<GlobeLocationData>(16);
    List<GlobeLocationData> m_civiliansEvacuatingReported = new List<GlobeLocationData>(16);
    List<GlobeLocationData> m_civiliansKilledReported = new List<GlobeLocationData>(16);
    List<GlobeLocationData> m_civiliansTrappedReported = new List<GlobeLocationData>(16);

    /// <summary>
    /// Messages waiting for RoundRobinUpdate; each is shown only after the current one has been up
    /// at least QUICK_SHOW_MESSAGE_TIME.
    /// </summary>
    List<QueuedText> m_queuedText = new List<QueuedText>();

    /// <summary>
    /// A pending message with one goto target; each constructor sets just one of location, soldier
    /// or helicopter and leaves the others null.
    /// </summary>
    private class QueuedText
    {
        public string m_text;
        public GlobeLocationData m_location;
        public SoldierData m_soldier;
        public HelicopterData m_helicopter;

        public QueuedText(string text, GlobeLocationData location)
        {
            m_text = text;
            m_location = location;
        }

        public QueuedText(string text, SoldierData soldier)
        {
            m_text = text;
            m_soldier = soldier;
        }

        public QueuedText(string text, HelicopterData helicopter)
        {
            m_text = text;
            m_helicopter = helicopter;
        }
    }


    void Awake()
    {
        m_battleLogTicker = GameObjectUtils.GetChildComponent<UILabelTicker>(transform, "BattleLogLabel");
        
        m_characterDialog = gameObject.GetComponentInChildren<CharacterDialog>();
        // Dialog starts hidden; ShowSmallCharacter and ShowSmallCharacterGoto bring it up later
        // through Init.
        m_characterDialog.Hide();

        m_showHide = GetComponentInChildren<ShowHideWidget>();
        m_animatedAlpha = GetComponentInChildren<AnimatedAlpha>();
        g_instance = this;
    }

    void OnDestroy()
    {
        g_instance = null;
    }

    /// <summary>
    /// Resets the ticker and dialog and, unless Disable was called, fetches the location list and
    /// starts the check loop.
    /// </summary>
    void OnTransitionInStarted()
    {
        m_animatedAlpha.alpha = 0;

        HideTicker();
        m_characterDialog.Hide();

        if (m_isEnabled)
        {
            m_locations = GlobeDataController.Instance().GetLocations();
            StartCoroutine(RoundRobinUpdate());
        }
    }

    void OnDisable()
    {
        // Stops RoundRobinUpdate; it restarts only on the next OnTransitionInStarted.
        StopAllCoroutines();
    }

    /// <summary>
    /// Permanent: with m_isEnabled false, OnTransitionInStarted no longer starts the loop and both
    /// character dialog calls do nothing.
    /// </summary>
    public void Disable()
    {
        StopAllCoroutines();
        m_isEnabled = false;
    }

    /// <summary>
    /// Toggles the button panel by playing one animation forwards or backwards.
    /// </summary>
    void OnShowClicked()
    {
        AnimationState state = animation["FE_BattleLogButtons"];

        if (m_isShowingButtons)
        {
            state.speed = -1.0f;
        }
        else
        {
            state.speed = 1.0f;
        }

        // The clip time is reset to the matching end only when nothing is playing; mid-play,
        // flipping the speed reverses the clip from where it is.
        if (!animation.isPlaying)
        {
            if (state.speed < 0.0f)
            {
                state.time = state.length;
            }
            else
            {
                state.time = 0.0f;
            }
        }

        m_isShowingButtons = !m_isShowingButtons;

        animation.Play("FE_BattleLogButtons");
    }

    IEnumerator RoundRobinUpdate()
    {
        int locationTurn = 0;

        while (m_isEnabled)
        {
            // Yields first so each pass, and so each check, happens on its own frame.
            yield return 0;

            if (Time.time - m_lastShowMessageTime > TIME_BETWEEN_LOCATION_MESSAGES)
            {
                // Fifty location checks run, then one soldier check, and then the count restarts
                // at 0.
                if (locationTurn < 50)
                {
                    CheckLocation();

                    locationTurn++;
                }
                else
                {
                    CheckSoldiers();
                    locationTurn = 0;
                }
            }

            // Don't show a new message quickly
            while (Time.time - m_lastShowMessageTime < QUICK_SHOW_MESSAGE_TIME ||
                  (Time.time - m_lastShowMessageTime < LONG_SHOW_MESSAGE_TIME &&
                   m_queuedText.Count == 0))
            {
                yield return 0;
            }

            // After the wait, a queued message takes over the ticker; otherwise the current one is
            // hidden. Shown at t=100 with an item queued, the queued text appears at about t=103;
            // with nothing queued, the ticker hides at about t=105.
            if (m_queuedText.Count > 0)
            {
                // The QueuedText overload restores the goto target that was saved with the text.
                ShowTickerText(m_queuedText.PopFront());
            }
            else
            {
                HideTicker();
            }
        }
    }

    /// <summary>
    /// Returns true when a message was shown; each call examines at most one soldier.
    /// </summary>
    bool CheckSoldiers()
    {
        // Soldier checks return early until Time.time passes m_timeToCheckSoldier.
        if (Time.time < m_timeToCheckSoldier)
        {
            return false;
        }

        List<SoldierData> soldiers = SoldierRoster.Instance().m_soldiers;

        // Past the end of the roster, soldier checks are switched off by pushing the wait time to
        // float.MaxValue.
        if (m_soldierRR >= soldiers.Count)
        {
            m_timeToCheckSoldier = float.MaxValue;
            return false;
        }

        SoldierData soldier = soldiers[m_soldierRR];
        m_soldierRR++;

        // An available upgrade is checked first; its goto target is the soldier, so clicking opens
        // the training screen.
        if (soldier.HasAvailableUpgrade())
        {
            if (BuildSettings.UseLocalisedStrings())
            {
                ShowTickerText(string.Format(Localization.Get("TEXT_Soldier_To_Train"), soldier.GetName()), soldier);
            }
            else
            {
                ShowTickerText(soldier.GetName() + " is available to train.", soldier);
            }
            return true;
        }

        // Health below 0.3 while on a mission; the goto target is the soldier's helicopter, so
        // clicking moves the globe to it.
        if (soldier.GetHealth() < 0.3f &&
            soldier.IsOnMission())
        {
            HelicopterData helicopter = HelicopterDataController.Instance().GetHelicopter(soldier.GetHelicopterID());
            if (BuildSettings.UseLocalisedStrings())
            {
                ShowTickerText(string.Format(Localization.Get("TEXT_Soldier_Seriously_Injured"), soldier.GetName()), helicopter);
            }
            else
            {
                ShowTickerText(soldier.GetName() + " is seriously injured. Medication is available at base.", helicopter);
            }
            return true;
        }

        return false;
    }

    bool CheckLocation()
    {
        // Increments before reading and wraps; with 4 locations the index runs 1, 2, 3, 0, 1.
        m_locationRR++;
        if (m_locationRR >= m_locations.Count)
        {
            m_locationRR = 0;
        }
        GlobeLocationData location = m_locations[m_locationRR];

        // The population conditions below are reported only while GetCurrentPopulation is above
        // 0.2; 0.15 counts as not alive.
        bool alive = location.GetCurrentPopulation() > 0.2f;


        // Population TRAPPED
        if (location.IsPopulationTrapped() && alive)
        {
            m_civiliansTrappedReported.Add(location);

            if (BuildSettings.UseLocalisedStrings())
            {
                ShowTickerText(string.Format(Localization.Get("TEXT_People_Trapped"), location.GetLocationName()), location);
            }
            else
            {
                ShowTickerText("The people of " + location.GetLocationName() + " are trapped!", location);
            }
            
            return true;
        }
        // Reached only when the location is not both trapped and alive, so it leaves the trapped
        // list here.
        m_civiliansTrappedReported.Remove(location);

        // Population dying
        if (location.IsLinkedToZomPod() && location.GetInfectionLevel() > 0.01f && alive)
        {
            // Stays in the list while the condition holds; the else branch removes it once the
            // condition clears, which allows a new announcement later.
            if (!m_civiliansKilledReported.Contains(location))
            {
                m_civiliansKilledReported.Add(location);

                if (BuildSettings.UseLocalisedStrings())
                {
                    ShowTickerText(string.Format(Localization.Get("TEXT_People_Being_Killed"), location.GetLocationName()), location);
                }
                else
                {
                    ShowTickerText("The people of " + location.GetLocationName() + " are being killed...", location);
                }
                
                return true;
            }
        }
        else
        {
            m_civiliansKilledReported.Remove(location);
        }

        // Population evacuating
        if (location.IsEvacuating() && alive)
        {
            if (!m_civiliansEvacuatingReported.Contains(location))
            {
                m_civiliansEvacuatingReported.Add(location);

                if (BuildSettings.UseLocalisedStrings())
                {
                    ShowTickerText(string.Format(Localization.Get("TEXT_City_Evacuating"), location.GetLocationName()), location);
                }
                else
                {
                    ShowTickerText(location.GetLocationName() + " is evacuating...", location);
                }
                
                return true;
            }
        }
        else
        {
            m_civiliansEvacuatingReported.Remove(location);
        }

        // Infection close
        if (!location.IsInfected())
        {
            // Only uninfected protection or outbreak-waiting locations are watched; an incoming
            // link infection above 0.7 counts as close.
            if (location.IsProtectionMission() || location.IsOutbreakWaiting())
            {
                bool close = location.GetMaxIncomingLinkInfection() > 0.7f;
                if (!m_infectionCloseReported.Contains(location))
                {
                    if (close)
                    {
                        m_infectionCloseReported.Add(location);

                        if (BuildSettings.UseLocalisedStrings())
                        {
                            ShowTickerText(string.Format(Localization.Get("TEXT_City_Infection_Close"), location.GetLocationName()), location);
                        }
                        else
                        {
                            ShowTickerText("The infection is getting close to  " + location.GetLocationName() + ".", location);
                        }                        
                        
                        return true;
                    }
                }
                else if (!close)
                {
                    m_infectionCloseReported.Remove(location);
                }
            }
        }

        // Funds to collect
        if (!location.IsInfected() &&
            location.IsProtectionMission() &&
            location.IsPaydayReady())
        {
            // Funds messages have no reported list, so a ready payday is announced each time a
            // check reaches this location without an earlier return.
            if (BuildSettings.UseLocalisedStrings())
            {
                ShowTickerText(string.Format(Localization.Get("TEXT_City_Funds_To_Collect"), location.GetLocationName()), location);
            }
            else
            {
                ShowTickerText(location.GetLocationName() + " has funds to collect.", location);
            }
            return true;
        }
            
        return false;
    }

    /// <summary>
    /// Shared core of the overloads: sets the text, clears all goto targets, stamps the show time
    /// used for pacing and shows the ticker; the public overloads then set their one target.
    /// </summary>
    private void ShowTickerText(string text)
    {
        m_battleLogTicker.SetText(text);
        m_gotoLocation = null;
        m_gotoSoldier = null;
        m_gotoHelicopter = null;
        m_lastShowMessageTime = Time.time;
        m_showHide.Show();
    }

    private void ShowTickerText(QueuedText text)
    {
        m_battleLogTicker.SetText(text.m_text);
        m_gotoLocation = text.m_location;
        m_gotoSoldier = text.m_soldier;
        m_gotoHelicopter = text.m_helicopter;
        m_lastShowMessageTime = Time.time;
        m_showHide.Show();
    }

    public void ShowTickerText(string text, GlobeLocationData location)
    {
        // Called before the assignment because the core clears every goto target.
        ShowTickerText(text);
        m_gotoLocation = location;
    }

    public void ShowTickerText(string text, SoldierData soldier)
    {
        ShowTickerText(text);
        m_gotoSoldier = soldier;
    }

    public void ShowTickerText(string text, HelicopterData helicopter)
    {
        ShowTickerText(text);
        m_gotoHelicopter = helicopter;
    }

    /// <summary>
    /// Queued text is shown only by RoundRobinUpdate, so nothing appears while that loop is not
    /// running.
    /// </summary>
    public void QueueTickerText(string text, GlobeLocationData location)
    {
        m_queuedText.Add(new QueuedText(text, location));
    }

    public void QueueTickerText(string text, SoldierData soldier)
    {
        m_queuedText.Add(new QueuedText(text, soldier));
    }

    public void QueueTickerText(string text, HelicopterData helicopter)
    {
        m_queuedText.Add(new QueuedText(text, helicopter));
    }

    /// <summary>
    /// Clears the goto targets together with hiding, leaving OnGotoClicked nothing to act on.
    /// </summary>
    private void HideTicker()
    {
        m_gotoLocation = null;
        m_gotoSoldier = null;
        m_gotoHelicopter = null;
        m_showHide.Hide();
    }

    /// <summary>
    /// Ignored while the ticker is animating or hidden; otherwise the first non-null target wins,
    /// in the order location, soldier, helicopter.
    /// </summary>
    public void OnGotoClicked()
    {
        if (m_showHide.IsBusy() || m_showHide.IsHidden())
        {
            return;
        }

        if (m_gotoLocation != null)
        {
            GlobeController.Instance().SetTarget(m_gotoLocation.GetCoords(), 0.1f);
            return;
        }

        if (m_gotoSoldier != null)
        {
            FrontEndStateController.Instance().SetSelectedSoldier(m_gotoSoldier);
            FrontEndStateController.Instance().PushScreen("SoldierTrainingScreen");
            return;
        }

        if (m_gotoHelicopter != null)
        {
            GlobeController.Instance().SetTarget(m_gotoHelicopter.GetCurrentCoords(), 0.1f);
            return;
        }

        Debug.LogError("No goto object set");
    }

    public void ShowSmallCharacter(string message, bool tickerText = true, float autoContinueAfterTime = 0.0f)
    {
        // Shown only while active in the hierarchy and not disabled; the time stamp also holds
        // back the next ticker check by 20 seconds.
        if (gameObject.activeInHierarchy && m_isEnabled)
        {
            m_characterDialog.Init(message, tickerText, autoContinueAfterTime);
            m_lastShowMessageTime = Time.time;
        }
    }

    public void ShowSmallCharacterGoto(string message, string gotoText, ContinueCallback callback, bool tickerText = true, float autoContinueAfterTime = 0.0f)
    {
        if (gameObject.activeInHierarchy && m_isEnabled)
        {
            m_characterDialog.Init(message, tickerText, autoContinueAfterTime, gotoText, callback);
            m_lastShowMessageTime = Time.time;
        }
    }

    public void CloseAll()
    {
        m_characterDialog.Hide();
    }
}

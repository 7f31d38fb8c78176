/*
 * Runs an extermination mission. A coroutine waits for the local player, spawns the landing
 * aircraft and sets the intro text by pod count. Update keeps the mission idle until that aircraft
 * has landed, which starts the shared GameState and its timer. After that, each frame refreshes
 * the pod count on the HUD and compass, then checks for squad death, extraction and time running
 * out, and each of these sets a results countdown. Below 30 seconds it calls the attached
 * GameModeExtractionLogic, and clearing every pod marks that objective complete.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ExterminateMode : MonoBehaviour
{
    const float TARGET_PERCENTAGE          = 0.1f;
    const float SUCCESS_TARGET_PERCENTAGE  = 0.3f;

    GameModeTimer m_timer;

    GameModeExtractionLogic m_extractionLogic;
    GameState m_gameState;

    OspreyDropOff m_dropOffSetPiece;

    ZomPodController m_zomPodController;

    /// <summary>
    /// -1 means no count has been shown yet, so the first ResetObjectiveWidget call always
    /// refreshes the widgets but skips the pods-remaining popup.
    /// </summary>
    int m_numPodsRemaining = -1;

    /// <summary>
    /// Seconds left before results may be recorded; it only counts down once m_finished is set.
    /// </summary>
    float m_resultsTimer;
    bool m_finished;

    bool m_fiveRemainingMessageShown;
    bool m_completeMessageShown;

    bool m_helicopterTriggered = false;

    void  Awake()
    {
        // All three helpers live on this same object, and Update polls the extraction logic and
        // game state directly through these fields.
        m_extractionLogic   = gameObject.AddComponent<GameModeExtractionLogic>();
        m_gameState         = gameObject.AddComponent<GameState>();
        // The mission's time limit: GameModeTimer's default of 5 minutes.
        m_timer             = gameObject.AddComponent<GameModeTimer>();
        m_timer.SetTime(5.0f * 60.0f);
    }

    /// <summary>
    /// Runs as a coroutine because the local player may not exist yet; yielding 0 retries every
    /// frame.
    /// </summary>
    IEnumerator Start()
    {
        // Wait for player
        while (LocalPlayer.Instance() == null)
        {
            yield return 0;
        }

        LocalPlayer player = LocalPlayer.Instance();

        GameObject landingOspreyPrefab = Resources.Load("IntroOutro/LandingOsprey", typeof(GameObject)) as GameObject;
        // The landing aircraft spawns at the player's position and facing, and Update treats its
        // OspreyDropOff landing as the start of the mission.
        GameObject osprey = Instantiate(landingOspreyPrefab, player.transform.position, player.transform.rotation) as GameObject;

        m_dropOffSetPiece = osprey.GetComponentInChildren<OspreyDropOff>();

        m_zomPodController = ZomPodController.Instance();

        // Ten or more pods picks the heavy-infection intro and passes true as the second argument;
        // fewer pods picks the lighter text and passes false.
        if (m_zomPodController.GetTotalNumZomPods() >= 10)
        {
            if (BuildSettings.UseLocalisedStrings())
            {
                m_dropOffSetPiece.SetIntroMessage(Localization.Get("TEXT_Intro_Extermination_Heavy"), true);
            }
            else
            {
                m_dropOffSetPiece.SetIntroMessage("The area is heavily infected. Try and kill as many Pods as you can but don't push too far if things get too much.", true);        
            }
        }
        else
        {
            if (BuildSettings.UseLocalisedStrings())
            {
                m_dropOffSetPiece.SetIntroMessage(Localization.Get("TEXT_Intro_Extermination_Weak"), false);
            }
            else
            {
                m_dropOffSetPiece.SetIntroMessage("Let's kill as many Pods as we can.", false);
            }
        }

        // With seven or fewer pods in total this flag starts set, so Update's five-remaining check
        // leaves it unchanged.
        m_fiveRemainingMessageShown = m_zomPodController.GetTotalNumZomPods() <= 7;

        if (ObjectiveWidget.Instance() != null)
        {
            ObjectiveWidget.Instance().SetIcon(eMode.EXTERMINATE);
        }
        
        TrackedObject<HudWidget_MissionObjective>.ForEach((a) => { a.SetObjective(Localization.Get("TEXT_ObjectiveExterminate")); });

        ResetObjectiveWidget();
    }

    void ResetObjectiveWidget()
    {
        // Work happens only when the count differs from the last one shown, so calling this every
        // frame costs just a controller query until a pod dies.
        int numPodsRemaining = m_zomPodController.GetNumZomPodsRemaining();

        if (m_numPodsRemaining != numPodsRemaining)
        {
            if (ObjectiveWidget.Instance() != null)
            {
                ObjectiveWidget.Instance().SetPrimaryText(numPodsRemaining.ToString());
            }

            TrackedObject<HudWidget_MissionObjective>.ForEach((a) => 
                {
                    a.SetRemaining(numPodsRemaining, 0);
                });

            // Show remaining
            CompassWidget.Instance().ClearObjectiveLocations();
            ZomPod[] zomPods = ZomPodController.Instance().m_zomPods.ToArray();
            for (int i = 0; i < zomPods.Length; i++)
            {
                CompassWidget.Instance().AddObjectiveLocation(zomPods[i].transform.position);
            }

            // There is no popup on the first refresh (stored count -1) or when the last pod dies,
            // because Update shows the return message for zero. For example, going from 3 pods to
            // 2 shows the X-remaining text with 2.
            if (m_numPodsRemaining != -1 && numPodsRemaining != 0)
            {
                if (numPodsRemaining == 1)
                {
                    string message = Localization.Get("TEXT_Hud_Msg_One_Zompod_Remaining");
                    HudWidget_PopupMessage.Instance().AddPrimaryMessage(message, 2.0f, HudWidget_PopupMessage.MessageType.NEUTRAL);
                }
                else
                {
                    string message = Localization.Get("TEXT_Hud_Msg_X_Zompods_Remaining", numPodsRemaining);
                    HudWidget_PopupMessage.Instance().AddPrimaryMessage(message, 2.0f, HudWidget_PopupMessage.MessageType.NEUTRAL);
                }
            }

            m_numPodsRemaining = numPodsRemaining;
        }
    }

    void Update()
    {
        // Nothing else runs until the drop-off reports landing, and the null check also covers
        // frames before Start has spawned it. SetStarted starts the countdown timer.
        if (!m_gameState.HasStarted())
        {
            // Has player 'landed' - if not break
            if (m_dropOffSetPiece != null && m_dropOffSetPiece.HasLanded())
            {
                m_gameState.SetStarted();
            }
            else
            {
                return;
            }
        }

        int numPodsRemaining = m_zomPodController.GetNumZomPodsRemaining();

        ResetObjectiveWidget();

        // Finished?
        if (m_finished)
        {
            // Results wait until the countdown is negative. Then either the player was not
            // extracted or the helicopter took off more than 2.5 seconds ago, so the take-off is
            // seen first.
            if (m_resultsTimer < 0)
            {
                if ((!m_extractionLogic.IsPlayerExtracted()) || (m_extractionLogic.HasHelicopterTakenOff() && m_extractionLogic.GetTimeSinceHelicopterTakeOff() > 2.5f))
                {
                    // Assess reward
                    float progress = numPodsRemaining / (float)m_zomPodController.GetTotalNumZomPods();
                    ExterminationResults result = new ExterminationResults(CurrentMissionSetup.Instance().GetProgressionLevel(), progress * CurrentMissionSetup.Instance().GetProgressionLevel());
                    result.m_progress = m_zomPodController.GetTotalNumZomPods() - numPodsRemaining;
                    result.m_target = m_zomPodController.GetTotalNumZomPods();

                    CurrentMissionResults.Instance().MissionFinished(result, m_extractionLogic.IsPlayerExtracted());

                    FEFlowController.Instance().SendFlowEvent("ON_RESULTS");
                
                    // Disabling the component stops Update, so the results and the flow event are
                    // sent once.
                    enabled = false;
                }
            }

            m_resultsTimer -= Time.deltaTime;

            return;
        }

        // These checks can all fire in the same frame, and the later one's timer wins, so a
        // time-up after extraction leaves 5 seconds rather than 7.
        if (LocalSoldierController.Instance().AreAllDeadAndNotRevivable())
        {
            m_finished = true;
            m_resultsTimer = 3.0f;
        }

        // Has the player been extracted?
        if (m_extractionLogic.IsPlayerExtracted())
        {
            m_finished = true;
            m_resultsTimer = 7.0f;

            m_gameState.SetFinished();
        }

        // Check if we've run out of time
        if (m_timer != null && m_timer.GetTimeToExtraction() < 0)
        {
            // OnTimeUp forwards to the pickup component; the time stays negative from here on
            // because GameModeTimer does not clamp it.
            m_extractionLogic.OnTimeUp();
            m_finished = true;
            m_resultsTimer = 5.0f;
        }

        // Have we crossed over the timer threshold?
        if (m_timer != null)
        {
            float time = m_timer.GetTimeToExtraction();
            // Fires only on the frame whose next step would cross 30 seconds. For example, 30.01
            // with a 0.016 step gives 29.994, so the message shows once as the timer falls.
            if (time > 30.0f && (time - Time.deltaTime) <= 30.0f)
            {
                if (MessageManager2d.Instance() != null)
                {
                    MessageManager2d.Instance().AddPrimaryMessage(Localization.Get("TEXT_Hud_Msg_Extraction_In_30_Seconds"), 3.0f);
                }
            }

            // This runs every frame under 30 seconds, but CallForExtraction ignores every call
            // after the first because of its own trigger flag.
            if (time < 30.0f && !m_helicopterTriggered)
            {
                m_extractionLogic.CallForExtraction(false, false);
            }
        }

        if (!m_fiveRemainingMessageShown && numPodsRemaining == 5)
        {
            m_fiveRemainingMessageShown = true;
        }

        // Clearing every pod shows the return message once and lets the extraction logic report
        // the objective as complete.
        if (!m_completeMessageShown && numPodsRemaining == 0)
        {
            ShowHelpMessage(Localization.Get("TEXT_Hud_Msg_Return_To_Heli"), 7.0f);
            m_completeMessageShown = true;

            m_extractionLogic.SetObjectiveComplete();
        }
    }

    /// <summary>
    /// Prefers the hint bar, falls back to the help message widget, and shows nothing if neither
    /// exists.
    /// </summary>
    void ShowHelpMessage(string text, float duration)
    {
        if (HintBar.Instance() != null)
        {
            HintBar.Instance().ShowHelp(text, duration);
        }
        else if (HudWidget_HelpMessage.Instance() != null)
        {
            HudWidget_HelpMessage.Instance().ShowMessage(text, duration);
        }
    }
}

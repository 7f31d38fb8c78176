/*
 * Drives the tutorial level. Awake adds the extraction logic and game-state components. The Start
 * coroutine waits for the player, HUD and extraction area, and spawns the landing aircraft. Once
 * the aircraft lands, Update starts UpdateTutorial, which steps through hints, tutorial screens
 * and the pod objective, then allows extraction. After death or extraction, Update runs a short
 * timer and then either restarts the level or removes the squad and moves on to the post-mission
 * story.
 */
using UnityEngine;
using System.Collections;

public class TutorialMode : MonoBehaviour
{
    /// <summary>
    /// Added as components in Awake so the other methods can use them from the first frame.
    /// </summary>
    private GameModeExtractionLogic m_extractionLogic;
    private GameState m_gameState;

    private OspreyDropOff m_dropOffSetPiece;
    private ZomPodController m_zomPodController;

    private TutorialWidget m_tutorials;

    private float m_resultsTimer;

    private bool m_finished;

    private bool m_firstZomPodKilled;

    private bool m_moveShown;
    private bool m_shootShown;

    /// <summary>
    /// Set when a tutorial screen opens; UpdateTutorial holds its first prompt until five seconds
    /// after it.
    /// </summary>
    private float m_lastTutorialTime;

    const float TARGET_PERCENTAGE = 0.1f;
    const float SUCCESS_TARGET_PERCENTAGE = 0.3f;


    public float TIME_SCALE_FADE_IN = 0.3f;
    public float TIME_SCALE_START_FADE_IN = 0.3f;

    void Awake()
    {
        m_extractionLogic = gameObject.AddComponent<GameModeExtractionLogic>();
        m_gameState = gameObject.AddComponent<GameState>();
    }

	// Use this for initialization
	IEnumerator Start()
    {
        // Each wait polls once a frame, so this coroutine can take several frames before the HUD,
        // extraction area and hints are ready.
        while (LocalPlayer.Instance() == null)
        {
            yield return 0;
        }

        LocalPlayer player = LocalPlayer.Instance();

        GameObject landingOspreyPrefab = Resources.Load("IntroOutro/LandingOsprey", typeof(GameObject)) as GameObject;
        // The aircraft is spawned at the player's pose, and its OspreyDropOff landing gates the
        // start of the tutorial in Update.
        GameObject osprey = Instantiate(landingOspreyPrefab, player.transform.position, player.transform.rotation) as GameObject;
        m_dropOffSetPiece = osprey.GetComponentInChildren<OspreyDropOff>();
        m_dropOffSetPiece.SetIntroMessage(string.Empty, false);
                
        m_zomPodController = ZomPodController.Instance();

        if(ObjectiveWidget.Instance() != null)
        {
            ObjectiveWidget.Instance().SetIcon(eMode.TUTORIAL);
        }
        ResetObjectiveWidget();

        while(HUDPanelController.Instance() == null)
        {
            yield return 0;
        }

        // Takes the first tutorial widget under the HUD panel, including inactive ones.
        m_tutorials = HUDPanelController.Instance().GetComponentsInChildren<TutorialWidget>(true)[0];

        while (m_extractionLogic.GetExtractionArea() == null)
        {
            yield return 0;
        }
        // Disabling the area makes it report the player as absent until UpdateTutorial enables it
        // after the last pod falls.
        m_extractionLogic.GetExtractionArea().enabled = false;

        Hints hints = LocalSoldierController.Instance().GetComponent<Hints>();
        hints.UseTheBoss();

        StartCoroutine(UpdateMapTutorial());
    }

    void ResetObjectiveWidget()
    {
    }

	// Update is called once per frame
	void Update()
    {
        // Update does nothing until Start has spawned the aircraft and it reports landed. The pod
        // controller is assigned in Start before that point.
        if (!m_gameState.HasStarted())
        {
            if ((m_dropOffSetPiece != null) && m_dropOffSetPiece.HasLanded())
            {
                StartCoroutine(UpdateTutorial());
                m_gameState.SetStarted();
            }
            else
            {
                return;
            }
        }

        int zomPodsLeft = m_zomPodController.GetNumZomPodsRemaining();       

        ResetObjectiveWidget();

        // Once finished, the timer counts down: 3 seconds after the squad dies, 7 after
        // extraction.
        if (m_finished)
        {
            if (m_resultsTimer < 0)
            {
                // A wiped squad restarts this same level.
                if (LocalSoldierController.Instance().AreAllDeadAndNotRevivable())
                {
                    Device.ClearShaderCache();
                    Application.LoadLevel(Application.loadedLevelName);
                }
                else if (!m_extractionLogic.IsPlayerExtracted() || (m_extractionLogic.HasHelicopterTakenOff() && m_extractionLogic.GetTimeSinceHelicopterTakeOff() > 2.5f))
                {          
                    Debug.Log("KILLING");
                    // the tutorial's own squad leaves the roster, survivors too
                    for (int i = 0; i < CurrentMissionSetup.Instance().GetNumSoldiers(); ++i)
                    {
                        // Each soldier in the current setup is reported killed before the setup is
                        // cleared.
                        SoldierData soldier = CurrentMissionSetup.Instance().GetSoldier(i);
                        Debug.Log("Killed "+soldier.name);
                        SoldierRoster.Instance().SoldierKilled(soldier);
                    }
                    CurrentMissionSetup.Instance().Clear();
                                        
                    FlowController.Instance().LoadPostMissionStory();
                    // Disabling stops Update, so the level load is requested only once.
                    enabled = false;
                }
            }

            m_resultsTimer -= Time.deltaTime;
            return;
        }

        // Death stops every tutorial coroutine. Extraction leaves them running and marks the game
        // state finished.
        if (LocalSoldierController.Instance().AreAllDeadAndNotRevivable())
        {
            m_finished = true;
            m_resultsTimer = 3.0f;
            StopAllCoroutines();      
        }
        if (m_extractionLogic.IsPlayerExtracted())
        {
            m_finished = true;
            // If both happen in the same frame, extraction's 7 seconds wins because it is assigned
            // second.
            m_resultsTimer = 7;
            m_gameState.SetFinished();
        }

        // ZomPod infection
        if (m_firstZomPodKilled == false)
        {
            // Fires only when exactly one pod is gone. For example, with 5 pods this needs 4 left,
            // so if two die in the same frame the infection hint is never shown.
            if (zomPodsLeft == m_zomPodController.GetTotalNumZomPods() - 1)
            {
                m_firstZomPodKilled = true;

                if (HintBar.Instance() != null)
                {
                    HintBar.Instance().ShowHelp(Localization.Get("TEXT_Pods_Infection"),8.0f);
                }
                else if (HudWidget_HelpMessage.Instance() != null)
                {
                    HudWidget_HelpMessage.Instance().ShowMessage(Localization.Get("TEXT_Pods_Infection"), 8.0f);
                }              
            }
        }
       
    }

    /// <summary>
    /// The main tutorial script. Each step waits on time, a dismissed popup or game progress before
    /// the next hint. It ends by enabling extraction and prompting for the extraction button.
    /// </summary>
    IEnumerator UpdateTutorial()
    {
        while(!m_dropOffSetPiece.HasLanded())
        {
            yield return 0;
        }

        LogTutorial("Pre-Tutorial level started");
        // Kill logging and the shoot tutorial run alongside the rest of this sequence.
        StartCoroutine(LogZompodKills());
        StartCoroutine(UpdateShootTutorial());

        yield return new WaitForSeconds(3.0f);
        while (true)
        {
            // Waits until five seconds have passed since a tutorial screen opened. Because that
            // time starts at zero, this usually passes at once.
            if (Time.time > m_lastTutorialTime + 5)
            {
                if (HudHelpPopUp.Instance() != null)
                {
                    HudHelpPopUp.Instance().ShowMessage(Localization.Get("TEXT_Tutorial_Lets_Go"), true);
                }
                while (HudHelpPopUp.Instance() != null && HudHelpPopUp.Instance().IsShowing())
                {
                    yield return 0;
                }
                // Unlike the later prompts, this one goes to both the popup and the help line, not
                // one or the other.
                if (HudWidget_HelpMessage.Instance() != null)
                {
                    HudWidget_HelpMessage.Instance().ShowMessage(Localization.Get("TEXT_Tutorial_Lets_Go"), 3.0f);
                }
                break;
            }
            yield return 0;
        }



        yield return new WaitForSeconds(3.0f);

        // Only sets the move flag, which the gate below waits for.
        StartCoroutine(UpdateMoveTutorial());        
        yield return new WaitForSeconds(10.0f);

        if (HintBar.Instance() != null)
        {
            HintBar.Instance().ShowHelp(Localization.Get("TEXT_Use_Map"), 8.0f);
        }
        else if (HudWidget_HelpMessage.Instance() != null)
        {
            HudWidget_HelpMessage.Instance().ShowMessage(Localization.Get("TEXT_Use_Map"), 8.0f);
        }

        while(HintBar.Instance() != null && HintBar.Instance().IsShowingMessage())
        {
            yield return 0;
        }

        yield return new WaitForSeconds(5.0f);
        // Polls every five seconds until both the move and shoot tutorials have run.
        while(!m_moveShown || !m_shootShown)
        {
            yield return new WaitForSeconds(5.0f);
        }
        
        if (HintBar.Instance() != null)
        {
            HintBar.Instance().ShowHelp(Localization.Get("TEXT_Control_Tutorials"), 8.0f);
        }
        else if (HudWidget_HelpMessage.Instance() != null)
        {
            HudWidget_HelpMessage.Instance().ShowMessage(Localization.Get("TEXT_Control_Tutorials"), 8.0f);
        }

        // The kill-first-pod prompt appears only if no pod has been killed yet. The sequence then
        // waits for the first kill plus three seconds.
        if (ZomPodController.Instance().GetNumZomPodsRemaining() == ZomPodController.Instance().GetTotalNumZomPods())
        {
            if (HudHelpPopUp.Instance() != null)
            {
                HudHelpPopUp.Instance().ShowMessage(Localization.Get("TEXT_Tutorial_Kill_First_Pod"), true);
            }
            else if (HudWidget_HelpMessage.Instance() != null)
            {
                HudWidget_HelpMessage.Instance().ShowMessage(Localization.Get("TEXT_Tutorial_Kill_First_Pod"), 3.0f);
            }

            while (ZomPodController.Instance().GetNumZomPodsRemaining() == ZomPodController.Instance().GetTotalNumZomPods())
            {
                yield return 0;
            }
            yield return new WaitForSeconds(3.0f);

        }

        StartCoroutine(UpdateMoveAndShootTutorial());

        // The compass hint first appears 10 seconds after this point and then every 20 seconds
        // until no pods remain.
        float timeout = Time.time + 10.0f * 1.0f;
        while (ZomPodController.Instance().GetNumZomPodsRemaining() != 0)
        {
            if (Time.time > timeout)
            {
                if (HintBar.Instance() != null)
                {
                    HintBar.Instance().ShowHelp(Localization.Get("TEXT_Follow_Compass"), 8.0f);
                }
                else if (HudWidget_HelpMessage.Instance() != null)
                {
                    HudWidget_HelpMessage.Instance().ShowMessage(Localization.Get("TEXT_Follow_Compass"), 8.0f);
                }
     
				timeout = Time.time + 20.0f * 1.0f;
            }
            yield return 0;
        }

        yield return new WaitForSeconds(3.0f);
        LogTutorial("All zompods killed");
        if (HudHelpPopUp.Instance() != null)
        {
            HudHelpPopUp.Instance().ShowMessage(Localization.Get("TEXT_Tutorial_All_Pods_Killed"), true);
        }
        else if (HudWidget_HelpMessage.Instance() != null)
        {
            HudWidget_HelpMessage.Instance().ShowMessage(Localization.Get("TEXT_Tutorial_All_Pods_Killed"), 3.0f);
        }


        // Only now can the player count as inside the extraction area.
        m_extractionLogic.GetExtractionArea().enabled = true;
        while (!m_extractionLogic.IsPlayerInArea())
        {
            yield return 0;
        }
        if (HudHelpPopUp.Instance() != null)
        {
            HudHelpPopUp.Instance().ShowMessage(Localization.Get("TEXT_Tutorial_Extraction_Button"), true);
        }
        else if (HudWidget_HelpMessage.Instance() != null)
        {
            HudWidget_HelpMessage.Instance().ShowMessage(Localization.Get("TEXT_Tutorial_Extraction_Button"), 3.0f);
        }
    }

    /// <summary>
    /// Opens the combined move and target tutorial five seconds after it is called. Game time is
    /// frozen and audio muted until the screen closes.
    /// </summary>
    IEnumerator UpdateMoveAndShootTutorial()
    {
        LogTutorial("Showing move and shoot tutorial");

        yield return new WaitForSeconds(5.0f);
        // The pause is requested right after the screen opens, and time is recorded for the
        // five-second gap in UpdateTutorial.
        m_tutorials.OnMovingTargetingClicked();       
        
        TimeScaleController.Instance().AddPauseRequest(gameObject, 0.0f);
        m_lastTutorialTime = Time.time;

        AudioManager.Instance().SetMix(0.0f);
        while(m_tutorials.IsShowingTutorial())
        {
            yield return 0;
        }
        AudioManager.Instance().SetMix(1.0f);
        // The pause is held for 30 more frames after the screen closes before it is released.
        for(int i = 0; i < 30; ++i)
        {
            yield return 0;
        }
        TimeScaleController.Instance().RemovePauseRequest(gameObject);
    }

    IEnumerator UpdateMoveTutorial()
    {
        m_moveShown = true;

        yield break;
    }

    /// <summary>
    /// The outer loop runs only once, because it always ends with yield break.
    /// </summary>
    IEnumerator UpdateShootTutorial()
    {        
        while(true)
        {
       

            // Waits until an enemy is within 10 units.
            while(EnemyUpdateController.Instance().GetClosestEnemyDistance() > 10.0f)
            {
                yield return 0;
            }
            // If time is frozen, it waits until time resumes plus one more second, so this screen
            // does not open over another pause.
            if (Time.timeScale == 0)
            {
                while (Time.timeScale == 0)
                {
                    yield return 0;
                }
                yield return new WaitForSeconds(1.0f);
            }

            LogTutorial("Showing shoot tutorial");
            m_tutorials.OnTargetingClicked();
            m_lastTutorialTime = Time.time;
            AudioManager.Instance().SetMix(0.0f);
            while(m_tutorials.IsShowingTutorial())
            {
                yield return 0;
            }
            AudioManager.Instance().SetMix(1.0f);
            for(int i = 0; i < 30; ++i)
            {
                yield return 0;
            }

            // Setting this releases the move-and-shoot gate in UpdateTutorial.
            m_shootShown = true;
            yield break;
        }
    }

    /// <summary>
    /// Logs one analytics event each time the remaining pod count changes, numbered by total minus
    /// remaining. For example, 6 total with 4 left logs kill 2. Two kills in the same frame produce
    /// a single event.
    /// </summary>
    IEnumerator LogZompodKills()
    {
        int zomPodsLeft = ZomPodController.Instance().GetNumZomPodsRemaining();

        while (zomPodsLeft > 0)
        {
            while(zomPodsLeft == ZomPodController.Instance().GetNumZomPodsRemaining())
            {
                yield return 0;
            }
            zomPodsLeft = ZomPodController.Instance().GetNumZomPodsRemaining();
            LogTutorial("Killed Zompod " + (ZomPodController.Instance().GetTotalNumZomPods() - zomPodsLeft).ToString());
        }
    }

    /// <summary>
    /// Samples the pod count, waits 45 seconds and checks again. The map hint is shown once, after
    /// the first window with no kills, and then the coroutine stops.
    /// </summary>
    IEnumerator UpdateMapTutorial()
    {
        while(true)
        {
            int zomPodsLeft = ZomPodController.Instance().GetNumZomPodsRemaining();
            yield return new WaitForSeconds(45.0f);
            if (zomPodsLeft == ZomPodController.Instance().GetNumZomPodsRemaining())
            {
                LogTutorial("Showing map & compass tutorial");
                if (HudHelpPopUp.Instance() != null)
                {
                    HudHelpPopUp.Instance().ShowMessage(Localization.Get("TEXT_Tutorial_Map_Button"), true);
                }
                else if (HudWidget_HelpMessage.Instance() != null)
                {
                    HudWidget_HelpMessage.Instance().ShowMessage(Localization.Get("TEXT_Tutorial_Map_Button"), 3.0f);
                }
                yield break;
            }
        }
    }

    /// <summary>
    /// The tracker's shared parameters are extended with the step name and the total minutes
    /// played, then sent as a TutorialSteps event.
    /// </summary>
    void LogTutorial(string action)
    {
        System.Collections.Generic.Dictionary<string, string> tempDict = AnalyticsTracker.Instance().GetParamsDictionary();
        tempDict.Add("TutorialEvent", action);
        tempDict.Add("TimeInMinutes", string.Empty + TimeData.Instance().GetTotalMinutesPlayed());
        AnalyticsTracker.Instance().LogEvent("TutorialSteps", tempDict);
    }
}

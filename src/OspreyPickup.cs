/*
 * Controls the extraction helicopter, which lands and waits for the soldiers and collected
 * civilians and then takes off. The state moves from LANDING to LANDED in OnLanded, to TIME_UP in
 * OnTimeUp and to LEAVING in HelicopterTakeOff. While landed or timed up, Update pulls collected
 * civilians toward the helicopter and counts those who reach it. Soldiers who get close are
 * deactivated, and the helicopter takes off once no soldier is left active and alive and every
 * collected civilian has boarded. After time is up it also takes off if the player leaves the
 * extraction area. The engine volume fades by distance every frame, whatever the state.
 */
using UnityEngine;

class OspreyPickup : MonoBehaviour
{
    enum eState
    {
        LANDING,
        LANDED,
        TIME_UP,
        LEAVING,
    }

    public GameObject m_camera;

    private PlayerControls m_controls;
    private ExtractionArea m_extractionArea;
    private ExtractionFlare m_extractionFlare;
    private LevelSpec m_levelSpec;

    private AudioSource m_audio = null;
    private GameObject m_helicopterModel;

    /// <summary>
    /// Defaults to LANDING, the first enum value, until OnLanded runs.
    /// </summary>
    private eState m_state;

    /// <summary>
    /// Counts civilians deactivated on reaching the helicopter; take-off needs it to equal the
    /// collected count.
    /// </summary>
    private int m_civiliansSaved;
    private bool m_playerInChopper = false;
    /// <summary>
    /// While set, soldiers in the area are moved onto the helicopter so the boarding distance test
    /// below catches them.
    /// </summary>
    private bool m_forcingPlayerIntoChopper = false;
    /// <summary>
    /// Stays at -1000 until HelicopterTakeOff records the time.
    /// </summary>
    private float m_helicopterTakeOffTime = -1000.0f;


    private void Awake()
    {
        string modelName;
        if (HelicopterDataController.Instance().GetNumHelicopters() > 0)
        {
            HelicopterData helo = HelicopterDataController.Instance().GetHelicopter(CurrentMissionSetup.Instance().GetHeloicopterID(), true);
            modelName = helo.m_modelName;
        }
        else
        {
            // Fallback model name, used only when the helicopter data table is empty.
            modelName = "Osprey";
        }

        GameObject helicopterModelResource = Resources.Load("Helicopters/" + modelName, typeof(GameObject)) as GameObject;
        m_helicopterModel = Instantiate(helicopterModelResource) as GameObject;
        m_helicopterModel.transform.parent = transform;
        m_helicopterModel.transform.localPosition = Vector3.back;
        m_helicopterModel.transform.localRotation = Quaternion.identity;
        m_helicopterModel.transform.localScale = Vector3.one;

        m_audio = gameObject.GetComponent<AudioSource>();
        m_audio.volume = 0.0f;
    }

    private void Start()
    {
        // Update reads m_extractionArea without a null check, so the scene needs an
        // ExtractionArea.
        m_extractionArea = FindObjectOfType(typeof(ExtractionArea)) as ExtractionArea;
        m_extractionFlare = FindObjectOfType(typeof(ExtractionFlare)) as ExtractionFlare;
        m_controls = PlayerControls.Instance();
        m_levelSpec = FindObjectOfType(typeof(LevelSpec)) as LevelSpec;
    }

    private void OnLanded()
    {
        if (m_extractionFlare != null)
        {
            GameObjectUtils.StopAllParticles(m_extractionFlare.transform,true );
        }
        
        m_state = eState.LANDED;
    }

    public void OnTimeUp()
    {
        m_state = eState.TIME_UP;
        ForcePlayerIntoChopper();
    }

    public bool IsLeaving()
    {
        return (m_state == eState.LEAVING);
    }

    public bool IsPlayerInChopper()
    {
        return m_playerInChopper;
    }

    public float GetHelicopterTakeOffTime()
    {
        return m_helicopterTakeOffTime;
    }

    public int GetNumCiviliansInChopper()
    {
        return m_civiliansSaved;
    }

    public bool IsEveryoneInChopper()
    {
        // The same condition Update uses to trigger take-off; with no collected civilians it
        // reduces to 0 == 0.
        return (m_playerInChopper && m_extractionArea.m_collectedCivilians.Count == m_civiliansSaved);
    }

    public void ForcePlayerIntoChopper()
    {
        m_forcingPlayerIntoChopper = true;
    }

    private void HelicopterTakeOff()
    {
        m_state = eState.LEAVING;
        m_helicopterTakeOffTime = Time.time;
        // Uses the legacy Animation component on this object to blend into the take-off clip.
        animation.CrossFade("Outro_TakeOff");
    }

    private void Update()
    {
        // In LANDING and LEAVING only the volume update below runs.
        if (m_state == eState.LANDED || m_state == eState.TIME_UP)
        {
            // Check for civillians entering the ctrigger
            ForceCiviliansIntoChopper();

            if (!m_playerInChopper)
            {
                if (LocalSoldierController.Instance().IsASoldierActive() && 
                    m_extractionArea.IsPlayerInArea())
                {
                    if (m_forcingPlayerIntoChopper )
                    {
                        LocalSoldierController.Instance().ForceAllSoldierPositions(transform.position);
                    }

                    for (int i = 0; i < LocalSoldierController.Instance().GetNumSoldiers(); i++)
                    {
                        LocalPlayer player = LocalSoldierController.Instance().GetSoldier(i);
                        // Squared distance: under 16 (4 m) starts forcing and under 5 (about 2.24
                        // m) boards. A soldier 3 m away gives 9, which starts forcing but does not
                        // board yet.
                        float dist = (player.transform.position - transform.position).sqrMagnitude;
                        if (dist < 4.0f * 4.0f)
                        {
                            ForcePlayerIntoChopper();
                        }
                        if (dist < 5.0f)
                        {
                            player.gameObject.SetActive(false);
                        }
                    }
                }

                // True when no managed soldier is both active and alive, so deactivated or dead
                // soldiers all count as aboard.
                bool playerInChopper = true;
                for (int i = 0; i < LocalSoldierController.Instance().GetNumSoldiers(); i++)
                {
                    LocalSoldierController.ManagedSoldier soldier = LocalSoldierController.Instance().GetManagedSoldier(i);
                    if (soldier.IsActive() && !soldier.IsDead())
                    {
                        playerInChopper = false;
                    }
                }
                
                m_playerInChopper = playerInChopper;
            }

            // Take-off returns at once; LEAVING then skips this block on later frames.
            if (m_playerInChopper && m_extractionArea.m_collectedCivilians.Count == m_civiliansSaved)
            {
                HelicopterTakeOff();
                return;
            }
            else if (m_state == eState.TIME_UP)
            {
                // test to see if the player is in the ctrigger area
                if (!m_forcingPlayerIntoChopper && 
                    m_extractionArea.IsPlayerInArea() && !m_playerInChopper )
                {
                    // Force the player to get control so the scientists inside it
                    m_forcingPlayerIntoChopper = true;
                    m_controls.m_ignorePlayerInput = true;
                }

                // After time is up, a player outside the area is left behind and the helicopter
                // leaves.
                if (!m_extractionArea.IsPlayerInArea() )
                {
                    // Start 'blades turning sound' / anim
                    HelicopterTakeOff();
                }
            }
        }

        // Update helicopter volume
        float distance = Mathf.Min((m_helicopterModel.transform.position - m_extractionArea.transform.position).magnitude,
                                    (m_helicopterModel.transform.position - InGameCamera.Instance().transform.position).magnitude * 0.5f);
        // Same fade formula as the drop-off helicopter, measured from the extraction area instead.
        m_audio.volume = Mathf.InverseLerp(60.0f, 0.0f, distance) * PlayerPreferences.Instance().sfxVolume;
    }

    private void ForceCiviliansIntoChopper()
    {
        foreach (Civilian scientist in m_extractionArea.m_collectedCivilians)
        {
            // Boarded civilians are deactivated, so this check keeps each one from being counted
            // twice.
            if (scientist.gameObject.activeInHierarchy)
            {
                CharacterFollowObject follower = scientist.GetComponent<CharacterFollowObject>();

                follower.SetTargetPosition(transform.position);

                // Squared distance under 5, about 2.24 m, counts as boarding.
                if ((scientist.transform.position - transform.position).sqrMagnitude < 5.0f)
                {
                    GameObjectUtils.SetActiveRecursively(scientist.gameObject, false);
                    m_civiliansSaved++;
                    // Save stats are recorded only in covert-ops mode, but the civilian is counted
                    // in every mode.
                    if (m_levelSpec.m_ModeType == LevelSpec.eModeType.COVERT_OPS)
                    {
                        StatsData.Instance().OnScientistSaved();
                        StatsAndAchievements.Instance().OnScientistSaved();
                    }
                }
            }
        }
    }
}

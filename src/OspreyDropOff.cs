/*
 * Drives the helicopter that carries the player in at the start of a level. Awake spawns the
 * chosen helicopter model under this object. The Start coroutine sets a random intro camera and
 * hides the children until the level has booted, then shows them again but keeps the drop-off
 * objects hidden, including the local soldier. It then loops forever, fading the engine volume by
 * distance. OnLanded reveals the drop-off objects and hands the camera back to the player view,
 * after which any intro text is shown. HasLanded and HasDisplayedIntroMessage report progress, and
 * OnFinished deactivates the OspreyRoot found above this object.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

class OspreyDropOff : MonoBehaviour
{
    public GameObject[] m_cameras;

    private InGameCamera m_inGameCamera;
    private PlayerCamera m_playerCamera;

    private AudioSource m_audio;
    private GameObject m_helicopterModel;
    private OspreyRoot m_root;

    private bool m_landed = false;
    private bool m_displayedIntoMessage = false;
    private string m_introText = string.Empty;
    private bool m_pauseToShowIntroText = true;

    /// <summary>
    /// Objects added after Start hides this list stay visible in flight, but OnLanded still
    /// activates them.
    /// </summary>
    private List<GameObject> m_objectsToDropOff = new List<GameObject>(8);

    private void Awake()
    {
        string modelName;
        // Uses the mission's chosen helicopter when helicopter data exists; otherwise it falls
        // back to a fixed model name.
        if (HelicopterDataController.Instance().GetNumHelicopters() > 0)
        {
            HelicopterData helo = HelicopterDataController.Instance().GetHelicopter(CurrentMissionSetup.Instance().GetHeloicopterID(), true);
            modelName = helo.m_modelName;
        }
        else
        {
            modelName = "JetRanger";
        }

        GameObject helicopterModelResource = Resources.Load("Helicopters/" + modelName, typeof(GameObject)) as GameObject;
        m_helicopterModel = Instantiate( helicopterModelResource ) as GameObject;
        m_helicopterModel.transform.parent = transform;
        // Places the model one unit along local -Z from this object.
        m_helicopterModel.transform.localPosition = Vector3.back;
        m_helicopterModel.transform.localRotation = Quaternion.identity;
        m_helicopterModel.transform.localScale = Vector3.one;

        m_audio = gameObject.GetComponent<AudioSource>();
        // Silent until the volume loop in Start sets the volume.
        m_audio.volume = 0.0f;

        // The search begins at the parent, not at this object.
        m_root = GameObjectUtils.FindComponentInParents(transform.parent, typeof(OspreyRoot)) as OspreyRoot;

    }

    private IEnumerator Start()
    {
        m_inGameCamera = InGameCamera.Instance();
        // The integer Random.Range excludes the upper bound, so any index from 0 to Length - 1 can
        // be picked.
        int cameraIndex = UnityEngine.Random.Range(0, m_cameras.Length);
        m_inGameCamera.SetTarget(m_cameras[cameraIndex]);

        m_playerCamera = PlayerCamera.Instance();
        // Stays set through the flight and is cleared two seconds into the camera handover after
        // landing.
        WorldGridBlock.g_ignoreVisibilityMessages = true;

        // Make all the children off
        int numChildren = transform.childCount;
        for (int i = 0; i < numChildren; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }

        // Wait till the level is loaded
        while (LevelBootup15.Instance() == null || !LevelBootup15.Instance().IsReady())
        {
            yield return 0;
        }

        // Wait till the world has been loaded
        yield return 0;
       
        // The local soldier is added only after the level is ready, so it is hidden by the loop
        // below along with the other drop-off objects.
        m_objectsToDropOff.Add(LocalSoldierController.Instance().gameObject);

        // Re-enable everything
        numChildren = transform.childCount;
        for (int i = 0; i < numChildren; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
        
        // Turn off the objects we're going to drop off
        foreach (GameObject obj in m_objectsToDropOff)
        {
            obj.SetActive(false);
        }

        // Never exits; Unity stops it only when this component's object is disabled or destroyed.
        while (true)
        {
            // Uses the nearer of the distance to the root and half the distance to the camera.
            // Example: 100 from the root and 40 from the camera gives min(100, 20) = 20.
            // InverseLerp(60, 0, 20) is then about 0.67 of the sfx volume, and 60 or more is
            // silent.
            float distance = Mathf.Min((m_helicopterModel.transform.position - m_root.transform.position).magnitude,
                                        (m_helicopterModel.transform.position - m_inGameCamera.transform.position).magnitude * 0.5f);
            m_audio.volume = Mathf.InverseLerp(60.0f, 0.0f, distance) * PlayerPreferences.Instance().sfxVolume;
            yield return 0;
        }
    }

    public void AddObjectToDropOff(GameObject objectToAdd)
    {
        m_objectsToDropOff.Add(objectToAdd);
    }

    private void OnLanded()
    {
        foreach (GameObject obj in m_objectsToDropOff)
        {
            obj.SetActive(true);
        }

        StartCoroutine(StartCameraInterpolation());
        m_landed = true;
    }

    private IEnumerator StartCameraInterpolation()
    {
        // Waits one frame after the drop-off objects are activated before starting the camera
        // move.
        yield return 0;

        m_inGameCamera.InterpToNewTarget(m_playerCamera.gameObject, 2.0f);
        yield return new WaitForSeconds(2.0f);
        WorldGridBlock.g_ignoreVisibilityMessages = false;
        yield return new WaitForSeconds(3.0f);
        // Holds the intro text back while the left mouse button is down, checking every quarter
        // second.
        while (Input.GetMouseButton(0))
        {
            yield return new WaitForSeconds(0.25f);
        }

        // Display into text
        if (m_introText != string.Empty)
        {
            if (m_pauseToShowIntroText)
            {
                if (HudHelpPopUp.Instance() != null)
                {
                    HudHelpPopUp.Instance().ShowMessage(m_introText, true);
                }
                else if (HudWidget_HelpMessage.Instance() != null)
                {
                    HudWidget_HelpMessage.Instance().ShowMessage(m_introText, 8.0f);
                }
            }
            else
            {
                if (HintBar.Instance() != null)
                {
                    HintBar.Instance().ShowHelp(m_introText, 8.0f);
                }
                else if (HudWidget_HelpMessage.Instance() != null)
                {
                    HudWidget_HelpMessage.Instance().ShowMessage(m_introText, 8.0f);
                }
            }
        }
        
        // Set even when no text was shown, so callers waiting on it are released either way.
        m_displayedIntoMessage = true;
    }

    /// <summary>
    /// Takes effect only if called before the handover reaches the intro-text check.
    /// </summary>
    public void SetIntroMessage(string message, bool pauseGame)
    {
        m_introText = message;
        m_pauseToShowIntroText = pauseGame;
    }

    private void OnFinished()
    {
        m_root.gameObject.SetActive(false);
    }

    public bool HasLanded()
    {
        return m_landed;
    }

    public bool HasDisplayedIntroMessage()
    {
        return m_displayedIntoMessage;
    }
}

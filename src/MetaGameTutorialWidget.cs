/*
 * Shows a tutorial prefab over the front end. While it is up, sound effects are muted and
 * FETimeManager is disabled so time stops. Show instantiates the prefab, routes its Exit_Button
 * messages to this object and can hide that button until the "Tutorial_FE_01" animation ends.
 * OnExitClicked, also reached through ForceClose, restores the saved volume, re-enables time,
 * stops the button coroutine and destroys the instance. A static instance lets other code show,
 * query and close it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class MetaGameTutorialWidget : MonoBehaviour
{   
    static MetaGameTutorialWidget g_instance = null;
    public static MetaGameTutorialWidget Instance() { return g_instance; }

    public GameObject m_metaTutorialPrefab;

    GameObject m_exitButton;

    GameObject m_tutorialGO;
    /// <summary>
    /// Volume saved by Show and written back by OnExitClicked.
    /// </summary>
    float m_sfxVolume = 1.0f;
        
    void Awake()
    {
        g_instance = this;
    }

    void OnDestroy()
    {
        g_instance = null;
    }

    public void Show(bool disableExit)
    {
        m_tutorialGO = Instantiate(m_metaTutorialPrefab) as GameObject;
        m_tutorialGO.transform.parent = transform;
        m_tutorialGO.transform.localPosition = Vector3.zero;
        m_tutorialGO.transform.localScale = Vector3.one;

        m_exitButton = GameObjectUtils.FindChildGameObject(m_tutorialGO.transform, "Exit_Button");
        UIButtonMessage msg = m_exitButton.GetComponent<UIButtonMessage>();
        // Points the button's message at this object so a click can reach OnExitClicked here.
        msg.target = gameObject;

        if(disableExit)
        {           
            GameObjectUtils.SetActiveRecursively(m_exitButton, false);
            StartCoroutine(EnableExitButton());
        }
        
        m_sfxVolume = PlayerPreferences.Instance().sfxVolume;
        PlayerPreferences.Instance().sfxVolume = 0.0f;

        // stop the time from progressing
        FETimeManager timeManager = FETimeManager.Instance();
        timeManager.enabled = false;
    }
    
    public bool IsShowing()
    {
        // Showing is tracked only by the instance reference, which OnExitClicked clears.
        return m_tutorialGO != null;
    }

    public void ForceClose()
    {
        OnExitClicked();
    }

    void OnExitClicked()
    {
        PlayerPreferences.Instance().sfxVolume = m_sfxVolume;

        // re-enable the time to start progressing again
        FETimeManager timeManager = FETimeManager.Instance();
        timeManager.enabled = true;

        // Stops EnableExitButton before the tutorial it reads from is destroyed.
        StopAllCoroutines();
        Destroy(m_tutorialGO);
        m_tutorialGO = null;
    }

    IEnumerator EnableExitButton()
    {
        Animation anim = GameObjectUtils.GetChildComponent<Animation>(m_tutorialGO.transform, "TutorialAnimation", true);
        AnimationState tutorialState = anim["Tutorial_FE_01"];

        // Polls once per frame until the clip's playback time reaches its length; only then does
        // the exit button return.
        while(tutorialState.time < tutorialState.length)
            yield return 0;

        GameObjectUtils.SetActiveRecursively(m_exitButton, true);
    }
}

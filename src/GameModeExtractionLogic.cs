/*
 * Manages the aircraft that picks the player up at the end of a mission. Awake loads the outro
 * prefab. Start waits for the world's ExtractionArea, spawns the prefab at the PlayerSpawnPoint
 * under the area's parent and hides it. CallForExtraction later reveals and animates it once, and
 * the query methods report pickup state from the OspreyPickup child and from the area.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameModeExtractionLogic : MonoBehaviour
{
    /// <summary>
    /// Holds the loaded prefab after Awake; Start replaces it with the spawned instance.
    /// </summary>
    GameObject              m_extractionSequence;
    OspreyPickup            m_pickupComponent;
    ExtractionArea          m_extractionArea;

    /// <summary>
    /// Set by CallForExtraction and never cleared, which makes that method one-shot.
    /// </summary>
    bool m_helicopterTriggered;
    bool m_objectiveComplete;

    void Awake()
    {
        m_extractionSequence = Resources.Load("IntroOutro/OutroOsprey", typeof(GameObject)) as GameObject;
    }

    IEnumerator Start()
    {
        // Find extraction area
        m_extractionArea = WorldGrid.Instance().GetComponentInChildren<ExtractionArea>();
        // Polls each frame because the area may not exist under WorldGrid yet.
        while (m_extractionArea == null)
        {
            yield return 0;

            m_extractionArea = WorldGrid.Instance().GetComponentInChildren<ExtractionArea>();
        }

        // Load up landing sequence
        PlayerSpawnPoint spawnPoint = m_extractionArea.transform.parent.GetComponentInChildren<PlayerSpawnPoint>();
        m_extractionSequence = Instantiate(m_extractionSequence, spawnPoint.transform.position, Quaternion.identity) as GameObject;
        m_pickupComponent = m_extractionSequence.GetComponentInChildren<OspreyPickup>();

        // Deactivate graphics until we're ready
        GameObjectUtils.SetActiveRecursively(m_extractionSequence, false);
        m_extractionArea.gameObject.SetActive(true);
    }

    void Update()
    {
    }

    public void CallForExtraction(bool fastEntrance, bool forcePlayerIntoChopper)
    {
        if (!m_helicopterTriggered)
        {
            // Begin playing landing/extraction sequence
            GameObjectUtils.SetActiveRecursively(m_extractionSequence, true);
            if (forcePlayerIntoChopper)
            {
                m_pickupComponent.ForcePlayerIntoChopper();
            }

            m_helicopterTriggered = true;

            GameObjectUtils.PlayAnimations(m_extractionSequence);

            // A fast entrance jumps the Outro_Landing clip to 5 seconds after playback has
            // started.
            if (fastEntrance)
            {
                AnimationState state = GameObjectUtils.FindAnimationStateInChildren(m_extractionSequence, "Outro_Landing");
                state.time = 5.0f;
            }

            MusicManager.Instance().OnExtractionCalled();
        }
    }

    public void OnTimeUp()
    {
        m_pickupComponent.OnTimeUp();
    }

    public bool IsPlayerInArea()
    {
        return m_extractionArea != null && m_extractionArea.IsPlayerInArea();
    }

    public bool IsExtractionCalled()
    {
        return m_helicopterTriggered;
    }

    public bool IsPlayerExtracted()
    {
        // Returns false before extraction is called, so the pickup component is only asked once
        // the sequence is active.
        return m_helicopterTriggered && m_pickupComponent.IsPlayerInChopper();
    }

    public bool HasHelicopterTakenOff()
    {
        return m_pickupComponent.IsLeaving();
    }

    public float GetTimeSinceHelicopterTakeOff()
    {
        // Meaningful only after HasHelicopterTakenOff returns true; it subtracts the recorded
        // take-off time from the current game time.
        return Time.time - m_pickupComponent.GetHelicopterTakeOffTime();
    }

    public int GetCiviliansSaved()
    {
        if (m_helicopterTriggered)
        {
            // Returns zero until extraction is called.
            return m_pickupComponent.GetNumCiviliansInChopper();
        }

        return 0;
    }

    public int GetCiviliansInExtractionArea()
    {
        return m_extractionArea.GetNumCiviliansInArea();
    }

    public bool IsEveryoneInChopper()
    {
        return m_pickupComponent != null && m_pickupComponent.IsEveryoneInChopper();
    }

    public ExtractionArea GetExtractionArea()
    {
        return m_extractionArea;
    }

    public bool IsObjectiveComplete()
    {
        return m_objectiveComplete;
    }

    public void SetObjectiveComplete()
    {
        m_objectiveComplete = true;
    }
}

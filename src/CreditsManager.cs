/*
 * Runs an end-of-game credits sequence in which each credit is a shootable object among this
 * object's children. Start gathers the credits at once, then waits for the local player before
 * caching its targeting and control components. Each frame, Update moves dead credits from the
 * live list into a queue. It then takes one queued credit at a time, flies the camera to it and
 * shows its name and role in slow motion, with damage off during that pause. The first time the
 * player targets or kills a credit, the game is marked finished and from then on every remaining
 * credit is kept auto-targeted. Once both lists are empty the camera moves to the sign camera, and
 * IsFinished turns true seven scaled seconds later.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

class CreditsManager: MonoBehaviour
{
    /// <summary>
    /// Credits still alive; each one is removed the frame it is found dead.
    /// </summary>
    private List<ShootableCredit> m_credits;
    /// <summary>
    /// Dead credits waiting for their camera shot, shown from index 0 onward; capacity is the total
    /// credit count, the most it can ever hold.
    /// </summary>
    private List<ShootableCredit> m_killedCredits;

    public GameObject m_signCamera;
    public Transform m_playerShootingPosition;

    private SelectedTargetRotaryList m_targetList;
    private PlayerControls m_controls;
    private PlayerControls m_playerControls;
    private bool m_addedFirstCredit = false;
    /// <summary>
    /// Stays infinite until the final camera move sets it, so IsFinished is false until then.
    /// </summary>
    private float m_timeToFinish = float.PositiveInfinity;
    /// <summary>
    /// Starting far in the past makes every "more than N scaled seconds since the last kill" test
    /// true from the first frame.
    /// </summary>
    private float m_lastKillTime = -1000.0f;

    /// <summary>
    /// The credit lists exist before the first yield, but the player references stay null until
    /// LocalPlayer appears; Update's m_targetList check keeps the end sequence from starting before
    /// then.
    /// </summary>
    IEnumerator Start()
    {
        m_credits = new List<ShootableCredit>(gameObject.GetComponentsInChildren<ShootableCredit>());
        m_killedCredits = new List<ShootableCredit>(m_credits.Count);

        while (LocalPlayer.Instance() == null)
        {
            yield return 0;
        }

        m_targetList = LocalPlayer.Instance().gameObject.GetComponent<SelectedTargetRotaryList>();
        m_controls = LocalPlayer.Instance().gameObject.GetComponent<PlayerControls>();
        m_playerControls = LocalPlayer.Instance().gameObject.GetComponent<PlayerControls>();
    }

    private void Update()
    {
        if (InGameCamera.Instance() == null)
        {
            return;
        }

        // Shows at most one queued credit per gap: at timeScale 0.2 the gap is 3 * 0.2 = 0.6
        // game-time seconds, which is 3 real seconds at that scale.
        if (m_killedCredits.Count > 0 &&
            !InGameCamera.Instance().IsInterpolating() &&
            ((Time.time - m_lastKillTime) > 3.0f * Time.timeScale))
        {
            // Go to the credit camera and then show the text
            Time.timeScale = 0.2f;
            // Durations use the timeScale just set, so 4 * 0.2 = 0.8 game seconds, about 4 real
            // seconds.
            if (MessageManager2d.Instance() != null)
            {
                MessageManager2d.Instance().AddPrimaryMessage(m_killedCredits[0].m_creditString, 4.0f * Time.timeScale);
                MessageManager2d.Instance().AddSecondaryMessage(m_killedCredits[0].m_roleString, 4.0f * Time.timeScale);
            }
            // Aims the credit's camera anchor at the credit before the camera moves to it.
            m_killedCredits[0].m_cameraPosition.LookAt(m_killedCredits[0].transform.position);
            InGameCamera.Instance().InterpToNewTarget(m_killedCredits[0].m_cameraPosition.gameObject, 1.0f * Time.timeScale);
            // Restarts the gap timer, and dropping index 0 moves the queue on; the return skips
            // the rest of this frame.
            m_lastKillTime = Time.time;
            m_killedCredits.RemoveAt(0);
            return;
        }
        
        // The same gap and camera-move test as above decides whether shots can do damage this
        // frame.
        if (Time.time - m_lastKillTime < 3.0f * Time.timeScale ||
            InGameCamera.Instance().IsInterpolating())
        {
            // Nobody can shoot anybody else even by accident
            for (int i = 0; i < m_credits.Count; i++)
            {
                m_credits[i].SetDamageScale(0.0f);
            }
        }
        else
        {
            // Make sure all the credits get a chance to hit the target
            for (int i = 0; i < m_credits.Count; i++)
            {
                m_credits[i].SetDamageScale(10.0f);
            }
        }

        // Force the targeting system so that people know what to do
        if (m_targetList != null && !m_addedFirstCredit)
        {
            // Runs only until the first credit is targeted or killed, because StartEndSequence
            // sets m_addedFirstCredit.
            CheckForFirstCreditTargeted();
        }

        // From then on this repeats every frame: it clears the 3D and tertiary messages, keeps
        // player input ignored, re-adds every live credit as a target and steers the player to the
        // shooting position.
        if (m_addedFirstCredit &&
            MessageManager3d.Instance() != null)
        {
            MessageManager3d.Instance().Clear();
            if (MessageManager2d.Instance() != null)
            {
                MessageManager2d.Instance().ClearTertiaryMessages();
            }
        
            m_controls.m_ignorePlayerInput = true;
            foreach (ShootableCredit credit in m_credits)
            {
                m_targetList.ForceAddTarget(credit.gameObject, credit.transform.position);
            }
            m_playerControls.m_moveTarget = m_playerShootingPosition.position;
        }
        
        // Walks backwards so RemoveAt does not skip the next entry; several deaths in one frame
        // are queued in reverse list order.
        for (int i = m_credits.Count - 1; i >= 0; i--)
        {
            if (m_credits[i].IsDead())
            {
                m_killedCredits.Add(m_credits[i]);
                m_credits.RemoveAt(i);
            }
        }

        // Finished
        if (m_credits.Count == 0 && m_killedCredits.Count == 0 &&
            ((Time.time - m_lastKillTime) > 4.0f * Time.timeScale) &&
            !InGameCamera.Instance().IsInterpolating() &&
            InGameCamera.Instance().GetTarget() != m_signCamera)
        {
            InGameCamera.Instance().InterpToNewTarget(m_signCamera, 1.0f * Time.timeScale);
            // Uses the current timeScale, for example 7 * 0.2 = 1.4 game seconds if a credit shot
            // left it at 0.2.
            m_timeToFinish = Time.time + 7.0f * Time.timeScale;
            StartCoroutine(ShowThankYouMessage());
        }
    }

    /// <summary>
    /// Polls once per frame until the camera stops moving, so the thank-you text appears over the
    /// sign view.
    /// </summary>
    IEnumerator ShowThankYouMessage()
    {
        while (InGameCamera.Instance().IsInterpolating())
        {
            yield return 0;
        }
        if (MessageManager2d.Instance() != null)
        {
            MessageManager2d.Instance().AddSecondaryMessage("Thank you for playing.", 4.0f * Time.timeScale);
        }
    }

    /// <summary>
    /// Stops at the first credit that is either the current target or already dead, so
    /// StartEndSequence runs at most once per call.
    /// </summary>
    void CheckForFirstCreditTargeted()
    {
        foreach (ShootableCredit credit in m_credits)
        {
            if (m_targetList.IsTarget(credit.gameObject) || credit.IsDead())
            {
                StartEndSequence();
                return;
            }
        }
    }

    private void StartEndSequence()
    {
        MusicManager.Instance().OnSuccessfullMission();
        GameState.Instance().SetFinished();

        // Give loadsa ammo
        PlayerGunManager playerGunMgr = LocalPlayer.Instance().GetComponent<PlayerGunManager>();
        // Puts 10000 rounds straight into the clip.
        playerGunMgr.AddAmmoIntoClip(10000);

        // These targets are added once here and then again every frame by Update while the flag is
        // set.
        foreach (ShootableCredit credit in m_credits)
        {
            m_targetList.ForceAddTarget(credit.gameObject, credit.transform.position);
        }
        m_addedFirstCredit = true;
    }

    public bool IsFinished()
    {
        // Always false until m_timeToFinish is set, because any time compares below infinity.
        return (Time.time > m_timeToFinish);
    }
}

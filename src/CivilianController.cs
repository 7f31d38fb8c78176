/*
 * Keeps a scene-wide list of civilians and runs the guidance that points soldiers to them and
 * reacts when one starts following. Awake publishes the single instance. Start collects every
 * Civilian, pairs each with its nearest RescueFlare in parallel arrays, and then starts a
 * coroutine that waits for the local player before running an endless loop. That loop visits one
 * civilian per frame. A following civilian is released if its target has died, or otherwise has
 * its path optimised. A civilian that is not following is tested against each local soldier for
 * line of sight, and on its first pickup a hint is shown and the flare's particles are stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CivilianController : MonoBehaviour
{
	void Awake()
    {
        g_instance = this;
	}

    void Start()
    {
        // FindObjectsOfType returns only active objects, so civilians that are inactive at Start
        // are never tracked.
        Civilian[] civilianList = FindObjectsOfType(typeof(Civilian)) as Civilian[];
        m_civilians = new List<Civilian>(civilianList);

        RescueFlare[] rescueFlareList = FindObjectsOfType(typeof(RescueFlare)) as RescueFlare[];
        // Both arrays use the same indexes as m_civilians.
        m_rescueFlares = new RescueFlare[m_civilians.Count];

        m_waitingForRescue = new bool[m_civilians.Count];

        // link each civilian to the closest rescue flare and mark for rescue
        for (int c = 0; c < m_civilians.Count; ++c)
        {
            m_waitingForRescue[c] = true;

            RescueFlare closestRescueFlare = null;
            // The threshold is a squared distance, so only flares within about 316 units count. A
            // civilian with no flare that close gets null, which is checked before the particles
            // are stopped.
            float closestRescueFlareDist = 100000.0f;

            foreach (RescueFlare rescueFlare in rescueFlareList)
            {
                float dist = (m_civilians[c].transform.position - rescueFlare.transform.position).sqrMagnitude;

                if (dist < closestRescueFlareDist)
                {
                    closestRescueFlare = rescueFlare;
                    closestRescueFlareDist = dist;
                }
            }

            m_rescueFlares[c] = closestRescueFlare;
        }

        // track civilians only if there are some
        if (m_civilians.Count > 0)
        {
            StartCoroutine(WaitForPlayers());
        }
    }

    IEnumerator WaitForPlayers()
    {
        while (LocalPlayer.Instance() == null)
        {
            // Polls once per frame until the local player exists, because the loop reads
            // LocalPlayer.Instance() directly.
            yield return 0;
        }

        StartCoroutine(UpdateRoundRobin());
    }

    IEnumerator UpdateRoundRobin()
    {
        // Do round-robin processing, spreading the work over several frames
        while (true)
        {
            // Each step of the inner loop yields at its end, so a full sweep over n civilians
            // takes at least n frames, and the outer loop repeats forever.
            for (int c = 0; c < m_civilians.Count; c++)
            {
                Civilian currentCivilian = m_civilians[c];

                if (currentCivilian.gameObject.activeInHierarchy && !currentCivilian.IsDead())
                {
                    if (currentCivilian.IsFollowing())
                    {
                        // Only the followed target's Health is checked, so a target without one
                        // keeps being followed.
                        Health health = currentCivilian.GetFollowObject().GetComponent<Health>();

                        if (health != null && health.IsDead())
                        {
                            currentCivilian.StopFollowing();
                        }
                        else
                        {
                            currentCivilian.OptimiseFollowPath();
                        }
                    }
                    else
                    {
                        // Yields a frame after each soldier that is not seen, so a scan of k
                        // soldiers can add k frames; the first visible soldier ends the scan.
                        for (int soldierIndex = 0; soldierIndex < LocalSoldierController.Instance().GetNumSoldiers(); soldierIndex++)
                        {
                            if (currentCivilian.CheckForVisiblePlayer(LocalSoldierController.Instance().GetSoldier(soldierIndex).transform))
                            {
                                break;
                            }
                            yield return 0;
                        }

                        // Checked again because CheckForVisiblePlayer may have just started
                        // following.
                        if (!currentCivilian.IsFollowing())
                        {
                            // civilian is not following the player - ask player to go find him if this is 1st civilian
                            if (GetNumFollowingCivilians() == 0)
                            {
                                if (BuildSettings.UseLocalisedStrings())
                                {
                                    currentCivilian.TestForCameraPan(LocalPlayer.Instance().transform.position, Localization.Get("TEXT_Found_Scientist_1"));
                                }
                                else
                                {
                                    currentCivilian.TestForCameraPan(LocalPlayer.Instance().transform.position, "Well done, you've located a Scientist! Collect him from the room!");
                                }
                            }
                            else
                            {
                                if (BuildSettings.UseLocalisedStrings())
                                {
                                    currentCivilian.TestForCameraPan(LocalPlayer.Instance().transform.position, Localization.Get("TEXT_Found_Scientist_2"));
                                }
                                else
                                {
                                    currentCivilian.TestForCameraPan(LocalPlayer.Instance().transform.position, "There's another one!");
                                }
                            }
                        }
                        else if (m_waitingForRescue[c] == true)
                        {
                            // civilian is following the player for the first time - explain that player needs to reach a rescue point
                            m_waitingForRescue[c] = false;

                            int numFoundCivilians = GetNumFollowingCivilians();

                            // The new civilian is already in this count, so equality means every
                            // living civilian follows.
                            if (numFoundCivilians == GetNumCiviliansAlive())
                            {
                                // player has found all civilians
                                if (m_civilians.Count > 1)
                                {
                                    if( HintBar.Instance() != null )
                                    {
                                        HintBar.Instance().ShowHelp(Localization.Get("TEXT_Found_Scientist_All"), 5.0f);
                                    }
                                    else if( HudWidget_HelpMessage.Instance() != null )
                                    {
                                        HudWidget_HelpMessage.Instance().ShowMessage(Localization.Get("TEXT_Found_Scientist_All"), 5.0f);
                                    }
                                }
                                else
                                {
                                    if( HintBar.Instance() != null )
                                    {
                                        HintBar.Instance().ShowHelp(Localization.Get("TEXT_Extract_Scientist"), 5.0f);
                                    }
                                    else if( HudWidget_HelpMessage.Instance() != null )
                                    {
                                        HudWidget_HelpMessage.Instance().ShowMessage(Localization.Get("TEXT_Extract_Scientist"), 5.0f);
                                    }
                                }
                            }
                            else
                            {
                                // find more civilians
                                if( HintBar.Instance() != null )
                                {
                                    // The remaining count is living civilians minus following
                                    // ones; for example, 4 alive and 1 following gives 3.
                                    HintBar.Instance().ShowHelp(string.Format(Localization.Get("TEXT_Find_More_Scientist"), GetNumCiviliansAlive() - numFoundCivilians), 5.0f);
                                }
                                else if( HudWidget_HelpMessage.Instance() != null )
                                {
                                    HudWidget_HelpMessage.Instance().ShowMessage(string.Format(Localization.Get("TEXT_Find_More_Scientist"), GetNumCiviliansAlive() - numFoundCivilians), 5.0f);
                                }
                            }

                            // stop rescue ping and flare effect
                            if (m_rescueFlares[c] != null)
                            {
                                GameObjectUtils.StopAllParticles(m_rescueFlares[c].transform, true);
                            }
                        }
                    }
                }

                yield return 0;
            }
        }
    }

    public int GetNumFollowingCivilians()
    {
        // Counts living, active civilians whose state is FOLLOWING_TRANSFORM with a live target;
        // civilians on a path or fixing an object are not counted.
        int numFound = 0;
        for (int c = 0; c < m_civilians.Count; c++)
        {
            if( m_civilians[c].IsDead())
            {
                continue;
            }
            if ((!m_civilians[c].gameObject.activeInHierarchy) || !m_civilians[c].IsFollowing())
            {
                continue;
            }
            ++numFound;
        }
        return numFound;
    }

	public int GetNumCiviliansNotFound()
	{
		int ret = 0;
		// A civilian counts here when it is active and IsFollowing is false, which includes
		// civilians on a path or fixing an object.
		for(int c = 0; c < m_civilians.Count; c++)
		{
			if((m_civilians[c].gameObject.activeInHierarchy) && !m_civilians[c].IsFollowing())
			{
				++ret;
			}
		}

		return ret;
	}

    public int GetNumCiviliansAlive()
    {
        int numAlive = 0;
        // Unlike the other counts, this one includes inactive civilians.
        for (int c = 0; c < m_civilians.Count; c++)
        {
            if( !m_civilians[c].IsDead())
            {
                ++numAlive;
            }
        }
        return numAlive;
    }

	public int GetNumCivilians()
	{
		return m_civilians.Count;
	}

	public Civilian GetCivilian(int i)
	{
		// Indexes the list directly, so an i outside 0..GetNumCivilians()-1 throws
		// ArgumentOutOfRangeException.
		return m_civilians[i];
	}

    public bool IsACivilianFollowing(Transform transformToCheck)
    {
        // Returns true when any active civilian is following any local soldier and stands within
        // 25 units of the local player.
        Vector3 playerPosition = LocalPlayer.Instance().transform.position;

        LocalSoldierController soldierController = LocalSoldierController.Instance();

        for (int c = 0; c < m_civilians.Count; ++c)
        {
            for (int s = 0; s < soldierController.GetNumSoldiers(); ++s)
            {
                if ((m_civilians[c].gameObject.activeInHierarchy) && m_civilians[c].IsFollowingObject(soldierController.GetSoldier(s).transform))
                {
                    if ((m_civilians[c].transform.position - playerPosition).sqrMagnitude < 25.0f * 25.0f)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public void AwardHealthToCivilians(float amount)
    {
        for (int c = 0; c < m_civilians.Count; c++)
        {
            // Heals only civilians that are active, following and still alive.
            if (m_civilians[c].gameObject.activeInHierarchy && m_civilians[c].IsFollowing())
            {
                Health civilianHealth = m_civilians[c].GetComponent<Health>();

                if (!civilianHealth.IsDead())
                {
                    civilianHealth.AwardHealth(amount);
                }
            }
        }
    }

    private List<Civilian> m_civilians;
    
    RescueFlare[] m_rescueFlares;
    bool[] m_waitingForRescue;

    /// <summary>
    /// Set in Awake; Instance() returns null before then.
    /// </summary>
    static CivilianController g_instance = null;
	
    public static CivilianController Instance()
    {
        return g_instance;
    }
}

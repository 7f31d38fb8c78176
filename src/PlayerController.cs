/*
 * Tracks which other players the local player can currently see, and fades non-teammates in or out
 * as that changes. Awake registers the singleton, gathers every Player in the scene, and puts all
 * but the local player into the invisible list. Each Update moves players between the visible and
 * invisible lists using Player.CanSeePoint, and adds to how long each has been in its current
 * state. OnGUI labels visible players by name during their first three seconds in view.
 */
using UnityEngine;
using System.Collections.Generic;

class PlayerController : MonoBehaviour
{
    static PlayerController g_instance = null;

    public static PlayerController Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;

        // This list includes the local player, so IsWithinRangeOfPlayer also tests against it.
        m_allPlayers = new List<Player>((FindObjectsOfType(typeof(Player)) as Player[]));

        m_opponentPlayers = new List<Player>(m_allPlayers);
        LocalPlayer local = (FindObjectOfType(typeof(LocalPlayer)) as LocalPlayer);
        m_localPlayer = local.GetComponent<Player>();
        m_opponentPlayers.Remove(m_localPlayer);

        m_locallyVisibleOpponents = new List<Player>(m_opponentPlayers.Count);
        // Every opponent starts out invisible, so one seen on the first frame is moved over and
        // gets its visible timer reset.
        m_locallyInvisibleOpponents = new List<Player>(m_opponentPlayers);
    }

    // True if any player is within the distance of the position given.

    public bool IsWithinRangeOfPlayer(Vector3 position, float distance)
    {
        float distSq = distance * distance;

        foreach (Player player in m_allPlayers)
        {
            Vector3 toPlayer = position - player.transform.position;
            // Squared lengths avoid a square root; the strict less-than puts a player exactly at
            // the distance out of range.
            if (toPlayer.sqrMagnitude < distSq)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsWithinRangeOfLocalPlayer(Vector3 position, float distance)
    {
        Vector3 toPlayer = position - m_localPlayer.transform.position;
        return (toPlayer.sqrMagnitude < distance * distance);
    }

    public Vector3 GetLocalPlayerSpawnPoint()
    {
        return m_localPlayer.GetSpawnPoint();
    }

    void Update()
    {
        // The first loop appends newly seen players past this count, so the second loop checks
        // only those visible at the start of the frame.
        int visibleCount = m_locallyVisibleOpponents.Count;

        // Iterating backwards keeps RemoveAt from shifting entries not yet visited.
        for (int i = m_locallyInvisibleOpponents.Count - 1; i >= 0; i--)
        {
            Player opp = m_locallyInvisibleOpponents[i];
            if (m_localPlayer.CanSeePoint(opp.transform.position))
            {
                m_locallyInvisibleOpponents.RemoveAt(i);
                m_locallyVisibleOpponents.Add(opp);

                opp.m_timeVisible = 0;
                if (!opp.m_isTeamMate)
                {
                    opp.SetVisible(true, false);
                }
            }
            else
            {
                opp.m_timeInvisible += Time.deltaTime;
            }
        }

        // If we remove any invisible opponents this frame, don't reevaluate immediately.
        for (int i = visibleCount - 1; i >= 0; i--)
        {
            Player opp = m_locallyVisibleOpponents[i];
            if (!m_localPlayer.CanSeePoint(opp.transform.position))
            {
                m_locallyVisibleOpponents.RemoveAt(i);
                m_locallyInvisibleOpponents.Add(opp);

                opp.m_timeInvisible = 0;
                if (!opp.m_isTeamMate)
                {
                    opp.SetVisible(false, false);
                }
            }
            else
            {
                opp.m_timeVisible += Time.deltaTime;
            }
        }
    }

    List<Player> m_allPlayers;
    List<Player> m_opponentPlayers;

    List<Player> m_locallyVisibleOpponents;
    List<Player> m_locallyInvisibleOpponents;

    Player m_localPlayer;

    private static Rect g_rect = new Rect(0, 0, 100, 20);

    void OnGUI()
    {
        foreach (Player opp in m_locallyVisibleOpponents)
        {
            if (opp.m_timeVisible < 3)
            {
                Vector3 screenPos = Camera.main.WorldToScreenPoint(opp.transform.position);
                g_rect.x = screenPos.x;
                // GUI y runs downward while screen y runs upward, so the label is flipped and
                // raised by its 20-pixel height.
                g_rect.y = Screen.height - screenPos.y - 20;

                GUI.Label(g_rect, opp.m_playerName);
            }
        }
    }    
}

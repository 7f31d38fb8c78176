/*
 * Keeps a roster of players. CreatePlayer makes a child GameObject with a PlayerInfo for each
 * actor and inserts it into m_players in actor-number order. The other methods look players up,
 * remove them, find the local one or check that all are ready. PlayerInfo holds each actor's name,
 * number, locality, ready flag and roll seed.
 */
using UnityEngine;
using System.Collections.Generic;


public class PlayerInfo : MonoBehaviour
{
    public string m_name;
    public int m_actorNumber;
    public bool m_isLocal = true;

    bool m_isReady = false;

    int m_seed = -1; // Random seed used for rolls.


    public void SetIsReady(bool ready)
    {
        if (m_isReady != ready)
        {
            m_isReady = ready;
        }
    }
    public bool IsReady()
    {
        return m_isReady;
    }

    public void SetSeed(int seed)
    {
        if (m_seed != seed)
        {
            m_seed = seed;
        }
    }

    public int GetSeed()
    {
        return m_seed;
    }
}


public class PlayerInfoManager : MonoBehaviour
{
    private const byte REMOTE_ACTOR_KEY = 202;

    public List<PlayerInfo> m_players = new List<PlayerInfo>(4);


    private static PlayerInfoManager g_instance = null;
    public static PlayerInfoManager Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
    }


    public void CreatePlayer(string name, int actorNumber, bool isLocal)
    {
        GameObject go = new GameObject("Actor"+actorNumber);
        go.transform.parent = transform;

        PlayerInfo playerInfo = go.AddComponent<PlayerInfo>();
        playerInfo.m_name = name;
        playerInfo.m_actorNumber = actorNumber;
        playerInfo.m_isLocal = isLocal;


        // insert into list, sorted by actor number
        int index = 0;
        // With actor numbers 1, 3 and 5 in the list, actor 4 stops at index 2 and goes before 5.
        // An equal number is placed before the existing entry, and duplicates are not rejected.
        while (index < m_players.Count && m_players[index].m_actorNumber < actorNumber)
            ++index;

        m_players.Insert(index, playerInfo);
    }


    public bool IsActorNumberInList(int actorNumber)
    {
        for (int i = 0; i < m_players.Count; ++i)
        {
            if (m_players[i].m_actorNumber == actorNumber)
                return true;
        }

        return false;
    }


    public void PlayerDisconnected(int actorNumber)
    {
        for (int i = 0; i < m_players.Count; ++i)
        {
            if (m_players[i].m_actorNumber == actorNumber)
            {
                // Removes only the first entry with that actor number and then returns.
                m_players.RemoveAt(i);
                return;
            }
        }
    }


    /// <summary>
    /// Returns -1 when no player is local, and if several entries are local, the first in actor
    /// order wins.
    /// </summary>
    public int GetLocalPlayerActorNumber()
    {
        foreach (PlayerInfo pi in m_players)
        {
            if (pi.m_isLocal == true)
                return pi.m_actorNumber;
        }

        return -1;
    }

    public int GetLocalPlayerIndexInList()
    {
        for (int i = 0; i < m_players.Count; ++i)
        {
            if (m_players[i].m_isLocal == true)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Returns true for an empty list, since no player fails the check.
    /// </summary>
    public bool AllPlayersReady()
    {
        for (int i = 0; i < m_players.Count; ++i)
        {
            if (m_players[i].IsReady() == false)
                return false;
        }

        return true;
    }
}

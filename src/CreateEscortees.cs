/*
 * Level spec modifier that forces the listed escortees: the escortee count becomes the list size,
 * and the spec's specific civilians list is replaced by this list.
 */
using UnityEngine;
using System.Collections.Generic;

class CreateEscortees : LevelSpecMod
{
    void Awake()
    {
        for (int i = 0; i < m_escortees.Count; ++i)
        {
        }
    }

    public override void UpdateLevelSpec(LevelSpec spec)
    {
        // Force the scene to create these escortees
        spec.m_numEscortees = m_escortees.Count;
        spec.m_specificCivilians = m_escortees;
    }

    public List<GameObject> m_escortees;
}

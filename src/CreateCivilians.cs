/*
 * Level spec modifier that forces exactly the listed civilians: UpdateLevelSpec sets the civilian
 * count to the list size and copies the objects into the spec's list.
 */
using UnityEngine;
using System.Collections.Generic;

class CreateCivilians : LevelSpecMod
{
    void Awake()
    {
        for (int i = 0; i < m_civilians.Count; ++i)
        {
        }
    }

    public override void UpdateLevelSpec(LevelSpec spec)
    {
        // Force the scene to create these civilians
        spec.m_numCivilians = m_civilians.Count;
        spec.m_specificCivilians.Clear();
        spec.m_specificCivilians.AddRange(m_civilians);
    }

    public List<GameObject> m_civilians;
}

/*
 * Pools Bullet instances. Awake creates 16 inactive copies of the prefab, and Shoot hands out the
 * first free one with this manager's range, speed and layer mask. Update returns bullets that have
 * deactivated themselves to the free list.
 */
using UnityEngine;
using System.Collections.Generic;

//===========================================
// Manages a list of free and used Bullet objects
//===========================================

class BulletManager : MonoBehaviour
{
    public GameObject m_bulletPrefab;
    private List<Bullet> m_freeBullets = new List<Bullet>(16);
    private List<Bullet> m_usedBullets = new List<Bullet>(16);

    public bool m_isLocal = true;
    public float m_range = 20;
    public float m_bulletSpeed = 20;
    /// <summary>
    /// -1 sets every bit, so by default the rays hit all layers.
    /// </summary>
    public int m_layerMask = -1;

    void Awake()
    {
        while ( m_freeBullets.Count < m_freeBullets.Capacity )
        {
            GameObject go = Instantiate ( m_bulletPrefab ) as GameObject;
            m_freeBullets.Add( go.GetComponent<Bullet>() );
            go.transform.parent = this.transform;
            go.SetActive(false);
        }
    }

    static int g_instanceNumber = 0;

    void Start()
    {
        ++g_instanceNumber; 
    }

    /// <summary>
    /// Affects only bullets fired after the call.
    /// </summary>
    public void ApplySpec( GameObject specGO )
    {
        AutomaticGunSpec spec = specGO.GetComponent<AutomaticGunSpec>();
        m_range = spec.m_range;
        m_bulletSpeed = spec.m_bulletSpeed;
    }

    public void Shoot( Vector3 effectStartPosition, Vector3 playerPosition, Vector3 target, BulletHitCallback callback  )
    {
        // With all 16 bullets in flight, the shot is dropped without notice.
        if (m_freeBullets.Count > 0)
        {
            Bullet bullet = m_freeBullets[0];
            bullet.gameObject.SetActive(true);
            bullet.Shoot( effectStartPosition, playerPosition, target, m_range, m_bulletSpeed, m_layerMask, callback );
            m_usedBullets.Add(bullet);
            m_freeBullets.RemoveAt(0);
        }
    }

    void Update()
    {
        // Walks backwards so RemoveAt does not skip the next entry; a bullet freed here is
        // available to the next Shoot call.
        for (int i = m_usedBullets.Count - 1; i >= 0; --i)
        {
            if (!m_usedBullets[i].gameObject.activeInHierarchy)
            {
                m_freeBullets.Add(m_usedBullets[i]);
                m_usedBullets.RemoveAt(i);
            }
        }
    }
}

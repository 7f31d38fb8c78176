/*
 * Every frame, clamps each coordinate of the object's position into the box between m_minExtents
 * and m_maxExtents.
 */
using UnityEngine;

[AddComponentMenu("Game/Limit Camera")]
class LimitCamera : MonoBehaviour
{
    /// <summary>
    /// Both extents default to zero, which keeps the object at the origin until they are set.
    /// </summary>
    public Vector3 m_minExtents = Vector3.zero;
    public Vector3 m_maxExtents = Vector3.zero;

    void Update()
    {
        Vector3 pos = Vector3.zero;
        pos.x = Mathf.Clamp(transform.position.x, m_minExtents.x, m_maxExtents.x);
        pos.y = Mathf.Clamp(transform.position.y, m_minExtents.y, m_maxExtents.y);
        pos.z = Mathf.Clamp(transform.position.z, m_minExtents.z, m_maxExtents.z);
        transform.position = pos;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube((m_maxExtents + m_minExtents) * 0.5f,(m_maxExtents-m_minExtents) * 0.5f);
    }
}

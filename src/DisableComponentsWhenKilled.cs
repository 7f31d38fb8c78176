/*
 * Freezes an object on death by switching off its scripts and collider, and switches them back on
 * when it is revived.
 */
using UnityEngine;

class DisableComponentsWhenKilled : MonoBehaviour
{
    MonoBehaviour[] m_behaviours;

    void Awake()
    {
        // Captured once in Awake, so behaviours added later are neither disabled nor re-enabled.
        m_behaviours = gameObject.GetComponents<MonoBehaviour>();
    }

    void OnKilled(bool killedByPlayer)
    {
        foreach (MonoBehaviour b in m_behaviours)
        {
            // This component stays enabled and keeps handling OnRevived.
            if (b != this)
            {
                b.enabled = false;
            }
        }

        collider.enabled = false;

        Rigidbody thisBody = rigidbody;
        // Kinematic bodies are left alone. OnRevived does not wake the body, so it stays asleep
        // until something moves it.
        if (thisBody != null && !thisBody.isKinematic)
        {
            thisBody.velocity = Vector3.zero;
            thisBody.angularVelocity = Vector3.zero;
            thisBody.Sleep();
        }
    }

    void OnRevived()
    {
        foreach (MonoBehaviour b in m_behaviours)
        {
            b.enabled = true;
        }

        collider.enabled = true;
    }
}

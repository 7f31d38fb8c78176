/*
 * Shows the first child object while at least one collider with a CanPeek component is inside this
 * trigger, and hides it when the last such collider leaves, by counting entries and exits.
 */
using UnityEngine;

class PeekArea : MonoBehaviour
{
    public float m_maxDistance = 5;

    private Transform m_eye;
    private int m_peekablesInside = 0;

    private void Awake()
    {
        // Expects at least one child; the eye starts hidden until something enters.
        m_eye = this.transform.GetChild(0);
        m_eye.gameObject.SetActive(false);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponent<CanPeek>() == null)
            return;

        m_peekablesInside++;
        m_eye.gameObject.SetActive(true);
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.GetComponent<CanPeek>() == null)
            return;

        m_peekablesInside--;
        if (m_peekablesInside == 0)
        {
            m_eye.gameObject.SetActive(false);
        }
    }
}

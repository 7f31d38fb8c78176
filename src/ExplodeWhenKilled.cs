/*
 * Swaps the object for a pooled explosion when it is killed.
 */
using UnityEngine;

class ExplodeWhenKilled : MonoBehaviour
{
    public GameObject   m_explosion;
    GameObject          m_instance;
    private string      m_id = string.Empty; 
	
    void Start()
    {
        // The pool key returned here is what Create later uses.
        m_id = ExplosionPoolController.Instance().CreatePool(m_explosion);
    }

	// Called message from Health script.
    void OnKilled(bool killedByPlayer)
    {
        GameObjectUtils.SetActiveRecursively(gameObject, false);
        // The object is hidden first, and its transform is still read for the explosion's position
        // and rotation.
        m_instance = ExplosionPoolController.Instance().Create(m_id, transform.position, transform.rotation);

        if (m_instance != null)
        {
            m_instance.SendMessage("OnExplode");
        }
    }
}

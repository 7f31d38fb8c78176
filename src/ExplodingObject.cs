/*
 * A destructible prop with an intact and a destroyed model. On death it swaps the models and
 * spawns a pooled explosion, and Reset puts it back.
 */
using UnityEngine;

class ExplodingObject : MonoBehaviour
{
    public GameObject   m_activeModel;
    public GameObject   m_destroyedModel;
    public GameObject   m_explosion;
    private string      m_explosionId = string.Empty; 

    void Awake()
    {
        // The destroyed model is hidden in both Awake and Start.
        GameObjectUtils.SetActiveRecursively(m_destroyedModel, false);
    }

    void Start()
    {
        GameObjectUtils.SetActiveRecursively(m_destroyedModel, false);
        // Without an explosion prefab the whole object is removed, so it can never be killed.
        if (m_explosion == null)
        {
            Debug.LogWarning("null explosion on "+name);
            GameObject.Destroy(gameObject);
            return;
        }
        m_explosionId = ExplosionPoolController.Instance().CreatePool(m_explosion);
    }

    /// <summary>
    /// Toggling the object off and on runs OnDisable and OnEnable on all its components before the
    /// intact model is restored.
    /// </summary>
    public void Reset()
    {
        gameObject.SetActive(false);
        gameObject.SetActive(true);

        GameObjectUtils.SetActiveRecursively(m_destroyedModel, false);
        GameObjectUtils.SetActiveRecursively(m_activeModel, true);
    }

    void OnKilled(bool causedByPlayer)
    {
        GameObjectUtils.SetActiveRecursively(m_activeModel, false);
        GameObjectUtils.SetActiveRecursively(m_destroyedModel, true);

        // The pool lookup uses the id registered in Start.
        GameObject instance = ExplosionPoolController.Instance().Create(m_explosionId, transform.position, transform.rotation);
        instance.SendMessage("OnExplode");

        if(TargetReticles.Instance() !=  null)
        {
            // Clears this object's targeting icon once it has been destroyed.
            TargetReticles.Instance().RemoveTargetIcon(transform, null);
        }   
    }
}

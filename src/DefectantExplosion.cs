/*
 * Turns enemies within a radius to the player's side, once in Start and again when it receives
 * OnKilled; it deals no damage.
 */
using UnityEngine;

class DefectantExplosion : MonoBehaviour
{
    public float m_exlosionRadius = 5.0f;

    void OnKilled(bool causedByPlayer)
    {
        Explode();
    }

    void Start()
    {
        Explode();
    }

	// for external testing
    void SetRadius(float radius)
    {
        m_exlosionRadius = radius;
    }

    void Explode()
    {
        // The sphere keeps only colliders on the explosion-affected layers. The defection stat is
        // bumped once per matching collider, not once per enemy.
        Collider[] cols = Physics.OverlapSphere(transform.position, m_exlosionRadius, (int) LayerManager.m_explosionEffectedLayers);

        foreach (Collider col in cols)
        {
            EnemySight s = col.GetComponentInChildren<EnemySight>();
            if (s != null)
            {
                s.DefectToPlayersSide();
                StatsData.Instance().OnDefectantHit();
            }
        }
    }
}

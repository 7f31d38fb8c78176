/*
 * Moves one pooled tracer forward each frame and reports what it hits. Shoot sets up two paths
 * toward the target: a hit ray flattened to y 0 from the bullet start, and a 3D line from the
 * effect start that the LineRenderer draws. Update advances a segment of length m_trailLength
 * along both paths and raycasts the flat one. A hit runs the callback; a hit, passing the range or
 * the drawn head dropping below y 0 deactivates the object so BulletManager can reuse it.
 */
using UnityEngine;

/// <summary>
/// Called by Bullet on a hit with the struck collider's GameObject, the hit point, the surface
/// normal and the flattened travel direction.
/// </summary>
public delegate void BulletHitCallback(GameObject hitObject, Vector3 hitPoint, Vector3 hitNormal, Vector3 bulletDirection);

//===========================================
// Displays a bullet
//===========================================

class Bullet : MonoBehaviour
{
    LineRenderer m_lineRenderer;

    Ray m_ray = new Ray();
    float m_range = 15.0f;
    int m_layerMask;
    float m_speed = 13.0f;
    float m_distance;
    public float m_trailLength = 5.0f;
    float m_trailDistance;
    BulletHitCallback m_hitCallback;

    // Where the ray and bullet will start - NOT where the effect/mesh will
    // If this is not the same as the effect mesh start position, the effect mesh
    // will 'drift' away from the ray hit position once it hits something
    Vector3 m_bulletStartPosition = Vector3.zero;
    Vector3 m_effectStartPosition = Vector3.zero;
    Vector3 m_effectDirection = Vector3.forward;
    Vector3 m_currentBulletPosition;

    void Awake()
    {
        m_lineRenderer = gameObject.GetComponent<LineRenderer>();
        m_lineRenderer.useWorldSpace = true;
    }

    public void Shoot( Vector3 effectStartPosition, 
                       Vector3 bulletStartPosition,
                       Vector3 target, 
                       float range, 
                       float speed,
                       int layerMask,
                       BulletHitCallback hitCallback )
    {
        m_lineRenderer.SetPosition(0, effectStartPosition );
        m_lineRenderer.SetPosition(1, effectStartPosition );

        // The hit direction ignores height, so the ray always travels in the horizontal plane at y
        // 0, while the drawn effect keeps its full 3D direction.
        Vector3 direction = target - bulletStartPosition;
        direction.y = 0;
        direction.Normalize();

        bulletStartPosition.y = 0;
        m_ray.origin = bulletStartPosition;
        m_ray.direction = direction;
        m_bulletStartPosition = bulletStartPosition;
        m_effectStartPosition = effectStartPosition;
        m_effectDirection = (target - m_effectStartPosition).normalized;
        m_distance = 0.0f;
        m_trailDistance = 0.0f;

        m_speed = speed;
        m_currentBulletPosition = effectStartPosition;
        m_currentBulletPosition.y = 0.0f;
        m_range = range;
        m_layerMask = layerMask;
        m_hitCallback = hitCallback;
    }

    void Update()
    {
        // The tail trails the head by m_trailLength, and the ray starts at the tail: with trail 5
        // and distance 8 the tail sits at 3.
        m_trailDistance = Mathf.Max( 0.0f, m_distance - m_trailLength );
        m_ray.origin = m_bulletStartPosition + m_ray.direction * m_trailDistance;
        m_distance += m_speed * Time.deltaTime;


        RaycastHit hitInfo;
        // The ray spans from the tail to the new head and is at least 1 unit long: from distance 8
        // at speed 13 and a delta of 0.1, it covers 3 to 9.3.
        float collisionRange = Mathf.Max(m_distance - m_trailDistance, 1.0f);
        if ( Physics.Raycast( m_ray, out hitInfo, collisionRange, m_layerMask ))
        {
            if ( m_hitCallback != null )
            {
                m_hitCallback( hitInfo.collider.gameObject, hitInfo.point, hitInfo.normal, m_ray.direction );
            }

            gameObject.SetActive(false);
        }

        Vector3 pos = m_effectStartPosition + m_effectDirection * m_distance;
        m_lineRenderer.SetPosition(0, m_effectStartPosition  + m_effectDirection * m_trailDistance );
        m_lineRenderer.SetPosition(1, pos );

        if (m_distance > m_range)
        {
            gameObject.SetActive(false);
        }

        if ( pos.y < 0.0f )
        {
            gameObject.SetActive(false);
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.DrawLine( m_bulletStartPosition, m_bulletStartPosition + m_ray.direction * m_distance );
    }
}

using UnityEngine;

[RequireComponent(typeof(PlayerState))]
class Player : MonoBehaviour
{
    public float m_timeVisible = 0;
    public float m_timeInvisible = 0;

    public string m_playerName;

    public bool m_isTeamMate = true;

    private float m_targetAlpha = 1;
    private float m_currentAlpha = 1;

    Vector3 m_spawnPoint = Vector3.zero;

    void Start()
    {
        m_spawnPoint = this.transform.position;
    }

    public Vector3 GetSpawnPoint()
    {
        return m_spawnPoint;
    }

    /// <summary>
    /// Points more than about 134 degrees behind the facing, where the dot is below -0.7, are
    /// treated as unseen. Otherwise any solid hit closer than the point blocks sight within the
    /// 100-unit ray.
    /// </summary>
    public bool CanSeePoint(Vector3 point)
    {
        Vector3 toPoint = point - this.transform.position;
        Ray ray = new Ray(this.transform.position, toPoint);

        // Fail bad if it's really behind the player, so long we are looking.
        if (Vector3.Dot(ray.direction, this.transform.forward) < -0.7f)
            return false;

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 100, LayerManager.m_solidWorldLayers))
        {
            // Check to see if the length of the line is less than the distance
            // to my object.  If so, we hit something in the way.
            if ((hit.distance * hit.distance) <= toPoint.sqrMagnitude)
            {
                return false;
            }

            // Otherwise, we hit nothing and can safely assume we can seem
            // the target.
        }

        return true;
    }

    /// <summary>
    /// Sets the fade target. The opaque shader is used only when fully visible, and any fade uses
    /// the transparent one. Instant hiding turns rendering off, and every other case keeps it on.
    /// </summary>
    public void SetVisible(bool isVisible, bool setImmediately)
    {
        m_targetAlpha = isVisible ? 1.0f : 0.0f;
        if (setImmediately)
        {
            m_currentAlpha = m_targetAlpha;
        }

        if (setImmediately && !isVisible)
        {
            // If we are instantly set to invisible then
            // just turn off the rendering altogether
            GameObjectUtils.ToggleRendering(this.transform, false);
        }
        else
        {
            // Assume that whatever happens with the when
            // CanSeePoint() yields its false, is called because
            // we started within an object and the camera is pulling
            // so we should always render something until we have
            // been seen.
            GameObjectUtils.ToggleRendering(this.transform, true);
        }

        if (isVisible && m_currentAlpha == m_targetAlpha)
        {
            GameObjectUtils.SwitchShader(this.transform, "Diffuse");
        }
        else
        {
            GameObjectUtils.SwitchShader(this.transform, "Transparent/Diffuse");
        }
    }

    public void Update()
    {
        UpdateAlpha(Time.deltaTime);
    }

    private void UpdateAlpha(float dt)
    {
        if (m_currentAlpha != m_targetAlpha)
        {
            // Fades at one alpha unit per second, so a full fade takes one second. Reaching either
            // end calls SetVisible again immediately, which swaps shaders and rendering.
            m_currentAlpha += (m_currentAlpha < m_targetAlpha) ? dt : -dt;
            if (m_currentAlpha >= 1.0)
            {
                SetVisible(true, true);
            }
            else if (m_currentAlpha <= 0)
            {
                SetVisible(false, true);
            }
            else
            {
                GameObjectUtils.SetMaterialAlpha(this.transform, m_currentAlpha);
            }
        }
    }
}

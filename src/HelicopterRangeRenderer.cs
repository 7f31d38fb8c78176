/*
 * Displays a pulsing range overlay for one helicopter by passing shader parameters derived from
 * its fuel and globe position. SetHelicopterData chooses a colour by type, resets the displayed
 * fuel to zero and hides the mesh. Update then eases the displayed fuel toward the real value,
 * rewrites the shader vectors only while it is still changing, and pulses the alpha every frame
 * the mesh is visible.
 */
using UnityEngine;

public class HelicopterRangeRenderer : MonoBehaviour
{
    private MeshRenderer m_meshRenderer;
    private Material m_material;
    private HelicopterData m_helicopter;
    private float m_alphaTimer;
    /// <summary>
    /// The fuel value currently drawn. It steps toward the real fuel rather than jumping to it.
    /// </summary>
    private float m_targetFuel;
    private Color m_color = Color.green;

    /// <summary>
    /// Together with m_fringeIntercept, sets the shader's _distance linearly from the angle's
    /// offset from 90 degrees.
    /// </summary>
    public float m_fringeGradient = -11.0f;
    public float m_fringeIntercept = 1000.0f;
    public Vector2 m_alphaRange = new Vector2(0.0f, 1.0f);
    public float m_alphaSpeed = 1.0f;
    public float m_rangeSpeed = 1.0f;

    private static HelicopterRangeRenderer g_instance = null;

    private void Awake()
    {
        g_instance = this;
        m_meshRenderer = gameObject.GetComponent<MeshRenderer>();
        m_material = m_meshRenderer.material;
    }

    public void SetHelicopterData( HelicopterData helicopter )
    {
        m_helicopter = helicopter;
        // Resetting to zero makes the range grow in from nothing each time a helicopter is
        // assigned. A type not listed below keeps the previous colour.
        m_targetFuel = 0.0f;

        if (m_helicopter != null)
        {
            switch (m_helicopter.GetHelicopterType())
            {
                case HelicopterData.eType.SQUAD:
                    m_color = Color.green;
                    break;
                case HelicopterData.eType.AIRSTRIKE:
                    m_color = Color.red;
                    break;
                case HelicopterData.eType.CLEANUP:
                    m_color = Color.yellow;
                    break;
                case HelicopterData.eType.EVACUATION:
                    m_color = Color.blue;
                    break;
            }
        }

        if (m_meshRenderer.enabled)
        {
            m_meshRenderer.enabled = false;
        }
    }

    private void Update()
    {
        if (m_helicopter != null)
        {
            float fuel = m_helicopter.GetFuel();
            if (fuel != m_targetFuel)
            {
                // Moves by at most m_rangeSpeed per frame, not per second.
                m_targetFuel = Mathf.MoveTowards(m_targetFuel, fuel, m_rangeSpeed);

                // Fuel maps to an angle. For example, 0.25 maps to 90 degrees.
                float worldSpaceFuel = m_targetFuel * 360.0f;

                // turn off the mesh when the range is 0 degrees or less, or 180 degrees or more
                if (worldSpaceFuel <= 0.0f || worldSpaceFuel >= 180.0f)
                {
                    if (m_meshRenderer.enabled)
                    {
                        m_meshRenderer.enabled = false;
                    }
                }
                else
                {
                    if (!m_meshRenderer.enabled)
                    {
                        m_meshRenderer.enabled = true;
                    }
                    // At 90 degrees, offsetAngle is 0, w = 0 and _distance = 1000. At 150 degrees,
                    // w = sin(60°) * 2160 ≈ 1870.6 and _distance = 60 * -11 + 1000 = 340.
                    float offsetAngle = worldSpaceFuel - 90.0f;
                    Vector4 section = Globe.Instance().GetPosition(m_helicopter.GetCurrentCoords()).normalized;
                    // The xyz components hold the unit direction from the origin to the
                    // helicopter's globe position. The w component is the offset scaled by the
                    // 2160 radius.
                    section.w = Mathf.Sin(offsetAngle * Mathf.Deg2Rad) * 2160.0f;
                    m_material.SetVector("_section", section);
                    m_material.SetFloat("_distance", Mathf.Abs(offsetAngle) * m_fringeGradient + m_fringeIntercept);
                }
            }

            if (m_meshRenderer.enabled)
            {
                m_alphaTimer += Time.deltaTime * m_alphaSpeed;
                // The sine maps the timer into 0 to 1, so alpha oscillates between m_alphaRange.x
                // and m_alphaRange.y.
                float alpha = (Mathf.Sin(m_alphaTimer) + 1.0f) * 0.5f;
                m_color.a = Mathf.Lerp(m_alphaRange.x, m_alphaRange.y, alpha);

                m_material.SetColor("_Color", m_color);
            }
        }
        else if (m_meshRenderer.enabled)
        {
            m_meshRenderer.enabled = false;
        }
    }

    /// <summary>
    /// Returns the instance set by the last Awake.
    /// </summary>
    public static HelicopterRangeRenderer Instance()
    {
        return g_instance;
    }
}

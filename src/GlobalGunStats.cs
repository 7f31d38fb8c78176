/*
 * Global singleton for gun-wide settings. It scales bullet damage by how far sideways a hit lands
 * from a target's centre.
 */
using UnityEngine;

public class GlobalGunStats : MonoBehaviour
{   
	public NormalisedAnimationCurve m_bulletDistToDamageScale;

    private static GlobalGunStats g_instance = null;
    public static GlobalGunStats Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        // The instance is null before any Awake runs, and the last object to wake wins.
        g_instance = this;
    }

    public float GetAccuracyDamageScale(Vector3 bulletDirection, Vector3 centrePosition, Vector3 hitPoint)
    {
        // Up crossed with the bullet direction gives a horizontal axis at right angles to the
        // shot. Dotting the offset with it gives the sideways miss: a shot along +Z that lands 0.3
        // to the right gives 0.3.
        Vector3 axis = Vector3.Cross(Vector3.up, bulletDirection);
        float length = Vector3.Dot(axis, hitPoint - centrePosition);
        length = Mathf.Abs(length);
        return m_bulletDistToDamageScale.Evaluate(length);

    }
}

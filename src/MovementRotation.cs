/*
 * Component holding one public rotation, set to identity by default.
 */
using UnityEngine;

public class MovementRotation : MonoBehaviour {

    public Quaternion m_rotation = Quaternion.identity;
}

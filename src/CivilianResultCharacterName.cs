/*
 * Holds an editable character label, defaulting to Scientist, on a game object.
 */
using UnityEngine;

class CivilianResultCharacterName : MonoBehaviour
{
    public string m_label = "Scientist";
}

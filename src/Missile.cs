using UnityEngine;

/// <summary>
/// Marks a drone missile; an explosion parented to it counts its kills as missile drone kills.
/// </summary>
public class Missile : MonoBehaviour
{
}

using UnityEngine;

/// <summary>
/// Sits beside the other pool controllers on the mission's pool object (LevelBootup15 adds it).
/// </summary>
public class SharedObjectPoolController : MonoBehaviour
{
}

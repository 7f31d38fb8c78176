using UnityEngine;

/// <summary>
/// Marks the object that holds a mission's object pools (LevelBootup15 creates it).
/// </summary>
public class GameObjectPoolController : MonoBehaviour
{
}

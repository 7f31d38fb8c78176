using UnityEngine;

/// <summary>
/// Marks a place inside a room block where ReinforcementMode may stand a soldier to defend.
/// </summary>
public class ReinforcementSoldierMarker : MonoBehaviour
{
}

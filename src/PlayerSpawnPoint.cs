using UnityEngine;

/// <summary>
/// Marks where the squad lands, inside a player spawn block (beside its ExtractionArea).
/// </summary>
public class PlayerSpawnPoint : MonoBehaviour
{
}

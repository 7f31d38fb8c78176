using UnityEngine;

/// <summary>
/// Damage state saved along with the tower through the OnSerialiseTower message.
/// </summary>
public class GlobeTowerHealthData : MonoBehaviour
{
    private bool m_isDamaged;

    private void OnSerialiseTower(HashTableSerialiser profile)
    {
        profile.Serialise("m_isDamaged", ref m_isDamaged);
    }

    /// <summary>
    /// Leaves m_isDamaged unchanged, so only a loaded save can make IsDamaged true.
    /// </summary>
    public void Damage()
    {
    }

    public bool IsDamaged()
    {
        return m_isDamaged;
    }
}

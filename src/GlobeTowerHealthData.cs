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
    /// Marks the tower damaged and tells the tower renderer, which passes it to the tower's model.
    /// </summary>
    public void Damage()
    {
        m_isDamaged = true;
        SigslotController.SendSignal("OnTowerDamaged", GetComponent<GlobeTowerData>());
    }

    public bool IsDamaged()
    {
        return m_isDamaged;
    }
}

/*
 * Shows a soldier's grenade count and lets the player buy grenades one at a time with credits.
 * Init reads the per-grenade cost, fills the labels and hides the buy button once the soldier is
 * at the maximum. Each purchase spends credits, adds a grenade and refreshes both the button and
 * the labels.
 */
using UnityEngine;

public class SoldierGrenadesWidget : MonoBehaviour
{
    GameObject m_buyButton;
    SoldierData m_soldier;
    int m_cost;

    public void Init(SoldierData soldier)
    {
        m_soldier = soldier;

        Equipment grenade = m_soldier.GetGrenadeEquipment();
        m_cost = grenade.m_cost;

        UpdateAmmo();

        NGUIUtils.SetChildLabel(transform, "CODE_AmmoPurchase", "+1");
        NGUIUtils.SetChildLabel(transform, "CODE_AmmoCost", ""+m_cost);

        m_buyButton = GameObjectUtils.FindChildGameObject(transform, "BuyAmmoButton");
        CheckMaximumAmmo();
    }

    void CheckMaximumAmmo()
    {
        // The button stays visible only below the maximum, e.g. 3 of 4 shows it and 4 of 4 hides
        // it.
        m_buyButton.SetActive(m_soldier.GetNumGrenades() < m_soldier.GetMaxGrenades());
    }

    void UpdateAmmo()
    {
        UIDataDictionary dataDict = gameObject.GetComponent<UIDataDictionary>();
        dataDict.SetVariable("AmmoAmount_Label", m_soldier.GetNumGrenades() + "/" + m_soldier.GetMaxGrenades());
        // "OK" only above half the maximum: with a maximum of 4, 3 grenades is OK and 2 is LOW.
        dataDict.SetVariable("Ammo_State", m_soldier.GetNumGrenades() > m_soldier.GetMaxGrenades() * 0.5f ? "OK" : "LOW");
        dataDict.UpdateVariables();
    }

    public void BuyAmmo()
    {
        // Without enough credits nothing changes.
        if (PlayerData15.Instance().GetNumCredits() >= m_cost)
        {
            PlayerData15.Instance().SpendCredits(m_cost, "grenade");
            m_soldier.AddGrenade();
            CheckMaximumAmmo();
            UpdateAmmo();
        }
    }
}

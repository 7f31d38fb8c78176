/*
 * Weapon selection layer for a soldier. On transition in, it loads the selected soldier and
 * equipment into the list. Update refreshes the view whenever the list's selection changes, and
 * UpdateView fills icon, stats and labels and picks one button state. The public handlers OnBuy
 * and OnEquip act on the selected weapon and refresh.
 */
using UnityEngine;

internal class SoldierWeaponSelectLayer : MonoBehaviour {
    private SoldierWeaponList m_weaponList;
    private EquipmentIconWidget m_icon;
    private GunStatsWidget m_stats;
    private SimpleStateMachine m_buttonState;
    /// <summary>
    /// Last selection seen from the list; Update compares against it by reference to detect
    /// changes.
    /// </summary>
    private Equipment m_selected;
    private SoldierData m_soldierData;

    private void Awake() {
        m_weaponList = gameObject.GetComponentInChildren<SoldierWeaponList>();
        m_icon = gameObject.GetComponentInChildren<EquipmentIconWidget>();
        m_stats = gameObject.GetComponentInChildren<GunStatsWidget>();
        m_buttonState = GameObjectUtils.GetChildComponent<SimpleStateMachine>(base.transform, "CODE_Buttons", true);
    }

    private void OnTransitionInStarted(FELayer layer) {
        m_soldierData = FrontEndStateController.Instance().GetSelectedSoldier();
        m_selected = FrontEndStateController.Instance().GetSelectedEquipment();
        m_weaponList.Init(m_soldierData, m_selected);
        UpdateView();
    }

    private void Update() {
        if (m_selected != m_weaponList.GetSelectedEquipment()) {
            m_selected = m_weaponList.GetSelectedEquipment();
            UpdateView();
        }
    }

    private void UpdateView() {
        GunStats stats = m_selected.GetComponent<GunStats>();
        m_icon.OnSetEquipment(m_selected);
        m_stats.Init(stats);
        NGUIUtils.SetChildLabel(base.transform, "CODE_SelectedName", m_selected.GetNiceName(), true);
        // Shown one higher than m_gunSkillNeeded, while the check below compares the raw value: a
        // requirement of 2 displays as 3.
        NGUIUtils.SetChildLabel(base.transform, "CODE_GunSkill", "" + (stats.m_gunSkillNeeded + 1), true);
        NGUIUtils.SetChildLabel(base.transform, "CODE_GunClass", Localization.Get("TEXT_Gun_Class_" + stats.m_type), true);
        // Unowned gun: ammo shows the starting amount, and the button becomes LOW_GUN_SKILL, BUY
        // or CANT_AFFORD; cost equal to credits still counts as affordable.
        if (m_soldierData.IsGunOwned(m_selected.name) == false) {
            NGUIUtils.SetChildLabel(base.transform, "CODE_Ammo", stats.GetStartAmmo().ToString(), true);
            if (m_soldierData.GetStat(eSoldierStat.GUN_SKILL).GetLevel() < stats.m_gunSkillNeeded) {
                NGUIUtils.SetChildLabel(m_buttonState.GetStateObject("LOW_GUN_SKILL").transform, "CODE_SkillNeeded", (stats.m_gunSkillNeeded + 1).ToString());
                m_buttonState.SetState("LOW_GUN_SKILL", false);
            } else {
                string sState = m_selected.m_cost <= PlayerData15.Instance().GetNumCredits() ? "BUY" : "CANT_AFFORD";
                NGUIUtils.SetChildLabel(m_buttonState.GetStateObject(sState).transform, "CODE_AmmoCost", m_selected.m_cost.ToString());
                m_buttonState.SetState(sState, false);
            }
        } else {
            SoldierData.OwnedGun gun = m_soldierData.GetOwnedGun(m_selected.name);
            NGUIUtils.SetChildLabel(base.transform, "CODE_Ammo", gun.GetAmmo().ToString(), true);
            // An owned gun already in the primary or secondary slot shows no button; otherwise
            // EQUIP.
            if (m_soldierData.GetPrimaryWeaponID() == m_selected.name || m_soldierData.GetSecondaryWeaponID() == m_selected.name) {
                m_buttonState.SetState("NONE", false);
            } else {
                m_buttonState.SetState("EQUIP", false);
            }
        }
        // The list is refreshed after the labels and button state.
        m_weaponList.UpdateView();
    }

    /// <summary>
    /// Used directly and at the end of OnBuy, so a purchase is equipped at once.
    /// </summary>
    public void OnEquip() {
        m_soldierData.SetWeapon(m_selected);
        UpdateView();
        FEScreenManager.Instance().SendMessageToActiveScreensAndLayers("OnWeaponEquiped", m_selected);
    }

    public void OnBuy() {
        // Credits are checked again here, so a purchase that is no longer affordable does nothing.
        if (PlayerData15.Instance().GetNumCredits() >= m_selected.m_cost) {
            PlayerData15.Instance().SpendCredits(m_selected.m_cost, m_selected.name);
            m_soldierData.BuyGun(m_selected.name);
            OnEquip();
        }
    }

    public void OnLowGunSkill() {
    }

    public void OnCantAfford() {
    }
}

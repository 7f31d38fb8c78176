/*
 * Screen layer showing gun info, the upgrade tree and gun stats for the selected equipment from
 * FrontEndStateController. SetupScreen pushes one equipment to all of these, and runs on
 * transition in and whenever Update sees the selection change. While enabled it is registered for
 * OnEquipmentUpgraded and refreshes the stats when the shown equipment is upgraded.
 */
using UnityEngine;

class UpgradeTreeLayer : MonoBehaviour
{
    GameObject m_gunInfo;
    UpgradeTreeWidget m_tree;
    UIPanelRebuilder m_panelRebuilder;
    Equipment m_equipment;
    GunStatsWidget m_stats;

    void Awake()
    {
        m_gunInfo = GameObjectUtils.FindChildGameObject( transform, "GunInfo" );
        m_tree = gameObject.GetComponentInChildren<UpgradeTreeWidget>();
        m_stats = gameObject.GetComponentInChildren<GunStatsWidget>();
    }

    void OnTransitionInStarted()
    {
        SetupScreen ( FrontEndStateController.Instance().GetSelectedEquipment() );
    }

    void OnEnable()
    {
        // Registration is paired with removal in OnDisable, so upgrade signals arrive only while
        // the layer is enabled.
        SigslotController.RegisterSlot( this, "OnEquipmentUpgraded" );
    }

    void OnDisable()
    {
        SigslotController.UnRegisterSlot( this, "OnEquipmentUpgraded" );
    }

    void SetupScreen( Equipment equip )
    {
        m_equipment = equip;
        
        GameObjectUtils.SendMessageToChildren( m_gunInfo.transform, "OnSetEquipment", m_equipment, true );

        m_tree.SetEquipment( equip );

        if ( m_panelRebuilder != null )
        {
            m_panelRebuilder.Rebuild();
        }

        // Searches inactive children too, so the keep-on-screen panel is reset even when hidden.
        UIPanelKeepOnScreen panelKeepOnScreen = GameObjectUtils.GetComponentInChildrenInactive<UIPanelKeepOnScreen>( this.transform );
        if ( panelKeepOnScreen )
        {
            panelKeepOnScreen.Reset();
        }

        // The equipment must carry GunStats for the stats widget.
        GunStats equipStats = m_equipment.GetComponent<GunStats>();
        m_stats.Init( equipStats );
    }

    void OnEquipmentUpgraded( Equipment equipment )
    {
        // Upgrades to other equipment are ignored, and only stats are refreshed; tree nodes poll
        // their own state each frame.
        if ( equipment == m_equipment )
        {
            GunStats equipStats = m_equipment.GetComponent<GunStats>();
            m_stats.Init( equipStats );
        }
    }

    void Update()
    {
        // Usually we transition to this screen with a fresh selected equipment,
        // but not always (e.g. if there's a failure when we try to research)
        // so test every frame that the selected equipment is what we expect.
        Equipment selectedEquip = FrontEndStateController.Instance().GetSelectedEquipment();
        if ( m_equipment != selectedEquip )
        {
            SetupScreen ( selectedEquip );
        }
    }
}

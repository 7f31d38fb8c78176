/*
 * One node of the upgrade tree, bound to a Researchable by Init. A node whose researchable has no
 * item hides itself. Otherwise it shows an equipment icon when the item is equipment, or the
 * single stat icon whose name matches the item. SetState toggles the locked, unlocked and owned
 * child objects, and Update polls the researchable each frame and reapplies them when the state
 * changes. Clicking an equipment node selects that equipment and sends the ON_GUN_UPGRADE flow
 * event.
 */
using UnityEngine;

class UpgradeTreeNodeWidget : MonoBehaviour
{
    public Researchable m_reserachable;

    GameObject m_lockedState;
    GameObject m_unlockedState;
    GameObject m_ownedState;

    // 1 of either...
    GameObject m_statIcons;

    // ...or this 
    GameObject m_equipmentIcon;
    UILabel m_gunIconNameLabel;
    Equipment m_equipment;

    /// <summary>
    /// Last state applied to the child objects, compared each frame against the researchable's
    /// current state.
    /// </summary>
    Researchable.eState m_state;

    void Awake()
    {
        m_lockedState = GameObjectUtils.FindChildGameObject( transform, "LockedState" );
        m_unlockedState = GameObjectUtils.FindChildGameObject( transform, "UnLockedState" );
        m_ownedState = GameObjectUtils.FindChildGameObject( transform, "OwnedState" );

        m_statIcons = GameObjectUtils.FindChildGameObject( transform, "StatIcons" );
        m_equipmentIcon = GameObjectUtils.FindChildGameObject( transform, "EquipmentIcon" );
        // The equipment icon must have a child named Name holding a label.
        m_gunIconNameLabel = GameObjectUtils.GetChildComponent<UILabel>( m_equipmentIcon.transform, "Name", true );
    }

    public void Init( Researchable researchable )
    {
        m_reserachable = researchable;

        // Nodes that have no equipment to unlock mark
        // our "ResearchToDo" state, so hide those
        if ( m_reserachable.m_itemToResearch == null )
        {
            gameObject.SetActive( false );
            return;
        }

        ResearchableWidget researchWidget = gameObject.GetComponentInChildren<ResearchableWidget>();
        researchWidget.Init( m_reserachable );

        // If we're an equipment item then we need to
        // show the weapon icon and not the line stats icons.
        m_equipment = researchable.m_itemToResearch.GetComponent<Equipment>();
        bool isEquipmentNode = m_equipment != null;

        // Exactly one of the two icon groups is shown.
        m_statIcons.SetActive  ( isEquipmentNode == false );
        m_equipmentIcon.SetActive( isEquipmentNode == true );

        if ( m_equipment != null )
        {
            EquipmentIconWidget iconWidget = m_equipmentIcon.GetComponentInChildren<EquipmentIconWidget>();
            iconWidget.OnSetEquipment( m_equipment );
            m_gunIconNameLabel.text = m_equipment.GetNiceName();

            // Equipment nodes re-point locked and unlocked to the copies under the equipment icon,
            // replacing those found in Awake.
            m_lockedState   = GameObjectUtils.FindChildGameObject( m_equipmentIcon.transform, "LockedState" );
            m_unlockedState = GameObjectUtils.FindChildGameObject( m_equipmentIcon.transform, "UnLockedState" );
        }
        else
        {
            Transform statIconsTransform = m_statIcons.transform;
            for ( int i = 0; i < statIconsTransform.childCount; ++i )
            {
                Transform trans = statIconsTransform.GetChild(i);
                // Case-insensitive name match: an item named "damage" activates a child named
                // "Damage", and every other child, including LockedState, is turned off here;
                // SetState below re-enables LockedState when locked.
                trans.gameObject.SetActive( string.Compare( trans.name, m_reserachable.m_itemToResearch.name, true ) == 0 );
            }

            // For stat nodes only the locked object is replaced; m_unlockedState keeps whatever it
            // held before.
            m_lockedState = GameObjectUtils.FindChildGameObject( statIconsTransform, "LockedState" );
        }

        SetState( m_reserachable.GetState() );
        Update();
    }

    void Update()
    {
        Researchable.eState researchableState = m_reserachable.GetState();
        if ( researchableState != m_state )
        {
            SetState( researchableState );
        }
    }

    void SetState( Researchable.eState state )
    {
        m_state = state;
        // Owned and unlocked objects both show only in the UNLOCKED state.
        m_ownedState.SetActive   ( m_state == Researchable.eState.UNLOCKED );
        m_lockedState.SetActive  ( m_state == Researchable.eState.LOCKED );
        // The unlocked object may be absent, so it is toggled only when present.
        if ( m_unlockedState )
        {
            m_unlockedState.SetActive( m_state == Researchable.eState.UNLOCKED );
        }
    }

    void OnUnlockedClicked()
	{
        // Stat nodes have no equipment, so clicks on them do nothing.
        if ( m_equipment )
        {
            FrontEndStateController.Instance().SetSelectedEquipment( m_equipment );
            FEFlowController.Instance().SendFlowEvent( "ON_GUN_UPGRADE" );
        }
	}
}

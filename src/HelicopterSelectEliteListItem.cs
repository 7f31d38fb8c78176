/*
 * List entry offering one helicopter type, named by m_equipmentName. On wake it finds that
 * equipment in the database, reads HelicopterData from the equipment's prefab to fill the name and
 * stats, and passes the equipment to its children. Buying creates the helicopter at the selected
 * tower's outpost, selects it, and switches screen based on capacity. It then logs a
 * HelicopterBought analytics event with play time, location and item.
 */
using UnityEngine;

class HelicopterSelectEliteListItem : MonoBehaviour
{
    HelicopterData m_helicopter;
    Equipment m_equipment;
    UILabel m_nameLabel;
    UILabel m_cost;
    HelicopterStatsWidget m_statsWidget;

    /// <summary>
    /// Must name equipment that exists in EquipmentDatabase and carries a HelicopterEquipment
    /// component, because Awake uses both without checks.
    /// </summary>
    public string m_equipmentName = string.Empty;

    void Awake()
    {
        m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>( transform, "NameLabel", true );
        m_statsWidget = gameObject.GetComponentInChildren<HelicopterStatsWidget>();
        m_cost = GameObjectUtils.GetChildComponent<UILabel>( transform, "CostLabel", true );
        m_cost.text = "DEPRECATED";
        m_equipment = EquipmentDatabase.Instance().FindEquipment( m_equipmentName );
        HelicopterEquipment heliEquip = m_equipment.GetComponent<HelicopterEquipment>();
        // The data comes from the prefab's component, not from a spawned helicopter, and is used
        // here only for display.
        m_helicopter = heliEquip.m_helicopterDataPrefab.GetComponent<HelicopterData>();

        GameObjectUtils.SendMessageToChildren( transform, "OnSetEquipment", m_equipment, true );

        m_statsWidget.OnSetHelicopter( m_helicopter );
        
        m_nameLabel.text = m_helicopter.GetNiceName();
    }

    void OnBuyClicked()
    {
        GlobeOutPostTowerData outpost = FrontEndStateController.Instance().GetSelectedTower().GetComponent<GlobeOutPostTowerData>();
        // The helicopter is created and the screen change requested before the analytics event is
        // logged.
        CreateHelicopter( outpost );

        System.Collections.Generic.Dictionary<string, string> analyticsParams = AnalyticsTracker.Instance().GetParamsDictionary();
        analyticsParams.Add( "TimeInMinutes", TimeData.Instance().GetTotalMinutesPlayed().ToString() );
        analyticsParams.Add( "Location", outpost.GetLocationID().ToString() );
        analyticsParams.Add( "Item", m_equipment.name );
        AnalyticsTracker.Instance().LogEvent( "HelicopterBought", analyticsParams );
    }

    void CreateHelicopter( GlobeOutPostTowerData outpost )
    {
        HelicopterData helicopter = outpost.CreateHelicopter( m_equipment );
        FrontEndStateController.Instance().SetSelectedHelicopter( helicopter );
        
        // Helicopters that carry troops go to squad selection; those with zero capacity go
        // straight to the outpost control screen.
        if ( helicopter.m_capacity > 0 )
        {
            FrontEndStateController.Instance().TransitionToNewScreen("SquadSelectScreen");
        }
        else
        {
            FrontEndStateController.Instance().TransitionToNewScreen("OutPostControlScreen");
        }
    }
}

/*
 * Fills a side-mission panel for a location with briefing text, either an equipment unlock or
 * credit and research rewards, an optional inventory unlock line and a countdown. The id overload
 * hides the widget for negative ids and otherwise passes the location to the data overload. That
 * overload hides the widget unless the location has an active side mission, then stores the
 * mission spec and fills the panel. Update redraws the remaining time every frame once a spec is
 * stored.
 */
using UnityEngine;
using System.Collections.Generic;

class SideMissionStatusWidget : MonoBehaviour
{
    private GameObject m_timeLimitObject;
    private UILabel m_timeLabel;
    private ShowHideWidget m_showHide;

    private UIDataDictionary m_inventoryUnlockDataDictionary;

    GlobeSideMissionData m_missionData;
    GlobeLocationData m_locationData;

    void Awake()
    {
        m_timeLimitObject = GameObjectUtils.FindChildGameObject(transform, "CODE_TimeLimit");
        
        m_timeLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_TimeLabel");
        m_showHide = gameObject.GetComponent<ShowHideWidget>();

        m_inventoryUnlockDataDictionary = GameObjectUtils.GetChildComponent<UIDataDictionary>(transform, "CODE_InventoryUnlock");
    }

    public void Init(int locationId)
    {
        if (locationId < 0)
        {
            m_showHide.Hide();
            return;
        }

        GlobeLocationData data = GlobeDataController.Instance().GetLocationData(locationId);
        Init(data);
    }

    public void Init(GlobeLocationData data)
    {
        if (data == null || !data.IsSideMissionActive())
        {
            m_showHide.Hide();
            return;
        }

        m_locationData = data;
        m_missionData = GlobeSideMissionDataController.Instance().GetMissionSpec(m_locationData.GetSideMissionID());

        MissionRewards reward = m_missionData.m_rewards;

        GameObject unlock = GameObjectUtils.FindChildGameObject(transform, "Unlock_Item");
        GameObject cr = GameObjectUtils.FindChildGameObject(transform, "Rewards");

        // An equipment unlock replaces the credits and research block, so exactly one of the two
        // child groups is active.
        if (string.IsNullOrEmpty(reward.m_equipmentUnlock))
        {
            unlock.SetActive(false);
            cr.SetActive(true);
            NGUIUtils.SetChildLabel(transform, "CODE_CreditsLabel", "+" + NGUIUtils.GetNiceCredits(reward.GetCredits()));
            NGUIUtils.SetChildLabel(transform, "CODE_ResearchLabel", "+" + reward.GetResearchPoints());
        }
        else
        {
            unlock.SetActive(true);
            cr.SetActive(false);

            Equipment cod = EquipmentDatabase.Instance().FindEquipment(reward.m_equipmentUnlock);
            // The unlock's children receive the Equipment through an OnSetEquipment message.
            GameObjectUtils.SendMessageToChildren(unlock.transform, "OnSetEquipment", cod);
        }

        NGUIUtils.SetChildLabel(transform, "CODE_BriefingLabel", m_missionData.GetDescription());

        List<MissionRewards.InventoryUnlock> inventoryUnlocks = reward.GetInventoryUnlocks();

        if (inventoryUnlocks.Count == 0)
        {
            m_inventoryUnlockDataDictionary.gameObject.SetActive(false);
        }
        else
        {
            m_inventoryUnlockDataDictionary.gameObject.SetActive(true);

            // Only the first inventory unlock is displayed; 2 instances give "+2 " followed by the
            // equipment's nice name.
            MissionRewards.InventoryUnlock unlockItem = inventoryUnlocks[0];
            Equipment equipment = EquipmentDatabase.Instance().FindEquipment(unlockItem.m_equipID);

            m_inventoryUnlockDataDictionary.SetVariable("Inventory_Label", "+" + unlockItem.m_instances + " " + equipment.GetNiceName());

            // Towers get the TOWER state; any other equipment is read as helicopter equipment, and
            // its helicopter type name becomes the state.
            if (equipment.m_type == Equipment.eType.TOWER)
            {
                m_inventoryUnlockDataDictionary.SetVariable("UnlockType_State", "TOWER");
            }
            else
            {
                HelicopterEquipment helicopterEquipment = equipment.GetComponent<HelicopterEquipment>();
                HelicopterData helicopterData = helicopterEquipment.m_helicopterDataPrefab.GetComponent<HelicopterData>();

                m_inventoryUnlockDataDictionary.SetVariable("UnlockType_State", helicopterData.GetHelicopterType().ToString());
            }

            m_inventoryUnlockDataDictionary.UpdateVariables();
        }

        // The time limit display is hidden for missions that can never expire, but Update still
        // writes the label.
        m_timeLimitObject.SetActive(!m_missionData.CanNeverExpire());

        m_showHide.Show();
    }

    void Update()
    {
        if (m_missionData == null)
        {
            return;
        }

        // Remaining time is converted to visual seconds before formatting, with " -" passed as the
        // second argument.
        float time = TimeData.GetVisualTimeSeconds(m_missionData.GetRemainingTime());
        m_timeLabel.text = NGUIUtils.GetNiceTimeHoursMinutes(time, " -");
    }
}

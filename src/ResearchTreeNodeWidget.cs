/*
 * Drives one research-tree node for the piece of equipment found by this GameObject's name. Awake
 * looks up the equipment once, fills its icon and name, adds skill and class labels for guns, and
 * caches four state child objects. OnEnable then switches those objects from the equipment's
 * unlock and research-tree status each time the node is shown. A click stores the equipment as the
 * front-end selection and raises the ON_GUN_UPGRADE flow event.
 */
using UnityEngine;

class ResearchTreeNodeWidget : MonoBehaviour
{
    GameObject m_lockedState;
    GameObject m_unlockedState;
    GameObject m_upgradeAvailableState;
    GameObject m_upgradeUnavailableState;

    Equipment m_equipment;

    void Awake()
    {
        EquipmentDatabase equipmentDb = EquipmentDatabase.Instance();
        // The lookup key is the GameObject name, so each node must be named after the equipment it
        // shows; every later use of m_equipment depends on this lookup.
        m_equipment = equipmentDb.FindEquipment(name);

        EquipmentIconWidget icon = gameObject.GetComponentInChildren<EquipmentIconWidget>();
        icon.OnSetEquipment(m_equipment);

        m_lockedState = GameObjectUtils.FindChildGameObject(transform, "LockedState");
        m_unlockedState = GameObjectUtils.FindChildGameObject(transform, "UnLockedState");
        m_upgradeAvailableState = GameObjectUtils.FindChildGameObject(transform, "UpgradeAvailableState");
        m_upgradeUnavailableState = GameObjectUtils.FindChildGameObject(transform, "UpgradeUnavailableState");

        UILabel nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "Name", true);
        nameLabel.text = m_equipment.GetNiceName();


        GunStats gunStats = m_equipment.GetComponent<GunStats>();
        if(gunStats != null)
        {
            UILabel lbl = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_GunSkill", true);
            // Skill is shown one higher than stored, e.g. m_gunSkillNeeded 2 displays as "3".
            lbl.text = "" + (gunStats.m_gunSkillNeeded + 1);

            UILabel type = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_GunClass", true);
            // The key is built from the enum value's name, e.g. a type named X looks up
            // "TEXT_Gun_Class_X".
            type.text = Localization.Get("TEXT_Gun_Class_" + gunStats.m_type.ToString());
        }

        UIButtonMessage[] messages = gameObject.GetComponentsInChildren<UIButtonMessage>(true);
        foreach(UIButtonMessage message in messages)
        {
            // Every button under the node, inactive ones included, sends its message to this
            // object, so clicks can reach OnUnlockedClicked here.
            message.target = gameObject;
        }
    }

    void OnEnable()
    {
        // For equipment with no ResearchTree15 child, only the two upgrade indicators are turned
        // off; its locked and unlocked objects keep whatever state they already had.
        ResearchTree15 tree = m_equipment.GetComponentInChildren<ResearchTree15>();
        if(tree != null)
        {
            bool isUnlocked = m_equipment.IsUnlocked();

            m_lockedState.SetActive(!isUnlocked);
            m_unlockedState.SetActive(isUnlocked);

            // Upgrade indicators appear only for an unlocked item whose tree still has something
            // left to unlock; which one shows depends on whether anything is affordable.
            if(isUnlocked && !tree.IsFullyUnlocked()) 
            {
                bool isUpgradeable = tree.IsAnythingAffordable();
                m_upgradeAvailableState.SetActive(isUpgradeable);
                m_upgradeUnavailableState.SetActive(!isUpgradeable);
            }
            else
            {
                m_upgradeAvailableState.SetActive(false);
                m_upgradeUnavailableState.SetActive(false);
            }
        }
        else
        {
            m_upgradeAvailableState.SetActive(false);
            m_upgradeUnavailableState.SetActive(false);
        }
    }

    public void OnUnlockedClicked()
    {
        // The selection is stored before the flow event is sent, so it is already set when the
        // event is handled.
        FrontEndStateController.Instance().SetSelectedEquipment(m_equipment);
        FEFlowController.Instance().SendFlowEvent("ON_GUN_UPGRADE");
    }
}

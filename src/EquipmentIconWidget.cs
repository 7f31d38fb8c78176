/*
 * Builds an icon for one piece of equipment by instancing a prefab named after it from Resources.
 * It then shows only the child nodes that match each stat's current level, plus a "Base" node.
 * OnSetEquipment, or OnSetEquipmentID through a database lookup, replaces any previous icon.
 * UpdateView runs again on enable and whenever an OnEquipmentUpgraded signal names the same
 * equipment. The signal slot is registered only while the component is enabled.
 */
using UnityEngine;
using System.Collections;

class EquipmentIconWidget : MonoBehaviour
{
    GameObject m_icon;
    Equipment m_equipment;

    void OnEnable()
    {
        SigslotController.RegisterSlot(this, "OnEquipmentUpgraded");
        
        // Re-shows the current levels on re-enable, which covers upgrades that happened while
        // disabled.
        if(m_equipment != null && m_icon != null)
            UpdateView();
    }
    void OnDisable()
    {
        SigslotController.UnRegisterSlot(this, "OnEquipmentUpgraded");
    }

    void OnEquipmentUpgraded(Equipment equipment)
    {
        if(equipment == m_equipment)
            UpdateView();
    }

    public void OnSetEquipmentID(string id)
    {
        OnSetEquipment(EquipmentDatabase.Instance().FindEquipment(id));
    }

    public void OnSetEquipment(Equipment equipment)
    {
        GameObject prefab = Resources.Load("FrontEnd15/EquipmentIcons/" + equipment.name, typeof(GameObject)) as GameObject;

        // The old icon is removed before the prefab check, so a missing prefab leaves no icon,
        // though m_equipment is still updated.
        if(m_icon != null)
            Object.Destroy(m_icon);

        m_equipment = equipment;

        if(prefab == null)
        {                
            Debug.LogWarning("Couldn't find: FrontEnd15/EquipmentIcons/" + equipment.name);
            return;
        }

        m_icon = Instantiate(prefab) as GameObject;
        m_icon.transform.parent = transform;
        // Vector3.back puts the icon at z = -1 in the parent's space.
        m_icon.transform.localPosition = Vector3.back;
        m_icon.transform.localRotation = Quaternion.identity;
        m_icon.transform.localScale = Vector3.one;

        UpdateView();
    }

    IEnumerator UpdateViewWithDelay()
    {
        yield return new WaitForSeconds(1.5f);

        UpdateView();
    }

    void UpdateView()
    {
        // Hides the whole icon and then re-enables only the root. As a result, only the level
        // nodes and Base switched on below end up visible.
        GameObjectUtils.SetActiveRecursively(m_icon, false);

        m_icon.SetActive(true);
        
        EquipmentStat[] stats = m_equipment.gameObject.GetComponentsInChildren<EquipmentStat>();
        foreach(EquipmentStat stat in stats)
        {
            // Child names follow stat name, underscore, level: a stat named "Damage" at level 2
            // looks for "Damage_2".
            string levelName = stat.name + "_" + stat.GetLevel();

            Transform levelTransform = GameObjectUtils.FindChildTransform(m_icon.transform, levelName);
            if(levelTransform != null)
            {
                GameObjectUtils.SetActiveRecursively(levelTransform.gameObject, true);
                // The node's parent is also activated, because an active node still isn't shown
                // while its parent is inactive.
                levelTransform.parent.gameObject.SetActive(true);
            }
        }

        Transform baseTransform = GameObjectUtils.FindChildTransform(m_icon.transform, "Base");
        if(baseTransform != null)
            GameObjectUtils.SetActiveRecursively(baseTransform.gameObject, true);
    }
}

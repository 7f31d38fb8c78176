/*
 * Replaces its child icon with the prefab "FrontEnd15/SoldierIcons/Soldier" plus the soldier's
 * model ID. It then hides all of the icon's children and shows only the root and the child named
 * "Level" plus the model level.
 */
using UnityEngine;

class SoldierIconWidget : MonoBehaviour
{
    GameObject m_icon;

    public void OnSetSoldier(SoldierData soldier)
    {        
        GameObject prefab = Resources.Load("FrontEnd15/SoldierIcons/Soldier" + soldier.GetModelID(), typeof(GameObject)) as GameObject;

        // The old icon is destroyed even when the new prefab turns out to be missing.
        if(m_icon != null)
            Object.Destroy(m_icon);

        if(prefab == null)
        {                
            Debug.LogWarning("Couldn't find: FrontEnd15/SoldierIcons/Soldier" + soldier.GetModelID());
            return;
        }

        m_icon = Instantiate(prefab) as GameObject;
        m_icon.transform.parent = transform;
        m_icon.transform.localPosition = Vector3.back;
        m_icon.transform.localRotation = Quaternion.identity;
        m_icon.transform.localScale = Vector3.one;
        // Hides everything and then re-enables the root, so only the chosen level child is
        // visible: model level 3 shows "Level3".
        GameObjectUtils.SetActiveRecursively(m_icon, false);

        m_icon.SetActive(true);
        m_icon.transform.FindChild("Level" + soldier.GetModelLevel()).gameObject.SetActive(true);
    }
}

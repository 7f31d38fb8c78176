/*
 * Sets the attached label to the display name of the equipment passed to OnSetEquipment.
 */
using UnityEngine;

class EquipmentNameLabel : MonoBehaviour
{
    public void OnSetEquipment(Equipment equipment)
    {
        UILabel label = gameObject.GetComponent<UILabel>();
        label.text = equipment.GetNiceName();
    }        
}

/*
 * On SetGunData, switches the state machine on this object to the state named by the equipment ID
 * of gun slot m_gunIndex.
 */
using UnityEngine;

public class HudWidget_GunIcon : MonoBehaviour
{
	public int m_gunIndex = 0;
	
	private void SetGunData(PlayerGunManager data)
	{
		SimpleStateMachine imageState = this.gameObject.GetComponent<SimpleStateMachine>();
		imageState.SetState(data.GetEquipmentID(m_gunIndex), false);
	}
}

using UnityEngine;

/// <summary>
/// Collected only by colliders carrying CanPickup; refills ammo, hides itself and shows a popup for
/// 2 s.
/// </summary>
class AmmoPickup : MonoBehaviour 
{
	void OnTriggerEnter( Collider other )
	{
		CanPickup pickup = other.gameObject.GetComponent<CanPickup>();
		if ( pickup != null )
		{		
			// has a bug where the calls to OnTriggerEnter/Exit/Stay occur after the component has been deactivated. so confirm we're still active
			if( !gameObject.activeInHierarchy == true )
			{
				return;
			}
		
			AudioManager.Instance().PlayAmmoPickup();
			LocalSoldierController.Instance().PickupAmmo();
					
			// Deactivated rather than destroyed; the active check above then ignores late
			// triggers.
			GameObjectUtils.SetActiveRecursively( gameObject, false );
			HudWidget_PopupMessage.Instance().AddSecondaryMessage( Localization.Get("TEXT_Hud_Msg_Pickup_AmmoCollected"), 2.0f, HudWidget_PopupMessage.MessageType.POSITIVE );
		}
	}
}

/*
 * Research pickup. It registers with PickupController in Awake. When an object with LocalPlayer or
 * DroidPlacement enters its trigger, it awards research, plays a sound, hides itself, marks the
 * pickup as collected and shows a popup.
 */
using UnityEngine;

class IntelPickup : MonoBehaviour 
{
	void Awake()
	{
		// tell the pickup controller that this pick-up exists in the game
		PickupController.Instance().RegisterPickup( PickupController.ePickupType.RESEARCH );
	}
	
	void OnTriggerEnter( Collider other )
	{
		// awarded only to local player and hive mind drones
		if( other.gameObject.GetComponent<LocalPlayer>() != null || other.gameObject.GetComponent<DroidPlacement>() != null )
		{
			PlayerScore.Instance().OnResearchPickedUp( transform.position );
		
			AudioManager.Instance().PlayIntelPickup();
			
			// Deactivating the whole hierarchy hides the pickup and its children together.
			GameObjectUtils.SetActiveRecursively( gameObject, false );
			
			PickupController.Instance().PickupCollected( PickupController.ePickupType.RESEARCH );
			
			// A separate text key covers the single-point case. Any other value, including 0, uses
			// the plural text with the count filled in.
			if( MetaGameParams.Instance().m_researchPointsPerPickup == 1 )
			{
				string message = Localization.Get("TEXT_Hud_Msg_Pickup_1_Research_Point");
				HudWidget_PopupMessage.Instance().AddPickupMessage( message, 2.0f, HudWidget_PopupMessage.MessageType.POSITIVE );
			}
			else
			{
				string message = Localization.Get("TEXT_Hud_Msg_Pickup_X_Research_Points", MetaGameParams.Instance().m_researchPointsPerPickup );
				HudWidget_PopupMessage.Instance().AddPickupMessage( message, 2.0f, HudWidget_PopupMessage.MessageType.POSITIVE );
			}
		}
	}
}

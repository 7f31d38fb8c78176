using UnityEngine;

/// <summary>
/// Counts itself as available in Awake, so the PickupController instance must exist before this
/// wakes.
/// </summary>
class CreditsPickup : MonoBehaviour 
{
	void Awake()
	{
		// tell the pickup controller that this pick-up exists in the game
		PickupController.Instance().RegisterPickup( PickupController.ePickupType.CREDITS );
	}
	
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
		
			AudioManager.Instance().PlayIntelPickup();
			
			PlayerScore.Instance().OnCreditsPickup( transform.position );
			
			GameObjectUtils.SetActiveRecursively( gameObject, false );
			
			// Counted only once, because the object is inactive by the time any later trigger
			// arrives.
			PickupController.Instance().PickupCollected( PickupController.ePickupType.CREDITS );
			
			// The amount shown is read from MetaGameParams.m_creditsPerPickup.
			string message = Localization.Get("TEXT_Hud_Msg_Pickup_Credits", NGUIUtils.GetNiceCredits( MetaGameParams.Instance().m_creditsPerPickup ) );
			HudWidget_PopupMessage.Instance().AddPickupMessage( message, 2.0f, HudWidget_PopupMessage.MessageType.POSITIVE );
		}
	}
}

using UnityEngine;

/// <summary>
/// This Component should usually be added to an enemy. It will tell the HUD to show a message when that enemy is killed.
/// </summary>
public class ShowMessageWhenSoldierKilled : MonoBehaviour
{
	void OnKilled(bool causedByPlayer)
	{
		// Needs a LocalPlayer on the same object, so it suits soldiers rather than plain enemies.
		string soldierName = GetComponent<LocalPlayer>().GetSoldierData().GetName();
		string popupMessage = soldierName + " has died";
		HudWidget_PopupMessage.Instance().AddPrimaryMessage(popupMessage, 3.0f, HudWidget_PopupMessage.MessageType.NEGATIVE);
		
		// A second message is added when this death leaves no soldier alive or revivable.
		if (LocalSoldierController.Instance().AreAllDeadAndNotRevivable())
		{
			//all soldiers KILLED msg
			HudWidget_PopupMessage.Instance().AddPrimaryMessage(Localization.Get("TEXT_Hud_Msg_All_Soldiers_Killed"), 3.0f, HudWidget_PopupMessage.MessageType.NEGATIVE);
		}
	}
}

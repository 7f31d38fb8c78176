using UnityEngine;

/// <summary>
/// The data root: survives scene loads and holds every data class as a child, so that messages
/// sent to it reach them all.
/// </summary>
public class ExtractionData : MonoBehaviour
{
	private static ExtractionData g_instance = null;

	public static ExtractionData Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	/// <summary>
	/// Ends the campaign in progress; the data classes drop it on OnQuitScenario.
	/// </summary>
	public void QuitStage()
	{
		BroadcastMessage("OnQuitScenario", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Clears the last campaign from the globe, then starts a new one. Each data class gets the
	/// message on its own child, in child order, so the stage starts last, setting the clock and
	/// the credits; then the stage's pressure director starts and its starter places the first
	/// potential outbreaks. As after a load, OnProfileUpdated rebuilds the lists kept from the
	/// globe (the cities that the clock updates) and redraws it.
	/// </summary>
	public void StartCampaign()
	{
		SendToChildren("ResetCampaign");
		SendToChildren("StartCampaign");
		OutbreakPressureControl.Instance().StartCampaign();
		GetComponentInChildren<StageStartPotentialOutbreak>().StartPotentialOutbreak();
		BroadcastMessage("OnStartScenario", SendMessageOptions.DontRequireReceiver);
		BroadcastMessage("OnProfileUpdated", SendMessageOptions.DontRequireReceiver);
		SigslotController.SendSignal("OnProfileUpdated");
	}

	private void SendToChildren(string message)
	{
		for (int i = 0; i < transform.childCount; ++i)
		{
			transform.GetChild(i).gameObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		}
	}
}

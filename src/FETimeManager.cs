using UnityEngine;

/// <summary>
/// The front-end clock: while enabled and no mission runs, it sends OnApplyTimeLapse each frame
/// and OnApplyFixedTimeLapse each fixed step to the data classes, scaled by TimeData. Disabled,
/// the globe's time stands still.
/// </summary>
public class FETimeManager : MonoBehaviour
{
	private static FETimeManager g_instance = null;

	public static FETimeManager Instance()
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

	void Update()
	{
		ApplyTimeLapse("OnApplyTimeLapse", Time.deltaTime);
	}

	void FixedUpdate()
	{
		ApplyTimeLapse("OnApplyFixedTimeLapse", Time.fixedDeltaTime);
	}

	/// <summary>
	/// The stage forwards the lapse to its own children, so it gets the message alone; every
	/// other child of the root passes it down to its children (locations and their towers).
	/// </summary>
	private void ApplyTimeLapse(string message, float dt)
	{
		if (ExtractionData.Instance() == null || TimeData.Instance() == null || FlowController.Instance().GetState() == FlowController.eState.MISSION)
		{
			return;
		}
		dt *= TimeData.Instance().GetTimeScale();
		if (dt <= 0f)
		{
			return;
		}
		Transform root = ExtractionData.Instance().transform;
		for (int i = 0; i < root.childCount; ++i)
		{
			GameObject child = root.GetChild(i).gameObject;
			if (child.GetComponent<GameStateDataController>() != null)
			{
				child.SendMessage(message, dt, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				child.BroadcastMessage(message, dt, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}

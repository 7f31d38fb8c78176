/*
 * Reward screen for a finished protection mission. InitScreen stores the location and callback in
 * statics. The transition-in copies the callback to the instance, starts the credit and research
 * tickers counting from 0 and pays the rewards. The transition-out clears the statics. A click
 * removes the screen and then runs the callback.
 */
using UnityEngine;

internal class ProtectMissionSuccessDialog : MonoBehaviour
{
    static GlobeLocationData g_location;

	public float m_countUpTime = 3f;
	
	private ContinueCallback m_callback = null;
    private float m_startTime = -1f;

    static ContinueCallback g_callback = null;

	public static void InitScreen( GlobeLocationData location, ContinueCallback callback)
    {
        g_location = location;
        g_callback = callback;
    }

	private void OnTransitionInStarted()
	{
		GlobeProtectionMissionData missionSpec = GlobeProtectionMissionDataController.Instance().GetMissionSpec(g_location.GetProtectionMissionSpecIndex());
		// Copied to the instance so the callback is still available after OnTransitionOutFinished
		// clears the static.
		m_callback = g_callback;
		m_startTime = Time.time;
		CountUp(g_location,missionSpec);

	}

	private void OnTransitionOutFinished()
	{
		g_callback = null;
		g_location = null;
	}

	private UILabelNumberTicker StartTicker(string labelName, int target)
	{
		UILabelNumberTicker child = GameObjectUtils.GetChildComponent<UILabelNumberTicker>(transform, labelName);
		child.Go(0, target);
		return child;
	}


	private void CountUp( GlobeLocationData location, GlobeProtectionMissionData missionData)
	{
		StartTicker("CODE_CreditsLabel", missionData.m_numCredits);
		StartTicker("CODE_ResearchLabel", missionData.m_numResearchPoints);
		
		// MissionFinished pays the rewards; the tickers only animate the display.
		missionData.MissionFinished(location);
	}

	private void OnClick()
	{
		// Clicks within one second of opening are ignored; a click at 0.6 s does nothing.
		if (Time.time - m_startTime < 1f)
		{
			return;
		}

		FEScreenManager.Instance().RemoveScreen(name);
		if(m_callback!=null)
		{
			m_callback();

		}
	}
}

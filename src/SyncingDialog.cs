/*
 * Manages a hidden syncing dialog and exposes the most recently awakened instance statically; a
 * coroutine shows a syncing message, waits 300 frames, then asks the user to turn on their
 * connection.
 */
using UnityEngine;
using System.Collections;

internal class SyncingDialog : MonoBehaviour
{
	private UILabel m_label;
	private GameObject m_dialogRoot;

	public SyncingDialog()
	{
	}
	
	/// <summary>
	/// Null until some instance's Awake runs.
	/// </summary>
	private static SyncingDialog g_instance = null;
	public static SyncingDialog Instance()
	{
		return g_instance;
	}

    void Awake()
    {
		g_instance = this;
		// Takes the first UILabel, including inactive children; throws if none exists.
		m_label = gameObject.GetComponentsInChildren<UILabel>(true)[0];
		// The first child is treated as the dialog root and starts hidden.
		m_dialogRoot = transform.GetChild(0).gameObject;		
		GameObjectUtils.SetActiveRecursively(m_dialogRoot, false);
    }
	
	public void TestingServerTime()
	{
	}


    private void OnApplicationPause(bool pause)
    {
    }

    private IEnumerator UpdateLabel()
    {
        if (!BuildSettings.UseLocalisedStrings())
		    m_label.text = "Syncing With Server";
        else
            m_label.text = Localization.Get("TEXT_Syncing");
        int count = 0;
        // Each iteration yields one frame, so 300 frames is about five seconds at 60 fps.
        while (count < 300)
        {
            yield return 0;
            ++count;
        }
        if (!BuildSettings.UseLocalisedStrings())
            m_label.text = "Please turn on your net connection";
        else
            m_label.text = Localization.Get("TEXT_Net_Turn_On");        
    }
}

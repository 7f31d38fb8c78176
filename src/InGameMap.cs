/*
 * Singleton switch for the in-game map: Awake hides the map hierarchy, EnableMap adds a pause
 * request keyed on this object, shows the hierarchy, sets the audio mix and turns on icon drawing,
 * and DisableMap undoes each of these.
 */
using UnityEngine;

public class InGameMap : MonoBehaviour
{
    private static InGameMap g_instance = null;
    public static InGameMap Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
        GameObjectUtils.SetActiveRecursively(gameObject, false);
    }

	public void EnableMap()
	{		
		TimeScaleController.Instance().AddPauseRequest(gameObject, 0.0f);
		
		GameObjectUtils.SetActiveRecursively(gameObject, true);
		AudioManager.Instance().SetMix(0.0f);
		GetComponent<InGameMapIcons>().enabled = true;
	}
	
	public void DisableMap()
	{
		TimeScaleController.Instance().RemovePauseRequest(gameObject);

		GameObjectUtils.SetActiveRecursively(gameObject, false);
		AudioManager.Instance().RestoreMix();
		GetComponent<InGameMapIcons>().enabled = false;
	}

	public bool IsShowing()
	{
		return gameObject.activeInHierarchy;
	}
}

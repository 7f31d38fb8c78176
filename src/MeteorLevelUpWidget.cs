/*
 * Fills the level-up widget when a meteor is destroyed with the previous and new level, taken from
 * the count of destroyed meteors, and the doomsday time added, then sends ON_LEVELUP to the
 * PlayMaker FSM on this object.
 */
using UnityEngine;

public class MeteorLevelUpWidget : MonoBehaviour
{
	public MeteorLevelUpWidget()
	{
		
	}
	
	void Awake()
	{
        SigslotController.RegisterSlot(this, "OnMeteorDestroyed");
	}
	
    void OnDestroy()
    {
        SigslotController.UnRegisterSlot(this, "OnMeteorDestroyed");
    }
    
    void OnMeteorDestroyed(GlobeMeteorLocationData data)
	{ 
        OutbreakPressureControl.MeteorParams pars = OutbreakPressureControl.Instance().GetCurrentParams();
        
        int currentLevel = OutbreakDataController.Instance().GetNumDestroyedMeteors();
        UIDataDictionary dataDictionary = gameObject.GetComponent<UIDataDictionary>();
        // At level 1 the previous-level label is empty; at level 3 it shows 2.
        dataDictionary.SetVariable("CurrentLevel_Label", currentLevel == 1 ? string.Empty : (currentLevel - 1).ToString()); 
        dataDictionary.SetVariable("NewLevel_Label", currentLevel.ToString());
        // Days converted to seconds, 86400 per day.
        dataDictionary.SetVariable("TimeAdded_Label", NGUIUtils.GetNiceTimeHoursMinutes(pars.m_doomsdayDaysToAdd * 86400f, string.Empty));
        dataDictionary.UpdateVariables();
        
        PlayMakerFSM fsm = gameObject.GetComponent<PlayMakerFSM>();
        fsm.SendEvent("ON_LEVELUP");
	}
}

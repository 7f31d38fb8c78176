using UnityEngine; 

public class SetGlobeTimeScaleOnFsm : MonoBehaviour
{
	public string m_timeVarName;
	
	private HutongGames.PlayMaker.FsmFloat m_timeVar;
	
	// Use this for initialization
	void Awake ()
	{
		var fsm = GetComponent<PlayMakerFSM>();
		// The FSM float named in the inspector is looked up once; a wrong name leaves it null and
		// Update throws.
		m_timeVar = fsm.FsmVariables.FindFsmFloat(m_timeVarName);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The globe time scale is copied into the FSM every frame so its animations run at globe
		// speed.
		m_timeVar.Value = TimeData.Instance().GetTimeScale();
	}
}

/*
 * Heads-up widget that shows outbreak pressure as a filled slider and a percentage, a level equal
 * to the number of destroyed meteors, and the name of the current hit location. Update polls the
 * controllers every frame. The meteor-destroyed signal and the hit location drive the PlayMaker
 * FSM on the same object, and a click spins the globe to the hit location.
 */
using UnityEngine; 

class OutbreakPressureWidget : MonoBehaviour
{
	private UILabel m_level;
	private UISprite m_slider;
	private UILabel m_percentage;
	private UILabel m_hitLocationLabel;
	private PlayMakerFSM m_releaseingFsm;
	
	void Awake()
	{
		// Registered in Awake and removed in OnDestroy, so the slot stays live while the object is
		// inactive.
		SigslotController.RegisterSlot(this, "OnMeteorDestroyed");
	}
	
	// Use this for initialization
	void Start ()
	{
 		m_slider = GameObjectUtils.GetChildComponent<UISprite>(transform, "CODE_PressureSlider");
		m_percentage = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_PressurePercent");
		m_level = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_Level");
		m_hitLocationLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_HitLocationLabel");
		m_releaseingFsm = gameObject.GetComponent<PlayMakerFSM>();
	}
	
	void OnDestroy()
	{
		SigslotController.UnRegisterSlot(this, "OnMeteorDestroyed");
	}
	
	void OnMeteorDestroyed(GlobeMeteorLocationData data)
	{
		m_releaseingFsm.SendEvent("ON_LEVELUP");
	}
	
	// Update is called once per frame
	void Update ()
	{
		OutbreakPressureControl control = OutbreakPressureControl.Instance();
		float pressure = control.GetPressureLevel();
		m_slider.fillAmount = pressure;
		// Pressure is read as a 0 to 1 fraction: 0.456 fills the slider to 0.456 and shows "46%".
		m_percentage.text = Mathf.RoundToInt(pressure * 100.0f) + "%";
		
		int destroyedMeteorCount = OutbreakDataController.Instance().GetNumDestroyedMeteors();
		// With no meteors destroyed the level label is blank rather than "lv.0".
		if (destroyedMeteorCount > 0)
		{
			m_level.text =  "lv." + destroyedMeteorCount;
		}
		else
		{
			m_level.text = string.Empty;
		}
		
		GlobeLocationData hitLocationData = control.GetHitLocation();
		if (hitLocationData != null)
		{
			// The FSM's "releasing" bool mirrors whether a hit location exists.
			m_releaseingFsm.FsmVariables.FindFsmBool("releasing").Value = true;
			m_hitLocationLabel.text = "<< " + hitLocationData.GetLocationName() + " >>";
		}
		else
		{
			m_releaseingFsm.FsmVariables.FindFsmBool("releasing").Value = false;
			m_hitLocationLabel.text = string.Empty;
		}
	}
	
	void OnClick()
	{
		OutbreakPressureControl control = OutbreakPressureControl.Instance();
		GlobeLocationData hitLocationData = control.GetHitLocation();
		if (hitLocationData != null)
		{
			GlobeController.Instance().AutoSpinToLocation(hitLocationData.GetCoords());
			
			LocationStatusWidget.Instance().Init(hitLocationData);
		}
	}
	
}

/*
 * Shows details for a selected meteor location and keeps its destroy state current. Init hides the
 * widget for null or non-meteor locations. Otherwise it fills UIDataDictionary variables from the
 * next OutbreakPressureControl parameters and the destroyed-meteor count, then shows the widget.
 * Update then keeps writing the DESTROYED action state once the stored meteor reports destroyed.
 */
using UnityEngine;

class MeteorStatusWidget : MonoBehaviour
{
    private ShowHideWidget m_showHide;

    GlobeMeteorLocationData m_meteorData;

    void Awake()
    {
        m_showHide = gameObject.GetComponent<ShowHideWidget>();
    }

    public void Init(GlobeLocationData data)
    {
        if (data == null ||
            data.GetLocationType() != GlobeLocationData.eLocationType.METEOR)
        {
            m_showHide.Hide();
            return;
        }

        m_meteorData = data.GetComponent<GlobeMeteorLocationData>();

        UIDataDictionary uiData = gameObject.GetComponent<UIDataDictionary>();

        OutbreakPressureControl.MeteorParams parms = OutbreakPressureControl.Instance().GetNextParams();

        // The level shown is one more than the destroyed count; with 2 destroyed, it shows 3.
        uiData.SetVariable("MeteorLevel_Label", (OutbreakDataController.Instance().GetNumDestroyedMeteors() + 1).ToString());
        // Bonus days are shown as hours; 2 days becomes "48:00".
        uiData.SetVariable("MeteorBonusTime_Label", parms.m_doomsdayDaysToAdd * 24 + ":00");
        uiData.SetVariable("MeteorPressure", parms.m_pressureToAdd);
        uiData.SetVariable("MeteorAction_State", (m_meteorData.IsDestroyed() ? "DESTROYED" : "CAN_DESTROY"));
        uiData.UpdateVariables();

        m_showHide.Show();
    }

    void Update()
    {
        if (m_meteorData != null && m_meteorData.IsDestroyed())
        {
            UIDataDictionary uiData = gameObject.GetComponent<UIDataDictionary>();            
            uiData.SetVariable("MeteorAction_State", "DESTROYED", true);
        }
    }
}

using UnityEngine;

public class HudWidget_GunController : MonoBehaviour
{
	private LocalPlayer m_leader = null;
	
	//need to store this so we can be sure our children have it - we can grab it whenever, but will be easier this way
	private PlayerGunManager m_gunManager = null;

	private HutongGames.PlayMaker.FsmInt m_armedGunIndexVariable = null;
	
	private void Awake()
	{
		PlayMakerFSM fsm = this.gameObject.GetComponent<PlayMakerFSM>();
		m_armedGunIndexVariable = fsm.FsmVariables.FindFsmInt("weaponSelected");
	}
	
	/// <summary>
	/// A change in local player re-fetches its gun manager and pushes it to all child widgets.
	/// </summary>
	private void Update()
	{
		if(m_leader != LocalPlayer.Instance())
		{
			m_leader = LocalPlayer.Instance();
			m_gunManager = m_leader.GetGunManager();
			SetupGunData();
		}
		
		if(m_leader != null)
		{
			int armedIndex = m_gunManager.GetArmedIndex();
			// The FSM variable is written only when the armed gun changes.
			if(armedIndex != m_armedGunIndexVariable.Value)
			{
				m_armedGunIndexVariable.Value = armedIndex;
			}
		}
	}
	
	private void SetupGunData()
	{
		GameObjectUtils.SendMessageToChildren(this.transform, "SetGunData", m_gunManager, true);	
	}
	
	/// <summary>
	/// Tapping the armed gun reloads it. Tapping any other gun arms that gun instead.
	/// </summary>
	private void OnReloadClicked(int gunIndex)
	{
		if(gunIndex == m_gunManager.GetArmedIndex())
		{
			m_gunManager.Reload(gunIndex);
		}
		else
		{
			m_gunManager.ArmGun(gunIndex, true);
		}
	}
}

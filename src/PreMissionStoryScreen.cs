/*
 * Starts the tutorial mission from any of three triggers: Finished, a skip click or Escape.
 * StartMission builds two new soldiers with set guns and adds them to the mission setup. It then
 * initialises the setup as a night city tutorial and clears its pickups before loading.
 */
using UnityEngine;

public class PreMissionStoryScreen : MonoBehaviour
{
	/// <summary>
	/// Keeps the mission from starting twice when several triggers fire; it is reset to false only
	/// if loading fails, so a later trigger can try again.
	/// </summary>
	private bool m_starting = false;

	public void Finished()
	{
		StartMission();
	}
	
	private void OnSkipClicked()
	{
		StartMission();
	}
	
	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			StartMission();
		}
	}
	
	private void StartMission()
	{
		if(m_starting == false)
		{
			m_starting = true;
	
			SoldierData soldier0 = CreateSoldier(40, "M60", "SPAS12");
			SoldierData soldier1 = CreateSoldier(40, "M4A1", "MiniUzi");
			
			Debug.Log(soldier0.name + " " + soldier0.GetLevel());
			Debug.Log(soldier1.name + " " + soldier1.GetLevel());
			
			CurrentMissionSetup.Instance().AddSoldier(soldier0);
			CurrentMissionSetup.Instance().AddSoldier(soldier1);
	
			CurrentMissionSetup.Instance().Init(0, 0, eLocale.CITY, string.Empty, eMode.TUTORIAL, eTimeOfDay.NIGHT, MissionSpecController.Instance().GetSpecForMode(eMode.EXTERMINATE), 1f, null, null, -1f);
			
			CurrentMissionSetup.Instance().GetLevelSpec().m_pickups.Clear();
			
			if(FlowController.Instance().LoadMission() == false)
			{
				m_starting = false;
			}
		}
	}
	
	private SoldierData CreateSoldier(int level, string primary, string secondary)
	{
		SoldierRoster soldierRoster = SoldierRoster.Instance();
		
		SoldierData soldier = soldierRoster.CreateNewSoldier(level, false);
		soldier.BuyGun(primary);
		soldier.BuyGun(secondary);
		soldier.SetWeapon(primary, true);
		soldier.SetWeapon(secondary, false);
		return soldier;
	}
}

using UnityEngine;
using System.Collections.Generic;

public class HudWidget_SoldierDataController : MonoBehaviour 
{
	private LocalPlayer[]			m_soldiers;				// References to the local players soldiers (sorted leader first)
	private	List<Transform>			m_soldierHuds = new List<Transform>();		// Children of this widget

	void Awake()
	{
		if( null == LocalSoldierController.Instance() )
		{
			enabled = false;
			return;
		}

		// Gather the array of huds for each specific local soldier
		for( int i = 0; i < 10; ++i )
		{
			Transform soldierHud = GameObjectUtils.FindChildTransform(transform, "Soldier_" + i);
			if( soldierHud != null )
			{
				m_soldierHuds.Add(soldierHud);
			}
			else
			{
				break;
			}
		}

		// Setup caches
		m_soldiers = new LocalPlayer[LocalSoldierController.Instance().GetNumSoldiers()];
		for (int i = 0; i < m_soldiers.Length; ++i) 
		{
			m_soldiers[i] = LocalSoldierController.Instance().GetSoldier(i); 
		}

		SetupSoldierData();
	}

	void Update()
	{
		// Listen for local player changes due to switching squad members
		if( m_soldiers[0] != LocalPlayer.Instance() )
		{
			int localPlayerIndex = -1;
			for (int i = 0; i < m_soldiers.Length; ++i) 
			{
				if( m_soldiers[i] == LocalPlayer.Instance() )
				{
					localPlayerIndex = i;
				}
			}

			LocalPlayer tmp = m_soldiers[0];
			// If the local player is not one of the squad, the index stays -1 and this throws.
			m_soldiers[0] = m_soldiers[localPlayerIndex];
			m_soldiers[localPlayerIndex] = tmp;

			SetupSoldierData();
		}
	}

	private void SetupSoldierData()
	{
		if( m_soldierHuds.Count > 0 )
		{
			// First, push the soldier data into the child hud nodes
			for (int i = 0; i < m_soldiers.Length; ++i) 
			{
				GameObjectUtils.SendMessageToChildren(m_soldierHuds[i], "SetSoldierData", m_soldiers[i]);
			}

			// Turn off the remaining HUD nodes
			for (int i = m_soldiers.Length; i < m_soldierHuds.Count; ++i) 
			{
				m_soldierHuds[i].gameObject.SetActive(false);
			}
		}
	}

	// Called by message
	private void SwitchSoldier(int index)
	{
		if (m_soldiers != null)
		{
			// Index 0 is already the leader, so only other slots switch.
			if (index > 0 && index < m_soldiers.Length)
			{
				LocalSoldierController.Instance().SetLeader(m_soldiers[index].GetSoldierIndex());
			}
		}
	}
}

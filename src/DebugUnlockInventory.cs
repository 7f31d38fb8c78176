/*
 * In marketing builds only, starting a scenario clears the soldier roster, creates one soldier per
 * level in m_levelSoldiers, waits two frames, then grants each listed equipment item not already
 * owned: items with a researchable are made researchable, started and instantly finished, and the
 * rest are marked owned directly.
 */
using UnityEngine;
using System.Collections;

public class DebugUnlockInventory : MonoBehaviour
{
	public int[] m_levelSoldiers;
	public string[] m_ownedEquipment;

	public float m_totalPlayedStageTime = 0.0f;
	public int m_numPlayedSideMissions = 0;

	void OnStartScenario()
	{
		if ( BuildSettings.IsMarketingBuild() )
		{
			StartCoroutine(CreateStuff());
		}
	}

	private IEnumerator CreateStuff()
	{
		SoldierRoster.Instance().ClearRoster();

		foreach (int level in m_levelSoldiers)
		{
			SoldierRoster.Instance().CreateNewSoldier(level, false);
		}
		yield return 0;	yield return 0;

		foreach( string equipName in m_ownedEquipment )
		{
			if ( !EquipmentDatabase.Instance().IsOwned(equipName) )
			{
				Equipment equip = EquipmentDatabase.Instance().FindEquipment(equipName);
				if (equip.GetResearchable() != null)
				{
					// The three steps run in this order on the same researchable: first made
					// researchable, then research started, then finished at once.
					equip.GetResearchable().SendMessage("MakeResearchable");
					equip.GetResearchable().StartResearch();
					equip.GetResearchable().InstantFinish(false);
				}
				else
				{
					EquipmentDatabase.Instance().MakeOwned(equip);
				}
			}
		}
	}
}

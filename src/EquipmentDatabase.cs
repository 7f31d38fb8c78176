/*
 * Keeps a scene-wide registry of all registered Equipment, the subset the player owns, and the
 * Researchable nodes currently counting down. Awake publishes the singleton and gathers the
 * ResearchTree15 components below this object. Start then walks the trees of free or
 * start-unlocked equipment, pricing each Researchable by its depth and tallying the totals that
 * WriteValues logs. OnApplyTimeLapse advances active research. OnSerialise saves ownership by name
 * and, when loading, rebuilds it and asks every tree to reopen the dependents of unlocked nodes.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipmentDatabase : MonoBehaviour 
{
	//==============================
	// PRIVATE
	//==============================

	// Members
	private static EquipmentDatabase g_instance = null;

	/// <summary>
	/// MakeOwned and profile loading both check Contains before adding. Expired entries are not
	/// removed here; IsOwned(string) and GetOwnedItems prune them lazily.
	/// </summary>
	private List<Equipment> m_owned = new List<Equipment> (128);
	/// <summary>
	/// Filled by Add in registration order. FindEquipment, ownership rebuilding and all the type
	/// queries search this list.
	/// </summary>
	private List<Equipment> m_equipment = new List<Equipment> (128);
	/// <summary>
	/// AddActiveResearch ignores duplicates. OnApplyTimeLapse drops any entry that is no longer in
	/// the RESEARCHING state.
	/// </summary>
	private List<Researchable> m_activeResearch = new List<Researchable> (64);

	// debug
	private int m_totalNumUnlocks;
	/// <summary>
	/// The totals are filled only by ResurseInitialiseResearchables. Every node with a target
	/// counts as a researchable, and a node whose target holds its own ResearchTree15 also counts
	/// as an unlock.
	/// </summary>
	private int m_totalNumResearchables;
	private int m_totalResearchPoints;
	/// <summary>
	/// Largest upgrade tier reached anywhere during the walk. WriteValues uses it as the upgrade
	/// length of the fastest path.
	/// </summary>
	private int m_fastestPathNumResearchables;

	/// <summary>
	/// Filled in Awake from the whole child hierarchy, so the array stays null until Awake has run.
	/// </summary>
	private ResearchTree15[] m_researchTrees;

	/// <summary>
	/// Incremented by UpgradeFinished, zeroed by Reset and saved with the profile.
	/// </summary>
	private int m_numTotalNumResearchFinished; // total numResearch


	//=================================================================================================================================
	// SINGLETON METHODS
	//=================================================================================================================================
	
	//called first
	public static EquipmentDatabase Instance() {
		// Returns null before Awake and after OnDestroy, so callers that run early get nothing.
		return g_instance;
	}
	
	void Awake() 
	{
		// Awake sets the instance, so other components can reach it from their own Start.
		g_instance = this; 

		// find all the research trees
		m_researchTrees = gameObject.GetComponentsInChildren<ResearchTree15>();
	}
	
	void OnDestroy()
	{
		// Cleared so that Instance never hands out a destroyed component.
		g_instance = null;
	}

	void Start()
	{
		m_totalNumUnlocks = 0;
		m_totalNumResearchables = 0;
		foreach(ResearchTree15 tree in m_researchTrees)
		{
			Equipment equipment = tree.GetEquipment();
			// Only trees of equipment that costs 0 research points or is unlocked from start are
			// walked from here. Other trees are reached through the recursion when a node's target
			// contains a ResearchTree15, which gives them a higher weapon number. A tree reached
			// neither way keeps its inspector costs.
			if(equipment.m_researchPointCost == 0 || equipment.m_unlockFromStart)
				ResurseInitialiseResearchables(tree.transform, 0, 0);
		}
	}

	// Constructor: all researchable equipment should be in this game object heirarchy
	private void ResurseInitialiseResearchables(Transform parentTransform, int weaponNumber, int unlockNumber)
	{
		// weaponNumber is the depth in the weapon-unlock chain and unlockNumber is the upgrade
		// tier. Example: an upgrade node under a root tree gets Init(0, …) with tier-0 upgrade
		// costs, and its children are visited at tier 1. A node whose target owns a tree gets
		// weapon-0 unlock costs, and that nested tree is walked with weaponNumber 1 at an
		// unchanged tier.
		ResearchParams researchParams = ResearchParams.Instance();
		ZomberryParams zomberryParams = ZomberryParams.Instance();

		// Only direct children are visited. A child without a Researchable is skipped together
		// with its whole subtree.
		for(int i = 0; i < parentTransform.childCount; i++)
		{		
			Transform itemTransform = parentTransform.GetChild(i);
			Researchable itemResearchable = itemTransform.GetComponent<Researchable>();
			if(itemResearchable != null)
			{
				if(itemResearchable.m_itemToResearch != null)
				{
					m_totalNumResearchables ++;

					// it's unlockable
					ResearchTree15 resTree = itemResearchable.m_itemToResearch.GetComponentInChildren<ResearchTree15>();
					// A ResearchTree15 inside the target marks this node as a weapon unlock rather
					// than a stat upgrade.
					if(resTree != null)
					{
						m_totalNumUnlocks++;

						// init
						int rpObtainable = researchParams.GetResearchPointsForWeaponUnlock(weaponNumber);
						// Weapon-unlock costs are indexed by weapon depth, whereas upgrade costs
						// below are indexed by tier.
						int minutesObtainable = researchParams.GetMinutesForWeaponUnlock(weaponNumber);
						int zomberriesObtainable = zomberryParams.GetUnlockWeaponCost(weaponNumber);
						itemResearchable.Init(unlockNumber, rpObtainable, minutesObtainable, zomberriesObtainable);

						m_totalResearchPoints += rpObtainable;

						// goto next level of tree
						ResurseInitialiseResearchables(resTree.transform, weaponNumber + 1, unlockNumber);
					}
					else
					{
						// init
						int rpObtainable = researchParams.GetResearchPointsForUpgrade(unlockNumber, itemResearchable.m_researchMultiplierIndex);
						// Upgrade prices come from the tier, so a chain of three upgrades is
						// priced at tiers 0, 1 and 2 because each one recurses with unlockNumber +
						// 1.
						int minutesObtainable = researchParams.GetMinutesForUpgrade(unlockNumber);
						int zomberriesObtainable = zomberryParams.GetUpgradeEquipmentCost(unlockNumber);
						itemResearchable.Init(unlockNumber, rpObtainable, minutesObtainable, zomberriesObtainable);

						m_totalResearchPoints += rpObtainable;

						// goto next level of tree
						ResurseInitialiseResearchables(itemTransform, weaponNumber, unlockNumber + 1);	
					}

				}
				else
				{
					// it's an option, continue down current tier
					ResurseInitialiseResearchables(itemTransform, weaponNumber, unlockNumber);
				}
			}
		} 

		// Store longest researchable line
		m_fastestPathNumResearchables = Mathf.Max(m_fastestPathNumResearchables, unlockNumber);
	}

	//================================================================================================================================
	// PUBLIC
	//================================================================================================================================
	public void Reset()
	{
		// Clears ownership and in-flight research and resets each equipment. It leaves the trees
		// and their Researchable states untouched.
		m_owned.Clear();
		m_activeResearch.Clear();
		m_numTotalNumResearchFinished = 0;

		foreach(Equipment equipment in m_equipment)
		{
			equipment.Reset();
		}
	}

	private void OnSerialise(HashTableSerialiser profile)
	{
		// Reading and writing use this same key string, so changing it stops existing profiles
		// from restoring the counter.
		profile.Serialise("m_numTotalNumReseachFinished", ref m_numTotalNumResearchFinished);

		// Hands the profile to children under the OnSerialiseEquipment message name, which is the
		// handler that Researchable and EquipmentStat implement for their own state.
		SerialiseHierarchy.SerialiseChildren(this.transform, profile, "OnSerialiseEquipment", true);

		if(profile.IsWriting())
		{
			// Owned items are stored by GameObject name because object references cannot go into
			// the profile.
			int owned = m_owned.Count;
			string[] ownedNames = new string[owned];
			for(int i = 0; i < owned; i++)
			{
				ownedNames[i] = m_owned[i].name;
			}
			profile.Serialise("owned", ref ownedNames);
		}
		else
		{
			// Names resolve through FindEquipment, which returns the first match. Names with no
			// registered equipment are dropped, and repeats are skipped.
			m_owned.Clear();
			string[] ownedNames = null;
			profile.Serialise("owned", ref ownedNames);
			if(ownedNames != null)
			{
				for(int i = 0; i < ownedNames.Length; i++)
				{
					string ownedName = ownedNames[i];
					Equipment equipment = FindEquipment(ownedName);
					if(equipment != null && !m_owned.Contains(equipment) )
					{
						m_owned.Add(equipment);
					}
				}			
			}

			// After loading, each tree reopens the LOCKED children, auxiliaries and nested-tree
			// roots of its UNLOCKED nodes, whatever states the profile held.
			foreach(ResearchTree15 tree in m_researchTrees)
			{
				tree.CheckLockStatus();
			}
		}
	}

	/// <summary>
	/// Each registered equipment re-evaluates its unlock state.
	/// </summary>
	private void OnProfileUpdated()
	{
		foreach(Equipment equipment in m_equipment)
		{
			equipment.CheckUnlockState();
		}
	}

	public void StartCampaign()
	{
		// Iterates backwards so that RemoveAt never skips the element after a removed one.
		for (int iOwned=m_owned.Count-1; iOwned >= 0; --iOwned)
		{
			if (!m_owned[iOwned].CanPersistBetweenCampaigns())
			{
				m_owned.RemoveAt(iOwned);
			}
		}

		// Runs after pruning. The loop that follows grants free or start-unlocked items again, so
		// these end up owned even when CanPersistBetweenCampaigns returned false.
		foreach(Equipment item in m_equipment)
		{
			item.StartCampaign();
		}

		foreach(Equipment item in m_equipment)
		{
			if(item.m_researchPointCost == 0 || item.m_unlockFromStart)
			{
				if(!IsOwned(item))
					MakeOwned(item);
			}
		}
	}	
	
	//Update the progress bar of any equipment currently researching
	void OnApplyTimeLapse(float dt)
	{		
		// Iterates backwards for safe removal. A node that finishes inside UpdateReseaching
		// becomes UNLOCKED and is removed on the next call.
		for(int i = m_activeResearch.Count - 1; i >= 0; i--)
		{
			Researchable research = m_activeResearch[i];
			if(research.GetState() == Researchable.eState.RESEARCHING)
			{
				research.UpdateReseaching(dt);
			}
			else
			{
				m_activeResearch.RemoveAt(i);
			}
		}
	}

	public void AddActiveResearch(Researchable research)
	{
		if(!m_activeResearch.Contains(research))
			m_activeResearch.Add(research);
	}

	public void Add(Equipment equipment)
	{
		m_equipment.Add(equipment);

		// Free equipment becomes owned as soon as it registers. Items that are only
		// m_unlockFromStart wait for StartCampaign.
		if(equipment.m_researchPointCost == 0)
		{
			MakeOwned(equipment);
		}
	}

	public int GetNumOwnedEquipment()
	{
		return m_owned.Count;
	}

	/// <summary>
	/// The index is not range-checked, so anything outside 0..Count-1 throws.
	/// </summary>
	public Equipment GetOwnedEquipment(int i)
	{
		return m_owned[i];
	}

	/// <summary>
	/// Linear search by GameObject name that returns the first match, or null when nothing matches.
	/// </summary>
	public Equipment FindEquipment(string equipName)
	{
		foreach(Equipment equipment in m_equipment)
		{
			if(equipment.name == equipName)
			{
				return equipment;
			}
		}

		return null;
	}

	public int GetNumEquipment()
	{
		return m_equipment.Count;
	}

	public Equipment GetEquipment(int i)
	{
		return m_equipment[i];
	}

	public void MakeOwned(Equipment equip)
	{
		if( !m_owned.Contains( equip ))
			m_owned.Add (equip);
	}

	public void UpgradeFinished(Equipment equipment)
	{
		m_numTotalNumResearchFinished ++;
	}

	public bool IsOwned(string equipID)
	{		
		// Scans from the end and removes expired entries it passes, stopping at the first live
		// match. Entries at lower indices are not pruned on a hit.
		for (int i=m_owned.Count-1; i >= 0; i--)
		{
			Equipment equipment = m_owned[i];
			if (equipment.HasExpired())
			{
				m_owned.RemoveAt(i);
			}
			else if (equipment.name == equipID)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Unlike the string overload, this does no expiry pruning, so an expired item still reports as
	/// owned until a pruning call runs.
	/// </summary>
	public bool IsOwned(Equipment equip)
	{
		return m_owned.Contains( equip ); 
	}

	void RemoveFromAllStates(Equipment equip)
	{
		m_owned.Remove( equip );
	}

	/// <summary>
	/// Appends to listOut without clearing it and keeps only researchable equipment of the given
	/// type.
	/// </summary>
	public void GetResearchableItems(Equipment.eType type, ref List<Equipment> listOut)
	{
		foreach(Equipment equipment in m_equipment)
		{
			if(equipment.m_type != type)
				continue;

			if(!equipment.IsResearchable())
				continue;

			listOut.Add(equipment);
		}
	}

	/// <summary>
	/// Returns true when there are no trees at all.
	/// </summary>
	public bool AllResearchTreesComplete()
	{
		foreach(ResearchTree15 tree in m_researchTrees)
		{
			if(!tree.IsFullyUnlocked())
				return false;
		}

		return true;
	}

	public bool AnyResearchTreeComplete()
	{
		foreach(ResearchTree15 tree in m_researchTrees)
		{
			if(tree.IsFullyUnlocked())
				return true;
		}
		
		return false;
	}

	/// <summary>
	/// Sums, across trees whose equipment is unlocked, the RESEARCHABLE nodes whose point cost the
	/// player can currently pay.
	/// </summary>
	public int GetNumUpgradableAndAffordable()
	{
		int count = 0;
		foreach(ResearchTree15 tree in m_researchTrees)
		{
			Equipment equipment = tree.GetEquipment();
			if(!equipment.IsUnlocked())
				continue;

			count += tree.GetNumAffordable();
		}

		return count;
	}

	/// <summary>
	/// Adds a tree's equipment at most once per tree. Two trees sharing one equipment can add it
	/// twice.
	/// </summary>
	public void GetUpgradableAndAffordableItems(Equipment.eType type, ref List<Equipment> listOut)
	{
		foreach(ResearchTree15 tree in m_researchTrees)
		{
			Equipment equipment = tree.GetEquipment();
			if(!equipment.IsUnlocked())
				continue;

			if(equipment.m_type != type)
				continue;
		
			if(tree.IsAnythingAffordable())
				listOut.Add(equipment);
		}
	}

	/// <summary>
	/// Walks backwards for pruning, so matches appear in reverse owned order.
	/// </summary>
	public void GetOwnedItems(Equipment.eType type, ref List<Equipment> listOut)
	{
		for (int i=m_owned.Count-1; i >= 0; i--)
		{
			Equipment equipment = m_owned[i];
			if (equipment.HasExpired())
			{
				m_owned.RemoveAt(i);
			}
			else if (equipment.m_type == type)
			{
				listOut.Add(equipment);
			}
		}
	}
	
	/// <summary>
	/// Output comes in reverse registration order.
	/// </summary>
	public void GetAllItems(Equipment.eType type, ref List<Equipment> listOut)
	{
		for (int i=m_equipment.Count-1; i >= 0; i--)
		{
			Equipment equipment = m_equipment[i];
			if(equipment.m_type != type)
				continue;
			
			listOut.Add(equipment);
		}
	}

	/// <summary>
	/// Comparison for List.Sort that orders by ascending m_cost. It compares instead of subtracting
	/// the costs.
	/// </summary>
	public static int SortByCost(Equipment a, Equipment b)
	{
		if(a.m_cost > b.m_cost)
		{
			return 1;
		}
		else if(a.m_cost < b.m_cost)
		{
			return -1;
		}

		return 0;
	}

	public void WriteValues(CSVLogger logger)
	{
		// Integer halving, so 5 unlocks gives 2, and that result is added to the upgrade depth to
		// form the fastest-path length.
		int weaponUnlocks = m_totalNumUnlocks / 2;

		logger.WriteLine(string.Empty);
		logger.WriteLine("Total Num Weapon Unlocks, " + m_totalNumUnlocks);
		logger.WriteLine("Total Num Upgrades, " + m_totalNumResearchables);
		logger.WriteLine("Total Required RP, " + m_totalResearchPoints);
		logger.WriteLine("Fastest Path (Per Tree), " + (m_fastestPathNumResearchables + weaponUnlocks));

		int fasterPathRP = 0;
		// Each curve value is truncated to int before summing. With a depth of 3, the loop adds
		// Evaluate(0), Evaluate(1) and Evaluate(2).
		for(int i = 0; i < m_fastestPathNumResearchables; i++)
		{
			fasterPathRP += (int)ResearchParams.Instance().m_researchPointsPerUpgrade.Evaluate(i);
		}
		for(int i = 0; i < weaponUnlocks; i++)
		{
			fasterPathRP += (int)ResearchParams.Instance().m_researchPointsPerWeaponUnlock.Evaluate(i);
		}
		logger.WriteLine("RP for Fastest Path (Per Tree), " + fasterPathRP);

		int fastestPathMinutes = 0;
		for(int i = 0; i < m_fastestPathNumResearchables; i++)
		{
			fastestPathMinutes += (int)ResearchParams.Instance().m_minutesToUpgrade.Evaluate(i);
		}
		for(int i = 0; i < weaponUnlocks; i++)
		{
			fastestPathMinutes += (int)ResearchParams.Instance().m_minutesToWeaponUnlock.Evaluate(i);
		}
		logger.WriteLine("Minutes upgrading for Fastest Path (Per Tree), " + fastestPathMinutes);

		int fastestPathGold = 0;
		for(int i = 0; i < m_fastestPathNumResearchables; i++)
		{
			fastestPathGold += (int)ZomberryParams.Instance().m_upgradeEquipmentPerUnlock.Evaluate(i);
		}
		for(int i = 0; i < weaponUnlocks; i++)
		{
			fastestPathGold += (int)ZomberryParams.Instance().m_unlockCostPerWeapon.Evaluate(i);
		}
		logger.WriteLine("Gold for Fastest Path (Per Tree), " + fastestPathGold);
	}

	//================================================================================================================================
	// HUD SUPPORT (managed by EquipmentToolTips)
	//================================================================================================================================
	public int GetNumActiveResearchables()
	{
		return m_activeResearch.Count;
	}

	public Researchable GetResearchable(int index)
	{
		// An index at or past Count returns null, but a negative index throws.
		if(index < m_activeResearch.Count)
			return m_activeResearch[index];
		else
			return null;
	}

	//================================================================================================================================
	// DEBUG 
	//================================================================================================================================

	public void UnlockEverything()
	{
		// Debug helper that owns every registered item, grants 5 instances of each and
		// re-evaluates their unlock states.
		m_owned.Clear();
		m_owned.AddRange(m_equipment);

		foreach(Equipment item in m_equipment)
		{
			item.AddAvailableInstances(5);

			item.CheckUnlockState();
		}
	}
}

/*
 * Groups the Researchable nodes that belong to one piece of equipment. Awake caches every active
 * Researchable in the subtree, including nodes of nested trees, along with the Equipment found
 * among its parents. The queries compare node states against the player's research points.
 * CheckLockStatus and Reset push changes down to the cached nodes.
 */
using UnityEngine;

public class ResearchTree15 : MonoBehaviour
{
	//==============================
	// PRIVATE
	//==============================

	// Members

	// other
	private Equipment m_equipment = null;
	private Researchable[] m_researchables = null;	

	//=================================================================================================================================
	// MONOBEHAVIOR METHODS
	//=================================================================================================================================
	void Awake()
	{
		// GetComponentsInChildren skips inactive objects by default, so nodes that are disabled at
		// Awake are never counted.
		m_researchables = gameObject.GetComponentsInChildren<Researchable>();

		m_equipment = GameObjectUtils.FindComponentInParents(transform, typeof(Equipment)) as Equipment;
	}

	//================================================================================================================================
	// PUBLIC
	//================================================================================================================================
	public Equipment GetEquipment()
	{
		return m_equipment;
	}

	/// <summary>
	/// A node counts as affordable when it is RESEARCHABLE and costs no more than the player's
	/// current points. The loop stops at the first one found.
	/// </summary>
	public bool IsAnythingAffordable()
	{
		int researchPoints = PlayerData15.Instance().GetNumResearchPoints();

		foreach(Researchable reh in m_researchables)
		{
			if(reh.GetState() == Researchable.eState.RESEARCHABLE && (reh.m_researchPoints <= researchPoints))
				return true;
		}

		return false;
	}

	public int GetNumAffordable()
	{
		int researchPoints = PlayerData15.Instance().GetNumResearchPoints();

		int affordables = 0;
		foreach(Researchable reh in m_researchables)
		{
			if(reh.GetState() == Researchable.eState.RESEARCHABLE && (reh.m_researchPoints <= researchPoints))
				affordables++;
		}

		return affordables;
	}

	/// <summary>
	/// An empty tree reports as fully unlocked.
	/// </summary>
	public bool IsFullyUnlocked()
	{
		foreach(Researchable reh in m_researchables)
		{
			if(reh.GetState() != Researchable.eState.UNLOCKED)
			   return false;	
		}

		return true;
	}

	void OnDrawGizmos()
	{
		if(Application.isPlaying == false)
		{
			Gizmos.color = Color.green;
			Vector3 dims = new Vector3 (10f, 1000f, 1f);
			
			Gizmos.DrawCube (transform.position, dims);
		}
	}
	
	/// <summary>
	/// Only UNLOCKED nodes reopen their dependents. LOCKED, RESEARCHABLE and RESEARCHING nodes are
	/// left as they are.
	/// </summary>
	public void CheckLockStatus()
	{
		foreach(Researchable reh in m_researchables)
		{
			if(reh.GetState() != Researchable.eState.UNLOCKED)
				continue;

			reh.CheckDependentsUnlocked();
		}
	}

	public void Reset()
	{
		foreach(Researchable reh in m_researchables)
		{
			reh.Reset();
		}
	}
}

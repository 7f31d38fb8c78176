/*
 * Models one research node whose state moves from LOCKED to RESEARCHABLE, then RESEARCHING, then
 * UNLOCKED. EquipmentDatabase sets its costs through Init. Finishing marks it UNLOCKED and opens
 * its direct children and auxiliary unlocks, cascading straight through nodes that have no target.
 * It also sends OnResearchFinished to the target. Remaining time is tracked either as a game-time
 * countdown or as a real-time deadline, chosen by ResearchParams. State and both timers are saved
 * through OnSerialiseEquipment.
 */
using UnityEngine;

public class Researchable : MonoBehaviour 
{
	public enum eState
	{
		LOCKED,
		RESEARCHABLE,
		RESEARCHING,
		UNLOCKED
	};

	public GameObject m_itemToResearch;
	public Researchable[] m_auxiliaryUnlocks;
	/// <summary>
	/// Passed to GetResearchPointsForUpgrade alongside the tier when EquipmentDatabase prices this
	/// node.
	/// </summary>
	public int m_researchMultiplierIndex; // so a % referring back to the same upgrade can scale as X gets upgraded... yes this is used in the same equipment

	/// <summary>
	/// These inspector defaults stand until Init overwrites them.
	/// </summary>
	public int m_researchPoints = 123; 
	public int m_minutesToResearch = 123; 
	public int m_zomberries; 

	private eState m_state = eState.LOCKED;
	/// <summary>
	/// Stays at -1 until Init assigns the tier.
	/// </summary>
	private int m_researchableNumber = -1;

	/// <summary>
	/// Game-time seconds left, reset to the full duration by Reset and decremented by
	/// UpdateReseaching.
	/// </summary>
	private float m_timeToUpgrade = -1;
	/// <summary>
	/// Absolute deadline in seconds for real-time mode. A negative value means no deadline has been
	/// set.
	/// </summary>
	private double m_realtimeToFinish = -1;
	
	void Awake()
	{
	}
	
	void Start()
	{
		// Tells the target that this node exists. The call is allowed to find no receiver.
		if(m_itemToResearch != null)
			m_itemToResearch.SendMessage("OnRegisterResearchable", this, SendMessageOptions.DontRequireReceiver);
	}

	public void Init(int researchableNumber, int numResearchPoints, int minutesToResearch, int zomberries)
	{
		m_researchableNumber = researchableNumber;
		m_researchPoints = numResearchPoints;
		m_minutesToResearch = minutesToResearch;
		m_zomberries = zomberries;
	}

	public int GetResearchableNumber()
	{
		return m_researchableNumber;
	}

	public void Reset()
	{
		// Nodes directly under a ResearchTree15 start researchable and all others start locked.
		// The node must have a parent transform.
		if(transform.parent.GetComponent<ResearchTree15>() != null)
		{
			m_state = eState.RESEARCHABLE;
		}
		else
		{
			m_state = eState.LOCKED;
		}
		m_timeToUpgrade = MathUtils.MinutesToSeconds (m_minutesToResearch);
	}

	private void OnSerialiseEquipment(HashTableSerialiser profile)
	{
		m_state = (eState)profile.SerialiseEnum ("s", m_state);
		profile.Serialise ("ttu", ref m_timeToUpgrade);
		profile.Serialise ("ttf", ref m_realtimeToFinish);

		// On load, a node that was RESEARCHING rejoins the active list. Without a stored deadline,
		// the deadline becomes now plus the remaining game-time seconds.
		if(profile.IsReading ())
		{
			if(m_state == eState.RESEARCHING)
			{
				EquipmentDatabase.Instance().AddActiveResearch(this);

				if (m_realtimeToFinish < 0)
				{
					m_realtimeToFinish = CurrentTime.GetCurrentTimeInSeconds() + m_timeToUpgrade;
				}
			}		
			else if(m_state == eState.LOCKED && transform.parent.GetComponent<ResearchTree15>() != null)
			{
				m_state = eState.RESEARCHABLE;
			}
		}
	}

	//Update the progress bar of any equipment currently researching
	public void UpdateReseaching(float dt)
	{
		// The game-time countdown always decrements, even when real-time mode ignores it.
		m_timeToUpgrade -= dt;
		
		// Finishes only once the remaining time drops below zero, so exactly zero waits one more
		// tick.
		if( GetRemainingTime() < 0 )
		{
			InstantFinish();
		}
	}

	public eState GetState()
	{
		return m_state;
	}

	public float GetRemainingTime()
	{
		if(ResearchParams.Instance().m_useRealTimeResearch)
			return (float)(m_realtimeToFinish - CurrentTime.GetCurrentTimeInSeconds());
		else
			return m_timeToUpgrade;
	}

	public float GetUpgradeTimePercentage()
	{
		// Remaining time equal to the full duration gives 0, and zero remaining gives 1. An
		// overdue deadline pushes the result above 1.
		return 1f - (GetRemainingTime() / MathUtils.MinutesToSeconds(m_minutesToResearch));
	}

	//used in the UI panel when laying out items in a 2-column list
	public int GetNumZomberriesToFinish() 
	{
		return m_zomberries;
	}

	public void StartResearch()
	{
		m_state = eState.RESEARCHING;
		// Finishes at once, so the RESEARCHING state and its timers are never used on this path.
		InstantFinish ();
	}

	private void MakeResearchable()
	{
		// Only LOCKED nodes are promoted. A node with no target completes immediately and passes
		// the unlock on to its own dependents.
		if(m_state == eState.LOCKED)
		{
			m_state = eState.RESEARCHABLE;
		}

		// if there's no upgrade then this is an immediate unlock
		if( m_itemToResearch == null )
		{
			InstantFinish();
		}
	}

	public string GetItemName()
	{
		return m_itemToResearch.transform.parent.name + "/" + m_itemToResearch.name;
	}

	public void InstantFinish(bool skippingResearch = false)
	{
		m_state = eState.UNLOCKED;
		
		// Every direct child must carry a Researchable, otherwise reh is null here.
		for(int i = 0; i < transform.childCount; i ++)
		{		
			Transform childTransform = transform.GetChild (i);
			
			Researchable reh = childTransform.GetComponent<Researchable>();
			reh.MakeResearchable();		
		}
		
		foreach(Researchable reh in m_auxiliaryUnlocks)
		{
			reh.MakeResearchable();
		}

		if( m_itemToResearch != null )
		{
			// Sent without DontRequireReceiver, so the target is expected to handle
			// OnResearchFinished.
			m_itemToResearch.SendMessage("OnResearchFinished");
		}

		StatsAndAchievements.Instance().OnItemResearched();
	}

	/// <summary>
	/// Reopens the same dependents as InstantFinish plus the first nodes of any tree inside the
	/// target. It leaves this node's own state unchanged.
	/// </summary>
	public void CheckDependentsUnlocked()
	{
		for(int i = 0; i < transform.childCount; i ++)
		{		
			Transform childTransform = transform.GetChild (i);

			Researchable reh = childTransform.GetComponent<Researchable>();
			reh.ForceMakeResearchable();		
		}
		
		foreach(Researchable reh in m_auxiliaryUnlocks)
		{
			reh.ForceMakeResearchable();
		}

		if(m_itemToResearch != null)
		{
			ResearchTree15 tree = m_itemToResearch.GetComponentInChildren<ResearchTree15>();
			if(tree != null)
			{
				foreach(Transform ch in tree.transform)
				{
					Researchable reh = ch.GetComponent<Researchable>();
					reh.ForceMakeResearchable();
				}
			}
		}
	}

	private void ForceMakeResearchable()
	{
		if(m_state == eState.LOCKED)
		{
			// The warning marks every node that this load-time check had to promote from LOCKED.
			Debug.LogWarning("Unlocking research item " + this, this);

			m_state = eState.RESEARCHABLE;
		} 

		// if there's no upgrade then this is an immediate unlock
		if( m_itemToResearch == null )
		{
			// Targetless nodes pass the reopening on to their dependents regardless of their own
			// state.
			CheckDependentsUnlocked();
		}
	}

	
	void OnDrawGizmos()
	{
		if(Application.isPlaying == false)
		{
			if( m_itemToResearch != null )
			{
				Vector3 dims = new Vector3 (270f, 100f, 1f);
				Gizmos.DrawCube (transform.position, dims);
			}
			else
			{
				Vector3 dims = new Vector3 (50f, 50f, 1f);
				Gizmos.DrawCube (transform.position, dims);
			}

			Gizmos.color = Color.red;
			foreach (Transform ch in transform) 
			{
				if(ch.gameObject.activeInHierarchy == true)
					Gizmos.DrawLine(transform.position, ch.position);
			}

			foreach (Researchable reh in m_auxiliaryUnlocks) 
			{
				Gizmos.DrawLine(transform.position, reh.transform.position);
			}
		}
	}

	/// <summary>
	/// True only when the target exists and carries an Equipment component.
	/// </summary>
	public bool IsItemEquipment()
	{
		if(m_itemToResearch != null && m_itemToResearch.GetComponent<Equipment>() != null)
			return true;
		else
			return false;
	}
}

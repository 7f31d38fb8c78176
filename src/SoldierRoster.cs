/*
 * Keeps the campaign's list of soldiers and the pool of unused surnames, and decides which
 * recruits to offer and what they cost. New soldiers are cloned from one prefab, parented under
 * this object, given the next ID and a name taken out of the pool. UpdateRecruits tops up the
 * recruit list from helicopter capacity and from the best level a trained soldier has reached.
 * That level, the ID counter and the kill count are the state OnSerialise saves and restores. On
 * load the roster is rebuilt soldier by soldier. Helicopter, tower and level-up signals reach the
 * soldiers through slots registered by method name in Start.
 */
using UnityEngine;
using System.Collections.Generic;

internal class SoldierRoster : MonoBehaviour
{
	public GameObject m_soldierPrefab;
	public NormalisedAnimationCurve m_costPerLevel;
	/// <summary>
	/// Indexed by each SoldierStat's cost index through Instance(), so stat max levels and upgrade
	/// costs depend on this array.
	/// </summary>
	public NormalisedAnimationCurve[] m_xpCostCurves;

	/// <summary>
	/// Rises once per created soldier and is reset only by ClearRoster, so it also counts every
	/// soldier made since the last clear, including those killed.
	/// </summary>
	private int m_nextSoldierID = 0;
	/// <summary>
	/// Highest level seen from a soldier that is not flagged as a higher-levelled recruit; every
	/// recruit level band below is a fraction of it.
	/// </summary>
	private int m_maxTrainedSoldierLevel = 0;
	private int m_numSoldiersKilled = 0;
	/// <summary>
	/// The inspector default is replaced in Awake with 60% of the summed stat maximum.
	/// </summary>
	private int m_maxRecruitLevel = 18;
	private int m_maxSoldierLevel = 18;

	public List<SoldierData> m_soldiers = new List<SoldierData>( 32 );
	/// <summary>
	/// Names still free to hand out; CreateNewSoldier removes each name it uses.
	/// </summary>
	private List<string> m_soldierNames = new List<string>( 64 );

	private static SoldierRoster g_instance = null;

	/// <summary>
	/// Returns null until Awake has run on the roster object.
	/// </summary>
	public static SoldierRoster Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		// Must come before the stat loop, because SoldierStat.GetMaxLevel reads the cost curves
		// through Instance().
		g_instance = this;
		PopulateNamesList();

		// The max soldier level is the sum of the max levels of all stats
		SoldierStat[] stats = m_soldierPrefab.GetComponentsInChildren<SoldierStat>( true );
		m_maxSoldierLevel = 0;
		foreach( SoldierStat stat in stats )
		{
			m_maxSoldierLevel += stat.GetMaxLevel();
		}
		// For example, stats summing to 30 levels give a max soldier level of 30 and a recruit cap
		// of (int)18.0 = 18.
		m_maxRecruitLevel = (int)( m_maxSoldierLevel * 0.6f );
	}

	void Start()
	{
		// Slots are registered by method-name string, so renaming one of these handlers also means
		// changing its string here and in OnDestroy.
		SigslotController.RegisterSlot( this, "OnHelicopterReturnedToBase" );
		SigslotController.RegisterSlot( this, "OnHelicopterRemoved" );
		SigslotController.RegisterSlot( this, "OnTowerRemoved" );
		SigslotController.RegisterSlot( this, "OnSoldierLevelledUp" );
	}

	void OnDestroy()
	{
		SigslotController.UnRegisterSlot( this, "OnHelicopterReturnedToBase" );
		SigslotController.UnRegisterSlot( this, "OnHelicopterRemoved" );
		SigslotController.UnRegisterSlot( this, "OnTowerRemoved" );
		SigslotController.UnRegisterSlot( this, "OnSoldierLevelledUp" );
	}

	public void ResetGlobe()
	{
		ClearRoster();
	}

	/// <summary>
	/// Only fills the roster up to two soldiers, so a campaign with soldiers already loaded is left
	/// as it is.
	/// </summary>
	public void StartCampaign()
	{
		while( m_soldiers.Count < 2 )
		{
			CreateNewSoldier( 0, false );
		}
	}

	void OnQuitScenario()
	{
	}

	/// <summary>
	/// Also zeroes the kill count, which ClearRoster leaves alone. The name pool is not refilled
	/// here; CreateNewSoldier refills it only when it is empty.
	/// </summary>
	public void Reset()
	{
		ClearRoster();
		CreateNewSoldier( 0, false );
		CreateNewSoldier( 0, false );
		m_numSoldiersKilled = 0;
	}

	/// <summary>
	/// Resets the ID counter to zero. Each entry's object is queued for destruction, and the entry
	/// leaves the list at once, so the loop ends when the list is empty.
	/// </summary>
	public void ClearRoster()
	{
		m_nextSoldierID = 0;
		while( m_soldiers.Count > 0 )
		{
			Destroy( m_soldiers[0].gameObject );
			m_soldiers.RemoveAt( 0 );
		}
	}

	/// <summary>
	/// The three counters are read or written before the branch, so on load m_nextSoldierID already
	/// holds the saved value when the rebuild starts.
	/// </summary>
	void OnSerialise( HashTableSerialiser profile )
	{
		profile.Serialise( "m_nextSoldierID", ref m_nextSoldierID );
		profile.Serialise( "m_maxTrainedSoldierLevel", ref m_maxTrainedSoldierLevel );
		profile.Serialise( "m_numSoldiersKilled", ref m_numSoldiersKilled );

		if( profile.IsWriting() )
		{
			int soldiersCount = m_soldiers.Count;
			profile.Serialise( "m_soldiersCount", ref soldiersCount );
			for( int i=0; i<m_soldiers.Count; i++ )
			{
				// Each soldier sits in its own section keyed Soldier0, Soldier1 and so on,
				// matching the count written just above.
				profile.Push( "Soldier" + i );
				if( m_soldiers[i] != null )
				{
					string soldierName = m_soldiers[i].GetName();
					profile.Serialise( "name", ref soldierName );
					m_soldiers[i].Serialise( profile );
				}
				profile.Pop();
			}
		}
		else
		{
			// Loading rebuilds the roster from scratch: existing soldiers are destroyed, the saved
			// ID counter is kept and the full name pool comes back.
			int loadedNextSoldierID = m_nextSoldierID;
			// ClearRoster zeroes the counter and every CreateNewSoldier below adds one, so the
			// value captured before the clear is needed to get the saved counter back afterwards.
			ClearRoster();
			PopulateNamesList();

			int soldiersCount = 0;
			profile.Serialise( "m_soldiersCount", ref soldiersCount );
			for( int i=0; i<soldiersCount; i++ )
			{
				profile.Push( "Soldier" + i );
				string soldierName = null;
				profile.Serialise( "name", ref soldierName );
				// Uses the named overload, so the saved name is kept and StatsData gets no recruit
				// notice for a reloaded soldier.
				SoldierData soldierData = CreateNewSoldier( soldierName, 0, false );
				soldierData.Serialise( profile );
				// Takes the loaded name out of the fresh pool so a later recruit cannot be given
				// it too.
				m_soldierNames.Remove( soldierName );

				if( soldierData.IsDead() )
				{
					Debug.Log( "Killing soldier who died in last game session: " + soldierName );
					// This removes the soldier again and adds one to the kill count that was just
					// loaded.
					SoldierKilled( soldierData );
				}
				profile.Pop();
			}
			// For example, a saved counter of 12 with 5 soldiers loaded leaves 5 after the loop,
			// and Max restores 12.
			m_nextSoldierID = Mathf.Max( m_nextSoldierID, loadedNextSoldierID );
		}
	}

	/// <summary>
	/// Clears the pool first, so names already handed out become free again. It is called from
	/// Awake, from loading and from CreateNewSoldier when the pool has run dry.
	/// </summary>
	void PopulateNamesList()
	{
		m_soldierNames.Clear();
		m_soldierNames.Add( "Harrow" );
		m_soldierNames.Add( "Dunmore" );
		m_soldierNames.Add( "Cooper" );
		m_soldierNames.Add( "Kestrel" );
		m_soldierNames.Add( "Vantor" );
		m_soldierNames.Add( "Ostrow" );
		m_soldierNames.Add( "Norris" );
		m_soldierNames.Add( "Ren" );
		m_soldierNames.Add( "Sly" );
		m_soldierNames.Add( "Willis" );
		m_soldierNames.Add( "Kent" );
		m_soldierNames.Add( "Cheney" );
		m_soldierNames.Add( "Bubba" );
		m_soldierNames.Add( "Luther" );
		m_soldierNames.Add( "Mulder" );
		m_soldierNames.Add( "Claud" );
		m_soldierNames.Add( "Hans" );
		m_soldierNames.Add( "Claus" );
		m_soldierNames.Add( "Payne" );
		m_soldierNames.Add( "Spenser" );
		m_soldierNames.Add( "Jones" );
		m_soldierNames.Add( "Pellam" );
		m_soldierNames.Add( "Bishop" );
		m_soldierNames.Add( "Gates" );
		m_soldierNames.Add( "Rusk" );
		m_soldierNames.Add( "Tarrant" );
		m_soldierNames.Add( "Corvel" );
		m_soldierNames.Add( "Ashby" );
		m_soldierNames.Add( "Fenwick" );
		m_soldierNames.Add( "Galvin" );
		m_soldierNames.Add( "Holme-Pryce" );
		m_soldierNames.Add( "Ingram" );
		m_soldierNames.Add( "Jessop" );
		m_soldierNames.Add( "Kilby" );
		m_soldierNames.Add( "Lomax" );
		m_soldierNames.Add( "Doyle" );
		m_soldierNames.Add( "Dodd" );
		m_soldierNames.Add( "Meade" );
		m_soldierNames.Add( "Merrow" );
		m_soldierNames.Add( "Walton" );
		m_soldierNames.Add( "Nash" );
		m_soldierNames.Add( "Iggy" );
		m_soldierNames.Add( "Turtle" );
		m_soldierNames.Add( "Orton" );
		m_soldierNames.Add( "Prewitt" );
		m_soldierNames.Add( "Brains" );
		m_soldierNames.Add( "Wang" );
		m_soldierNames.Add( "Wong" );
		m_soldierNames.Add( "Li" );
		m_soldierNames.Add( "Zhang" );
		m_soldierNames.Add( "Chang" );
		m_soldierNames.Add( "Liu" );
		m_soldierNames.Add( "Chen" );
		m_soldierNames.Add( "Yang" );
		m_soldierNames.Add( "Wu" );
		m_soldierNames.Add( "Huang" );
		m_soldierNames.Add( "Chou" );
		m_soldierNames.Add( "Zhu" );
		m_soldierNames.Add( "Liang" );
		m_soldierNames.Add( "Xie" );
		m_soldierNames.Add( "Tang" );
		m_soldierNames.Add( "Xu" );
		m_soldierNames.Add( "Feng" );
		m_soldierNames.Add( "Peng" );
		m_soldierNames.Add( "Yi" );
		m_soldierNames.Add( "Mo" );
		m_soldierNames.Add( "Quill" );
		m_soldierNames.Add( "Radley" );
		m_soldierNames.Add( "Stroud" );
		m_soldierNames.Add( "Jones" );
		m_soldierNames.Add( "Taylor" );
		m_soldierNames.Add( "Garcia" );
		m_soldierNames.Add( "Martinez" );
		m_soldierNames.Add( "White" );
		m_soldierNames.Add( "Rodriguez" );
		m_soldierNames.Add( "Walker" );
		m_soldierNames.Add( "Lopez" );
		m_soldierNames.Add( "Carter" );
		m_soldierNames.Add( "Collins" );
		m_soldierNames.Add( "Sanchez" );
		m_soldierNames.Add( "Murphy" );
		m_soldierNames.Add( "Peterson" );
		m_soldierNames.Add( "Brooks" );
		m_soldierNames.Add( "Johnson" );
		m_soldierNames.Add( "Washington" );
		m_soldierNames.Add( "Griffin" );
		m_soldierNames.Add( "Woods" );
		m_soldierNames.Add( "Fisher" );
		m_soldierNames.Add( "Harrison" );
		m_soldierNames.Add( "Cruz" );
		m_soldierNames.Add( "Riley" );
		m_soldierNames.Add( "Quinn" );
		m_soldierNames.Add( "Shepherd" );
		m_soldierNames.Add( "Eichmann" );
		m_soldierNames.Add( "Holtzmann" );
		m_soldierNames.Add( "Belyakov" );
		m_soldierNames.Add( "Voronkov" );
		m_soldierNames.Add( "Gruzinsky" );
		m_soldierNames.Add( "Zhutov" );
		m_soldierNames.Add( "Surkov" );
		m_soldierNames.Add( "Thorne" );
		m_soldierNames.Add( "Upton" );
		m_soldierNames.Add( "Varley" );
		m_soldierNames.Add( "Wexford" );
		m_soldierNames.Add( "Yardley" );
		m_soldierNames.Add( "Zeller" );

		SteamManager.InjectFriendsIntoRoster();
	}

	/// <summary>
	/// Skips a name already in the pool, so repeated calls with the same name add it only once.
	/// </summary>
	public void AddNameToRoster( string soldierName )
	{
		if( !m_soldierNames.Contains( soldierName ) )
		{
			m_soldierNames.Add( soldierName );
		}
	}

	/// <summary>
	/// Does nothing when more than four recruits are waiting or the roster is already at its size
	/// limit. Otherwise it makes sure one recruit sits at or below half the best trained level and
	/// one at or above 80% of it, then fills the remaining places with random levels in that range.
	/// </summary>
	public void UpdateRecruits()
	{
		List<SoldierData> recruits = new List<SoldierData>( 8 );
		foreach( SoldierData soldierData in m_soldiers )
		{
			if( soldierData.IsRecruit() )
			{
				recruits.Add( soldierData );
			}
		}

		// Enough recruits waiting already
		if( recruits.Count > 4 )
		{
			return;
		}

		// Allow enough soldiers to fill all helicopters, plus some spares
		int maxSoldiers = 0;
		HelicopterDataController heliController = HelicopterDataController.Instance();
		for( int i=0; i<heliController.GetNumHelicopters(); i++ )
		{
			HelicopterData heli = heliController.GetHelicopterByIndex( i );
			maxSoldiers += heli.m_capacity;
		}
		// For example, one helicopter of capacity 4 gives 4 + CeilToInt(2.8) = 7 soldiers in all,
		// counting trained soldiers as well as recruits.
		maxSoldiers += Mathf.CeilToInt( maxSoldiers * 0.7f );

		if( m_soldiers.Count >= maxSoldiers )
		{
			return;
		}

		// With no recruits the bounds stay at these sentinels. The low-recruit branch then always
		// fires and sets both bounds to the low level.
		int lowestLevel = int.MaxValue;
		int highestLevel = int.MinValue;
		foreach( SoldierData recruit in recruits )
		{
			int level = recruit.GetLevel();
			lowestLevel = Mathf.Min( lowestLevel, level );
			highestLevel = Mathf.Max( highestLevel, level );
		}

		// Make sure there's a low level recruit
		int lowRecruitLevel = Mathf.CeilToInt( m_maxTrainedSoldierLevel * 0.5f );
		// For example, a best trained level of 9 gives a low recruit level of CeilToInt(4.5) = 5.
		// One is created only if every waiting recruit is above 5.
		if( lowestLevel > lowRecruitLevel )
		{
			CreateNewSoldier( lowRecruitLevel, true );
			lowestLevel = lowRecruitLevel;
			highestLevel = Mathf.Max( highestLevel, lowRecruitLevel );
		}

		// Rechecked because the low recruit just added may have filled the last place.
		if( m_soldiers.Count >= maxSoldiers )
		{
			return;
		}

		// Make sure there's a high level recruit
		int highRecruitLevel = Mathf.CeilToInt( m_maxTrainedSoldierLevel * 0.8f );
		// For example, a best trained level of 9 gives CeilToInt(7.2) = 8, which is kept unless
		// the recruit cap from Awake is lower.
		highRecruitLevel = Mathf.Min( highRecruitLevel, m_maxRecruitLevel );
		if( highestLevel < highRecruitLevel )
		{
			CreateNewSoldier( highRecruitLevel, true );
			highestLevel = highRecruitLevel;
		}

		// Fill the rest with levels in between
		while( m_soldiers.Count < maxSoldiers )
		{
			// The integer Random.Range excludes its upper bound, so fillers fall in the range from
			// lowest up to one below highest; when both are equal, every filler gets that level.
			int level = Random.Range( lowestLevel, highestLevel );
			CreateNewSoldier( level, true );
		}
	}

	/// <summary>
	/// Assigns the current ID and then advances it, and appends the soldier to the end of the
	/// roster. It does not touch the name pool or StatsData, which is left to the caller.
	/// </summary>
	public SoldierData CreateNewSoldier( string soldierName, int startLevel, bool isRecruit )
	{
		GameObject soldierObject = Instantiate( m_soldierPrefab ) as GameObject;
		soldierObject.transform.parent = transform;

		SoldierData soldierData = soldierObject.GetComponent<SoldierData>();
		soldierData.name = soldierName + "Data";
		soldierData.Init( soldierName, m_nextSoldierID, startLevel, isRecruit );
		m_nextSoldierID++;

		m_soldiers.Add( soldierData );
		return soldierData;
	}

	/// <summary>
	/// The pool is refilled once it is empty, so names repeat only after every pooled name has been
	/// used.
	/// </summary>
	public SoldierData CreateNewSoldier( int startLevel, bool isRecruit )
	{
		if( m_soldierNames.Count == 0 )
		{
			PopulateNamesList();
		}

		int nameIndex = Random.Range( 0, m_soldierNames.Count );
		SoldierData soldierData = CreateNewSoldier( m_soldierNames[ nameIndex ], startLevel, isRecruit );
		// The name is removed by index after the soldier exists, so the name passed in is the one
		// just taken.
		m_soldierNames.RemoveAt( nameIndex );

		StatsData.Instance().OnSoldierRecruited();
		return soldierData;
	}

	/// <summary>
	/// Removes the soldier from the list before destroying its object, so no later roster query
	/// returns it.
	/// </summary>
	public void SoldierKilled( SoldierData soldier )
	{
		soldier.Killed();
		m_soldiers.Remove( soldier );
		Destroy( soldier.gameObject );
		m_numSoldiersKilled++;
	}

	/// <summary>
	/// Compares names exactly and returns the first match in roster order, or null.
	/// </summary>
	public SoldierData FindSoldierByName( string name )
	{
		foreach( SoldierData soldierData in m_soldiers )
		{
			if( soldierData.GetName() == name )
			{
				return soldierData;
			}
		}
		return null;
	}

	void OnHelicopterReturnedToBase( int helicopterIndex )
	{
		foreach( SoldierData soldierData in m_soldiers )
		{
			if( soldierData.GetHelicopterID() == helicopterIndex )
			{
				soldierData.ReturnedToBase();
			}
		}
	}

	void OnHelicopterRemoved( HelicopterData helicopter )
	{
		foreach( SoldierData soldierData in m_soldiers )
		{
			if( soldierData.GetHelicopterID() == helicopter.GetID() )
			{
				soldierData.RemoveFromHelicopter();
			}
		}
	}

	void OnTowerRemoved( GlobeTowerData tower )
	{
		foreach( SoldierData soldierData in m_soldiers )
		{
			if( soldierData.GetOutpostLocationID() == tower.GetLocationID() )
			{
				soldierData.SendToHQ();
			}
		}
	}

	/// <summary>
	/// A soldier not flagged as a higher-levelled recruit can raise the best trained level. A
	/// flagged one only loses its flag once the best trained level has caught up with it, and it
	/// does not raise the best level on this call.
	/// </summary>
	void OnSoldierLevelledUp( SoldierData soldierData )
	{
		if( !soldierData.IsHigherLevelledRecruit() )
		{
			m_maxTrainedSoldierLevel = Mathf.Max( m_maxTrainedSoldierLevel, soldierData.GetLevel() );
		}
		else if( m_maxTrainedSoldierLevel >= soldierData.GetLevel() )
		{
			soldierData.SetNotHigherLevelledRecruit();
		}
	}

	public int GetMaxTrainedSoldierLevel()
	{
		return m_maxTrainedSoldierLevel;
	}

	public int GetMaxSoldierLevel()
	{
		return m_maxSoldierLevel;
	}

	public int GetCostToRecruitLevel( int level )
	{
		// Discretise the cost into steps of 500
		float steps = m_costPerLevel.Evaluate( level ) * 0.002f;
		// Multiplying by 0.002 divides by 500. For example, a curve value of 1740 gives 3.48
		// steps, which floors to a cost of 1500.
		int cost = Mathf.FloorToInt( steps ) * 500;

		// Keep the first recruits affordable
		if( m_soldiers.Count < 2 )
		{
			// For example, with 1001 credits and fewer than two soldiers, the cost is capped at
			// CeilToInt(500.5) = 501.
			int credits = PlayerData15.Instance().GetNumCredits();
			cost = Mathf.Min( cost, Mathf.CeilToInt( credits * 0.5f ) );
		}
		return cost;
	}

	/// <summary>
	/// Passes the same elapsed time to every soldier in roster order.
	/// </summary>
	void OnApplyTimeLapse( float dt )
	{
		foreach( SoldierData soldierData in m_soldiers )
		{
			soldierData.ApplyTimeLapse( dt );
		}
	}

	public int GetNumSoldiersOnHelicopter( int helicopterID )
	{
		int count = 0;
		foreach( SoldierData soldierData in m_soldiers )
		{
			if( soldierData.GetHelicopterID() == helicopterID )
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Appends to the caller's list without clearing it first, so results add up over repeated
	/// calls.
	/// </summary>
	public void GetSoldiersOnHelicopter( int helicopterID, ref List<SoldierData> soldiersOut )
	{
		foreach( SoldierData soldierData in m_soldiers )
		{
			if( soldierData.GetHelicopterID() == helicopterID )
			{
				soldiersOut.Add( soldierData );
			}
		}
	}

	/// <summary>
	/// Levels are 10%, 30% and 70% of the best trained level, floored, with duplicates dropped. For
	/// example, 3 gives [0, 2], and 0 gives [0].
	/// </summary>
	public List<int> GetAvailableRecruits()
	{
		int maxTrainedLevel = GetMaxTrainedSoldierLevel();
		float[] levelFractions = new float[]{ 0.1f, 0.3f, 0.7f };
		List<int> levels = new List<int>( levelFractions.Length );
		for( int i=0; i<levelFractions.Length; i++ )
		{
			int level = Mathf.FloorToInt( maxTrainedLevel * levelFractions[i] );
			if( !levels.Contains( level ) )
			{
				levels.Add( level );
			}
		}
		return levels;
	}

	/// <summary>
	/// Offers levels 2 and 6 above the best trained level, each only while it stays under the
	/// recruit cap. For example, with a cap of 18, a best level of 10 gives [12, 16] and 14 gives
	/// [16].
	/// </summary>
	public List<int> GetAvailablePremiumRecruits()
	{
		int maxTrainedLevel = GetMaxTrainedSoldierLevel();
		List<int> levels = new List<int>( 2 );
		if( maxTrainedLevel + 2 < m_maxRecruitLevel )
		{
			levels.Add( maxTrainedLevel + 2 );
		}
		if( maxTrainedLevel + 6 < m_maxRecruitLevel )
		{
			levels.Add( maxTrainedLevel + 6 );
		}
		return levels;
	}

	/// <summary>
	/// Picks a name without removing it from the pool, unlike CreateNewSoldier.
	/// </summary>
	public string GetRandomSoldierName()
	{
		if( m_soldierNames.Count == 0 )
		{
			return "Panic";
		}

		int nameIndex = Random.Range( 0, m_soldierNames.Count );
		return m_soldierNames[ nameIndex ];
	}

	public int GetNumSoldiersKilled()
	{
		return m_numSoldiersKilled;
	}

	public int GetNumSoldiersRecruited()
	{
		int numRecruits = 0;
		foreach( SoldierData soldierData in m_soldiers )
		{
			if( soldierData.IsRecruit() )
			{
				numRecruits++;
			}
		}
		// For example, 12 soldiers created since the last clear, 3 of them still recruits, gives
		// 9; killed soldiers stay in the total.
		return m_nextSoldierID - numRecruits;
	}
}

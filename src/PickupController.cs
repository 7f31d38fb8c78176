/*
 * Counts pickups by type. Each pickup registers itself when it wakes and reports when it is
 * collected, and these counts give the collected and remaining totals. The static instance is set
 * in Awake.
 */
using UnityEngine;

class PickupController : MonoBehaviour 
{
	public enum ePickupType
	{
		RESEARCH = 0,
		CREDITS = 1,
		NUM_PICKUP_TYPES = 2,
	}
	
	/// <summary>
	/// Both arrays are indexed by ePickupType. NUM_PICKUP_TYPES only sets their size.
	/// </summary>
	int[] m_numPickupsAvailable = new int[(int)ePickupType.NUM_PICKUP_TYPES];
	int[] m_numPickupsCollected = new int[(int)ePickupType.NUM_PICKUP_TYPES];
	
	static PickupController g_instance = null;
	public static PickupController Instance()
	{
		return g_instance;
	}
	
	void Awake()
	{
		g_instance = this;
	}
	
	public void RegisterPickup( ePickupType type )
	{
		m_numPickupsAvailable[(int)type]++;
	}
	
	public void PickupCollected( ePickupType type )
	{
		m_numPickupsCollected[(int)type]++;
	}
	
	public int GetNumPickupsAvailable( ePickupType type )
	{
		return m_numPickupsAvailable[(int)type];
	}
	
	public int GetNumCollected( ePickupType type )
	{
		return m_numPickupsCollected[(int)type];
	}
	
	public int GetTotalPickupsRemaining()
	{
		int totalRemainingPickups = 0;
		for( int PickupTypeIndex = 0; PickupTypeIndex < (int)ePickupType.NUM_PICKUP_TYPES; PickupTypeIndex++ )
		{
			// Remaining is available minus collected, summed over types. For example, 5 research
			// with 2 collected and 3 credits with 3 collected gives 3.
			totalRemainingPickups += m_numPickupsAvailable[PickupTypeIndex] - m_numPickupsCollected[PickupTypeIndex];
		}
		return totalRemainingPickups;
	}
}

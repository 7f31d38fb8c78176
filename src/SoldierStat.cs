using UnityEngine;

/// <summary>
/// Per-soldier upgrade track for one stat. Its level is held in a SecureInt, and its cost and cap
/// come from the roster's XP cost curve chosen by Init.
/// </summary>
public class SoldierStat : MonoBehaviour
{
	public eSoldierStat m_type;
	
	private SecureInt m_level = 0;
	private SoldierData m_parent = null;

	// Bespoke costs:
	public float[] m_hoursToUpgrade = new float[]{ 0.25f, 0.25f, 0.25f, 0.25f };	
	public int m_maxLevelOverride = 1000;

	private int m_xpCostIndex = 0;

	void Awake()
	{
	}

	void Start()
	{
		// The parent SoldierData is found in Start, not Awake, so CanAfford must not be called
		// before this object's Start has run.
		m_parent = GameObjectUtils.FindComponentInParents( transform, typeof( SoldierData ) ) as SoldierData;
	}
	
	public void Init( int xpCostIndex )
	{
		// Index into SoldierRoster.m_xpCostCurves. It must be in range before GetMaxLevel or
		// GetUpgradeCost is called.
		m_xpCostIndex = xpCostIndex;
	}
	
	public void Serialise( HashTableSerialiser profile )
	{
		m_level.Serialise( "m_level", profile );

		// Not really needed, but a sanity check
		profile.Serialise( "m_xpCostIndex", ref m_xpCostIndex );
	}
	
	public void SetLevel( int level )
	{
		m_level = level;
	}
	
	public int GetLevel()
	{
		return m_level;
	}
	
	public float GetNormalisedLevel()
	{
		// The explicit int cast unwraps the SecureInt before the float division, giving 0..1 when
		// the level is within the cap.
		return (float)(int)m_level / GetMaxLevel();
	}

	public int GetMaxLevel()
	{
		NormalisedAnimationCurve curve = SoldierRoster.Instance().m_xpCostCurves[ m_xpCostIndex ];

		// The cap is the curve's X extent, clipped by the per-stat override. For example, a curve
		// m_maxX of 20.7 with an override of 1000 gives 20.
		return Mathf.Min( (int)curve.m_maxX, m_maxLevelOverride );
	}
	
	public bool IsMaxedOut()
	{
		return GetLevel() == GetMaxLevel();
	}
	
	public bool IsUpgradable()
	{
		// Not upgradable if already at max level
		if( IsMaxedOut() )
		{
			return false;
		}

		return true;
	}

	// Note that we need to discretise the actual cost - we don't want changing costs
	// all the time during the gameplay
	public int GetUpgradeCost()
	{
		NormalisedAnimationCurve curve = SoldierRoster.Instance().m_xpCostCurves[ m_xpCostIndex ];

		// Calculate the cost from the level, discretise, then scale back up
		int cost = (int)curve.Evaluate( m_level );
		// Integer division truncates to a multiple of 500. For example, a curve value of 1730
		// gives 1500, and anything below 500 gives 0.
		cost /= 500;
		cost *= 500;

		return cost;
	}
	
	// Used for local and remote training. Note that local training may not be possible
	// if there's not enough XP to buy a level
	public bool CanAfford()
	{
		return m_parent.GetAvailableXP() >= GetUpgradeCost();
	}

	public float GetTimeToTrain()
	{
		return -1.0f;
	}
	
	public void StatUpgraded()
	{
		m_level += 1;
	}
}

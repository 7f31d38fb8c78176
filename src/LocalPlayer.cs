/*
 * Per-soldier player component that tracks damage, kills and XP, and adjusts incoming damage to
 * current health. The static g_instance points at the leader: Awake sets it to the newest
 * instance, and MakeLeader moves it along with the leader icon. Start must run before OnHurt,
 * because it caches CanBeAttackedByEnemy and the damage range that OnHurt interpolates over. Kill,
 * revive and enemy-kill events go to the SoldierData supplied through SetData.
 */
using UnityEngine;

class LocalPlayer : MonoBehaviour {
	
	int m_soldierIndex = -1;
	
	float m_totalDamageTaken = 0.0f;
		
	CanBeAttackedByEnemy m_canBeAttacked;
	float m_minDamageFactor;
	float m_maxDamageFactor;
	float m_damageCausedToEnemies = 0.0f;
	
	SoldierData m_soldierData;
	
	PlayerState m_state;
   	PlayerGunManager m_gunManager;
    PlayerTargetIcon m_targetIcon;
	
	int m_xpEarnt = 0;

	/// <summary>
	/// The last soldier to run Awake or MakeLeader, or null until one exists.
	/// </summary>
	static LocalPlayer g_instance = null;
	public static LocalPlayer Instance()
	{
		return g_instance;
	}
	
	void Awake()
	{
		g_instance = this;
		m_state = gameObject.GetComponent<PlayerState>();
	}
	
	public void SetData( SoldierData soldierData )
	{
		m_soldierData = soldierData;
	}
	
	public SoldierData GetSoldierData()
	{
		return m_soldierData;
	}
	
	public void MakeLeader()
	{
		// Clears the old leader's icon before switching, so only one icon is marked as leader.
		if(g_instance != null && g_instance.m_targetIcon != null)
			g_instance.m_targetIcon.SetLeader(false);
		g_instance = this;

		if(m_targetIcon != null)
			m_targetIcon.SetLeader(true);
	}

	public void SetSoldierIndex( int i )
	{
		m_soldierIndex = i;
	}
	
	public int GetSoldierIndex()
	{
		return m_soldierIndex;
	}
	
	public PlayerState GetState()
	{
		return m_state;
	}
	
	public PlayerGunManager GetGunManager()
	{
		return m_gunManager;
	}
	
	// Use this for initialization
	void Start () 
	{
		m_canBeAttacked = gameObject.GetComponent<CanBeAttackedByEnemy>();
		m_gunManager = gameObject.GetComponent<PlayerGunManager>();
		
		// The base scale combines the enemy damage scale with a difficulty curve evaluated at the
		// level's difficulty. For example, 1 x 1 gives a range of 0.4 to 1.3.
		float scale = m_canBeAttacked.m_damageScale * DifficultySettings.Instance().m_playerDamageFactor.Evaluate( CurrentMissionSetup.Instance().GetLevelSpec().m_difficultyScale );
		
		m_maxDamageFactor = scale * 1.3f;
		m_minDamageFactor = scale * 0.4f;
		
		// find the leader graphics
		GameObject leaderIcon = GameObjectUtils.FindChildGameObject( transform, "BlobShadow" );
		if( leaderIcon != null )
		{
			m_targetIcon = leaderIcon.AddComponent<PlayerTargetIcon>();
			m_targetIcon.SetLeader( g_instance == this );
		}
	}
	
	void OnEnable()
	{
		// Only damage taken is reset on enable. Damage caused and XP keep adding up across
		// enables.
		m_totalDamageTaken = 0.0f;
	}
	
	void OnHurt( OnHurtParams info )
	{
		m_totalDamageTaken += info.m_damage;
		
		// m_newHealth is used as the Lerp factor, clamped to 0..1. At 1 the max factor applies and
		// at 0 the min factor applies. With a base scale of 1, 0.5 gives 0.4 + 0.5 x 0.9 = 0.85.
		m_canBeAttacked.m_damageScale = Mathf.Lerp( m_minDamageFactor, m_maxDamageFactor, info.m_newHealth );
	}
	
	void OnKilled( bool causedByPlayer )
	{
		m_soldierData.KillSoldier();
	}
	
	void OnRevived()
	{
		m_soldierData.ReviveSoldier();
	}
	
	public float GetTotalDamageTaken()
	{
		return m_totalDamageTaken;
	}
	
	void OnCausedEnemyDamage( float damageCaused )
	{
		m_damageCausedToEnemies += damageCaused;
	}
	
	public float GetTotalDamageCausedToEnemies()
	{
		return m_damageCausedToEnemies;
	}
	
	void OnKilledEnemy()
	{
		m_soldierData.AddKilledEnemy();
	}
	
	public void AwardXp( int xp )
	{
		m_xpEarnt += xp;
	}
	
	public int GetXpEarnt()
	{
		return m_xpEarnt;
	}
}

/*
 * Represents one piece of purchasable, upgradable gear. On Start it registers itself with
 * EquipmentDatabase and then resets its per-campaign state. Research state comes from a
 * Researchable that announces itself through OnRegisterResearchable; until that happens the item
 * counts as unlocked and not researchable. Upgrades raise the level through OnStatUpgraded, and
 * finishing research marks the item owned and logs an analytics event. Level, expiry and instance
 * limit are the values kept through OnSerialiseEquipment.
 */
using System.Collections.Generic;
using UnityEngine;

public class Equipment : MonoBehaviour
{
	public enum eType
	{
		PRIMARY = 0,
		SECONDARY,
		SPECIAL,
		HELICOPTER,
		PERSONNEL,
		TOWER,
		FALLBACK_GUN,
		OTHER,
	}

	public eType m_type;

	public string m_niceName = "Balls";

	public string m_niceNameTextID = string.Empty;

	public int m_cost;

	public int m_sellingPrice = 10;

	public bool m_unlockFromStart;

	public int m_researchPointCost;

	/// <summary>
	/// A negative value means no limit: StartCampaign turns it into int.MaxValue for
	/// m_maxInstances.
	/// </summary>
	public int m_startInstances = -1;

	private int m_maxInstances = -1;

	private int m_level;

	private Researchable m_researchable;

	private float m_expiryDate;

	private void Start()
	{
		if( EquipmentDatabase.Instance() != null )
		{
			EquipmentDatabase.Instance().Add( this );
		}
		Reset();
	}

	public void StartCampaign()
	{
		// Example: m_startInstances of -1 gives int.MaxValue, while 3 gives a limit of 3.
		if( m_startInstances < 0 )
		{
			m_maxInstances = int.MaxValue;
		}
		else
		{
			m_maxInstances = m_startInstances;
		}
	}

	public void Reset()
	{
		m_level = 0;
		m_expiryDate = 0f;
		StartCampaign();
		// Passing true includes stats on inactive children. The research tree lookup below omits
		// it, so only an active tree is reset.
		EquipmentStat[] stats = base.gameObject.GetComponentsInChildren<EquipmentStat>( true );
		foreach( EquipmentStat equipmentStat in stats )
		{
			equipmentStat.Reset();
		}
		ResearchTree15 researchTree = base.gameObject.GetComponentInChildren<ResearchTree15>();
		if( researchTree != null )
		{
			researchTree.Reset();
		}
	}

	private void OnSerialiseEquipment( HashTableSerialiser profile )
	{
		profile.Serialise( "m_level", ref m_level );
		profile.Serialise( "m_expiryDate", ref m_expiryDate );
		profile.Serialise( "m_maxInstances", ref m_maxInstances );
	}

	public bool CanPersistBetweenCampaigns()
	{
		// Only PRIMARY and SECONDARY carry over between campaigns; every other type returns false.
		return m_type == eType.PRIMARY || m_type == eType.SECONDARY;
	}

	public bool IsResearchable()
	{
		return m_researchable != null && m_researchable.GetState() == Researchable.eState.RESEARCHABLE;
	}

	public bool IsUnlocked()
	{
		// With no Researchable registered, the item counts as unlocked, while IsResearchable above
		// returns false.
		return m_researchable == null || m_researchable.GetState() == Researchable.eState.UNLOCKED;
	}

	public Researchable GetResearchable()
	{
		return m_researchable;
	}

	public int GetLevel()
	{
		return m_level;
	}

	public int GetSellingPrice()
	{
		return m_sellingPrice;
	}

	public void OnStatUpgraded()
	{
		m_level++;
		SigslotController.SendSignal( "OnEquipmentUpgraded", this );
	}

	public void CheckUnlockState()
	{
		// A locked item finishes its research at once when the Researchable on its transform's
		// parent is already unlocked. Without a parent, or without a parent Researchable, nothing
		// changes.
		if( m_researchable != null && m_researchable.GetState() == Researchable.eState.LOCKED )
		{
			Transform parent = m_researchable.transform.parent;
			if( parent != null )
			{
				Researchable parentResearchable = parent.GetComponent<Researchable>();
				if( parentResearchable != null && parentResearchable.GetState() == Researchable.eState.UNLOCKED )
				{
					m_researchable.InstantFinish( true );
				}
			}
		}
	}

	private void OnResearchFinished()
	{
		EquipmentDatabase.Instance().MakeOwned( this );
		SigslotController.SendSignal( "OnEquipmentResearched", this );
		Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		paramsDictionary.Add( "TimeInMinutes", string.Empty + TimeData.Instance().GetTotalMinutesPlayed() );
		paramsDictionary.Add( "StageTimeInHours", string.Empty + MathUtils.SecondsToHours( TimeData.Instance().GetTotalStageTimePlayed() ) );
		paramsDictionary.Add( "Equipment", base.name );
		paramsDictionary.Add( "Level", m_level.ToString() );
		AnalyticsTracker.Instance().LogEvent( "EquipmentUnlocked", paramsDictionary );
	}

	private void OnRegisterResearchable( Researchable researchable )
	{
		m_researchable = researchable;
	}

	public void SetExpiration( float daysToLive )
	{
		Debug.LogError( "Expiring equipment has been disabled. Fix up the Rapier if enabled again" );
		m_expiryDate = CurrentTime.GetCurrentTimeInDays() + daysToLive;
	}

	public bool HasExpired()
	{
		return false;
	}

	public void AddAvailableInstances( int num )
	{
		// No clamp is applied. When StartCampaign has set int.MaxValue, a positive num wraps the
		// limit negative in unchecked arithmetic.
		m_maxInstances += num;
	}

	public int GetMaxAllowedInstances()
	{
		return m_maxInstances;
	}

	public string GetNiceName()
	{
		// The localised text is used only when the build enables localised strings and an ID is
		// set; otherwise the inspector name is returned.
		if( BuildSettings.UseLocalisedStrings() && !string.IsNullOrEmpty( m_niceNameTextID ) )
		{
			return Localization.Get( m_niceNameTextID );
		}
		return m_niceName;
	}
}

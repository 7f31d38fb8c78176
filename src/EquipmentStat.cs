using UnityEngine;
using System.Collections.Generic;

// This class describes upgradable stats that sit on an equipment, e.g. "damage", "sight range", fuel capacity etc

// Upgradable stats are children of equipment (under "Model") to enable easy binding via callbacks, animations etc. 
// More complex structures are also possible for inheritance, conditional behaviour etc
public class EquipmentStat : MonoBehaviour
{
	private Equipment m_parent;

	// serialised
	private int m_level = 0;
	
	public string m_niceName = "MyStat";
	public string m_niceNameTextID = string.Empty;
	public bool m_displayAsBar = true;
	
	/// <summary>
	/// Level n shows entry n, so length minus one is the highest level.
	/// </summary>
	public float[] m_displayStatPerLevel = new float[]{0.5f,0.75f}; // for the purchasing panel (never to be used to affect gameplay...at least not directly)

	void Start()
	{
		m_parent = GameObjectUtils.FindComponentInParents(transform, typeof(Equipment)) as Equipment;
	}

	public void Reset()
	{
		m_level = 0;
	}

	private void OnSerialiseEquipment(HashTableSerialiser profile)
	{
		profile.Serialise("m_level", ref m_level);
	}

	public Equipment GetEquipment()
	{
		return m_parent;
	}

	public int GetLevel()
	{
		return m_level;
	}
	
	public int GetMaxLevel()
	{
		return m_displayStatPerLevel.Length - 1;
	}
	
	public float GetNormalisedLevel()
	{
		// A single entry means level 0 is the only level, which avoids dividing by a max level of
		// zero.
		if(m_displayStatPerLevel.Length == 1)
		{
			return 0f;
		}
		else
		{
			return (float)m_level / (float)GetMaxLevel();
		}
	}
	
	public bool IsMaxedOut()
	{
		return GetLevel() == GetMaxLevel();
	}
	
	public float GetDisplayValue()
	{
		// Past the table the last value is shown with a warning rather than throwing.
		if(m_level >= m_displayStatPerLevel.Length)
		{
			Debug.LogWarning(m_parent.name + " doesn't have enough display values for " + this.name);
			return m_displayStatPerLevel[m_displayStatPerLevel.Length-1];			
		}
		else
		{
			return m_displayStatPerLevel[m_level];
		}
	}

	//Called when a research point has been spent on this equipment, e.g. to increase its efficiency
	public void OnResearchFinished()
	{
		// Level is raised before analytics, so m_level - 1 indexes the value for the level just
		// reached.
		m_level ++;

		m_parent.OnStatUpgraded();

		// analytics:
		Dictionary<string, string> analyticsParams = AnalyticsTracker.Instance().GetParamsDictionary();
		analyticsParams.Add("TimeInMinutes",string.Empty + TimeData.Instance().GetTotalMinutesPlayed());
		analyticsParams.Add("StageTimeInHours",string.Empty + MathUtils.SecondsToHours(TimeData.Instance().GetTotalStageTimePlayed()));
		analyticsParams.Add("Equipment",m_parent.m_niceName);
		analyticsParams.Add("Stat",m_niceName);
		analyticsParams.Add("Level",m_displayStatPerLevel[m_level-1].ToString());
		
		AnalyticsTracker.Instance().LogEvent("StatUpgraded",analyticsParams);
	}
	
	public string GetNiceName()
	{
		if(BuildSettings.UseLocalisedStrings () && !string.IsNullOrEmpty (m_niceNameTextID))
		{
			return Localization.Get (m_niceNameTextID);
		}
		else
		{
			return m_niceName;
		}
	}
} 

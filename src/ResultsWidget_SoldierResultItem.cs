/*
 * Shows one soldier's mission result and animates its XP and health rewards. OnSetResult picks a
 * display state: fixed demo values for a result with no soldier, real name, level, health and XP
 * for a living soldier, DeadSoldier for a dead one, and Off for null. Coroutines started by
 * StartResults and StartHealthReward then tick XP up, award it and offer upgrades, and lerp the
 * health bar by the recovery bonus.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class ResultsWidget_SoldierResultItem : MonoBehaviour
{
	/// <summary>
	/// Sent to the FSM passed to StartResults once the XP ticker stops updating.
	/// </summary>
	public string m_finishedEvent = "ON_TICKER_END";
	private CurrentMissionResults.SoldierResult m_soldierResult;
	private SimpleStateMachine m_stateMachine = null;
	private UIDataDictionary m_dataDictionary = null;
	private UILabelNumberTicker m_xpTicker = null;
	private int m_currentXP;
	private int m_awardedXP;
	/// <summary>
	/// Both flags are variables of the child SoldierItem PlayMaker FSM, so writing them here
	/// changes that FSM's state data directly.
	/// </summary>
	private FsmBool m_upgradeable;
	private FsmBool m_hasRecoveryBonus;
	
	private void Awake()
	{
		m_stateMachine = gameObject.GetComponent<SimpleStateMachine>();
		m_dataDictionary = gameObject.GetComponent<UIDataDictionary>();
		m_xpTicker = GameObjectUtils.GetChildComponent<UILabelNumberTicker>(transform, "CODE_TotalXP");
		m_upgradeable = GameObjectUtils.GetChildComponent<PlayMakerFSM>(transform, "SoldierItem").FsmVariables.FindFsmBool("upgradeable");
		m_hasRecoveryBonus = GameObjectUtils.GetChildComponent<PlayMakerFSM>(transform, "SoldierItem").FsmVariables.FindFsmBool("recoveryBonus");		
	}
	
	public void OnSetResult(CurrentMissionResults.SoldierResult soldierResult)
	{
		m_soldierResult = soldierResult;
		
		// A result with a null soldier is the story-mode result built by
		// ResultsWidget_SoldierResults; this branch uses fixed values and null-checks each
		// component, unlike the branch below.
		if(soldierResult != null && soldierResult.m_soldier == null)
		{
			// Missing soldier - PRE MISSION BRIEF STORY MODE
			if(m_dataDictionary != null)
			{
				m_dataDictionary.SetVariable("SoldierName_Label", "Barbara");
				m_dataDictionary.SetVariable("SoldierLevel_Label", "Lv. 2");
				m_dataDictionary.SetVariable("SoldierRecovery_Label", "+" + System.Convert.ToInt32(100f * soldierResult.m_recoveryBonus) + "%");
				m_dataDictionary.UpdateVariables();
			}
			if(m_stateMachine != null)
			{
				m_stateMachine.SetState("SoldierItem");
			}
			NGUIUtils.SetSliderValue(transform, "CODE_HealthBar", soldierResult.m_health);
			NGUIUtils.SetChildLabel(transform, "CODE_HealthPercent", System.Convert.ToInt32(soldierResult.m_health * 100f).ToString() + "%");
			NGUIUtils.SetChildLabel(transform, "CODE_AwaredXP", "+100");	
			m_currentXP     = 1000;
			m_awardedXP     = 100;
			if(m_xpTicker != null)
			{
				m_xpTicker.Set(m_currentXP);
			}
			if(m_upgradeable != null)
			{
				m_upgradeable.Value = true;
			}
			if(m_hasRecoveryBonus != null)
			{
				m_hasRecoveryBonus.Value = true;
			}

		}
		else
		if(soldierResult != null)
		{
			m_dataDictionary.SetVariable("SoldierName_Label", soldierResult.m_soldier.GetName());
			// The stored level is shown one higher, so an internal level of 0 is passed to the
			// abbreviation as 1.
			m_dataDictionary.SetVariable("SoldierLevel_Label", Localization.Get("TEXT_Level_Abbreviation", soldierResult.m_soldier.GetLevel()+1));
			m_dataDictionary.SetVariable("SoldierRecovery_Label", "+" + System.Convert.ToInt32(100f * soldierResult.m_recoveryBonus) + "%");
			m_dataDictionary.UpdateVariables();
			
			if(soldierResult.m_soldier.IsDead() == false)
			{
				m_stateMachine.SetState("SoldierItem");
				NGUIUtils.SetSliderValue(transform, "CODE_HealthBar", soldierResult.m_health);
				NGUIUtils.SetChildLabel(transform, "CODE_HealthPercent", System.Convert.ToInt32(soldierResult.m_health * 100f).ToString() + "%");
				NGUIUtils.SetChildLabel(transform, "CODE_AwaredXP", "+" + NGUIUtils.GetNiceNumber(soldierResult.m_xp));
				// The ticker later counts from this available XP up to it plus the award, e.g.
				// from 1000 to 1100 for an award of 100.
				m_currentXP     = soldierResult.m_soldier.GetAvailableXP();
				m_awardedXP     = soldierResult.m_xp;
				
				// Debug no animation
				m_xpTicker.Set(m_currentXP);
				
				m_hasRecoveryBonus.Value = soldierResult.m_recoveryBonus > 0f;
			}
			else
			{
				m_stateMachine.SetState("DeadSoldier");			
			}
			
		}
		else
		{
			m_stateMachine.SetState("Off");
		}
	}
	
	private void StartResults(PlayMakerFSM fsm)
	{
		StartCoroutine(DoResultsTicker(fsm));
	}
	
	private System.Collections.IEnumerator DoResultsTicker(PlayMakerFSM fsm)
	{	
		m_xpTicker.Go(m_currentXP, m_currentXP + m_awardedXP);
		while(m_xpTicker.IsUpdating())
		{
			yield return 0;
		}
		
		// XP is awarded only after the ticker finishes and only for a real soldier; the story-mode
		// result shows the count without changing any data.
		if(m_soldierResult.m_soldier != null)
		{
			// Award xp
			m_soldierResult.m_soldier.AwardXP(m_awardedXP);

			if(m_soldierResult.m_soldier.HasAvailableUpgrade())
			{
				m_upgradeable.Value = true;
				ResultsWidget_SoldierUpgradeButton upgradeButton = GameObjectUtils.GetChildComponent<ResultsWidget_SoldierUpgradeButton>(transform, "Button");
				if(upgradeButton != null) { upgradeButton.Init(m_soldierResult.m_soldier); }
			}
			else
			{
				m_upgradeable.Value = false;
			}
		}
		
		if(fsm != null)
		{
			fsm.SendEvent(m_finishedEvent);
		}
		if(m_soldierResult.m_soldier != null)
		{
			int soldierLevel = m_soldierResult.m_soldier.GetLevel();
			// After the finished event, it polls once per frame while an upgrade is available and
			// refreshes the level label whenever the level changes; once no upgrade remains, the
			// UPGRADE child is hidden.
			while(m_upgradeable.Value == true)
			{
				yield return 0;
				m_upgradeable.Value = m_soldierResult.m_soldier.HasAvailableUpgrade();
				int newSoldierLevel = m_soldierResult.m_soldier.GetLevel();
				if(newSoldierLevel != soldierLevel)
				{
					m_dataDictionary.SetVariable("SoldierLevel_Label", Localization.Get("TEXT_Level_Abbreviation", m_soldierResult.m_soldier.GetLevel()+1));
					m_dataDictionary.UpdateVariables();
					soldierLevel = newSoldierLevel;
				}
			}
			GameObjectUtils.FindChildGameObject(transform, "UPGRADE").SetActive(false);
		}
	}

	private void StartHealthReward()
	{
		StartCoroutine(DoHealthReward());
	}
	
	private System.Collections.IEnumerator DoHealthReward()
	{	
		yield return new WaitForSeconds(0.5f);
		
		// Runs for the story-mode result and for living soldiers; a dead soldier's bar is left
		// unchanged.
		if(m_soldierResult.m_soldier == null || !m_soldierResult.m_soldier.IsDead())
		{
			float startHealth = m_soldierResult.m_health;
			// The end health is start plus bonus, not clamped; 0.19 with a 0.69 bonus goes to 0.88
			// over about one second, as time advances by deltaTime and clamps at 1.
			float endHealth = m_soldierResult.m_health + m_soldierResult.m_recoveryBonus;
			float time = 0;
			while(time < 1.0)
			{
				time = Mathf.Clamp01(time + Time.deltaTime);
				var health = Mathf.Lerp(startHealth, endHealth, time);
				NGUIUtils.SetSliderValue(transform, "CODE_HealthBar", health);			
				NGUIUtils.SetChildLabel(transform, "CODE_HealthPercent", System.Convert.ToInt32(health * 100f).ToString() + "%");
				yield return 0;
			}
		}
	}
}

using UnityEngine;

/// <summary>
/// This class is responsible for obtaining and holding score for a player.
/// It is a component to the player
/// </summary>
class PlayerScore : MonoBehaviour
{
    //fields
    private const float BONUS_XP_TIMEOUT = 3.0f;

	/// <summary>
	/// Intel count is never incremented in this class; GetIntel logs an error pointing to mission
	/// results.
	/// </summary>
	private int m_intelCollected;
	private float m_money;

	private int m_numChainBonuses;

	public Vector3 m_chainBonusXPOffset = new Vector3(0.35f, -0.25f, 0.0f);
	/// <summary>
	/// Bonus XP builds up during a streak and is paid out in Update once BONUS_XP_TIMEOUT seconds
	/// pass with no kill.
	/// </summary>
	private int m_bonusXp;
	private int m_bankedBonusXp;
    private float m_bonusXpTimeout;
	private int m_currentChainMessageID = -1;
	private float m_currentMultiplierProgress;

	private float m_maxMultiplierProgress;

	//if you have more skill kills up to this these are the 0.1, 0.2, etc multipliers of xp that you get when using a skill kill
	private float[] m_multiplierRatios = new float[]
	{
		0.0f,
		0.1f,
		0.2f,
		0.3f,
		0.4f,
		0.5f,
	};
	//how many skill kills needs to get to each of the next value in the above list
	private int[] m_numKillsPerMultiplierLevel = new int[]
	{
        10,
        20,
        40,
        60,
        80
	};

	private Color m_xpColor = new Color(0.63f, 0.39f, 0.04f, 1.0f);
	public Vector3 m_skillShotRewardMessageOffset = new Vector3(0.75f, -0.25f, 0.0f);

	public int m_xpForIntel = 100;
	public int m_intelNumXPBonus = 25;

	private int m_killStreak = 0;

	//singleton
	private static PlayerScore g_instance = null;
    public static PlayerScore Instance()
    {
        return g_instance;
    }

    void Awake()
	{
		// Maximum progress equals the number of levels, 5, which also picks the last ratio 0.5.
		m_maxMultiplierProgress = (float)m_numKillsPerMultiplierLevel.Length;

		g_instance = this;
	}

	System.Collections.IEnumerator Start()
	{
		// Waits for the message manager to exist, then reserves one tertiary message that stays up
		// forever for the chain text.
		while (MessageManager2d.Instance() == null)
		    yield return 0;

	    m_currentChainMessageID = MessageManager2d.Instance().AddTertiaryMessage(string.Empty, float.PositiveInfinity);
	}

	public void SetChain(int chain)
	{
	    // Stays -1 until Start has created the chain message.
	    if (m_currentChainMessageID == -1)
            return;

	    if (chain > 1)
		{
			if (MessageManager2d.Instance() != null)
			{
			    MessageManager2d.Instance().UpdateTertiaryMessage(m_currentChainMessageID, string.Format(Localization.Get("TEXT_Hud_Msg_Target_Chain"), chain));
			}
		}
		else
		{
			if (MessageManager2d.Instance() != null)
				MessageManager2d.Instance().UpdateTertiaryMessage(m_currentChainMessageID, string.Empty);
		}
	}
	
	// called from the spectating soldier when it observes a chain kill from you
    public void AwardChainBonus(int chain)
	{
		if (chain > 1)
		{
			if (MessageManager2d.Instance() != null)
			{
			    MessageManager2d.Instance().AddPrimaryMessage(string.Format(Localization.Get("TEXT_Hud_Msg_Chain_Kill"), chain), BONUS_XP_TIMEOUT);
			}
			
			m_numChainBonuses ++;
		}
	}

	public float GetMoney() { return m_money; }
	public int GetXP()
	{
		return 0;
	}
	
	public int GetIntel()
	{
		Debug.LogError("Use mission results");
		return m_intelCollected;
	}
	
	public int GetNumChainBonuses()
	{
		return m_numChainBonuses;
	}
	
	// the player's gun calls this so the score can be updated to accomoddate xp for kills & chains
	public void OnKilledEnemy(Vector3 position, int xpValue)
	{
					
		// Each kill pushes the banking deadline 3 seconds further, so the XP is only paid out
		// after a pause.
		m_bonusXpTimeout = Time.time + BONUS_XP_TIMEOUT;

		m_killStreak += 1;
		float previousMultiplier = GetMultiplierValue();
		
		m_currentMultiplierProgress = 0;
		int numKills = m_killStreak;
		// Progress is whole finished levels plus a fraction of the current one; for example, 25
		// kills finishes the first 10, and the remaining 15 of 20 gives 1.75, a 0.1x multiplier.
		for(int i = 0; i < m_numKillsPerMultiplierLevel.Length; ++ i)
		{
			int levelMaxKills = m_numKillsPerMultiplierLevel[i];
			if (levelMaxKills > numKills)
			{
				m_currentMultiplierProgress += Mathf.InverseLerp(0, levelMaxKills, numKills);
				break;
			}
			numKills -= levelMaxKills;
			// Past 210 kills, progress reaches 5.0 and the ratio stays at 0.5.
			m_currentMultiplierProgress += 1;
		}
		
		float currentMultiplier = GetMultiplierValue();
		if (previousMultiplier != currentMultiplier)
		{
			string compboMultiplierLocaStr = Localization.Get("TEXT_Hud_Msg_X_Combo_Up_To_X", currentMultiplier * 100);
			HudWidget_PopupMessage.Instance().AddSecondaryMessage(compboMultiplierLocaStr, BONUS_XP_TIMEOUT, HudWidget_PopupMessage.MessageType.POSITIVE);
			
			StatsAndAchievements.Instance().OnComboMultiplierIncreased(currentMultiplier);
		}
		
		// This kill's bonus uses the multiplier after it was updated; CeilToInt rounds 100 XP at
		// 0.1 up to 10, and at 0.0 gives 0.
		m_bonusXp += Mathf.CeilToInt(xpValue * GetMultiplierValue());
	}
	
	// used from UI
	public float GetMultiplierProgress()
	{
		return m_currentMultiplierProgress;
	}
	
	public float GetMultiplierValue()
	{
		return m_multiplierRatios[ Mathf.FloorToInt(m_currentMultiplierProgress)];
	}
	
	//used from UI
	public int GetBonusXpTotal()
	{
		return m_bonusXp;
	}

	public float GetMaxMultiplierProgress()
	{
		return m_maxMultiplierProgress;
	}

	public void CancelXpBonus()
	{
		if (m_currentMultiplierProgress > 0.0f && GetMultiplierValue() > 0.0f)
		{
			string compboMultiplierLocaStr = Localization.Get("TEXT_Hud_Msg_X_Combo_Lost");
			HudWidget_PopupMessage.Instance().AddSecondaryMessage(compboMultiplierLocaStr, BONUS_XP_TIMEOUT, HudWidget_PopupMessage.MessageType.NEGATIVE);
		}
		
		m_killStreak = 0;
		m_currentMultiplierProgress = 0.0f;
		m_bonusXp = 0;
	}
	
	void Update()
	{
		// Reset every frame, so GetBankedXp is nonzero only in the frame the payout happened.
		m_bankedBonusXp = 0;
	
		// Only the pending XP is paid and cleared; the streak and multiplier stay until
		// CancelXpBonus.
		if (Time.time > m_bonusXpTimeout && m_currentMultiplierProgress > 0.0f)
		{
            //bank the xp from the soldiers not including those that are already dead
			for (int i = 0; i < LocalSoldierController.Instance().GetNumSoldiers(); ++i)
			{
				if (LocalSoldierController.Instance().GetManagedSoldier(i).IsDead())
					continue;
				
				LocalPlayer soldier = LocalSoldierController.Instance().GetSoldier(i);
				// Every living soldier receives the full pending amount; it is not split between
				// them.
				soldier.AwardXp(m_bonusXp);
			}
	
			m_bankedBonusXp = m_bonusXp;
			m_bonusXp = 0;
		}
	}
	
	//used from mission screen to show when xp from skill kille was banked
	public int GetBankedXp()
	{
		return m_bankedBonusXp;
	}
	
    public void OnSkillShot(int xpForSkillShot)
    {
        Debug.Log("TODO::OnSkillShot");
    }

    //stuff didnt mention collecting imidiately, will just be counted in mission results and will be added to your total if you make it to the molly dock
    //may show a message saying "researched collected!" kinda like the money? 
    public void OnResearchPickedUp(Vector3 position)
    {
        int xpForIntel = Mathf.FloorToInt(m_xpForIntel * PlayerData15.Instance().GetXPMultiplier());
        // Unlike streak XP, intel XP is split among the living soldiers, using integer division;
        // this throws if none are alive.
        xpForIntel /= LocalSoldierController.Instance().GetNumAliveSoldiers();

        //Award xp to all soldiers
        for(int i = 0; i < LocalSoldierController.Instance().GetNumSoldiers(); i++)
        {
            if (LocalSoldierController.Instance().GetManagedSoldier(i).IsDead())
                continue;

            LocalPlayer localSoldier = LocalSoldierController.Instance().GetSoldier(i);
            localSoldier.AwardXp(xpForIntel);
        }

        if (MessageManager3d.Instance() != null)
        {
           MessageManager3d.Instance().AddMessage("+" + xpForIntel, position, 3.0f, m_xpColor, 1);
        }

        CurrentMissionResults.Instance().OnResearchPickup();
    }

    public void OnCreditsPickup(Vector3 position)
    {
        CurrentMissionResults.Instance().OnCreditsPickup();
    }
}

/*
 * Mirrors the player score's multiplier progress, multiplier percentage, banked state and bonus XP
 * into variables of a child PlayMaker FSM, writing each one only when its value changes.
 */
using UnityEngine;
using HutongGames.PlayMaker;

/// <summary>
/// Controls the XP bonus hud widget
/// </summary>
public class HudWidget_XpBonus : MonoBehaviour 
{
	private PlayMakerFSM	m_fsm;
	private FsmString		m_fsm_multiplierText;
	private FsmFloat		m_fsm_multiplierProgress;
	private FsmBool		    m_fsm_isBanked;
	private FsmFloat		m_fsm_xp;
	private FsmFloat		m_fsm_maxProgress;

	/// <summary>
	/// The -1 starting values differ from any real reading, so the first Update always writes
	/// progress and XP.
	/// </summary>
	private float			m_lastProgress = -1.0f;
	private int				m_lastXp = -1;

	void Awake()
	{
		m_fsm = GetComponentInChildren<PlayMakerFSM>();
	}

	void Start()
	{
		m_fsm_multiplierText		= m_fsm.FsmVariables.FindFsmString("targetMultiplierText");
		m_fsm_multiplierProgress	= m_fsm.FsmVariables.FindFsmFloat("targetProgress");
		m_fsm_isBanked 				= m_fsm.FsmVariables.FindFsmBool("isBanked");
		m_fsm_xp					= m_fsm.FsmVariables.FindFsmFloat("targetXp");
		m_fsm_maxProgress			= m_fsm.FsmVariables.FindFsmFloat("comboLevelCount");

		// Started in level editor?
		if (PlayerScore.Instance() != null)
		{
			m_fsm_maxProgress.Value = PlayerScore.Instance().GetMaxMultiplierProgress();
		}
		else
		{
			m_fsm_maxProgress.Value = 0;
		}
		// One Update fills the FSM variables before ON_INIT, so the FSM starts with current
		// values.
		Update();
		
		m_fsm.SendEvent("ON_INIT");
	}

	void Update()
	{
		if( PlayerScore.Instance() == null )
		{
			return;
		}

		if( PlayerScore.Instance().GetBankedXp() > 0 )
		{
			// This is only ever set true here, once any XP is banked.
			m_fsm_isBanked.Value = true;
		}

		// Current progress to next multiplier
		float progress = PlayerScore.Instance().GetMultiplierProgress();
		if( progress != m_lastProgress )
		{
			// Progress value update the fsm
			m_fsm_multiplierProgress.Value = progress;

            // A multiplier of 1.25 becomes 125 and is shown as 125%.
            int aMultiplier = Mathf.FloorToInt(PlayerScore.Instance().GetMultiplierValue() * 100.0f);

            // Update the base multiplier text
            m_fsm_multiplierText.Value = aMultiplier + "%";

			m_lastProgress = progress;
		}

		// Bonus xp displayed on the hud
		int xp = PlayerScore.Instance().GetBonusXpTotal();
		if( xp != m_lastXp )
		{
			m_fsm_xp.Value = xp;
			m_lastXp = xp;
		}
	}
}

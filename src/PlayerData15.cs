/*
 * Keeps the player's wallet as a scene singleton. Research points, gold (the Zomberries fields),
 * credits, score points and health packs are held in SecureInt fields, alongside running totals of
 * how each currency came in and went out. Award and Spend methods move both balances and totals,
 * fire signals and log analytics, while Adjust methods only clamp the balance at zero. The totals
 * feed the two foul-play checks. Timed boosts and bonus grenades store expiry days and are pruned
 * lazily whenever they are counted; OnSerialise saves balances and totals but not boosts or
 * grenades.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerData15 : MonoBehaviour
{
	public enum eBoostType
	{
		XP = 0,
		SCORE,
		RESEARCH_POINTS,
	}

	private class Boost
	{
		public eBoostType boostType;

		public SecureFloat amount = new SecureFloat(0f);

		/// <summary>
		/// Expiry is in days on the CurrentTime clock. A boost still counts while the current day
		/// is equal to or before this value.
		/// </summary>
		public float expiryDate;
	}


	private static PlayerData15 g_instance = null;



	private SecureInt m_numResearchPoints = (SecureInt)0;

	private SecureInt m_numZomberries = (SecureInt)0;

	private SecureInt m_numCredits = (SecureInt)0;

	private SecureInt m_points = (SecureInt)0;

	private SecureInt m_healthPacks = (SecureInt)0;

	/// <summary>
	/// Several boosts of the same type may be held at once; GetBoostAmount adds their amounts
	/// together.
	/// </summary>
	private List<Boost> m_boosts = new List<Boost>(3);

	private List<float> m_bonusGrenades = new List<float>(2);

	private int m_totalNumResearchPointsSpent;

	private int m_totalNumResearchPointsEarned;

	private int m_totalNumResearchPointsPaidFor;

	private int m_totalNumResearchPointsFromBoost;

	/// <summary>
	/// Fractional research points owed from boosts. They are carried between awards and saved, so
	/// bonus fractions are not lost.
	/// </summary>
	private float m_bonusResearchPointsDelta;

	private int m_numZomberriesPaidFor;

	private int m_numZomberriesCollected;

	private int m_numZomberriesSpent;

	public int m_startNumResearchPoints = 5;

	private int m_maxPoints;


	public static PlayerData15 Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
	}

	public void Reset()
	{
        m_numCredits = (SecureInt)0;

		m_points = (SecureInt)0;
		m_maxPoints = 0;
		m_healthPacks = (SecureInt)1;
		m_numZomberries = (SecureInt)0;
		m_numZomberriesPaidFor = 0;
		m_numZomberriesCollected = 0;
		m_numZomberriesSpent = 0;
		// The starting grant counts as earned, so the foul-play budget covers it.
		m_numResearchPoints = (SecureInt)m_startNumResearchPoints;
		m_totalNumResearchPointsEarned = m_startNumResearchPoints;
		m_totalNumResearchPointsSpent = 0;
		m_totalNumResearchPointsPaidFor = 0;
		m_totalNumResearchPointsFromBoost = 0;
		m_bonusResearchPointsDelta = 0f;
		m_boosts.Clear();
		m_bonusGrenades.Clear();
	}

	private void OnSerialise(HashTableSerialiser profile)
	{
		m_points.Serialise("m_points", profile);
		m_numCredits.Serialise("m_numCredits", profile);
		m_numResearchPoints.Serialise("m_numResearchPoints", profile);
		m_numZomberries.Serialise("m_numZomberries", profile);
		m_healthPacks.Serialise("m_healthPacks", profile);

		profile.Serialise("m_maxPoints", ref m_maxPoints);
		profile.Serialise("m_totalNumResearchPointsSpent", ref m_totalNumResearchPointsSpent);
		profile.Serialise("m_totalNumResearchPointsEarned", ref m_totalNumResearchPointsEarned);
		profile.Serialise("m_totalNumResearchPointsPaidFor", ref m_totalNumResearchPointsPaidFor);
		profile.Serialise("m_totalNumResearchPointsFromBoost", ref m_totalNumResearchPointsFromBoost);
		profile.Serialise("m_numZomberriesPaidFor", ref m_numZomberriesPaidFor);
		profile.Serialise("m_numZomberriesCollected", ref m_numZomberriesCollected);
		profile.Serialise("m_numZomberriesSpent", ref m_numZomberriesSpent);
		profile.Serialise("m_bonusResearchPointsDelta", ref  m_bonusResearchPointsDelta);
	}

	public void StartCampaign()
	{
		// Only the score resets per campaign; credits are cleared separately in OnQuitScenario.
		m_points = new SecureInt(0);
	}

	private void OnScenarioComplete()
	{
	}

	private void OnQuitScenario()
	{
        m_numCredits = new SecureInt(0);
	}

	public bool IsGoldFoulPlay()
	{
		// Example: 50 collected, 10 paid for and 70 spent gives 70 > 60, so this returns true.
		return m_numZomberriesSpent > (m_numZomberriesPaidFor + m_numZomberriesCollected);
    }

	public bool IsResearchPointsFoulPlay()
	{
		// This is the budget of everything that came in: earned (including the starting grant),
		// boosted and paid for.
		int paidForCurrency = (m_totalNumResearchPointsEarned + m_totalNumResearchPointsFromBoost) + m_totalNumResearchPointsPaidFor;

		// The last test covers the first two whenever balance and spent are non-negative. Example:
		// a start of 5 plus 10 awarded gives a budget of 15, and spending 4 leaves 11 + 4 = 15,
		// which is not flagged. The Adjust methods change the balance without the totals, so
		// AdjustResearchPoints(1) at that point would make 16 > 15 and return true.
		return m_totalNumResearchPointsSpent > paidForCurrency || (int)m_numResearchPoints > paidForCurrency || (int)m_numResearchPoints + m_totalNumResearchPointsSpent > paidForCurrency;
	}

	public int GetNumResearchPoints()
	{
		return m_numResearchPoints;
	}

	public int GetNumPlays( eMode mode )
	{
		return 5;
	}

	public float GetXPMultiplier()
	{
		return 1f;
	}

	public void AwardResearchPoints( int num )
	{
		m_totalNumResearchPointsEarned += num;
		m_numResearchPoints += num;
		SigslotController.SendSignal( "OnResearchPointsRewarded", num );
		// The boost applies to the base award only, and GetBoostAmount also drops expired boosts.
		// Example: a 0.25 boost and an award of 3 add 0.75, giving no bonus yet. A later award of
		// 1 brings the delta to 1.0, so one bonus point is paid and the delta returns to 0.
		m_bonusResearchPointsDelta += num * Instance().GetBoostAmount( eBoostType.RESEARCH_POINTS );
		int bonusPoints = 0;

		// Repeated subtraction moves whole points into bonusPoints; a very large boost makes this
		// loop long.
		while( m_bonusResearchPointsDelta >= 1f )
		{
			bonusPoints++;
			m_bonusResearchPointsDelta -= 1f;
		}

		if( bonusPoints > 0 )
		{
			// Bonus points go to their own total rather than m_totalNumResearchPointsEarned, but
			// reach the same balance.
			m_totalNumResearchPointsFromBoost += bonusPoints;
			m_numResearchPoints += bonusPoints;
			SigslotController.SendSignal( "OnResearchPointsBoostAwarded", bonusPoints );
		}
	}

	public void SpendResearchPoints( Researchable researchable )
	{
		int researchPoints = researchable.m_researchPoints;
		// The cost is taken without checking the balance, so callers that need the player to
		// afford it must check first.
		m_numResearchPoints -= researchPoints;
		m_totalNumResearchPointsSpent+= researchPoints;
		SigslotController.SendSignal( "OnResearchPointsSpent", researchPoints );
		Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		paramsDictionary.Add( "TimeInMinutes", TimeData.Instance().GetTotalMinutesPlayed().ToString() );
		paramsDictionary.Add( "Currency", "Research Points" );
		paramsDictionary.Add( "Amount", researchPoints.ToString() );
		paramsDictionary.Add( "Item", researchable.GetItemName() );
		paramsDictionary.Add( "UnlockNumber", researchable.GetResearchableNumber().ToString() );
		AnalyticsTracker.Instance().LogEvent( "GameCurrencySpent", paramsDictionary );
	}

	public void AdjustResearchPoints( int amount )
	{
		// Clamps at zero and leaves every total untouched, which the foul-play check above can
		// notice.
		m_numResearchPoints = (SecureInt)Mathf.Max( (int)m_numResearchPoints + amount, 0 );
	}

	public int GetTotalNumResearchPointsSpent()
	{
		return m_totalNumResearchPointsSpent;
	}

	public int GetTotalNumResearchPointsEarned()
	{
		return m_totalNumResearchPointsEarned;
	}

	public int GetNumZomberries()
	{
		return m_numZomberries;
	}

	private void DetectFoulPlay( string actionDescription )
	{
	}

	public void SpendZomberries( int num, string itemDescription )
	{
		// The balance is reduced before logging, so NewBalance reports the amount after spending.
		m_numZomberries -= num;
		m_numZomberriesSpent += num;
		DetectFoulPlay( "Spending" );
		Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		paramsDictionary.Add( "TimeInMinutes", TimeData.Instance().GetTotalMinutesPlayed().ToString() );
		paramsDictionary.Add( "Currency", "Gold" );
		paramsDictionary.Add( "Amount", num.ToString() );
		paramsDictionary.Add( "NewBalance", m_numZomberries.ToString() );
		paramsDictionary.Add( "Item", itemDescription );
		AnalyticsTracker.Instance().LogEvent( "GameCurrencySpent", paramsDictionary );
	}

	public void AwardZomberries( int num, string description )
	{
		m_numZomberries += num;
		m_numZomberriesCollected += num;
		SigslotController.SendSignal( "OnZomberriesRewarded", num );
		Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		paramsDictionary.Add( "TimeInMinutes", string.Empty + TimeData.Instance().GetTotalMinutesPlayed() );
		paramsDictionary.Add( "Amount", string.Empty + num );
		paramsDictionary.Add( "From", string.Empty + description );
		AnalyticsTracker.Instance().LogEvent( "GoldAwarded", paramsDictionary );
	}

	public void AdjustZomberries( int amount )
	{
		// Like AdjustResearchPoints, this clamps at zero and leaves the gold totals unchanged, so
		// a raise can make IsGoldFoulPlay return true.
		m_numZomberries = (SecureInt)Mathf.Max( (int)( m_numZomberries + amount ), 0 );
	}

	public int GetNumCredits()
	{
        return m_numCredits.GetValue();
	}

	public void SpendCredits( int num, string description )
	{
		int stockedAmount = num;

        m_numCredits -= num;

		Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		paramsDictionary.Add( "TimeInMinutes", TimeData.Instance().GetTotalMinutesPlayed().ToString() );

        paramsDictionary.Add( "Currency", "Credits" );
		paramsDictionary.Add( "Amount", stockedAmount.ToString() );
		paramsDictionary.Add( "Item", description );
		AnalyticsTracker.Instance().LogEvent( "GameCurrencySpent", paramsDictionary );
	}

	public void AdjustCredits( int amount )
	{
		m_numCredits = (SecureInt)Mathf.Max( (int)( m_numCredits + amount ), 0 );
	}

	public void AwardCredits(int num)
	{
		// Achievement stats hear about earned credits only when their singleton exists; SetCredits
		// and AdjustCredits never report.
		m_numCredits += num;

		if( StatsAndAchievements.Instance() != null )
		{
			StatsAndAchievements.Instance().OnMoneyEarned( num );
		}
	}

	public void SetCredits( int num )
	{
		m_numCredits = (SecureInt)num;
	}

	public void AwardBoost( eBoostType type, float amount, float durationInDays )
	{
		Boost boost = new Boost();
		boost.boostType = type;
		// The expiry is stored in days, while the notification receives the duration converted to
		// seconds.
		boost.expiryDate = CurrentTime.GetCurrentTimeInDays() + durationInDays;
		boost.amount = (SecureFloat)amount;
		m_boosts.Add( boost );
		NotificationManager.Instance().SetBoostExpireTime( type, MathUtils.DaysToSeconds( durationInDays ) );
	}

	public float GetBoostAmount( eBoostType type )
	{
		float total = 0f;
		float currentTimeInDays = CurrentTime.GetCurrentTimeInDays();

		// Walking backwards lets RemoveAt drop expired entries without skipping the next one. The
		// list shrinks as a side effect of reading.
		for( int i = m_boosts.Count - 1; i >= 0; i-- )
		{
			if( m_boosts[i].expiryDate < currentTimeInDays )
			{
				m_boosts.RemoveAt( i );
			}
			else if( m_boosts[i].boostType == type )
			{
				total += m_boosts[i].amount;
			}
		}

		return total;
	}

	public void AddBonusGrenade( float durationInDays )
	{
		m_bonusGrenades.Add( CurrentTime.GetCurrentTimeInDays() + durationInDays );
	}

	public int GetNumBonusGrenades()
	{
		int num = 0;
		float currentTimeInDays = CurrentTime.GetCurrentTimeInDays();

		// Uses the same backward pruning as GetBoostAmount: an entry counts until the current day
		// passes its expiry.
		for( int i = m_bonusGrenades.Count - 1; i >= 0; i-- )
		{
			if( m_bonusGrenades[i] < currentTimeInDays )
			{
				m_bonusGrenades.RemoveAt( i );
			}
			else
			{
				num++;
			}
		}
		return num;
	}

	public int GetNumHealthPacks()
	{
		return m_healthPacks;
	}

	public void AddHealthPacks( int num )
	{
		m_healthPacks += num;
	}

	public void SpendHealthPack()
	{
		m_healthPacks--;
		// Decrements first, then clamps, so spending at zero leaves zero; Reset starts the player
		// with one pack.
		m_healthPacks = (SecureInt)Mathf.Max( 0, (int)m_healthPacks );
	}

}

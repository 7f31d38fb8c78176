using UnityEngine;

public class RewardWhenKilled : MonoBehaviour
{
	public int m_killXPValue = 100;
	
	void OnApplyDifficultyScale(float scale)
	{
	}
	
	void OnKilled(bool killedByPlayer)
	{
		if (killedByPlayer)
		{
			Health health = GetComponent<Health>();
			// Throws if there was no last attacker; XP is only given when the attacker is a local
			// soldier.
			LocalPlayer localPlayer = health.GetLastAttacker().GetComponent<LocalPlayer>();
			if (localPlayer != null)
			{
				localPlayer.AwardXp(m_killXPValue);
			}

            // The streak and multiplier count every kill by the player, even when no LocalPlayer
            // got the direct XP.
            PlayerScore.Instance().OnKilledEnemy(transform.position, m_killXPValue); // add the skill bonus to the actual result at the end of the mission
			
			StatsData.Instance().OnEnemyKilled();
            StatsAndAchievements.Instance().OnEnemyKilled();
		}
	}
}

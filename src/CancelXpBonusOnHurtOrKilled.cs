using UnityEngine;

/// <summary>
/// Any hurt or kill of this object cancels pending XP bonuses.
/// </summary>
public class CancelXpBonusOnHurtOrKilled : MonoBehaviour {
	void OnHurt( OnHurtParams info )
	{
		// cancel any xp bonuses
		PlayerScore.Instance().CancelXpBonus();
	}
	
	void OnKilled( bool causedByPlayer )
	{
		// cancel any xp bonuses
		PlayerScore.Instance().CancelXpBonus();
	}
}

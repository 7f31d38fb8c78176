/*
 * Exposes meta-game tuning values through a static instance set in Awake; GetSecondsToHeal
 * converts the recovery time from minutes, so the default 15 gives 900.
 */
using UnityEngine;

public class MetaGameParams : MonoBehaviour
{
	public float m_soldierHealthRecoveryMinutes = 15;

	public int m_creditsPerPickup = 10;
	public int m_researchPointsPerPickup = 5;

	private static MetaGameParams g_instance = null;

	public static MetaGameParams Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
	}
	
	public float GetSecondsToHeal()
	{
		return m_soldierHealthRecoveryMinutes * 60;
	}
}

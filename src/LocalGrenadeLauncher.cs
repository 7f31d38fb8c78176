using UnityEngine;
using System.Collections;

/// <summary>
/// A soldier's grenade launcher: while aimed it shows the arc to the target (clamped to its
/// range); a shot sends a grenade along that arc, and it explodes where it lands. Kills count as
/// grenade kills.
/// </summary>
public class LocalGrenadeLauncher : MonoBehaviour
{
	const int TRAJECTORY_POINTS = 16;

	public float m_range = 15.0f;
	public float m_flightTime = 1.0f;
	public float m_arcHeight = 3.0f;
	public float m_explosionRadius = 5.0f;
	public float m_damage = 1.0f;
	public float m_knockBackImpulse = 5.0f;
	/// <summary>
	/// Optional: the model that flies, and the effect left where it explodes.
	/// </summary>
	public GameObject m_grenadePrefab;
	public GameObject m_explosionPrefab;

	int m_ammo = 0;
	LineRenderer m_trajectory;

	void Awake()
	{
		m_trajectory = gameObject.GetComponentInChildren<LineRenderer>();
		SetVisible(false);
	}

	public int GetAmmo()
	{
		return m_ammo;
	}

	public void SetAmmo(int ammo)
	{
		m_ammo = ammo;
	}

	/// <summary>
	/// Shows or hides the launcher and its arc.
	/// </summary>
	public void SetVisible(bool visible)
	{
		GameObjectUtils.ToggleRendering(transform, visible);
	}

	public void UpdateTrajectory(Vector3 target)
	{
		if (m_trajectory == null)
		{
			return;
		}
		Vector3 start = transform.position;
		Vector3 end = ClampToRange(target);
		m_trajectory.SetVertexCount(TRAJECTORY_POINTS);
		for (int i = 0; i < TRAJECTORY_POINTS; i++)
		{
			m_trajectory.SetPosition(i, GetArcPoint(start, end, (float)i / (TRAJECTORY_POINTS - 1)));
		}
	}

	/// <summary>
	/// Does nothing without ammo.
	/// </summary>
	public void ShootGrenade(Vector3 target)
	{
		if (m_ammo <= 0)
		{
			return;
		}
		m_ammo--;
		StartCoroutine(FlyGrenade(transform.position, ClampToRange(target)));
	}

	Vector3 ClampToRange(Vector3 target)
	{
		Vector3 offset = target - transform.position;
		offset.y = 0.0f;
		offset = Vector3.ClampMagnitude(offset, m_range);
		return new Vector3(transform.position.x + offset.x, target.y, transform.position.z + offset.z);
	}

	Vector3 GetArcPoint(Vector3 start, Vector3 end, float t)
	{
		return Vector3.Lerp(start, end, t) + Vector3.up * (4.0f * m_arcHeight * t * (1.0f - t));
	}

	IEnumerator FlyGrenade(Vector3 start, Vector3 end)
	{
		GameObject grenade = null;
		if (m_grenadePrefab != null)
		{
			grenade = Instantiate(m_grenadePrefab, start, Quaternion.identity) as GameObject;
		}
		float time = 0.0f;
		while (time < m_flightTime)
		{
			yield return 0;
			time += Time.deltaTime;
			if (grenade != null)
			{
				grenade.transform.position = GetArcPoint(start, end, Mathf.Clamp01(time / m_flightTime));
			}
		}
		if (grenade != null)
		{
			Destroy(grenade);
		}
		if (m_explosionPrefab != null)
		{
			Instantiate(m_explosionPrefab, end, Quaternion.identity);
		}

		int kills = ExplosionUtils.CreateExplosion(end, m_explosionRadius, m_damage, m_knockBackImpulse, true);
		if (kills > 0)
		{
			if (StatsData.Instance() != null)
			{
				StatsData.Instance().OnGrenadeKill(kills);
			}
			if (StatsAndAchievements.Instance() != null)
			{
				StatsAndAchievements.Instance().OnGrenadeKill(kills);
			}
		}
	}
}

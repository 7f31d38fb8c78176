using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Blast damage: everything that can be damaged by explosions within the radius and not shielded
/// by world geometry is hurt; the knock-back impulse goes with the damage to DamageAndKick.
/// </summary>
public static class ExplosionUtils
{
	/// <summary>
	/// Damage falls off linearly from full at the centre to nothing at the radius. Returns how many
	/// died from this blast.
	/// </summary>
	public static int CreateExplosion(Vector3 position, float radius, float damage, float knockBackImpulse, bool causedByPlayer)
	{
		int kills = 0;
		List<CanBeDamagedByExplosion> hit = new List<CanBeDamagedByExplosion>();
		foreach (Collider collider in Physics.OverlapSphere(position, radius, LayerManager.m_explosionEffectedLayers))
		{
			CanBeDamagedByExplosion target = GameObjectUtils.FindComponentInParents<CanBeDamagedByExplosion>(collider.transform);
			if (target == null || hit.Contains(target) || target.IsDead())
			{
				continue;
			}
			hit.Add(target);

			Vector3 targetPosition = collider.bounds.center;
			Vector3 away = targetPosition - position;
			float distance = away.magnitude;
			RaycastHit wallHit;
			if (distance > 0.0f && Physics.Raycast(new Ray(position, away), out wallHit, distance, LayerManager.m_explosionWorldLayers))
			{
				continue;
			}
			Vector3 direction = distance > 0.0f ? away / distance : Vector3.up;
			float falloff = radius > 0.0f ? Mathf.Clamp01(1.0f - distance / radius) : 1.0f;
			Vector3 impulse = direction * knockBackImpulse * falloff;

			target.DamageAndKick(targetPosition, -direction, damage * falloff, impulse, causedByPlayer);
			if (target.IsDead())
			{
				kills++;
			}
		}
		return kills;
	}
}

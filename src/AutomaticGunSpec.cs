/*
 * Plain holder of per-gun values such as range, damage, clip size, bullet speed and reload times;
 * GunScopeSight reads m_range from it.
 */
using UnityEngine;

public class AutomaticGunSpec : MonoBehaviour
{
	[HideInInspector]
	public float m_range = 30.0f;
	[HideInInspector]
	public float m_damage = 0.25f;
	[HideInInspector]
	public int m_clipSize = 30;
	[HideInInspector]
	public int m_ammoPickupValue = 40;
	
	public int m_bulletsUsedPerFire = 1;
	public int m_shotgunSprayBullets = 0;
	
	public float m_bulletSpeed = 20.0f;

	public float[] m_firePattern = { 0.25f };

	public bool m_replayAudioOnEveryShot = false;
	
	public float m_reloadTime = 3.0f;
	public float m_manualReloadTime = 1.0f;
}

/*
 * Data component on a special-weapon prefab that tells the drone whether to land or hover, and
 * which weapon type it is.
 */
using UnityEngine;

public class DroneSpecialWeapon : MonoBehaviour
{
	public enum eDeployType
	{
		PLACE_ON_GROUND = 0,
		HOVER_OVER_POINT = 1
	}

	public enum eWeaponType
	{
		SENTRY_GUN = 0,
		DROID = 1,
		MISSILE_DRONE = 2,
		DEFECTANT_DRONE = 3,
		NONE = 4
	}

	public DroneSpecialWeapon.eDeployType m_deployType;
	public DroneSpecialWeapon.eWeaponType m_weaponType;
	public int m_capacity = 1;
}

/*
 * Flies a single drone that trails the local player and deploys special-weapon prefabs. Other code
 * calls DropSpecialWeapon, which spawns the prefab, spends ammo and switches the state.
 * FixedUpdate then moves the drone according to that state: it can hover near the player, descend
 * onto a ground weapon or hover over a weapon. Once the drone reaches the weapon or the weapon
 * goes inactive, it returns to IDLE. The hover offset, velocity and smoothed orientations are
 * carried between physics steps, so each step builds on the previous one.
 */
using UnityEngine;

internal class Drone : MonoBehaviour
{
	private enum eState
	{
		IDLE = 0,
		DROPING_SPECIAL_WEAPON = 1,
		MOVING_TO_CUSTOM_POINT = 2,
		HOVERING_OVER_CUSTOM_POINT = 3,
	}

	private GameObject m_targetToFollow;
	public GameObject[] m_specialWeapons = new GameObject[4];
	/// <summary>
	/// Ammo per slot, indexed in parallel with m_specialWeapons. With all four prefabs assigned,
	/// GetTotalAmmo starts at 8.
	/// </summary>
	public int[] m_specialWeaponAmmo = new int[4]{ 2, 2, 2, 2 };
	public float m_speed = 10f;
	public float m_turnSpeed = 60f;
	public float m_scaleWhenHigh = 0.4f;
	public float m_scaleWhenLow = 0.8f;
	public Vector3 m_hoverOffset = new Vector3(20f, 20f, 20f);
	private Vector3 m_targetPositionOffset = new Vector3(0, 20, 0);
	private GameObject m_DeployingSpecialWeapon;
	private Drone.eState m_state;
	private Vector3 m_velocity = Vector3.zero;
	private Vector3 m_customHoverOffset = Vector3.zero;
	private float m_newHoverOffsetTimer = 5f;
	private Quaternion m_acclerationOrientation = Quaternion.identity;
	private Quaternion m_directionOrientation = Quaternion.identity;

	/// <summary>
	/// Set by Awake, so the most recently awakened drone is the one Instance() returns.
	/// </summary>
	private static Drone g_instance = null;
	public static Drone Instance()
	{
		return Drone.g_instance;
	}

	private void Awake()
	{
		Drone.g_instance = this;
	}

	private void Start()
	{
		GameObjectUtils.ForceMaterialsToLoad(base.transform);
		LocalPlayer localPlayer = LocalPlayer.Instance();
		// IDLE hovering later reads this object's rigidbody velocity, so the local player must
		// exist before Start.
		this.m_targetToFollow = localPlayer.gameObject;
	}

	private void Update()
	{
		if (Camera.main != null)
		{
			Vector3 viewportPosition = Camera.main.WorldToViewportPoint(base.transform.position);
			// Manhattan distance from screen centre in viewport units: 0 at the centre and 1 at a
			// corner such as (0,0).
			float droneDistance = Mathf.Abs(viewportPosition.x - 0.5f) + Mathf.Abs(viewportPosition.y - 0.5f);
			AudioManager.Instance().SetDroneDistance(droneDistance);
		}
	}

	private void FixedUpdate()
	{
		// Skips all movement and rotation when the physics step is zero.
		if (Time.fixedDeltaTime == 0f)
		{
			return;
		}
		Vector3 targetPosition;
		Vector3 direction;

		if (this.m_state == Drone.eState.IDLE)
		{
			this.HoverAroundPosition(this.m_targetToFollow.transform.position, this.m_hoverOffset, this.m_targetToFollow.rigidbody.velocity, out targetPosition, out direction);
		}
		else if (this.m_state == Drone.eState.DROPING_SPECIAL_WEAPON)
		{
			targetPosition = this.m_DeployingSpecialWeapon.transform.position + Vector3.up * 2f;
			Vector3 toTarget = targetPosition - base.transform.position;
			float distance = toTarget.magnitude;
			// Arrival within 0.05 units hands off to the weapon and picks a fresh randomised hover
			// offset, with x shifted by -2 to 4 and z by -2 to 2.
			if (distance < 0.05f)
			{
				this.m_DeployingSpecialWeapon.SendMessage("OnDeployed");
				this.m_DeployingSpecialWeapon = null;
				this.m_targetPositionOffset = this.m_hoverOffset;
				this.m_targetPositionOffset.x += UnityEngine.Random.Range(-2f, 4f);
				this.m_targetPositionOffset.z += UnityEngine.Random.Range(-2f, 2f);
				this.m_velocity = Vector3.zero;
				this.m_state = Drone.eState.IDLE;
			}
			direction = toTarget * (1f / distance);
			base.transform.position = Vector3.MoveTowards(base.transform.position, targetPosition, this.m_speed * Time.fixedDeltaTime);
		}
		else if (this.m_state == Drone.eState.MOVING_TO_CUSTOM_POINT)
		{
			targetPosition = this.m_DeployingSpecialWeapon.transform.position + this.m_customHoverOffset;
			Vector3 toTarget = targetPosition - base.transform.position;
			float distance = toTarget.magnitude;
			direction = toTarget * (1f / distance);
			// Flies at four times the normal speed, so the default 10 becomes 40 units per second.
			float speed = this.m_speed * 4f;
			base.transform.position = Vector3.MoveTowards(base.transform.position, targetPosition, speed * Time.fixedDeltaTime);
			// If the weapon is deactivated mid-flight, the drone drops back to IDLE before it can
			// reach HOVERING_OVER_CUSTOM_POINT.
			if (!this.m_DeployingSpecialWeapon.activeInHierarchy)
			{
				this.m_state = Drone.eState.IDLE;
				this.m_DeployingSpecialWeapon = null;
				this.m_targetPositionOffset = this.m_hoverOffset;
			}
			else if (distance < 0.05f)
			{
				this.m_state = Drone.eState.HOVERING_OVER_CUSTOM_POINT;
				this.m_DeployingSpecialWeapon = null;
			}
		}
		else
		{
			this.HoverAroundPosition(this.m_DeployingSpecialWeapon.transform.position, this.m_customHoverOffset, Vector3.zero, out targetPosition, out direction);
			if (!this.m_DeployingSpecialWeapon.activeInHierarchy)
			{
				this.m_state = Drone.eState.IDLE;
				this.m_DeployingSpecialWeapon = null;
				this.m_targetPositionOffset = this.m_hoverOffset;
			}
		}
		// Shrinks with height. At y = 10, InverseLerp gives 0.5, so the scale is 0.6 with the
		// defaults; at y ≥ 20 it is clamped to 0.4.
		base.transform.localScale = Vector3.one * Mathf.Lerp(this.m_scaleWhenLow, this.m_scaleWhenHigh, Mathf.InverseLerp(0f, 20f, base.transform.position.y));
		// A zero direction, such as a stopped drone inside the hover radius, leaves the rotation
		// unchanged.
		if (direction.sqrMagnitude > 0.01f)
		{
			Vector3 toTarget = targetPosition - base.transform.position;
			float distance = toTarget.magnitude;
			if (distance > 0.05f)
			{
				// Tilt grows with distance. At 5 units it is 17.5°, and from 10 units on it is
				// clamped to 45°. Near 0 it is -10°, a slight lean back as the drone settles.
				float tiltAngle = Mathf.Lerp(-10f, 45f, distance / 10f);
				// The axis is taken in local space, so the tilt leans the drone toward the target
				// whatever its heading.
				Vector3 axis = Vector3.Cross(Vector3.up, base.transform.InverseTransformDirection(toTarget.normalized));
				this.m_acclerationOrientation = Quaternion.Lerp(this.m_acclerationOrientation, Quaternion.AngleAxis(tiltAngle, axis), 0.1f);
				// Only yaws when the target is not mostly above. The y component is flattened so
				// the heading stays level.
				if (direction.y < 0.5f)
				{
					direction.y = 0f;
					Quaternion heading = Quaternion.LookRotation(direction);
					// With the default 60, a target 10 units away turns the drone at 35° per
					// second.
					float turnSpeed = Mathf.Lerp(10f, this.m_turnSpeed, distance / 20f);
					this.m_directionOrientation = Quaternion.RotateTowards(this.m_directionOrientation, heading, turnSpeed * Time.fixedDeltaTime);
				}
				// Heading is applied first, then the tilt in the drone's own frame.
				base.transform.rotation = this.m_directionOrientation * this.m_acclerationOrientation;
			}
		}
	}

	public bool IsHoveringOverCustonPoint()
	{
		return this.m_state == Drone.eState.HOVERING_OVER_CUSTOM_POINT;
	}

	private void HoverAroundPosition(Vector3 position, Vector3 baseHoverOffset, Vector3 targetVelocity, out Vector3 targetPosition, out Vector3 direction)
	{
		// Uses the current offset. A new offset chosen below takes effect on the next step.
		targetPosition = position + this.m_targetPositionOffset;
		Vector3 toTarget = targetPosition - base.transform.position;
		this.m_newHoverOffsetTimer -= Time.deltaTime;
		if (this.m_newHoverOffsetTimer < 0f)
		{
			this.m_targetPositionOffset = baseHoverOffset;
			this.m_targetPositionOffset.x += UnityEngine.Random.Range(-2f, 4f);
			this.m_targetPositionOffset.z += UnityEngine.Random.Range(-2f, 2f);
			this.m_newHoverOffsetTimer = 5f;
		}
		// Steers only while farther than about 2.24 units (squared 5). Inside that radius it
		// coasts on slowly decaying velocity.
		if (toTarget.sqrMagnitude > 5f)
		{
			direction = toTarget.normalized;
			// For example, a squared distance of 50 gives InverseLerp 0.5, so the desired speed is
			// 6.
			float speed = Mathf.Lerp(2f, 10f, Mathf.InverseLerp(0f, 100f, toTarget.sqrMagnitude));
			// Moves 5% of the way toward the desired velocity each step, then damps by 2%, which
			// caps the speed below the desired value.
			this.m_velocity += (direction * speed - this.m_velocity) * 0.05f;
			this.m_velocity *= 0.98f;
		}
		else
		{
			direction = this.m_velocity.normalized;
			this.m_velocity *= 0.998f;
		}
		// Half of the followed object's velocity is added so the drone keeps up with a moving
		// player.
		base.transform.position += (this.m_velocity + targetVelocity * 0.5f) * Time.fixedDeltaTime;
	}

	public bool DropSpecialWeapon(int slot, Vector3 position)
	{
		// Only placement is checked here. Slot range and ammo are covered by
		// IsSpecialWeaponAvailable, and slot is 1-based.
		if (!this.CanDropSpecialWeapon(slot, position))
		{
			AudioManager.Instance().OnInvalidSpecialWeaponDrop();
			return false;
		}
		AudioManager.Instance().OnSpecialWeaponDrop();
		// The weapon faces away from the followed player, along the line from player to drop
		// point.
		this.m_DeployingSpecialWeapon = (Instantiate(this.m_specialWeapons[slot - 1], position, Quaternion.LookRotation(position - this.m_targetToFollow.transform.position)) as GameObject);
		// The spawn time is appended so that each spawned copy gets a distinct name.
		this.m_DeployingSpecialWeapon.name += Time.time;
		this.m_specialWeaponAmmo[slot - 1]--;
		DroneSpecialWeapon specialWeapon = this.m_DeployingSpecialWeapon.GetComponent<DroneSpecialWeapon>();
		if (specialWeapon.m_deployType == DroneSpecialWeapon.eDeployType.PLACE_ON_GROUND)
		{
			this.m_state = Drone.eState.DROPING_SPECIAL_WEAPON;
		}
		else if (specialWeapon.m_deployType == DroneSpecialWeapon.eDeployType.HOVER_OVER_POINT)
		{
			this.m_state = Drone.eState.HOVERING_OVER_CUSTOM_POINT;
			// The hover offset works out to (2, 10, -5) relative to the weapon. The drone goes
			// straight into hovering there.
			this.m_customHoverOffset = Vector3.up * 10f - Vector3.forward * 5f + Vector3.right * 2f;
			this.m_targetPositionOffset = this.m_customHoverOffset;
		}
		StatsData.Instance().OnSpecialWeaponDeployed(specialWeapon.m_weaponType);
		return true;
	}

	public bool CanDropSpecialWeapon(int slot, Vector3 position)
	{
		if (!WorldGrid.Instance().IsPositionInARoom(position))
		{
			return false;
		}
		DroneSpecialWeapon specialWeapon = this.m_specialWeapons[slot - 1].GetComponent<DroneSpecialWeapon>();
		if (specialWeapon.m_deployType == DroneSpecialWeapon.eDeployType.PLACE_ON_GROUND)
		{
			// Ground weapons need no spawn-layer collider within 0.5 units of the drop point.
			return Physics.OverlapSphere(position, 0.5f, LayerManager.m_spawnLayers).Length == 0;
		}
		return true;
	}

	public bool IsSpecialWeaponAvailable(int slot)
	{
		// The only slot accessor that range-checks. The other methods assume slot is between 1 and
		// the array length.
		return slot > 0 && slot <= this.m_specialWeapons.Length && this.m_specialWeapons[slot - 1] != null && this.m_specialWeaponAmmo[slot - 1] > 0;
	}

	public bool IsIdle()
	{
		return this.m_state == Drone.eState.IDLE;
	}

	public DroneSpecialWeapon.eWeaponType GetSpecialWeaponType(int slot)
	{
		// An empty slot yields NONE rather than a null component.
		DroneSpecialWeapon droneSpecialWeapon = this.m_specialWeapons[slot - 1] ? this.m_specialWeapons[slot - 1].GetComponent<DroneSpecialWeapon>() : null;
		if (droneSpecialWeapon != null)
		{
			return droneSpecialWeapon.m_weaponType;
		}
		return DroneSpecialWeapon.eWeaponType.NONE;
	}

	public int GetNumSpecialWeaponSlots()
	{
		return this.m_specialWeapons.Length;
	}

	public int GetSpecialWeaponAmmo(int slot)
	{
		return this.m_specialWeaponAmmo[slot - 1];
	}

	public int GetTotalAmmo()
	{
		int total = 0;
		for (int i = 0; i < this.m_specialWeapons.Length; i++)
		{
			if (this.m_specialWeapons[i] != null)
			{
				total += this.m_specialWeaponAmmo[i];
			}
		}
		return total;
	}
}

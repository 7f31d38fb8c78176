/*
 * Builds a local player soldier from SoldierData: it instantiates the LocalPlayer resource,
 * deactivates its children, attaches a character model chosen by model ID and level, then tunes
 * armour, speed, health recovery and gun handling from the soldier's stats. Each stat is first
 * pulled halfway toward its entry in maxStats before curves turn it into game values.
 * CreateSoldier then equips three guns through AddGun in slots 0 to 2 and attaches a grenade
 * launcher loaded with the soldier's grenade count, returning the root object.
 */
using UnityEngine;

public class SoldierCreator : MonoBehaviour
{
	public GameObject[]	m_character1Prefabs;
	public GameObject[]	m_character2Prefabs;
	public GameObject[]	m_character3Prefabs;
	public GameObject[]	m_character4Prefabs;
	public GameObject[]	m_character5Prefabs;
	public GameObject[]	m_character6Prefabs;
	public GameObject[]	m_character7Prefabs;
	public GameObject[]	m_character8Prefabs;

	public NormalisedAnimationCurve	m_armourStatCurve = new NormalisedAnimationCurve();
	public NormalisedAnimationCurve	m_meleeStatCurve = new NormalisedAnimationCurve();
	public NormalisedAnimationCurve	m_speedStatCurve = new NormalisedAnimationCurve();
	public NormalisedAnimationCurve	m_recoveryStatCurve = new NormalisedAnimationCurve();
	public NormalisedAnimationCurve	m_reloadStatCurve = new NormalisedAnimationCurve();
	
	public string			m_fallbackWeapon = "G18";	// The fallback gun for every player in the game

	public GameObject CreateSoldier(SoldierData data, Vector3 spawnPosition, Quaternion spawnRotation, float[] maxStats)
	{
		// Instantiate an empty player game object
		GameObject player01Prefab = Resources.Load("Gameplay/LocalPlayer", typeof(GameObject)) as GameObject;
		GameObject player01GO = Instantiate(player01Prefab, spawnPosition, spawnRotation) as GameObject;
		player01GO.name = "PlayerSoldier " + data.GetName();

		// Deactivate all children of the new player
		for (int i = player01GO.transform.childCount - 1; i >= 0; --i)
		{
			GameObjectUtils.SetActiveRecursively(player01GO.transform.GetChild(i).gameObject, false);
		}

		// Create mesh from the correct character prefab. The levels will one day pass the prefab in.
		GameObject modelCharacterGO = null;
		switch (data.GetModelID())
		{
		case 1:
			{
				// Levels count from 1 and are capped by the prefab count: level 5 with three
				// prefabs uses index 2, and level 2 uses index 1.
				int prefabIndex = Mathf.Min(data.GetModelLevel(), m_character1Prefabs.Length) - 1;
				modelCharacterGO = Instantiate(m_character1Prefabs[prefabIndex]) as GameObject;
				break;
			}

		case 2:
			{
				int prefabIndex = Mathf.Min(data.GetModelLevel(), m_character2Prefabs.Length) - 1;
				modelCharacterGO = Instantiate(m_character2Prefabs[prefabIndex]) as GameObject;
				break;
			}

		case 3:
			{
				int prefabIndex = Mathf.Min(data.GetModelLevel(), m_character3Prefabs.Length) - 1;
				modelCharacterGO = Instantiate(m_character3Prefabs[prefabIndex]) as GameObject;
				break;
			}

		case 4:
			{
				int prefabIndex = Mathf.Min(data.GetModelLevel(), m_character4Prefabs.Length) - 1;
				modelCharacterGO = Instantiate(m_character4Prefabs[prefabIndex]) as GameObject;
				break;
			}

		case 5:
			{
				int prefabIndex = Mathf.Min( data.GetModelLevel(), m_character5Prefabs.Length ) - 1;
				modelCharacterGO = Instantiate( m_character5Prefabs[prefabIndex] ) as GameObject;
				break;
			}

		case 6:
			{
				int prefabIndex = Mathf.Min( data.GetModelLevel(), m_character6Prefabs.Length ) - 1;
				modelCharacterGO = Instantiate( m_character6Prefabs[prefabIndex] ) as GameObject;
				break;
			}

		case 7:
			{
				int prefabIndex = Mathf.Min( data.GetModelLevel(), m_character7Prefabs.Length ) - 1;
				modelCharacterGO = Instantiate( m_character7Prefabs[prefabIndex] ) as GameObject;
				break;
			}

		case 8:
			{
				int prefabIndex = Mathf.Min( data.GetModelLevel(), m_character8Prefabs.Length ) - 1;
				modelCharacterGO = Instantiate( m_character8Prefabs[prefabIndex] ) as GameObject;
				break;
			}

		// Model IDs outside 1 to 8 reach only this error log.
		default:
			Debug.LogError("Invalid soldier model ID");
			break;
		}
		modelCharacterGO.transform.parent = player01GO.transform;
		modelCharacterGO.transform.localPosition = Vector3.zero;
		modelCharacterGO.transform.localRotation = Quaternion.identity;
		
		// Configure the player script to include the correct mesh and bone (hand) for the player's guns
		Player player = player01GO.GetComponent<Player>();
		// The Player component is always named Local Player, while the game object carries the
		// soldier's name.
		player.m_playerName = "Local Player";

		// Stat Based Stuffs
		float armour = data.GetNormalisedStat(eSoldierStat.ARMOR);
		float speed = data.GetNormalisedStat(eSoldierStat.SPEED);
		float accuracy = data.GetNormalisedStat(eSoldierStat.ACCURACY);
		float recovery = data.GetNormalisedStat(eSoldierStat.RECOVERY);
		float gunSkill = data.GetNormalisedStat(eSoldierStat.GUN_SKILL);	// this controls the reload speed

		//remap max stats imperically
		armour = Mathf.Lerp(armour, maxStats[ 1 ], 0.5f);
		speed = Mathf.Lerp(speed, maxStats[ 2 ], 0.5f);
		accuracy = Mathf.Lerp(accuracy, maxStats[ 0 ], 0.5f);
		recovery = Mathf.Lerp(recovery, maxStats[ 3 ], 0.5f);
		gunSkill = Mathf.Lerp(gunSkill, maxStats[ 4 ], 0.5f);

		// Armour
		float statArmour = m_armourStatCurve.Evaluate( armour );
		CanBeAttackedByEnemy hurtBox = player01GO.GetComponentInChildren<CanBeAttackedByEnemy>();
		hurtBox.m_damageScale = statArmour;

		CanBeDamagedByExplosion explosionHurtBox = player01GO.GetComponentInChildren<CanBeDamagedByExplosion>();
		explosionHurtBox.m_damagedByEnemyScale *= statArmour;
		explosionHurtBox.m_damagedByPlayerScale *= statArmour;

		// Speed
		LocalPlayerMovement movement = player01GO.GetComponentInChildren<LocalPlayerMovement>();
		movement.m_runSpeed = m_speedStatCurve.Evaluate(speed);

		// Melee --> REMOVED
		LocalPlayerMelee melee = player01GO.GetComponentInChildren<LocalPlayerMelee>();
		// Melee damage is forced to zero regardless of stats.
		melee.m_damage   = 0.0f;

		// Recovery
		float statRecovery = m_recoveryStatCurve.Evaluate(recovery);

		Health health = player01GO.GetComponent<Health>();
		// Health comes straight from the soldier data; the recovery curve only sets end-of-level
		// recovery.
		health.SetHealth(data.GetHealth());
		health.m_endOfLevelRecovery = statRecovery;

		// Animation - set up the useful "AnimationController" to read the soldier's relative velocity and acceleration for animation purposes
		Animator animator = player01GO.GetComponentInChildren<Animator>();
		// The animator is optional; when one is found it gets a SoldierAnimator component,
		// initialised at once.
		if (animator != null)
		{
			SoldierAnimator animationController = animator.gameObject.AddComponent<SoldierAnimator>(); 
			animationController.Init();
		}

		// Find the bone, take our player, add weapon 01, then weapon 02, then equip then weapon 01
		// Gun Skill, allow more ammo and reduce reload time
		PlayerGunManager gunManager = player01GO.GetComponent<PlayerGunManager>();

		// Level - stat dependant stuff
		float statReloadCurve = m_reloadStatCurve.Evaluate(gunSkill);
		
		// Attach the soldier's owned gun via some magical functions and make it change with the player's stats, then tell the gun manager about it ( similar to below )
		GameObject gun1 = AddGun(player01GO, accuracy, statReloadCurve, data.GetPrimaryWeapon());
		gunManager.SetGun(0, gun1, data.GetPrimaryWeapon());

		GameObject gun2 = AddGun(player01GO, accuracy, statReloadCurve, data.GetSecondaryWeapon());
		gunManager.SetGun(1, gun2, data.GetSecondaryWeapon());

		// Slot 2 always holds the owned gun named by m_fallbackWeapon, looked up on the soldier
		// data.
		GameObject gun3 = AddGun(player01GO, accuracy, statReloadCurve, data.GetOwnedGun(m_fallbackWeapon));
		gunManager.SetGun(2, gun3, data.GetOwnedGun(m_fallbackWeapon));

		// Grenade Launcher
		GameObject grenadeLauncherPrefab = Resources.Load("Weapons/GrenadeLauncher", typeof(GameObject)) as GameObject;
		GameObject grenadeLauncherGO = Instantiate(grenadeLauncherPrefab) as GameObject;
		grenadeLauncherGO.transform.parent = player01GO.transform;
		// The launcher sits at a fixed offset from the root, not on the gun bone.
		grenadeLauncherGO.transform.localPosition = new Vector3(0.4f, 0.6f, 0.2f);

		LocalGrenadeLauncher grenadeLauncher = grenadeLauncherGO.GetComponent<LocalGrenadeLauncher>();
		grenadeLauncher.SetAmmo(data.GetNumGrenades());

		return player01GO;
	}

	/// <summary>
	/// Loads a gun prefab from Weapons/ by the equipment's name, parents the instance to the
	/// GunBone child at zero offset and rotation, names it after the player plus the prefab, then
	/// lets the equipment's GunStats apply upgrades, accuracy and reload to the new instance.
	/// </summary>
	private GameObject AddGun(GameObject playerGO, float accuracy, float reload, SoldierData.OwnedGun ownedGun)
	{
		GameObject gunPrefab = Resources.Load("Weapons/" + ownedGun.GetEquipment().name, typeof(GameObject)) as GameObject;
		GameObject gunGO = Instantiate(gunPrefab, Vector3.zero, Quaternion.identity) as GameObject;

		Transform bone = GameObjectUtils.FindChildTransform(playerGO.transform, "GunBone");
		gunGO.transform.parent = bone;
		gunGO.transform.localPosition = Vector3.zero;
		gunGO.transform.localRotation = Quaternion.identity;

		gunGO.name = playerGO.name + gunPrefab.name;

		GunStats gunStats = ownedGun.GetEquipment().GetComponent<GunStats>();
		gunStats.ApplyUpgrades( gunGO, ownedGun, accuracy, reload);

		return gunGO;
	}
}

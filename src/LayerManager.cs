/*
 * Resolves named physics layers to indices once in Awake and publishes them as statics, together
 * with combined LayerMasks for physics queries, then turns off collisions between chosen layer
 * pairs. Until this component's Awake has run, code reading these statics sees -1 for every index
 * field and an empty mask for every LayerMask. Each mask is built by shifting 1 left by each layer
 * index and OR-ing the bits together.
 */
using UnityEngine;

public class LayerManager : MonoBehaviour
{
    // CAREFUL
    // SOME OF THESE ARE REDUNDANT STATICS
    // THEY MAY BE USED IN CAMERAMAN
    // AND MANAGED BY THE CALLER SEPERATE TO THIS CLASS
	
    // EACH TIME YOU CHANGE THIS YOU SHOULD CHECK
    // THE FILE PROJECT/PHYSICS Matrix!

    public static int m_playerLayerBit = -1;
    public static int m_enemyLayerBit = -1;
    public static int m_sceneryLayerBit = -1;
    public static int m_worldLayerBit = -1;
    public static int m_playerTriggerLayerBit = -1;
    public static int m_shootableWorldLayerBit = -1;
    public static int m_cameraCollisionLayerBit = -1;
    public static int m_shootableDebrisLayerBit = -1;
    public static int m_nonShootableDebrisLayerBit = -1;
    public static int m_groundLayerBit = -1;
    /// <summary>
    /// Holds the same value as the local doorLayerBit, so it is a layer index and not a mask.
    /// </summary>
    public static int m_doorLayer = -1;

    /// <summary>
    /// Each mask below is the bitwise OR of 1 &lt;&lt; index for its member layers and is 0 until
    /// Awake assigns it.
    /// </summary>
    public static LayerMask m_aiWayPointSightLayers;
    public static LayerMask m_solidWorldLayers;
    public static LayerMask m_civilianSightLayers;
    public static LayerMask m_playerAttackableLayers;
    public static LayerMask m_missileDroneAttackableLayers;
    public static LayerMask m_enemyAttackableLayers;
    public static LayerMask m_playerBulletCollisionLayers;
    public static LayerMask m_enemyBulletCollisionLayers;
    public static LayerMask m_playerMovementLayers;
    public static LayerMask m_doorHelperTriggerLayers;
    public static LayerMask m_explosionEffectedLayers;
    public static LayerMask m_explosionWorldLayers;
    public static LayerMask m_spawnLayers;
    public static LayerMask m_cameraCollisionLayers;


    void Awake()
    {
        // For a name with no defined layer, NameToLayer gives -1, and 1 << -1 then sets bit 31,
        // because C# uses only the low five bits of a shift count.
        m_worldLayerBit = LayerMask.NameToLayer("World");
        // The WorldNoBullets and DoorHelperTrigger indices are kept only in locals, so outside
        // code sees those layers only through the masks that include them.
        int worldNoBulletsLayerBit = LayerMask.NameToLayer("WorldNoBullets");
        m_enemyLayerBit = LayerMask.NameToLayer("Enemy");
        m_playerLayerBit = LayerMask.NameToLayer("Player");
        m_playerTriggerLayerBit = LayerMask.NameToLayer("PlayerTrigger");
        int doorHelperTriggerLayerBit = LayerMask.NameToLayer("DoorHelperTrigger");
        int doorLayerBit = LayerMask.NameToLayer("Door");
        m_sceneryLayerBit = LayerMask.NameToLayer("Scenery");
        m_shootableWorldLayerBit = LayerMask.NameToLayer("ShootableWorld");
        m_cameraCollisionLayerBit = LayerMask.NameToLayer("CameraCollision");
        m_shootableDebrisLayerBit = LayerMask.NameToLayer("ShootableDebris");
        m_nonShootableDebrisLayerBit = LayerMask.NameToLayer("NonShootableDebris");
        m_groundLayerBit = LayerMask.NameToLayer("GroundCollision");
        m_doorLayer = doorLayerBit;

        // If World were layer 8, WorldNoBullets 9 and ShootableWorld 10, this mask would be 256 |
        // 512 | 1024 = 1792.
        m_aiWayPointSightLayers = (1 << m_worldLayerBit | 1 << worldNoBulletsLayerBit | 1 << m_shootableWorldLayerBit);
        m_solidWorldLayers = (1 << m_worldLayerBit | 1 << worldNoBulletsLayerBit | 1 << doorLayerBit | 1 << m_shootableWorldLayerBit);
        m_civilianSightLayers = (1 << m_worldLayerBit | 1 << worldNoBulletsLayerBit | 1 << doorLayerBit | 1 << m_shootableWorldLayerBit | 1 << m_playerLayerBit);
        // This explosion mask covers only World and Door, while the solid-world mask above also
        // includes WorldNoBullets and ShootableWorld.
        m_explosionWorldLayers = (1 << m_worldLayerBit | 1 << doorLayerBit);
        m_playerMovementLayers = (1 << m_worldLayerBit | 1 << worldNoBulletsLayerBit | 1 << m_shootableWorldLayerBit);
        m_playerAttackableLayers = (1 << m_enemyLayerBit | 1 << m_shootableWorldLayerBit | 1 << m_shootableDebrisLayerBit);
        m_missileDroneAttackableLayers = (1 << m_enemyLayerBit);
        m_enemyAttackableLayers = (1 << m_playerLayerBit);
        // The player and enemy bullet masks differ only in the side they hit: player bullets hit
        // Enemy and enemy bullets hit Player. Both also stop on World, Door, ShootableWorld and
        // ShootableDebris, but not on WorldNoBullets.
        m_playerBulletCollisionLayers = (1 << m_worldLayerBit | 1 << m_enemyLayerBit | 1 << doorLayerBit | 1 << m_shootableWorldLayerBit | 1 << m_shootableDebrisLayerBit);
        m_enemyBulletCollisionLayers = (1 << m_worldLayerBit | 1 << m_playerLayerBit | 1 << doorLayerBit | 1 << m_shootableWorldLayerBit | 1 << m_shootableDebrisLayerBit);
        m_doorHelperTriggerLayers = (1 << doorHelperTriggerLayerBit);
        m_explosionEffectedLayers = (1 << m_enemyLayerBit | 1 << m_playerLayerBit | 1 << m_shootableWorldLayerBit | 1 << m_shootableDebrisLayerBit);
        // Covers every resolved layer except Scenery, the two trigger layers, CameraCollision and
        // GroundCollision.
        m_spawnLayers = (1 << m_worldLayerBit | 1 << worldNoBulletsLayerBit | 1 << doorLayerBit | 1 << m_shootableWorldLayerBit | 1 << m_playerLayerBit | 1 << m_enemyLayerBit | 1 << m_shootableDebrisLayerBit | 1 << m_nonShootableDebrisLayerBit);
        m_cameraCollisionLayers = (1 << m_cameraCollisionLayerBit);

        // shootable world and door do not overlap
        Physics.IgnoreLayerCollision(m_worldLayerBit, m_shootableWorldLayerBit);
        // IgnoreLayerCollision is symmetric and applies to every collider on the two layers,
        // whatever object it belongs to, so the order of the arguments does not matter.
        Physics.IgnoreLayerCollision(m_worldLayerBit, m_playerTriggerLayerBit);
        Physics.IgnoreLayerCollision(m_worldLayerBit, doorLayerBit);
        Physics.IgnoreLayerCollision(m_worldLayerBit, m_cameraCollisionLayerBit);
        Physics.IgnoreLayerCollision(m_worldLayerBit, m_groundLayerBit);
        Physics.IgnoreLayerCollision(m_worldLayerBit, m_cameraCollisionLayerBit);

        Physics.IgnoreLayerCollision(m_shootableWorldLayerBit, m_playerTriggerLayerBit);
        Physics.IgnoreLayerCollision(m_shootableWorldLayerBit, doorLayerBit);
        Physics.IgnoreLayerCollision(m_shootableWorldLayerBit, m_cameraCollisionLayerBit);
        Physics.IgnoreLayerCollision(m_shootableWorldLayerBit, m_groundLayerBit);
        Physics.IgnoreLayerCollision(m_shootableWorldLayerBit, m_cameraCollisionLayerBit);

        // Enemy ignores DoorHelperTrigger but is left colliding with Door.
        Physics.IgnoreLayerCollision(m_enemyLayerBit, m_playerTriggerLayerBit);
        Physics.IgnoreLayerCollision(m_enemyLayerBit, doorHelperTriggerLayerBit);
        Physics.IgnoreLayerCollision(m_enemyLayerBit, m_cameraCollisionLayerBit);
        Physics.IgnoreLayerCollision(m_enemyLayerBit, m_groundLayerBit);
        Physics.IgnoreLayerCollision(m_enemyLayerBit, m_cameraCollisionLayerBit);

        // Player is set to ignore only GroundCollision and CameraCollision here, so its other
        // pairs stay as the project matrix sets them.
        Physics.IgnoreLayerCollision(m_playerLayerBit, m_groundLayerBit);
        Physics.IgnoreLayerCollision(m_playerLayerBit, m_cameraCollisionLayerBit);

        // Together with the calls above, PlayerTrigger no longer collides with World,
        // ShootableWorld, Enemy, Door, DoorHelperTrigger, either debris layer, GroundCollision or
        // CameraCollision.
        Physics.IgnoreLayerCollision(m_playerTriggerLayerBit, doorHelperTriggerLayerBit);
        Physics.IgnoreLayerCollision(m_playerTriggerLayerBit, doorLayerBit);
        Physics.IgnoreLayerCollision(m_playerTriggerLayerBit, m_cameraCollisionLayerBit);
        Physics.IgnoreLayerCollision(m_playerTriggerLayerBit, m_shootableDebrisLayerBit);
        Physics.IgnoreLayerCollision(m_playerTriggerLayerBit, m_nonShootableDebrisLayerBit);
        Physics.IgnoreLayerCollision(m_playerTriggerLayerBit, m_groundLayerBit);
        Physics.IgnoreLayerCollision(m_playerTriggerLayerBit, m_cameraCollisionLayerBit);
    }

}

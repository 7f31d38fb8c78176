/*
 * Draws map icons over the map camera's image after it renders: inside one GL quad batch in pixel
 * space it places sprites for door joins, the extraction area, the player, objectives and pickups,
 * each centred on its object's projected position with UVs from these fields. It stays disabled
 * until the map is shown, and OnEnable refreshes the cached player, extraction area and pickup
 * lists each time it is turned on.
 */
using UnityEngine;

public class InGameMapIcons : MonoBehaviour
{
    public Material m_material;
    /// <summary>
    /// Pixel-space viewport of the camera being rendered, rebuilt in each OnPostRender.
    /// </summary>
    static Rect g_screenRect = new Rect(0, 0, 1, 1);

    LocalPlayer m_player;
    LocalPlayerMovement m_playerMovement;
    ExtractionArea m_extractionArea;
    CreditsPickup[] m_creditsPickups;
    IntelPickup[] m_intelPickups;

    /// <summary>
    /// UV corners pick the icon's region of m_material's texture; sizes are fractions of
    /// Screen.width on both axes, so icons stay square, e.g. 0.05 at 1280 pixels wide is 64 by 64.
    /// </summary>
    public Vector2 m_playerBottomLeftUV = Vector2.zero;
    public Vector2 m_playerTopRightUV = Vector2.one;
    public Vector2 m_playerSize = new Vector2(0.05f, 0.05f);

    public Vector2 m_objectiveBottomLeftUV = Vector2.zero;
    public Vector2 m_objectiveTopRightUV = Vector2.one;
    public Vector2 m_objectiveSize = new Vector2(0.05f, 0.05f);

    public Vector2 m_helipadBottomLeftUV = Vector2.zero;
    public Vector2 m_helipadTopRightUV = Vector2.one;
    public Vector2 m_helipadSize = new Vector2(0.05f, 0.05f);

    public Vector2 m_doorBottomLeftUV = Vector2.zero;
    public Vector2 m_doorTopRightUV = Vector2.one;
    public Vector2 m_doorSize = new Vector2(0.05f, 0.05f);

    public Vector2 m_creditPickupBottomLeftUV = Vector2.zero;
    public Vector2 m_creditPickupTopRightUV = Vector2.one;

    public Vector2 m_intelPickupBottomLeftUV = Vector2.zero;
    public Vector2 m_intelPickupTopRightUV = Vector2.one;

    public Vector2 m_pickupSize = new Vector2(0.05f, 0.05f);

    bool m_enableDoorIcons = true;


    void Awake()
    {
        // Clearing the flag here skips the door pass in OnPostRender.
        m_enableDoorIcons = false; // disabling door icons
        enabled = false;            // disabled until map is visible
    }

    void OnEnable()
    {
        m_player = LocalPlayer.Instance();
        if (m_player != null)
        {
            m_playerMovement = m_player.GetComponent<LocalPlayerMovement>();
        }

        // The extraction area is looked up once and kept, while pickups are re-read on every
        // enable.
        if (!m_extractionArea)
        {
            m_extractionArea = FindObjectOfType(typeof(ExtractionArea)) as ExtractionArea;
        }

        // Only pickups active at the moment the map opens are captured; the arrays are not
        // refreshed while it stays open.
        m_creditsPickups = PickupController.Instance().GetComponentsInChildren<CreditsPickup>(false);
        m_intelPickups = PickupController.Instance().GetComponentsInChildren<IntelPickup>(false);
    }

    void OnPostRender()
    {
        // Camera.rect is normalised, so it is scaled to pixels for GL.Viewport: a rect of (0.5, 0,
        // 0.5, 1) on a 1920x1080 screen becomes x 960, width 960, height 1080.
        g_screenRect = Camera.current.rect;
        g_screenRect.width *= Screen.width;
        g_screenRect.x *= Screen.width;
        g_screenRect.height *= Screen.height;
        g_screenRect.y *= Screen.height;

        GL.PushMatrix();
        // LoadPixelMatrix lets screen positions from WorldToScreenPoint serve directly as vertex
        // coordinates.
        GL.LoadPixelMatrix();
        GL.Viewport(g_screenRect);

        m_material.SetPass(0);

        GL.Begin(GL.QUADS);

        WorldGrid walls = WorldGrid.Instance();
        if (m_enableDoorIcons)
        {
            float doorHalfWidthScreen = m_doorSize.x * Screen.width;
            float doorHalfHeightScreen = m_doorSize.y * Screen.width;
            foreach (BlockJoin blockJoin in walls.m_blockJoins)
            {
                int indexA = walls.GetBlockIndex(blockJoin.m_blockA);
                int indexB = walls.GetBlockIndex(blockJoin.m_blockB);
                // A door is drawn when either joined room has been visited and neither side is an
                // enemy spawn block.
                if (m_playerMovement.HasVisitedRoom(indexA) || m_playerMovement.HasVisitedRoom(indexB))
                {
                    if (!walls.IsEnemySpawnBlock(blockJoin.m_blockA) && !walls.IsEnemySpawnBlock(blockJoin.m_blockB))
                    {
                        RenderSprite(blockJoin.GetCentrePosition(), doorHalfWidthScreen, doorHalfHeightScreen, m_doorBottomLeftUV, m_doorTopRightUV);
                    }
                }
            }
        }

        if (m_extractionArea != null)
        {
            RenderSprite(m_extractionArea.transform.position, m_helipadSize.x * Screen.width, m_helipadSize.y * Screen.width, m_helipadBottomLeftUV, m_helipadTopRightUV);
        }

        RenderSprite(m_player.transform.position, m_playerSize.x * Screen.width, m_playerSize.y * Screen.width, m_playerBottomLeftUV, m_playerTopRightUV);

        float halfWidth = m_objectiveSize.x * Screen.width;
        float halfHeight = m_objectiveSize.y * Screen.width;

        // Objective icons share one size: civilians not yet following, objects not yet repaired,
        // and every zompod when a controller exists.
        for (int i = 0; i < CivilianController.Instance().GetNumCivilians(); ++i)
        {
            Civilian civ = CivilianController.Instance().GetCivilian(i);
            if (!civ.IsFollowing())
            {
                RenderSprite(civ.transform.position, halfWidth, halfHeight, m_objectiveBottomLeftUV, m_objectiveTopRightUV);
            }
        }

        foreach (RepairableObject obj in WorldGrid.Instance().m_objectsToRepair)
        {
            if (!obj.IsRepaired())
            {
                RenderSprite(obj.transform.position, halfWidth, halfHeight, m_objectiveBottomLeftUV, m_objectiveTopRightUV);
            }
        }

        if (ZomPodController.Instance())
        {
            foreach (ZomPod zompod in ZomPodController.Instance().m_zomPods)
            {
                RenderSprite(zompod.transform.position, halfWidth, halfHeight, m_objectiveBottomLeftUV, m_objectiveTopRightUV);
            }
        }

        float pickupHalfWidth = m_pickupSize.x * Screen.width;
        float pickupHalfHeight = m_pickupSize.y * Screen.width;
        int num;
        if (m_creditsPickups != null)
        {
            num = m_creditsPickups.Length;
            for (int i = 0; i < num; ++i)
            {
                CreditsPickup pickup = m_creditsPickups[i];
                RenderSprite(pickup.transform.position, pickupHalfWidth, pickupHalfHeight, m_creditPickupBottomLeftUV, m_creditPickupTopRightUV);
            }
        }
        if (m_intelPickups != null)
        {
            num = m_intelPickups.Length;
            for (int i = 0; i < num; ++i)
            {
                IntelPickup pickup = m_intelPickups[i];
                RenderSprite(pickup.transform.position, pickupHalfWidth, pickupHalfHeight, m_intelPickupBottomLeftUV, m_intelPickupTopRightUV);
            }
        }

        // Every RenderSprite call above falls between GL.Begin and GL.End, so all icons are drawn
        // within this one QUADS block.
        GL.End();

        GL.PopMatrix();
    }

    void RenderSprite(Vector3 worldPos, float screenWidth, float screenHeight,
                                    Vector2 uv0, Vector2 uv1)
    {
        // Callers pass full quad sizes; shifting the projected point back by half of each centres
        // the icon on the object's screen position.
        Vector3 screenPos = Camera.current.WorldToScreenPoint(worldPos);
        screenPos.x -= screenWidth * 0.5f;
        screenPos.y -= screenHeight * 0.5f;

        SpriteUtils.RenderBatchedSprite(screenPos, screenWidth, screenHeight, uv0, uv1);
    }
}

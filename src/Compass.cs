/*
 * Places on-screen markers that point to the doors of the room the local player is in, pinning
 * each off-screen door to a box around the screen centre. The child objects are the marker pool;
 * Awake gathers them and hides them. Start keeps only block joins that touch no enemy spawn block.
 * Update rebuilds the door list when the player's room index changes, then positions marker i for
 * door i every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class Compass : MonoBehaviour {	

	/// <summary>
	/// Horizontal half-extent of the marker box from screen centre, in viewport units; the two y
	/// values set its top and bottom extents.
	/// </summary>
	public float m_xEdgeDistance = 0.4f;
	public float m_yEdgeTopDistance = 0.2f;
	public float m_yEdgeBottomDistance = 0.2f;

	/// <summary>
	/// Z given to each marker after its point is converted through the HUD camera.
	/// </summary>
	public float m_depth = 2.0f;

	List<Vector3> m_doorLocations = new List<Vector3>(16);

	/// <summary>
	/// -1 means no room is cached, so the next valid room index always triggers a rebuild.
	/// </summary>
	int m_currentRoomIndex = -1;

	GameObject[] m_doorMarkers;

	List<BlockJoin> m_validBlockJoins;

	void Awake () {
		m_doorMarkers = new GameObject[transform.childCount];
		for (int i=0; i<m_doorMarkers.Length; i++) {
			m_doorMarkers[i] = transform.GetChild(i).gameObject;
			GameObjectUtils.SetActiveRecursively(m_doorMarkers[i], false);
		}
	}

	void Start() {
		WorldGrid worldGrid = WorldGrid.Instance();

		m_validBlockJoins = new List<BlockJoin>(worldGrid.m_blockJoins.Count);

		foreach (BlockJoin join in worldGrid.m_blockJoins) {
			if (!(worldGrid.IsEnemySpawnBlock(join.m_blockA) || worldGrid.IsEnemySpawnBlock(join.m_blockB))) {
				m_validBlockJoins.Add(join);
			}
		}
	}

	void Update () {

		if (WorldGrid.Instance() == null || LocalPlayer.Instance() == null)
			return;

		// Outside a running game, the markers and door list are cleared once, and every later
		// frame returns early until play resumes.
		if (!GameState.Instance().HasStarted() || GameState.Instance().HasFinished()) {
			if (m_currentRoomIndex != -1) {
				m_doorLocations.Clear();

				for (int i=0; i<m_doorMarkers.Length; i++) {
					GameObjectUtils.SetActiveRecursively(m_doorMarkers[i], false);
				}

				m_currentRoomIndex = -1;
			}

			return;
		}

		int currentRoomIndex = WorldGrid.Instance().GetRoomIndex(LocalPlayer.Instance().transform.position);
		
		// A room index of 254 leaves the cached room and its door list as they were.
		if (currentRoomIndex != 254) {
			if (m_currentRoomIndex != currentRoomIndex) {
				m_currentRoomIndex = currentRoomIndex;

				for (int i=0; i<m_doorMarkers.Length; i++) {
					GameObjectUtils.SetActiveRecursively(m_doorMarkers[i], false);
				}

				m_doorLocations.Clear();

				// Indices outside the block list leave the door list empty, so no markers appear.
				if (m_currentRoomIndex >= 0 && m_currentRoomIndex < WorldGrid.Instance().m_blocks.Count) {
					WorldGridBlock currentRoomBlock = WorldGrid.Instance().m_blocks[m_currentRoomIndex];

					foreach(BlockJoin join in m_validBlockJoins) {
						if (join.IsConntectedTo(currentRoomBlock)) {
							m_doorLocations.Add(join.GetCentrePosition());
						}
					}
				}
			}	
		}

		Vector3 middle = new Vector3(0.5f, 0.5f, 0.0f);
		for (int i=0; i<m_doorLocations.Count; i++) {

			Vector3 viewPortPosition = Camera.main.WorldToViewportPoint(m_doorLocations[i]); 

			//door off screen rotate point along X and Y so it'll onscreen
			if (viewPortPosition.x < 0.0f || viewPortPosition.x > 1.0f || viewPortPosition.y < 0.0f || viewPortPosition.y > 1.0f) {

				Vector3 screenPosition = Camera.main.WorldToScreenPoint(m_doorLocations[i]);

				screenPosition.x /= Screen.width; 
				screenPosition.y /= Screen.height;
				screenPosition.z = 0.0f;

				Vector3 directionNorm = (screenPosition - middle).normalized;					
				
				// Each value is the distance along the direction that reaches one edge of the box,
				// and the smaller one wins. For a direction of (0.6, 0.8) with the defaults, x =
				// 0.4/0.6 ≈ 0.67 and y = 0.2/0.8 = 0.25, so the marker sits at (0.65, 0.7). A zero
				// component divides to infinity, so the other axis is chosen.
				float x = Mathf.Abs(m_xEdgeDistance / directionNorm.x);

				float y = 0.0f;
				if (directionNorm.y > 0.0f) {
					y = Mathf.Abs(m_yEdgeTopDistance / directionNorm.y);
				}
				else {
					y = Mathf.Abs(m_yEdgeBottomDistance / directionNorm.y);
				}				
				
				if (y > x) {				
					screenPosition = (middle + directionNorm * x);						
				}
				else {				
					screenPosition = (middle + directionNorm * y);						
				}

				Vector3 viewPortCoord = HUDCamera.Instance().GetCamera().ViewportToWorldPoint(screenPosition);
				viewPortCoord.z = m_depth;				

				GameObjectUtils.SetActiveRecursively(m_doorMarkers[i], true);
				m_doorMarkers[i].transform.position = viewPortCoord; 
			}
			//door on the screen, hide its marker
			else {
				GameObjectUtils.SetActiveRecursively(m_doorMarkers[i], false);
			}
		}
	}

	/// <summary>
	/// Counts the doors of the current room, including doors that are on screen and whose markers
	/// are therefore hidden.
	/// </summary>
	public int GetNumIconsOnScreen() {
		return m_doorLocations.Count;
	}
}

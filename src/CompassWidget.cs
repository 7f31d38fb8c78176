using System.Collections.Generic;
using UnityEngine;

/// \class CompassWidget
/// \brief A compass for objectives.
public class CompassWidget : MonoBehaviour
{
	static CompassWidget g_instance = null; ///< Static accessor (for singleton)

	// The marker that points at objectives
	GameObject m_marker = null; ///< The actual pointy-bit model.

	/// <summary>
	/// Half the screen is 0.5, so 0.4 keeps the marker 0.1 of the screen width in from the edge.
	/// </summary>
	public float m_xEdgeDistance = 0.4f; ///< How far from the X edge the marker should be (in viewport coords).
	public float m_yEdgeTopDistance = 0.2f; ///< How far from the Y edge the marker should be (in viewport coords).
	public float m_yEdgeBottomDistance = 0.2f;
	public float m_depth = 2.0f; ///< How deep into the 3D screen the marker should go.

	Vector3 m_markerAngles = Vector3.zero; ///< Scratch var for the angle math.

	ExtractionArea m_extractionArea = null; ///< Cached reference to the extraction point.

	List<Vector3> m_objectiveLocations = new List<Vector3>(20); ///< The locations of the objectives.

	// Smooth out the angle swinging
	bool m_instantSetDirectionNextFrame = true; ///< Flag that this is the first frame. Thereafter, smooth the change to the last angle.
	Vector3 m_lastScreenDirection = Vector3.up; ///< The last screen direction.
	float m_rotateSpeed = 90.0f; ///< The speed of the rotation.
	float m_angleForTopSpeed = 45.0f; ///< The change in angle required to get to full rotation speed.

	public static CompassWidget Instance()
	{
		return g_instance;
	}

	// Use this for initialization
	void Awake()
	{
		g_instance = this;

		m_marker = transform.GetChild(0).gameObject;
		GameObjectUtils.SetActiveRecursively(m_marker, false);

		m_markerAngles = m_marker.transform.rotation.eulerAngles;
	}

	void Start()
	{
	}

	public void ClearObjectiveLocations()
	{
		m_objectiveLocations.Clear();
	}

	public void AddObjectiveLocation(Vector3 pos)
	{
		m_objectiveLocations.Add(pos);
	}

	// Update is called once per frame
	void Update()
	{
		if (m_extractionArea == null)
		{
			// Searched again every frame until one exists, so an extraction area that appears
			// later is still found.
			m_extractionArea = GameObject.FindObjectOfType(typeof(ExtractionArea)) as ExtractionArea;
		}

		// Hidden by default and shown again only in the off-screen branch below.
		m_marker.SetActive(false);

		// Don't set up the marker, if we have finished, if we have never started, if a map is displayed, etc.
		if (GameState.Instance() == null ||
			!GameState.Instance().HasStarted() ||
			GameState.Instance().HasFinished() ||
			InGameMap.Instance() != null && InGameMap.Instance().IsShowing())
			return;

		SetupMarker();
	}

	/// \fn void SetupMarker()
	/// \brief Positions the marker on screen.
	void SetupMarker()
	{
		if (LocalPlayer.Instance() != null)
		{
			Camera cam = InGameCamera.Instance().camera;

			// These are world positions, despite the names.
			Vector3 playerScreenPos = LocalPlayer.Instance().transform.position;
			Vector3 objectiveScreenPos = GetClosestObjective(playerScreenPos);

			// The player is really far from the objective, so clamp it to the current direction. too far!
			float playerToObjectiveDist = (objectiveScreenPos - playerScreenPos).sqrMagnitude;
			// 2500 is a squared distance, so this means more than 50 units. The target is pulled
			// in to 50 units along the same direction so it projects sensibly.
			if (playerToObjectiveDist > 2500.0f)
			{
				objectiveScreenPos -= playerScreenPos;
				objectiveScreenPos.Normalize();

				objectiveScreenPos = playerScreenPos + objectiveScreenPos * 50.0f;
			}

			Vector3 centreScreen = new Vector3(0.5f, 0.5f, 0.0f);
			// The marker shows only while the objective's viewport point is outside 0..1.
			Vector3 viewportPos = cam.WorldToViewportPoint(objectiveScreenPos);

			// When the objective is off screen, we need to get a vector in the direction of the objective
			if (viewportPos.x < 0.0f || viewportPos.x > 1.0f ||
				viewportPos.y < 0.0f || viewportPos.y > 1.0f)
			{
				// pixel coords
				Vector3 screenPos = cam.WorldToScreenPoint(objectiveScreenPos);
				// Divided by the screen size to get 0..1 coordinates that match centreScreen.
				screenPos.x /= Screen.width;
				screenPos.y /= Screen.height;
				screenPos.z = 0.0f;

				// the desired screen space direction we need to point at
				Vector3 screenDirection = (screenPos - centreScreen).normalized;

				if (m_instantSetDirectionNextFrame)
				{
					m_instantSetDirectionNextFrame = false;
				}
				else
				{
					float angleChange = Vector2.Angle(m_lastScreenDirection, screenDirection);

					if (angleChange > m_angleForTopSpeed)
						angleChange = m_angleForTopSpeed;
					// Turn speed grows with the gap up to 45 degrees and is full above it.
					// Example: a 22.5 degree gap turns at half of m_rotateSpeed, in radians per
					// second.
					float fractionRotateSpeed = (angleChange * Mathf.Deg2Rad) / m_angleForTopSpeed;
					screenDirection = Vector3.RotateTowards(m_lastScreenDirection, screenDirection,
															fractionRotateSpeed * m_rotateSpeed * Time.deltaTime, 0.0f);
				}

				m_lastScreenDirection = screenDirection;

				// Scale that puts the marker on the nearer of the two inset edges. The smaller
				// ratio is used so the marker never crosses either limit.
				float xRatio = Mathf.Abs(m_xEdgeDistance / screenDirection.x);
				float yRatio = 0.0f;

				if (screenDirection.y > 0.0f)
				{
					yRatio = Mathf.Abs(m_yEdgeTopDistance / screenDirection.y);
				}
				else
				{
					yRatio = Mathf.Abs(m_yEdgeBottomDistance / screenDirection.y);
				}

				if (yRatio > xRatio)
				{
					screenPos = centreScreen + screenDirection * xRatio;
				}
				else
				{
					screenPos = centreScreen + screenDirection * yRatio;
				}

				Vector3 goodPos = HUDCamera.Instance().GetCamera().ViewportToWorldPoint(screenPos);
				goodPos.z = m_depth;

				m_marker.SetActive(true);
				m_marker.transform.position = goodPos;

				// Vector2.Angle is unsigned from 0 to 180, so the cross product's sign picks the
				// side and the angle becomes 0 to 360.
				m_markerAngles.z = Vector2.Angle(Vector2.up, screenDirection);
				Vector3 cross = Vector3.Cross(Vector2.up, screenDirection);

				if (cross.z < 0.0f)
				{
					m_markerAngles.z = 360.0f - m_markerAngles.z;
				}

				Quaternion quat = m_marker.transform.rotation;
				quat.eulerAngles = m_markerAngles;

				m_marker.transform.rotation = quat;
			}
			else
			{
				m_instantSetDirectionNextFrame = true;
			}
		}
	}

	Vector3 GetClosestObjective(Vector3 pos)
	{
		// The extraction area is used only when there are no objective locations; any objective
		// wins over it.
		Vector3 closest = Vector3.zero;
		float closestDist = float.MaxValue;

		if (m_extractionArea != null)
		{
			closest = m_extractionArea.transform.position;
		}

		foreach (Vector3 objective in m_objectiveLocations)
		{
			float dist = (pos - objective).sqrMagnitude;
			if (dist < closestDist)
			{
				closestDist = dist;
				closest = objective;
			}
		}

		return closest;
	}
}

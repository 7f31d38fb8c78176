/*
 * Shows the extraction button only while the player stands in the extraction area and extraction
 * has not been called, and hides the whole widget when the scene has no extraction logic.
 */
using UnityEngine;

class ExtractionWidget : MonoBehaviour
{
	GameModeExtractionLogic m_extractionLogic = null;

	bool m_enabled = false;
	float m_timeToAllowButtonToAppear = 0.0f;

	GameObject m_extractionButton = null;

	void Start()
	{
		m_extractionButton = GameObjectUtils.FindChildTransform(transform, "ExtractionButton").gameObject;

		m_extractionLogic = GameObject.FindObjectOfType(typeof(GameModeExtractionLogic)) as GameModeExtractionLogic;
		EnableButtton(false);

		if (m_extractionLogic == null)
		{
			GameObjectUtils.SetActiveRecursively(gameObject, false);
		}
		// Disable a bit longer until the UI is complete.
		m_timeToAllowButtonToAppear = Time.time + 20.0f;
	}

	// Update is called once per frame
	void Update()
	{
		// Nothing is polled for the first 20 seconds after Start, so the button stays hidden even
		// if the player starts inside the area.
		if (Time.time > m_timeToAllowButtonToAppear)
		{
			bool enabled = m_extractionLogic.IsPlayerInArea() && !m_extractionLogic.IsExtractionCalled();

			if (enabled != m_enabled)
				EnableButtton(enabled);
		}
	}

	void OnExtractionClicked()
	{
		m_extractionLogic.CallForExtraction(true, true);
	}

	void EnableButtton(bool toggle)
	{
		m_enabled = toggle;
		GameObjectUtils.SetActiveRecursively(m_extractionButton, toggle);
	}
}

/*
 * On each time lapse, raises the outbreak level of every potential outbreak location by a
 * population-driven per-minute rate scaled to dt; e.g. a curve value of 0.6 with dt 30 gives 0.6 /
 * 60 * 30 = 0.3.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocationOutbreakLevelControl : MonoBehaviour
{
	public NormalisedAnimationCurve m_populationToOutbreakLevelPerMin = new NormalisedAnimationCurve();

	public float m_zompodMultiplier = 4.0f;

	void OnApplyTimeLapse(float dt)
	{
		OutbreakDataController outbreakData = OutbreakDataController.Instance();

		List<GlobeLocationData> locations = outbreakData.GetPotentialOutbreakLocations();
		UpdateOutbreakLevel(locations, dt);
	}

	void UpdateOutbreakLevel(List<GlobeLocationData> locations, float dt)
	{
		for (int i = locations.Count - 1; i >= 0; i--)
		{
			GlobeLocationData location = locations[i];
			float popFactor = location.GetCurrentPopulation();

			float outbreakChange = m_populationToOutbreakLevelPerMin.Evaluate(popFactor) / 60.0f * dt;
			location.IncreaseOutbreakLevel(outbreakChange);
		}
	}
}

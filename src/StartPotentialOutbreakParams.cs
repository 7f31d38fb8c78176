/*
 * Serialisable settings and logic for placing one potential outbreak. CreatePotentialOutbreak
 * keeps cities that are not linked to a zompod, have no outbreak waiting or running, are not
 * protection missions and have no potential or zompod neighbour. It narrows them by epicentre
 * distance, gives up if the best score falls below m_minimumEpicentreScore, then narrows by
 * infection distance. From the survivors it picks at random between the two most populous and
 * marks that city a potential outbreak at level 0.05. Both scorers and the minimum score save and
 * load under a path the caller names.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class StartPotentialOutbreakParams
{
	public float m_minimumEpicentreScore = 0.0f;

	public LocationScoreTools.ScoreLocationsByEpicentreDistance m_epicentreDistanceScore = new LocationScoreTools.ScoreLocationsByEpicentreDistance();
	public LocationScoreTools.ScoreLocationsByInfectionDistance m_infectionDistanceScore = new LocationScoreTools.ScoreLocationsByInfectionDistance();

	public void SaveToProfile(string curveName, SaveProfileUtil profile)
	{
		profile.PushPath(curveName);

		m_epicentreDistanceScore.SaveToProfile("m_epicentreDistanceScore", profile);
		m_infectionDistanceScore.SaveToProfile("m_infectionDistanceScore", profile);
		profile.SerialiseValue("m_minimumEpicentreScore", ref this.m_minimumEpicentreScore);

		profile.PopPath();
	}

	public void LoadFromProfile(string curveName, LoadProfileUtil profile)
	{
		profile.PushPath(curveName);

		m_epicentreDistanceScore.LoadFromProfile("m_epicentreDistanceScore", profile);
		m_infectionDistanceScore.LoadFromProfile("m_infectionDistanceScore", profile);
		profile.SerialiseValue("m_minimumEpicentreScore", ref this.m_minimumEpicentreScore);

		profile.PopPath();
	}

	public GlobeLocationData CreatePotentialOutbreak()
	{
		GlobeDataController gdc = GlobeDataController.Instance();
		List<GlobeLocationData> locations = new List<GlobeLocationData>(128);

		foreach( GlobeLocationData location in gdc.GetLocations() )
		{
			if ( location.GetLocationType() == GlobeLocationData.eLocationType.CITY &&
				!location.IsLinkedToZomPod() &&
				!location.IsOutbreakWaitingOrInProgress() &&
				!location.IsProtectionMission() &&
				!location.IsAnyLinkedLocationPotentialOrZomPod() )
			{
				locations.Add(location);
			}
		}

		if ( locations.Count == 0 )
		{
			Debug.LogWarning("Failed to find potential start position");
			return null;
		}

		m_epicentreDistanceScore.ReduceToBestLocations(ref locations);
		// The reduction sorts first, so index 0 holds the top epicentre score; with a minimum of
		// 0.3, a best of 0.25 returns null.
		if ( locations[0].GetSortScore() < m_minimumEpicentreScore )
		{
			Debug.LogError(locations[0].name + " SCORE TOO LOW " + locations[0].GetSortScore());
			return null;
		}

		m_infectionDistanceScore.ReduceToBestLocations(ref locations);
		if ( locations.Count == 0 )
		{
			return null;
		}

		// Largest populations first
		locations.Sort((a, b) =>
		{
			float populationA = a.GetCurrentPopulation();
			float populationB = b.GetCurrentPopulation();
			if ( populationA > populationB )
			{
				return -1;
			}
			if ( populationB > populationA )
			{
				return 1;
			}
			return 0;
		});

		// The int overload of Random.Range excludes its upper bound, so the index is 0 or 1 when
		// two or more remain and 0 when only one does.
		int index = UnityEngine.Random.Range(0, Mathf.Min(locations.Count, 2));
		GlobeLocationData startLocation = locations[index];
		startLocation.CreatePotentialOutbreak(0.05f);
		return startLocation;
	}
}

/*
 * Seeds a cluster of potential outbreaks when a stage starts. StartPotentialOutbreak gathers
 * cities that are uninfected, have no outbreak waiting or running, are not protection missions and
 * have no potential or zompod neighbour, narrows them by epicentre distance and then infection
 * distance, and picks one at random. CreateOutbreaks spreads out from that city: each round it
 * takes up to m_maxLinkedLocations random candidates from the current neighbours, marks the
 * uninfected ones as potential outbreaks at m_startLevel, then moves on to the neighbours of the
 * last one marked, until m_numOutbreaks is reached or no candidates remain.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StageStartPotentialOutbreak : MonoBehaviour
{
	public float m_startLevel = 0.0f;
	public int m_numOutbreaks = 3;
	public int m_maxLinkedLocations = 2;

	public LocationScoreTools.ScoreLocationsByEpicentreDistance m_epicentreDistanceScore = new LocationScoreTools.ScoreLocationsByEpicentreDistance();
	public LocationScoreTools.ScoreLocationsByInfectionDistance m_infectionDistanceScore = new LocationScoreTools.ScoreLocationsByInfectionDistance();

	public void StartPotentialOutbreak()
	{
		GlobeDataController gdc = GlobeDataController.Instance();
		List<GlobeLocationData> locations = new List<GlobeLocationData>(128);

		foreach( GlobeLocationData location in gdc.GetLocations() )
		{
			if ( location.GetLocationType() == GlobeLocationData.eLocationType.CITY &&
				!location.IsInfected() && 
				!location.IsOutbreakWaitingOrInProgress() && 
				!location.IsProtectionMission() && 
				!location.IsAnyLinkedLocationPotentialOrZomPod() )
			{
				locations.Add(location);
			}
		}

		// With no candidates it logs a warning and no outbreak is created.
		if ( locations.Count == 0 )
		{
			Debug.LogWarning("Failed to find potential start for " + this.name);
			return;
		}

		m_epicentreDistanceScore.ReduceToBestLocations(ref locations);
		m_infectionDistanceScore.ReduceToBestLocations(ref locations);

		// Pick one
		int index = UnityEngine.Random.Range(0, locations.Count);
		GlobeLocationData startLocation = locations[index];

		CreateOutbreaks(startLocation);
	}

	void CreateOutbreaks( GlobeLocationData startLocation )
	{
		List<GlobeLocationData> done = new List<GlobeLocationData>(128);
		List<GlobeLocationData> linkedCities = new List<GlobeLocationData>(128);
		List<GlobeLocationData> infectedCities = new List<GlobeLocationData>(m_numOutbreaks);

		startLocation.CreatePotentialOutbreak(m_startLevel);
		infectedCities.Add(startLocation);

		linkedCities.Add(startLocation);
		done.Add(startLocation);

		GlobeLocationData potentialLocation = startLocation;
		while ( infectedCities.Count < m_numOutbreaks && linkedCities.Count > 0 )
		{
			// i counts only successful picks, while every examined candidate is removed, so each
			// pass shrinks linkedCities and the loop ends.
			for (int i = 0; i < m_maxLinkedLocations && linkedCities.Count > 0 && infectedCities.Count < m_numOutbreaks; )
			{
				int index = UnityEngine.Random.Range(0, linkedCities.Count);
				if ( !linkedCities[index].IsInfected() && 
					!linkedCities[index].IsOutbreakWaiting() )
				{
					potentialLocation = linkedCities[index];
					potentialLocation.CreatePotentialOutbreak(m_startLevel);
					infectedCities.Add(potentialLocation);
					++i;
				}

				linkedCities.RemoveAt(index);
			}

			// Remove all done ones, and add new ones to both done and linkedCities
			startLocation = potentialLocation;
			linkedCities.Clear();
			// The next frontier comes from the last location marked, which stays the previous one
			// if this round marked none; it is then added to done.
			potentialLocation.AddLinkedCitiesToList(ref linkedCities, ref done);
			done.AddRange(linkedCities);
		}
	}
}

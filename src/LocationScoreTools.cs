/*
 * Location scorers that narrow a candidate list down to its best entries.
 * LocationScorer.ReduceToBestLocations lets a subclass prepare in Initialise, stores each score on
 * its location with SetSortScore, sorts with GlobeLocationData.SortByScore, treats the first entry
 * as the best and cuts the list after the entries close to it. The subclasses score by angle to
 * the nearest destroyed meteor weighted by its activity, by angle to the nearest infected
 * location, or by link count, each mapped through a curve, and save or load that curve with the
 * threshold under a path the caller names. ReduceToGoodScores applies a plain percentage cut to
 * scores already set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LocationScoreTools
{
	[Serializable]
	public abstract class LocationScorer
	{
		public float m_goodScorePercentage = 0.8f;
		/// <summary>
		/// Refers to the caller's list during a reduction, so the sort and the cut both act on that
		/// list in place.
		/// </summary>
		private List<GlobeLocationData> m_availableLocations;
		protected abstract void Initialise();
		protected abstract float ScoreLocation(GlobeLocationData location);

		public void ReduceToBestLocations(ref List<GlobeLocationData> availableLocations)
		{
			// An empty list is returned unchanged, before Initialise runs.
			if ( availableLocations.Count == 0 )
			{
				return;
			}

			m_availableLocations = availableLocations;



			Initialise();
			foreach (GlobeLocationData location in m_availableLocations)
			{
				location.SetSortScore(ScoreLocation(location));
			}

			m_availableLocations.Sort(GlobeLocationData.SortByScore);

			// Get the highest score in the deck and include any cards that are close to that score
			float bestScore = m_availableLocations[0].GetSortScore();
			// The cut is the lower of a percentage of the best and 0.1 below it: best 1.0 with 0.8
			// gives min(0.8, 0.9) = 0.8; best 0.2 gives min(0.16, 0.1) = 0.1; best -1 gives -1.1.
			// Entries must score strictly above the cut, and the top entry is always kept.
			bestScore = Mathf.Min(bestScore * m_goodScorePercentage, bestScore - 0.1f);
			int numBest = 1;
			while (numBest < m_availableLocations.Count && m_availableLocations[numBest].GetSortScore() > bestScore)
			{
				++numBest;
			}

			// Drops every entry from index numBest to the end.
			availableLocations.RemoveRange(numBest, m_availableLocations.Count - numBest);
		}
	}

	[Serializable]
	public class ScoreLocationsByEpicentreDistance : LocationScorer
	{
		public NormalisedAnimationCurve m_scoreForAngle = new NormalisedAnimationCurve();
		public NormalisedAnimationCurve m_multByMeteorActivity = new NormalisedAnimationCurve(0.0f, 1.0f, 1.0f, 1.0f);	// Make meteor activity optional

		protected override void Initialise()
		{
		}

		protected override float ScoreLocation(GlobeLocationData location)
		{
			List<GlobeMeteorLocationData> meteors = OutbreakDataController.Instance().GetDestroyedMeteors();
			// With no destroyed meteors the score stays -1 for every location, so the cut at -1.1
			// keeps them all.
			float bestScore = -1.0f;
			
			foreach( GlobeMeteorLocationData meteor in meteors )
			{
				float angle = Vector3.Angle(meteor.transform.position, location.transform.position);
				float score = m_scoreForAngle.Evaluate(angle);
				float meteorScore = m_multByMeteorActivity.Evaluate(meteor.GetActivity());
				score *= meteorScore;
				if ( score > bestScore )
				{
					bestScore = score;
				}
			}
			
			return bestScore;
		}

		public void SaveToProfile(string curveName, SaveProfileUtil profile)
		{
			profile.PushPath(curveName);

			m_scoreForAngle.SaveToProfile("m_scoreForAngle", profile);
			// Only the angle curve and the threshold are written; m_multByMeteorActivity is not
			// part of the profile.
			profile.SerialiseValue("m_goodScorePercentage", ref this.m_goodScorePercentage);

			profile.PopPath();
		}

		public void LoadFromProfile(string curveName, LoadProfileUtil profile)
		{
			profile.PushPath(curveName);

			m_scoreForAngle.LoadFromProfile("m_scoreForAngle", profile);
			profile.SerialiseValue("m_goodScorePercentage", ref this.m_goodScorePercentage);

			profile.PopPath();
		}
	}

	[Serializable]
	public class ScoreLocationsByInfectionDistance : LocationScorer
	{
		public NormalisedAnimationCurve m_scoreForNearestInfectionAngle = new NormalisedAnimationCurve();
		List<GlobeLocationData> m_infectedLocations = new List<GlobeLocationData>(64);

		protected override void Initialise()
		{
			GlobeDataController gdc = GlobeDataController.Instance();
			List<GlobeLocationData> locations = gdc.GetLocations();
			// Rebuilt on each reduction so it matches the locations' state at that moment.
			m_infectedLocations.Clear();
			foreach( GlobeLocationData location in locations )
			{
				if ( location.IsLinkedToZomPod() ||
					location.IsOutbreakWaitingOrInProgress() )
				{
					m_infectedLocations.Add(location);
				}
			}
		}

		protected override float ScoreLocation(GlobeLocationData location)
		{
			// Get angle to nearest zompod - making sure the costs keep a smooth shape
			float minAngle = 180.0f;
			foreach( GlobeLocationData zomPod in m_infectedLocations )
			{
				minAngle = Mathf.Min(minAngle, Vector3.Angle(location.transform.position, zomPod.transform.position));
			}

			return m_scoreForNearestInfectionAngle.Evaluate(minAngle);
		}

		public void SaveToProfile(string curveName, SaveProfileUtil profile)
		{
			profile.PushPath(curveName);

			m_scoreForNearestInfectionAngle.SaveToProfile("m_scoreForNearestInfectionAngle", profile);
			profile.SerialiseValue("m_goodScorePercentage", ref this.m_goodScorePercentage);

			profile.PopPath();
		}

		public void LoadFromProfile(string curveName, LoadProfileUtil profile)
		{
			profile.PushPath(curveName);

			m_scoreForNearestInfectionAngle.LoadFromProfile("m_scoreForNearestInfectionAngle", profile);
			profile.SerialiseValue("m_goodScorePercentage", ref this.m_goodScorePercentage);

			profile.PopPath();
		}
	}

	[Serializable]
	public class ScoreLocationsByNumLinks : LocationScorer
	{
		public NormalisedAnimationCurve m_scoreForNumLinks = new NormalisedAnimationCurve();

		protected override void Initialise()
		{
		}

		protected override float ScoreLocation( GlobeLocationData location )
		{
			// The integer link count is evaluated on the curve as a float, e.g. 3 links evaluates
			// at 3.0.
			return m_scoreForNumLinks.Evaluate(location.GetNumLinks());
		}

		public void SaveToProfile(string curveName, SaveProfileUtil profile)
		{
			profile.PushPath(curveName);

			m_scoreForNumLinks.SaveToProfile("m_scoreForNumLinks", profile);
			profile.SerialiseValue("m_goodScorePercentage", ref this.m_goodScorePercentage);

			profile.PopPath();
		}

		public void LoadFromProfile(string curveName, LoadProfileUtil profile)
		{
			profile.PushPath(curveName);

			m_scoreForNumLinks.LoadFromProfile("m_scoreForNumLinks", profile);
			profile.SerialiseValue("m_goodScorePercentage", ref this.m_goodScorePercentage);

			profile.PopPath();
		}
	}

    // Utility function for removing any scores that aren't within the percentage of scores.
    public static void ReduceToGoodScores(ref List<GlobeLocationData> locations, float goodScorePercentage)
    {
        // Sort and pick those within the percentage of scores
        locations.Sort(GlobeLocationData.SortByScore);
        // Needs at least one location, since index 0 is read directly; best 10 with 0.8 gives a
        // cut of 8, so scores 10, 9, 8, 7 keep only 10 and 9.
        float bestScore = locations[0].GetSortScore() * goodScorePercentage;
        // Counting starts after the top entry, which would fail this test with a best score of 0
        // or below and leave the list empty.
        int count = 1;
        while (count < locations.Count && locations[count].GetSortScore() > bestScore)
            count++;

        locations.RemoveRange(count, locations.Count - count);
    }

}

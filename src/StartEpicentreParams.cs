/*
 * Carries an epicentre-distance scorer; CreateEpicentre returns null and picks no location.
 */
using UnityEngine;

[System.Serializable]
public class StartEpicentreParams
{
	public LocationScoreTools.ScoreLocationsByEpicentreDistance m_epicentreDistanceScore = new LocationScoreTools.ScoreLocationsByEpicentreDistance();

	public GlobeLocationData CreateEpicentre()
	{
		return null;
	}
}

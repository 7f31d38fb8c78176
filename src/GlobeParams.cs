/*
 * Holds inspector-tunable settings for population movement, zompod outbreaks and infection. Each
 * class's Init turns values given in minutes and node counts into per-node and per-second rates,
 * and Init must run before those hidden derived fields are read.
 */
using UnityEngine;
using System;

[System.Serializable]
public class PopulationParams
{
	public float	m_minutesToSelfEvacuate		= 60.0f;
	public int		m_nodesToSelfEvacuate		= 30;
	public float	m_populationNodeSpeed		= 0.5f;	

	[HideInInspector]
	public float	m_evacuationPerNode			= 0.1f;
	[HideInInspector]
	public float	m_timeBetweenEvacuations	= 10.0f;
	[HideInInspector]
	public float	m_timeBetweenOvercrowdedEvacuation	= 30.0f;

	public PopulationParams()
	{
	}

	public void Init()
	{
		// Each node carries an equal share of the population, so 30 nodes gives 1/30 per node; a
		// node count of zero yields infinity.
		m_evacuationPerNode = 1.0f/(float)m_nodesToSelfEvacuate;
		// The self-evacuation time, converted to seconds, is spread evenly over the nodes to give
		// the gap between successive evacuations.
		m_timeBetweenEvacuations = MathUtils.MinutesToSeconds(m_minutesToSelfEvacuate)/(float)m_nodesToSelfEvacuate;

		m_timeBetweenOvercrowdedEvacuation = m_timeBetweenEvacuations;
	}
};

[System.Serializable]
public class ZompodParams
{
	public float					m_outbreakSpread			= 6.0f;
	public float					m_outbreakNodeSpeed			= 0.5f;
	public float					m_timeForOutbreakingNode	= 4.0f;
	public float					m_outbreakingNodeHealth		= 1.0f;

	public float					m_timeForNode				= 60.0f;
	
	public NormalisedAnimationCurve m_connectionsToMinsToFillOutbreakBar = new NormalisedAnimationCurve(2.0f, 20.0f, 90.0f, 30.0f);
	
	public float					m_secondaryOutbreakSpread	= 6.0f;
	public float					m_nodeSpeed					= 0.5f; 
	public float					m_maxLinkSpreadOnHit		= 0.1f;
	
	public ZompodParams()
	{
	}

	public void Init()
	{
	}
};

[System.Serializable]
public class InfectionParams
{
	public float m_minutesToKillWholeCity	= 180.0f;
	public float m_infectionGrowRate		= 0.1f;

	[HideInInspector]
	public float m_killRate = 1.0f/360.0f;

	public InfectionParams()
	{
	}

	public void Init()
	{
		float m_timeToKillCity = MathUtils.MinutesToSeconds(m_minutesToKillWholeCity);
		// Replaces the default with the reciprocal of the whole-city kill time in seconds, so the
		// rate is the fraction of a city lost per second.
		m_killRate = 1.0f/(m_timeToKillCity);
	}

};

/*
 * Holds serialised settings only: an array of levels, a linked-location limit and two angle
 * scoring curves.
 */
using UnityEngine;

public class StageStartRandomInfection : MonoBehaviour
{
	public float[] m_levels;
	public int m_maxLinkedLocations = 2;
	public NormalisedAnimationCurve m_scoreForBaseAngle = new NormalisedAnimationCurve();
	public NormalisedAnimationCurve m_scoreForNearestInfectionAngle = new NormalisedAnimationCurve();
}

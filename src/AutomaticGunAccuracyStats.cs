/*
 * Turns a gun's normalised Accuracy stat and a soldier's accuracy skill into three numbers: a base
 * accuracy, a cap on the direction-accuracy scale, and a direction rotate speed. Each result is
 * one curve evaluated on the gun stat times a second curve evaluated on the skill. The fire-time
 * and moving fields are only held here for other code to read.
 */
using UnityEngine;

public class AutomaticGunAccuracyStats : MonoBehaviour
{
    public FloatCurveProgression m_baseAccuracy = new FloatCurveProgression(2.0f, 1.0f, 0.0f, 1.0f);
    public FloatCurveProgression m_distanceScale = new FloatCurveProgression(0.5f, 1.0f, 0.0f, 30.0f);
    public FloatCurveProgression m_gunSkillAccuracyScale = new FloatCurveProgression(1.0f, 0.7f, 0.0f, 1.0f);

    public FloatCurveProgression m_fireTimeToAccuracyScale = new FloatCurveProgression(1.0f, 2.0f, 0.0f, 5.0f);
    public float m_fireTimeReduceSpeed = 10.0f;

    public float m_movingAccuracyScale = 2.0f;
    public float m_aimingMovingAccuracyScale = 1.25f;

    public FloatCurveProgression m_maxDirectionAccuracyScale = new FloatCurveProgression(2.0f, 2.0f, 0.0f, 1.0f);
    public FloatCurveProgression m_gunSkillDirectionAccuracyScale = new FloatCurveProgression(1.0f, 0.7f, 0.0f, 1.0f);

    public FloatCurveProgression m_timeToMatchDirection = new FloatCurveProgression(2.5f, 2.5f, 0.0f, 1.0f);
    public FloatCurveProgression m_gunSkillToTimeScale = new FloatCurveProgression(1.0f, 0.7f, 0.0f, 1.0f);

    public float GetBaseAccuracy(GunStats gunStats, float soldierAccuracySkill)
    {
        float gunAccuracyStat = gunStats.GetNormalisedStat(GunStats.eStat.Accuracy);
        // The gun curve gives a value that the skill curve then scales, so a better soldier
        // changes the result without touching the gun's own curve.
        return m_baseAccuracy.Evaluate(gunAccuracyStat) * m_gunSkillAccuracyScale.Evaluate(soldierAccuracySkill);
    }

    public float GetMaxDirectionAccuaracyScale(GunStats gunStats, float soldierAccuracySkill)
    {
        float gunAccuracyStat = gunStats.GetNormalisedStat(GunStats.eStat.Accuracy);
        return m_maxDirectionAccuracyScale.Evaluate(gunAccuracyStat) * m_gunSkillDirectionAccuracyScale.Evaluate(soldierAccuracySkill);
    }

    public float GetDirectionRotateSpeed(GunStats gunStats, float soldierAccuracySkill)
    {
        float gunAccuracyStat = gunStats.GetNormalisedStat(GunStats.eStat.Accuracy);
        // The two curves give a time in seconds to match direction, not a speed.
        float time = m_timeToMatchDirection.Evaluate(gunAccuracyStat) * m_gunSkillToTimeScale.Evaluate(soldierAccuracySkill);
        // Turned into a rate: a time of 2.5 gives 0.4 per second. A time of zero gives positive
        // infinity under float division.
        return 1.0f / time;
    }
}

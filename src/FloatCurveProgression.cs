/*
 * Maps a level onto a value range through a shaped curve. The level is first normalised between
 * the min and max levels, then passed through the curve, and the curve's output blends between the
 * min and max values.
 */
using System;
using UnityEngine;
[Serializable]
public class FloatCurveProgression
{
    public float m_minLevel;
    public float m_minValue;
    public AnimationCurve m_curve = new AnimationCurve();
    public float m_maxLevel = 1;
    public float m_maxValue = 1;

    public FloatCurveProgression()
    {
        
    }

    public FloatCurveProgression(float minValue, float maxValue, float minLevel, float maxLevel)
    {
        m_minValue = minValue;
        m_maxValue = maxValue;

        m_minLevel = minLevel;
        m_maxLevel = maxLevel;

        m_curve.AddKey(0, 0);
        m_curve.AddKey(1, 1);
    }

    public float Evaluate(float level)
    {
        // InverseLerp clamps to 0..1, so levels below m_minLevel or above m_maxLevel give the
        // curve's end points rather than extrapolating.
        float curvePos = Mathf.InverseLerp(m_minLevel, m_maxLevel, level);

        float curveVal = m_curve.Evaluate(curvePos);

        return Mathf.Lerp(m_minValue, m_maxValue, curveVal);
    }
}

/*
 * Serializable progressions that map a level number to a value and can be edited in the Unity
 * inspector. Each Evaluate returns 0 below its minimum level, not the minimum value. The float and
 * int linear types interpolate between the minimum and maximum values, the curve type shapes that
 * interpolation with an AnimationCurve, and the increment type adds a fixed step per level up to a
 * capped number of levels.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FloatLinearProgression
{
    public float m_minLevel = 0.0f;
    public float m_minValue = 0.0f;
    public float m_maxLevel = 1.0f;
    public float m_maxValue = 1.0f;

    public FloatLinearProgression() {}

    public FloatLinearProgression(float minValue, float maxValue, float minLevel, float maxLevel)
    {
        m_minValue = minValue;
        m_maxValue = maxValue;
        m_minLevel = minLevel;
        m_maxLevel = maxLevel;
    }

    public float Evaluate(float level)
    {
        if (level < m_minLevel)
        {
            return 0.0f;
        }

        // InverseLerp clamps to 0..1, so levels above the maximum give the maximum value. Example:
        // values 0..10 over levels 2..6 give 5 at level 4.
        float lerp = Mathf.InverseLerp(m_minLevel, m_maxLevel, level);
        return Mathf.Lerp(m_minValue, m_maxValue, lerp);
    }
}

[System.Serializable]
public class IntCurveProgression
{
    public float m_minLevel = 0.0f;
    public int m_minValue = 0;
    public float m_maxLevel = 1.0f;
    public int m_maxValue = 1;
    public AnimationCurve m_curve = new AnimationCurve();

    public IntCurveProgression() {}

    public IntCurveProgression(int minValue, int maxValue, float minLevel, float maxLevel)
    {
        m_minValue = minValue;
        m_maxValue = maxValue;
        m_minLevel = minLevel;
        m_maxLevel = maxLevel;

        // Only this constructor adds the straight 0-to-1 keys; the parameterless one leaves the
        // curve empty.
        m_curve.AddKey(0.0f, 0.0f);
        m_curve.AddKey(1.0f, 1.0f);
    }

    public int Evaluate(float level)
    {
        if (level < m_minLevel)
        {
            return 0;
        }

        float lerp = Mathf.InverseLerp(m_minLevel, m_maxLevel, level);
        float curveValue = m_curve.Evaluate(lerp);
        // Mathf.RoundToInt rounds halves to even: values 1..4 at a curve value of 0.5 give 2.5,
        // which becomes 2.
        return Mathf.RoundToInt(Mathf.Lerp(m_minValue, m_maxValue, curveValue));
    }
}

[System.Serializable]
public class IntLinearProgression
{
    public float m_minLevel = 0.0f;
    public int m_minValue = 0;
    public float m_maxLevel = 1.0f;
    public int m_maxValue = 1;

    public IntLinearProgression() {}

    public IntLinearProgression(int minValue, int maxValue, float minLevel, float maxLevel)
    {
        m_minValue = minValue;
        m_maxValue = maxValue;
        m_minLevel = minLevel;
        m_maxLevel = maxLevel;
    }

    public int Evaluate(float level)
    {
        if (level < m_minLevel)
        {
            return 0;
        }

        float lerp = Mathf.InverseLerp(m_minLevel, m_maxLevel, level);
        // Example: values 0..5 over levels 0..1 at level 0.5 give 2.5, which rounds to 2.
        return Mathf.RoundToInt(Mathf.Lerp(m_minValue, m_maxValue, lerp));
    }
}

[System.Serializable]
public class IntIncrementProgression
{
    public int m_minLevel = 0;
    public int m_minValue = 0;
    public int m_numLevels = 1;
    public int m_valueIncrement = 1;

    public IntIncrementProgression() {}

    public IntIncrementProgression(int minValue, int valueIncrement, int minLevel, int numLevels)
    {
        m_minValue = minValue;
        m_valueIncrement = valueIncrement;
        m_minLevel = minLevel;
        m_numLevels = numLevels;
    }

    public int Evaluate(int level)
    {
        if (level < m_minLevel)
        {
            return 0;
        }

        // The step count is capped at m_numLevels. Example: min 3, increment 2, min level 1, 4
        // levels gives 7 at level 3, and 3 + 2 * 4 = 11 at level 10 and above.
        return (m_minValue + (m_valueIncrement * Mathf.Min((level - m_minLevel), m_numLevels)));
    }
}

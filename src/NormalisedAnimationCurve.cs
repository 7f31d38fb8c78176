using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A curve drawn in a 0..1 square (points joined by straight lines) and stretched over the range
/// m_minX..m_maxX to m_minY..m_maxY; x outside the range is clamped. By default it is the straight
/// line from (m_minX, m_minY) to (m_maxX, m_maxY).
/// </summary>
[Serializable]
public class NormalisedAnimationCurve
{
	public float m_minX = 0f;
	public float m_maxX = 1f;
	public float m_minY = 0f;
	public float m_maxY = 1f;
	public float[] m_keyTimes = { 0f, 1f };
	public float[] m_keyValues = { 0f, 1f };

	public NormalisedAnimationCurve()
	{
	}

	public NormalisedAnimationCurve(float minX, float maxX, float minY, float maxY)
	{
		m_minX = minX;
		m_maxX = maxX;
		m_minY = minY;
		m_maxY = maxY;
	}

	public float Evaluate(float x)
	{
		float t = (m_maxX != m_minX) ? Mathf.Clamp01((x - m_minX) / (m_maxX - m_minX)) : 0f;
		float y = 0f;
		int count = Mathf.Min(m_keyTimes.Length, m_keyValues.Length);
		if (count > 0)
		{
			y = m_keyValues[count - 1];
			if (t <= m_keyTimes[0])
			{
				y = m_keyValues[0];
			}
			else
			{
				for (int i = 1; i < count; ++i)
				{
					if (t <= m_keyTimes[i])
					{
						float span = m_keyTimes[i] - m_keyTimes[i - 1];
						float f = (span > 0f) ? (t - m_keyTimes[i - 1]) / span : 1f;
						y = Mathf.Lerp(m_keyValues[i - 1], m_keyValues[i], f);
						break;
					}
				}
			}
		}
		return m_minY + y * (m_maxY - m_minY);
	}

	public void SaveToProfile(string name, SaveProfileUtil profile)
	{
		profile.PushPath(name);
		profile.SerialiseValue("m_minX", ref m_minX);
		profile.SerialiseValue("m_maxX", ref m_maxX);
		profile.SerialiseValue("m_minY", ref m_minY);
		profile.SerialiseValue("m_maxY", ref m_maxY);
		profile.SerialiseValue("m_keyTimes", ref m_keyTimes);
		profile.SerialiseValue("m_keyValues", ref m_keyValues);
		profile.PopPath();
	}

	public void LoadFromProfile(string name, LoadProfileUtil profile)
	{
		profile.PushPath(name);
		profile.SerialiseValue("m_minX", ref m_minX);
		profile.SerialiseValue("m_maxX", ref m_maxX);
		profile.SerialiseValue("m_minY", ref m_minY);
		profile.SerialiseValue("m_maxY", ref m_maxY);
		profile.SerialiseValue("m_keyTimes", ref m_keyTimes);
		profile.SerialiseValue("m_keyValues", ref m_keyValues);
		profile.PopPath();
	}

	/// <summary>
	/// Writes a title, a header and one "x, y" line per step from m_minX to m_maxX.
	/// </summary>
	public void WriteValues(CSVLogger logger, string title, string xLabel, string yLabel, float step = 1f)
	{
		logger.WriteLine(title);
		logger.WriteLine(xLabel + ", " + yLabel);
		step = (step > 0f) ? step : 1f;
		for (float x = m_minX; x <= m_maxX; x += step)
		{
			logger.WriteLine(x.ToString(CultureInfo.InvariantCulture) + ", " + Evaluate(x).ToString(CultureInfo.InvariantCulture));
		}
	}
}

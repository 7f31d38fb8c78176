using System;
using UnityEngine;

/// <summary>
/// A float kept obscured in memory, as SecureInt keeps an int: its bits are XORed with a per-value
/// key beside a check value; a mismatch is reported and read as 0. default(SecureFloat) reads as 0.
/// </summary>
public struct SecureFloat
{
	const int CHECK_SALT = 0x3C5A69E1;
	static System.Random g_keys = new System.Random();

	int m_key;
	int m_obscured;
	int m_check;

	public SecureFloat(float value)
	{
		int bits = BitConverter.SingleToInt32Bits(value);
		m_key = g_keys.Next(1, int.MaxValue);
		m_obscured = bits ^ m_key;
		m_check = MakeCheck(bits, m_key);
	}

	static int MakeCheck(int bits, int key)
	{
		return unchecked(~bits ^ (key * 31) ^ CHECK_SALT);
	}

	public float GetValue()
	{
		if (m_key == 0 && m_obscured == 0 && m_check == 0)
		{
			return 0.0f;
		}
		int bits = m_obscured ^ m_key;
		if (m_check != MakeCheck(bits, m_key))
		{
			Debug.LogError("SecureFloat: value tampered with; it is reset to 0");
			return 0.0f;
		}
		return BitConverter.Int32BitsToSingle(bits);
	}

	public static implicit operator float(SecureFloat secure)
	{
		return secure.GetValue();
	}

	public static implicit operator SecureFloat(float value)
	{
		return new SecureFloat(value);
	}

	public override string ToString()
	{
		return GetValue().ToString();
	}
}

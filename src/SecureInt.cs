using UnityEngine;

/// <summary>
/// An int kept obscured in memory: the value is stored XORed with a per-value key, beside a check
/// value. A value changed in memory from outside no longer matches its check: it is reported and
/// read as 0. default(SecureInt) reads as 0.
/// </summary>
public struct SecureInt
{
	const int CHECK_SALT = 0x5A3C96E1;
	static System.Random g_keys = new System.Random();

	int m_key;
	int m_obscured;
	int m_check;

	public SecureInt(int value)
	{
		m_key = g_keys.Next(1, int.MaxValue);
		m_obscured = value ^ m_key;
		m_check = MakeCheck(value, m_key);
	}

	static int MakeCheck(int value, int key)
	{
		return unchecked(~value ^ (key * 31) ^ CHECK_SALT);
	}

	public int GetValue()
	{
		if (m_key == 0 && m_obscured == 0 && m_check == 0)
		{
			return 0;
		}
		int value = m_obscured ^ m_key;
		if (m_check != MakeCheck(value, m_key))
		{
			Debug.LogError("SecureInt: value tampered with; it is reset to 0");
			return 0;
		}
		return value;
	}

	public void Serialise(string key, HashTableSerialiser serialiser)
	{
		int value = GetValue();
		serialiser.Serialise(key, ref value);
		this = new SecureInt(value);
	}

	public static implicit operator int(SecureInt secure)
	{
		return secure.GetValue();
	}

	public static implicit operator SecureInt(int value)
	{
		return new SecureInt(value);
	}

	public static SecureInt operator ++(SecureInt secure)
	{
		return new SecureInt(secure.GetValue() + 1);
	}

	public static SecureInt operator --(SecureInt secure)
	{
		return new SecureInt(secure.GetValue() - 1);
	}

	public override string ToString()
	{
		return GetValue().ToString();
	}
}

using System.Text.Json;

/// <summary>
/// Hands the values of a saved tweak profile back to their owners; sent with OnLoadTweaks. A value
/// missing from the profile leaves the field as it was.
/// </summary>
public class LoadProfileUtil : ProfileUtil
{
	public LoadProfileUtil(SaveProfileUtil saved)
	{
		m_values = new System.Collections.Generic.Dictionary<string, string>(saved.m_values);
	}

	public void SerialiseValue<T>(string name, ref T value)
	{
		string json;
		if (m_values.TryGetValue(GetKey(name), out json))
		{
			value = JsonSerializer.Deserialize<T>(json, g_options);
		}
	}

	public int GetInt(string name, int defaultValue)
	{
		int value = defaultValue;
		SerialiseValue(name, ref value);
		return value;
	}
}

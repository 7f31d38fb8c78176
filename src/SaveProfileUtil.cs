using System.Text.Json;

/// <summary>
/// Collects tuning values into a tweak profile (see ProfileUtil); sent with OnSaveTweaks.
/// </summary>
public class SaveProfileUtil : ProfileUtil
{
	public void SerialiseValue<T>(string name, ref T value)
	{
		m_values[GetKey(name)] = JsonSerializer.Serialize(value, g_options);
	}

	public void AddInt(string name, int value)
	{
		SerialiseValue(name, ref value);
	}
}

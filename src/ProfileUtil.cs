using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// Shared part of the tweak profile utilities: a tweak profile is a flat table of tuning values
/// keyed by a path ("ZomberryParams/m_goldAtStart"), each value kept as JSON text.
/// </summary>
public abstract class ProfileUtil
{
	protected static readonly JsonSerializerOptions g_options = new JsonSerializerOptions
	{
		IncludeFields = true,
		NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
	};

	internal Dictionary<string, string> m_values = new Dictionary<string, string>();
	private List<string> m_path = new List<string>();

	public void PushPath(string name)
	{
		m_path.Add(name);
	}

	public void PopPath()
	{
		if (m_path.Count > 0)
		{
			m_path.RemoveAt(m_path.Count - 1);
		}
	}

	protected string GetKey(string name)
	{
		return (m_path.Count > 0) ? string.Join("/", m_path) + "/" + name : name;
	}
}

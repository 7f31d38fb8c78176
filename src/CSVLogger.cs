using System.IO;

/// <summary>
/// Writes comma-separated lines (balancing tables from WriteValues) to a text writer.
/// </summary>
public class CSVLogger
{
	private TextWriter m_writer;

	public CSVLogger(TextWriter writer)
	{
		m_writer = writer;
	}

	public void WriteLine(string line)
	{
		m_writer.WriteLine(line);
	}
}

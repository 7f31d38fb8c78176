using System.Collections;

/// <summary>
/// Writes values into a new Hashtable, nested by Push and Pop.
/// </summary>
public class HashTableWriter : HashTableSerialiser
{
	public HashTableWriter() : base(new Hashtable())
	{
	}

	public override bool IsReading()
	{
		return false;
	}

	public Hashtable GetHashtable()
	{
		return m_root;
	}
}

using System.Collections;

/// <summary>
/// Reads values back out of a Hashtable made by HashTableWriter (or loaded from a file).
/// </summary>
public class HashTableReader : HashTableSerialiser
{
	public HashTableReader(Hashtable table) : base(table)
	{
	}

	public override bool IsReading()
	{
		return true;
	}
}

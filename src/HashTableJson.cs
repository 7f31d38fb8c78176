/*
 * Saves a Hashtable tree as indented UTF-8 JSON and loads it back. Write streams into a ".tmp"
 * file beside the target and then moves it over the target, so a failed write leaves the old file
 * in place. WriteValue and ReadValue recurse through the tree in step: each table becomes an
 * object, each list an array, and each scalar a JSON value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

/// <summary>
/// Plain JSON form of a Hashtable tree on disk: tables become objects, lists arrays; numbers come
/// back as long or double, and floats are written through double so they read back exactly.
/// </summary>
public static class HashTableJson
{
	public static void Write(string path, Hashtable table)
	{
		string temp = path + ".tmp";
		using (FileStream stream = File.Create(temp))
		{
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
			{
				WriteValue(writer, table);
			}
		}
		// Replaces the old file only once the new one is complete.
		File.Move(temp, path, true);
	}

	public static Hashtable Read(string path)
	{
		using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
		{
			// A file whose root is not a JSON object gives null.
			return ReadValue(document.RootElement) as Hashtable;
		}
	}

	private static void WriteValue(Utf8JsonWriter writer, object value)
	{
		if (value == null)
		{
			writer.WriteNullValue();
		}
		else if (value is Hashtable)
		{
			Hashtable table = (Hashtable)value;
			List<string> keys = new List<string>();
			foreach (object key in table.Keys)
			{
				keys.Add(key.ToString());
			}
			// Sorting the keys makes the same table write the same text, whatever its hash order.
			keys.Sort(StringComparer.Ordinal);
			writer.WriteStartObject();
			foreach (string key in keys)
			{
				writer.WritePropertyName(key);
				WriteValue(writer, table[key]);
			}
			writer.WriteEndObject();
		}
		else if (value is string)
		{
			writer.WriteStringValue((string)value);
		}
		else if (value is bool)
		{
			writer.WriteBooleanValue((bool)value);
		}
		else if (value is IList)
		{
			writer.WriteStartArray();
			foreach (object item in (IList)value)
			{
				WriteValue(writer, item);
			}
			writer.WriteEndArray();
		}
		else if (value is float || value is double)
		{
			double number = Convert.ToDouble(value);
			if (double.IsFinite(number))
			{
				writer.WriteNumberValue(number);
			}
			else
			{
				// Infinity and NaN have no JSON number form, so they are written as strings. Read
				// gives them back as strings, not doubles.
				writer.WriteStringValue(number.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
		}
		else
		{
			// Every other value, such as an int 5 or an enum, goes through Convert.ToInt64 and is
			// written as the whole number 5.
			writer.WriteNumberValue(Convert.ToInt64(value));
		}
	}

	private static object ReadValue(JsonElement element)
	{
		switch (element.ValueKind)
		{
		case JsonValueKind.Object:
			Hashtable table = new Hashtable();
			foreach (JsonProperty property in element.EnumerateObject())
			{
				table[property.Name] = ReadValue(property.Value);
			}
			return table;
		case JsonValueKind.Array:
			ArrayList list = new ArrayList();
			foreach (JsonElement item in element.EnumerateArray())
			{
				list.Add(ReadValue(item));
			}
			return list;
		case JsonValueKind.String:
			return element.GetString();
		case JsonValueKind.Number:
			long whole;
			// "3" reads back as long 3, while "3.5" or "1e30" fall through to a double.
			if (element.TryGetInt64(out whole))
			{
				return whole;
			}
			return element.GetDouble();
		case JsonValueKind.True:
			return true;
		case JsonValueKind.False:
			return false;
		default:
			// JSON null, and any other kind, reads as null.
			return null;
		}
	}
}

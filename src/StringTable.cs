/*
 * Loads a CSV string table into a static dictionary, keeping the column for the system language,
 * and serves lookups by key without regard to case. The object survives scene loads. A later Awake
 * clears and reloads the shared table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class StringTable : MonoBehaviour {
	
	private static readonly IDictionary<string, string> m_table = new Dictionary<string, string>();
	
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
		// Column 0 holds keys and columns 1 to 5 hold languages. Any language not listed falls
		// back to column 1.
		int idx = GetCurrentLanguageIndex();
		
		m_table.Clear();
		
		TextAsset file = (TextAsset) Resources.Load("Localisation/Text/StringTable.csv", typeof(TextAsset));
		
		if(file == null)
		{
			Debug.LogError("String file not found");
			return;
		}
		
		using(StringReader reader = new StringReader(file.text))
		{
			string header = reader.ReadLine(); // don't need the first line
			string line = "";
			
			while((line = reader.ReadLine()) != null)
			{
				// Splits on every comma with no quote handling, so a comma inside the text shifts
				// the later columns.
				string[] ss = line.Split(","[0]);
				
				// Rows with too few fields are skipped. For example, language index 4 needs at
				// least 5 fields.
				if(ss.Length > idx && ss[0] != null && ss[idx] != null)
				{
					string key = ss[0].ToLower();
					
					// When a key repeats, the first row with it is kept and later ones are
					// skipped.
					if(m_table.ContainsKey(key))
					{
						Debug.LogWarning(string.Format("Duplicate key '{1}' in language file '{0}' detected.", file.text, ss[0]));
						continue;
					}
					
					m_table.Add(key, ss[idx]);
				}
			}
		}
	}
	
	private int GetCurrentLanguageIndex()
	{	
		switch(Application.systemLanguage)
		{
		case SystemLanguage.English:
			return 1;
		case SystemLanguage.French:
			return 2;
		case SystemLanguage.Italian:
			return 3;
		case SystemLanguage.German:
			return 4;
		case SystemLanguage.Spanish:
			return 5;
		default:
			return 1;
		}		
	}
	
	public static string GetString(string stringID)
	{
		// ToLower matches the lower-cased keys stored in Awake.
		string key = stringID.ToLower();
		// A missing key returns this message rather than null, so callers get a string back.
		string str = string.Format("Couldn't find key '{0}' in dictionary.", stringID);
		
		if(m_table.ContainsKey(key))
		{
			str = m_table[key];
		}
		
		return str;
	}
}

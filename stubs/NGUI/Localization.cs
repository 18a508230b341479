// Stands in for NGUI's Localization: texts by key for the current language, from the key table Resources/Localization.csv
// (first row "KEY,English [EN],Polish [PL],...", then one row per key; quoted fields may hold commas, quotes ("") and line breaks).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, List<string>> mTable;
	static List<string> mLanguages;
	static string mLanguage;
	static int mColumn = 1;

	/// The current language, by its column name (kept in PlayerPrefs "Language"); an unknown one reads the first language's column.
	/// Setting it relocalizes the scene's UILocalize labels.
	public static string language
	{
		get { Load(); return mLanguage; }
		set
		{
			Load();
			mLanguage = value;
			PlayerPrefs.SetString("Language", value);
			int i = mLanguages.IndexOf(value);
			mColumn = i > 0 ? i : 1;
			foreach (Object l in Object.FindObjectsOfType(typeof(UILocalize))) ((UILocalize)l).SendMessage("OnLocalize");
		}
	}

	public static bool Exists(string key)
	{
		Load();
		return mTable.ContainsKey(key);
	}

	/// The key's text in the current language (the first language's when empty); a missing key gives the key itself.
	public static string Get(string key)
	{
		Load();
		if (!mTable.TryGetValue(key, out List<string> row)) return key;
		if (mColumn < row.Count && row[mColumn].Length > 0) return row[mColumn];
		return row.Count > 1 ? row[1] : key;
	}

	static void Load()
	{
		if (mTable != null) return;
		mTable = new Dictionary<string, List<string>>();
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		List<List<string>> rows = asset != null ? ParseCsv(asset.text) : new List<List<string>>();
		mLanguages = rows.Count > 0 ? rows[0] : new List<string> { "KEY" };
		for (int i = 1; i < rows.Count; i++)
			if (rows[i].Count > 0 && rows[i][0].Length > 0) mTable[rows[i][0]] = rows[i];
		if (mLanguage == null) mLanguage = mLanguages.Count > 1 ? mLanguages[1] : null;
	}

	static List<List<string>> ParseCsv(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"') field.Append(c);
				else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
				else quoted = false;
			}
			else if (c == '"') quoted = true;
			else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
			else if (c == '\n')
			{
				row.Add(field.ToString());
				field.Clear();
				rows.Add(row);
				row = new List<string>();
			}
			else if (c != '\r') field.Append(c);
		}
		if (field.Length > 0 || row.Count > 0) { row.Add(field.ToString()); rows.Add(row); }
		return rows;
	}
}

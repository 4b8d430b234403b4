// Stand-in for NGUI's Localization: texts by key and language, loaded from a CSV whose first row is "KEY,lang1,lang2,...".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Localization
{
	static string[] mLanguages = new string[0];
	static Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
	static int mIndex = -1;
	static bool mBuiltIn;

	public static string[] knownLanguages { get { LoadBuiltIn(); return mLanguages; } }

	// Until a dictionary is loaded, NGUI reads the built-in one: the "Localization" text asset in Resources.
	static void LoadBuiltIn()
	{
		if (mBuiltIn || mLanguages.Length > 0) return;
		mBuiltIn = true;
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		if (asset != null) LoadCSV(asset.bytes);
	}

	// A loaded language is kept in PlayerPrefs "Language" and chosen again on the next load; otherwise the first
	// loaded language. Setting a language that is not loaded is ignored.
	public static string language
	{
		get { LoadBuiltIn(); return mIndex >= 0 ? mLanguages[mIndex] : null; }
		set
		{
			LoadBuiltIn();
			int i = Array.IndexOf(mLanguages, value);
			if (i < 0) return;
			mIndex = i;
			PlayerPrefs.SetString("Language", value);
		}
	}

	// Replaces the loaded dictionary (the game never merges).
	public static bool LoadCSV(byte[] bytes, bool merge = false)
	{
		List<List<string>> rows = ParseCsv(Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'));
		if (rows.Count == 0 || rows[0].Count < 2) return false;

		List<string> header = rows[0];
		int count = header.Count - 1;
		while (count > 0 && header[count].Trim().Length == 0) count--;

		string current = language;
		mDictionary.Clear();
		List<string> langs = new List<string>();
		int[] column = new int[count];
		for (int c = 0; c < count; c++)
		{
			string name = header[c + 1].Trim();
			int idx = langs.IndexOf(name);
			if (idx < 0)
			{
				langs.Add(name);
				idx = langs.Count - 1;
			}
			column[c] = idx;
		}
		mLanguages = langs.ToArray();

		for (int r = 1; r < rows.Count; r++)
		{
			List<string> row = rows[r];
			string key = row[0].Trim();
			if (key.Length == 0) continue;
			string[] vals;
			if (!mDictionary.TryGetValue(key, out vals))
			{
				vals = new string[mLanguages.Length];
				mDictionary[key] = vals;
			}
			for (int c = 0; c < count; c++)
				vals[column[c]] = c + 1 < row.Count ? row[c + 1] : "";
		}

		mIndex = Array.IndexOf(mLanguages, current ?? PlayerPrefs.GetString("Language", ""));
		if (mIndex < 0) mIndex = mLanguages.Length > 0 ? 0 : -1;
		return true;
	}

	// The text for the key in the current language (the first language's if that cell is empty); the key itself when missing.
	public static string Get(string key, bool warnIfMissing = true)
	{
		LoadBuiltIn();
		string[] vals;
		if (key != null && mIndex >= 0 && mDictionary.TryGetValue(key, out vals))
		{
			string s = vals[mIndex];
			if (string.IsNullOrEmpty(s)) s = vals[0];
			if (s != null) return s;
		}
		return key;
	}

	internal static void Clear()
	{
		mLanguages = new string[0];
		mDictionary.Clear();
		mIndex = -1;
		mBuiltIn = false;
	}

	// Rows of fields; quoted fields may hold commas, line breaks and doubled quotes.
	static List<List<string>> ParseCsv(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		bool fieldStarted = false;

		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"')
					{
						field.Append('"');
						i++;
					}
					else quoted = false;
				}
				else field.Append(c);
			}
			else if (c == '"' && field.Length == 0) { quoted = true; fieldStarted = true; }
			else if (c == ',') { row.Add(field.ToString()); field.Clear(); fieldStarted = false; }
			else if (c == '\r') { }
			else if (c == '\n')
			{
				row.Add(field.ToString());
				field.Clear();
				fieldStarted = false;
				AddRow(rows, row);
				row = new List<string>();
			}
			else { field.Append(c); fieldStarted = true; }
		}
		if (fieldStarted || field.Length > 0 || row.Count > 0)
		{
			row.Add(field.ToString());
			AddRow(rows, row);
		}
		return rows;
	}

	static void AddRow(List<List<string>> rows, List<string> row)
	{
		if (row.Any(f => f.Length > 0)) rows.Add(row);
	}
}

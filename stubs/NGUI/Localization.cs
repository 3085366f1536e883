// Stand-in for NGUI: NGUITools.AddChild and the CSV-driven Localization.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = UnityEngine.Object.Instantiate(prefab);
		if (parent)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			// Rotation keeps the instantiated value in this stub, whereas NGUI also resets the
			// child's localRotation to identity.
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}
}

public static class Localization
{
	/// <summary>
	/// A plain field in this stub: setting it only changes what later Get calls return, with none
	/// of NGUI's OnLocalize broadcast.
	/// </summary>
	public static string language = "English";
	static string[] languages;
	static Dictionary<string, string[]> texts;

	public static string Get(string key)
	{
		if (texts == null) Load();
		// A language without a column shows the file's first language.
		int col = Math.Max(Array.IndexOf(languages, language), 1);
		string[] row;
		return key != null && texts.TryGetValue(key, out row) && col < row.Length && row[col] != "" ? row[col] : key;
	}

	// Resources/Localization.txt: header "KEY,English,Korean", then a row a key.
	static void Load()
	{
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		List<string[]> rows = Parse(asset ? asset.text : "");
		languages = rows.Count > 0 ? rows[0] : new string[0];
		texts = new Dictionary<string, string[]>();
		for (int i = 1; i < rows.Count; i++)
			if (rows[i][0] != "") texts[rows[i][0]] = rows[i];
	}

	static List<string[]> Parse(string text)
	{
		List<string[]> rows = new List<string[]>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i <= text.Length; i++)
		{
			char c = i < text.Length ? text[i] : '\n';
			if (quoted)
			{
				if (c != '"') field.Append(c);
				else if (i + 1 < text.Length && text[i + 1] == '"') field.Append(text[++i]);
				else quoted = false;
			}
			else if (c == '"') quoted = true;
			else if (c == ',' || c == '\n')
			{
				row.Add(field.ToString().Replace("\\n", "\n"));
				field.Clear();
				if (c != '\n') continue;
				if (row.Count > 1 || row[0] != "") rows.Add(row.ToArray());
				row.Clear();
			}
			else if (c != '\r') field.Append(c);
		}
		return rows;
	}
}

// Plain stand-in for NGUI, written from this project's calls.
// Localization over data/Localization.csv beside the build output (header KEY,<language>...), and UILocalize.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class Localization
{
	static string[] languages;
	static Dictionary<string, string[]> table;
	internal static event Action changed;

	static Localization()
	{
		EngineHost.resetListeners += () => changed = null;
	}

	public static string[] knownLanguages
	{
		get
		{
			Load();
			return languages;
		}
	}

	public static string language
	{
		get
		{
			string current = PlayerPrefs.GetString("Language", "");
			return Array.IndexOf(knownLanguages, current) >= 0 ? current : languages[0];
		}
		set
		{
			if (Array.IndexOf(knownLanguages, value) >= 0 && value != language)
			{
				PlayerPrefs.SetString("Language", value);
				// Labels hear of a language change through this event. NGUI instead broadcasts an
				// OnLocalize message, which its UILocalize answers.
				if (changed != null)
				{
					changed();
				}
			}
		}
	}

	public static string Get(string key)
	{
		int column = Array.IndexOf(knownLanguages, language) + 1;
		string[] row;
		if (key != null && table.TryGetValue(key, out row) && column < row.Length && row[column] != "")
		{
			return row[column];
		}
		return key;
	}

	static void Load()
	{
		if (table != null)
		{
			return;
		}
		table = new Dictionary<string, string[]>();
		languages = new string[] { "English" };
		// The table is read from a file beside the build output, whereas NGUI loads a Localization
		// text asset through Resources.
		string path = Path.Combine(AppContext.BaseDirectory, "data", "Localization.csv");
		if (!File.Exists(path))
		{
			return;
		}
		List<string[]> rows = ReadCsv(File.ReadAllText(path));
		if (rows.Count > 0 && rows[0].Length > 1)
		{
			languages = rows[0][1..];
		}
		for (int i = 1; i < rows.Count; i++)
		{
			if (rows[i][0] != "")
			{
				table[rows[i][0]] = rows[i];
			}
		}
	}

	static List<string[]> ReadCsv(string text)
	{
		List<string[]> rows = new List<string[]>();
		List<string> row = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i <= text.Length; i++)
		{
			char c = i < text.Length ? text[i] : '\n';
			if (quoted)
			{
				if (c != '"')
				{
					cell.Append(c);
				}
				else if (i + 1 < text.Length && text[i + 1] == '"')
				{
					cell.Append(c);
					i++;
				}
				else
				{
					quoted = false;
				}
			}
			else if (c == '"')
			{
				quoted = true;
			}
			else if (c == ',' || c == '\n')
			{
				row.Add(cell.ToString());
				cell.Clear();
				if (c == '\n')
				{
					rows.Add(row.ToArray());
					row.Clear();
				}
			}
			else if (c != '\r')
			{
				cell.Append(c);
			}
		}
		return rows;
	}
}

public class UILocalize : MonoBehaviour
{
	public string key;

	protected void OnEnable()
	{
		Localization.changed += Apply;
		Apply();
	}

	protected void Start()
	{
		Apply();
	}

	protected void OnDisable()
	{
		Localization.changed -= Apply;
	}

	void Apply()
	{
		UILabel label = GetComponent<UILabel>();
		if (label != null && !string.IsNullOrEmpty(key))
		{
			label.text = Localization.Get(key);
		}
	}
}

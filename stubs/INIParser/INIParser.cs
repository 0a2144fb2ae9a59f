// Stand-in for the INIParser INI reader/writer: [section], key=value, ';'/'#' comments, first entry wins, invariant culture; Close writes a changed file and releases what was read.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public class INIParser
{
	private readonly Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();
	private string path;
	private bool changed;

	public void Open(TextAsset asset)
	{
		Load(asset == null ? string.Empty : asset.text);
		path = null;
	}

	public void Open(string path)
	{
		if (!File.Exists(path))
		{
			File.WriteAllText(path, string.Empty);
		}
		Load(File.ReadAllText(path));
		this.path = path;
	}

	public void Close()
	{
		if (path != null && changed)
		{
			File.WriteAllText(path, ToText());
		}
		path = null;
		changed = false;
		sections.Clear();
	}

	public bool IsSectionExists(string section)
	{
		return sections.ContainsKey(section);
	}

	public bool IsKeyExists(string section, string key)
	{
		return Find(section, key) != null;
	}

	public string[] GetKeys()
	{
		return sections.Keys.ToArray();
	}

	public string ReadValue(string section, string key, string defaultValue)
	{
		return Find(section, key) ?? defaultValue;
	}

	public int ReadValue(string section, string key, int defaultValue)
	{
		return int.TryParse(Find(section, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
	}

	public double ReadValue(string section, string key, double defaultValue)
	{
		return double.TryParse(Find(section, key), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : defaultValue;
	}

	public bool ReadValue(string section, string key, bool defaultValue)
	{
		return ReadValue(section, key, defaultValue ? 1 : 0) != 0;
	}

	public void WriteValue(string section, string key, int value)
	{
		if (!sections.TryGetValue(section, out Dictionary<string, string> keys))
		{
			keys = new Dictionary<string, string>();
			sections.Add(section, keys);
		}
		keys[key] = value.ToString(CultureInfo.InvariantCulture);
		changed = true;
	}

	private string Find(string section, string key)
	{
		return sections.TryGetValue(section, out Dictionary<string, string> keys) && keys.TryGetValue(key, out string value) ? value : null;
	}

	private void Load(string text)
	{
		sections.Clear();
		changed = false;
		Dictionary<string, string> current = null;
		foreach (string raw in text.Split('\n'))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line[0] == ';' || line[0] == '#')
			{
				continue;
			}
			if (line[0] == '[' && line[line.Length - 1] == ']')
			{
				string name = line.Substring(1, line.Length - 2).Trim();
				if (!sections.TryGetValue(name, out current))
				{
					current = new Dictionary<string, string>();
					sections.Add(name, current);
				}
				continue;
			}
			int equals = line.IndexOf('=');
			if (current != null && equals > 0)
			{
				current.TryAdd(line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim());
			}
		}
	}

	private string ToText()
	{
		StringBuilder text = new StringBuilder();
		foreach (KeyValuePair<string, Dictionary<string, string>> section in sections)
		{
			text.Append('[').Append(section.Key).Append("]\n");
			foreach (KeyValuePair<string, string> pair in section.Value)
			{
				text.Append(pair.Key).Append('=').Append(pair.Value).Append('\n');
			}
		}
		return text.ToString();
	}
}

// Stand-in for the game server's copy of the game tables: reads the same CSV files the game loads (Resources/Data/CSV).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SAServer
{
	/// <summary>
	/// The tables the rules use, read from Resources/Data/CSV/&lt;table&gt;.csv (first row = column keys).
	/// A missing table reads as empty and the rules fall back to plain values.
	/// </summary>
	public class Tables
	{
		readonly string m_Dir;
		readonly Dictionary<string, List<Dictionary<string, string>>> m_Cache = new Dictionary<string, List<Dictionary<string, string>>>();
		readonly Dictionary<string, float> m_Config = new Dictionary<string, float>();

		public Tables(string resourcesDir)
		{
			m_Dir = null == resourcesDir ? null : Path.Combine(resourcesDir, "Data", "CSV");
			foreach(Dictionary<string, string> row in Rows("SACSVConfig"))
			{
				float v;
				string name = Str(row, "name");
				if(false == string.IsNullOrEmpty(name) && float.TryParse(Str(row, "value"), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
					m_Config[name] = v;
			}
		}

		public float Config(string name, float def)
		{
			float v;
			return m_Config.TryGetValue(name, out v) ? v : def;
		}

		public List<Dictionary<string, string>> Rows(string table)
		{
			List<Dictionary<string, string>> rows;
			lock(m_Cache)
			{
				if(m_Cache.TryGetValue(table, out rows))
					return rows;
				rows = new List<Dictionary<string, string>>();
				string file = null == m_Dir ? null : Path.Combine(m_Dir, table + ".csv");
				if(null != file && File.Exists(file))
				{
					List<List<string>> lines = Parse(File.ReadAllText(file, Encoding.UTF8));
					if(0 < lines.Count)
					{
						List<string> keys = lines[0];
						for(int i = 1; i < lines.Count; ++i)
						{
							if(1 == lines[i].Count && string.IsNullOrEmpty(lines[i][0]))
								continue;
							Dictionary<string, string> row = new Dictionary<string, string>();
							for(int k = 0; k < keys.Count; ++k)
								row[keys[k].Trim()] = k < lines[i].Count ? lines[i][k] : string.Empty;
							rows.Add(row);
						}
					}
				}
				m_Cache[table] = rows;
				return rows;
			}
		}

		public Dictionary<string, string> Find(string table, params string[] keyValues)
		{
			foreach(Dictionary<string, string> row in Rows(table))
			{
				bool match = true;
				for(int i = 0; i + 1 < keyValues.Length; i += 2)
				{
					if(Str(row, keyValues[i]) != keyValues[i + 1])
					{
						match = false;
						break;
					}
				}
				if(match)
					return row;
			}
			return null;
		}

		public List<int> Ids(string table)
		{
			List<int> ids = new List<int>();
			foreach(Dictionary<string, string> row in Rows(table))
			{
				int id = Int(row, "id");
				if(0 != id && false == ids.Contains(id))
					ids.Add(id);
			}
			return ids;
		}

		public static string Str(Dictionary<string, string> row, string key)
		{
			string v;
			return null != row && row.TryGetValue(key, out v) ? v.Trim() : string.Empty;
		}

		public static int Int(Dictionary<string, string> row, string key)
		{
			string s = Str(row, key);
			int v;
			if(int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
				return v;
			float f;
			if(float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
				return (int)f;
			return 0;
		}

		// Enum cells hold a number or a member name; names are mapped through the given list (index = value).
		public static int Enum(Dictionary<string, string> row, string key, string[] names, int firstValue)
		{
			string s = Str(row, key);
			int v;
			if(int.TryParse(s, out v))
				return v;
			for(int i = 0; i < names.Length; ++i)
			{
				if(string.Equals(names[i], s, StringComparison.OrdinalIgnoreCase))
					return firstValue + i;
			}
			return 0;
		}

		static List<List<string>> Parse(string text)
		{
			List<List<string>> lines = new List<List<string>>();
			List<string> line = new List<string>();
			StringBuilder cell = new StringBuilder();
			bool quoted = false;
			if(0 < text.Length && '\uFEFF' == text[0])
				text = text.Substring(1);
			for(int i = 0; i < text.Length; ++i)
			{
				char c = text[i];
				if(quoted)
				{
					if('"' == c)
					{
						if(i + 1 < text.Length && '"' == text[i + 1])
						{
							cell.Append('"');
							++i;
						}
						else
						{
							quoted = false;
						}
					}
					else
					{
						cell.Append(c);
					}
				}
				else if('"' == c)
				{
					quoted = true;
				}
				else if(',' == c)
				{
					line.Add(cell.ToString());
					cell.Clear();
				}
				else if('\n' == c || '\r' == c)
				{
					if('\r' == c && i + 1 < text.Length && '\n' == text[i + 1])
						++i;
					line.Add(cell.ToString());
					cell.Clear();
					lines.Add(line);
					line = new List<string>();
				}
				else
				{
					cell.Append(c);
				}
			}
			if(0 < cell.Length || 0 < line.Count)
			{
				line.Add(cell.ToString());
				lines.Add(line);
			}
			return lines;
		}
	}
}

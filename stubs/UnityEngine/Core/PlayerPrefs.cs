// Stand-in for the Unity engine (PlayerPrefs): typed key/value pairs kept in a JSON file (env SA_PREFS, default prefs.json under Application.dataRoot), written on Save and at shutdown.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Keeps typed preference values in one in-memory dictionary that is read from the JSON file on
	/// first use and guarded by one lock. Each entry stores a type tag and an invariant-culture
	/// string. A read returns a value only when the stored tag matches the type asked for. A file
	/// that can't be read gives an empty store with a warning. Save writes a temporary file and
	/// then moves it over the target.
	/// </summary>
	public class PlayerPrefsException : Exception
	{
		public PlayerPrefsException(string error) : base(error) { }
	}

	public static class PlayerPrefs
	{
		sealed class Entry
		{
			public string type { get; set; }
			public string value { get; set; }
		}

		static readonly object s_lock = new object();
		static Dictionary<string, Entry> s_data;
		static string s_path;

		/// <summary>The file the prefs are kept in; setting it drops what is in memory and reads the new file.</summary>
		public static string filePath
		{
			get
			{
				if (s_path == null)
				{
					string env = Environment.GetEnvironmentVariable("SA_PREFS");
					s_path = string.IsNullOrEmpty(env) ? Path.Combine(Application.dataRoot, "prefs.json") : env;
				}
				return s_path;
			}
			set
			{
				lock (s_lock)
				{
					s_path = value;
					s_data = null;
				}
			}
		}

		static Dictionary<string, Entry> Data
		{
			get
			{
				if (s_data == null)
				{
					s_data = new Dictionary<string, Entry>();
					try
					{
						if (File.Exists(filePath))
						{
							Dictionary<string, Entry> d = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(filePath));
							if (d != null)
								s_data = d;
						}
					}
					catch (Exception e)
					{
						Debug.LogWarning("PlayerPrefs: can't read " + filePath + ": " + e.Message);
					}
				}
				return s_data;
			}
		}

		static void Set(string key, string type, string value)
		{
			if (key == null)
				throw new ArgumentNullException("key");
			lock (s_lock)
			{
				Data[key] = new Entry { type = type, value = value };
			}
		}

		static string Get(string key, string type)
		{
			if (key == null)
				return null;
			lock (s_lock)
			{
				Entry e;
				if (Data.TryGetValue(key, out e) && e.type == type)
					return e.value;
				return null;
			}
		}

		public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v = Get(key, "int");
			int r;
			return v != null && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out r) ? r : defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			string v = Get(key, "float");
			float r;
			return v != null && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out r) ? r : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			return Get(key, "string") ?? defaultValue;
		}

		public static bool HasKey(string key)
		{
			if (key == null)
				return false;
			lock (s_lock)
			{
				return Data.ContainsKey(key);
			}
		}

		public static void DeleteKey(string key)
		{
			if (key == null)
				return;
			lock (s_lock)
			{
				Data.Remove(key);
			}
		}

		public static void DeleteAll()
		{
			lock (s_lock)
			{
				Data.Clear();
			}
		}

		public static void Save()
		{
			lock (s_lock)
			{
				try
				{
					string dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
					if (!string.IsNullOrEmpty(dir))
						Directory.CreateDirectory(dir);
					string tmp = filePath + ".tmp";
					File.WriteAllText(tmp, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
					File.Move(tmp, filePath, true);
				}
				catch (Exception e)
				{
					Debug.LogWarning("PlayerPrefs: can't write " + filePath + ": " + e.Message);
				}
			}
		}
	}
}

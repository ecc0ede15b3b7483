// Stand-in for NGUI (Localization, UILocalize): reads NGUI's localization CSV (first row KEY then one column per language), picks a column by language and gives each key's text; UILocalize puts it on its label.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	public delegate byte[] LoadFunction(string path);
	public delegate void OnLocalizeNotification();

	public static LoadFunction loadFunction;
	public static OnLocalizeNotification onLocalize;
	public static bool localizationHasBeenSet = false;

	static string[] g_languages = null;
	static Dictionary<string, string[]> g_dictionary = new Dictionary<string, string[]>();
	static string g_language;
	static int g_languageIndex = -1;

	// key -> one value per known language.
	public static Dictionary<string, string[]> dictionary
	{
		get
		{
			if (!localizationHasBeenSet) LoadDictionary(PlayerPrefs.GetString("Language", "English"));
			return g_dictionary;
		}
		set
		{
			localizationHasBeenSet = null != value;
			g_dictionary = value ?? new Dictionary<string, string[]>();
		}
	}

	public static string[] knownLanguages
	{
		get
		{
			if (!localizationHasBeenSet) LoadDictionary(PlayerPrefs.GetString("Language", "English"));
			return g_languages;
		}
	}

	// The selected language (kept in PlayerPrefs "Language"); setting it picks that column and tells the UI.
	public static string language
	{
		get
		{
			if (string.IsNullOrEmpty(g_language))
			{
				g_language = PlayerPrefs.GetString("Language", "English");
				LoadAndSelect(g_language);
			}
			return g_language;
		}
		set
		{
			if (g_language == value) return;
			g_language = value;
			LoadAndSelect(value);
		}
	}

	static bool LoadDictionary(string value)
	{
		if (localizationHasBeenSet) return true;
		byte[] bytes = null;
		if (null != loadFunction) bytes = loadFunction("Localization");
		if (null == bytes)
		{
			TextAsset asset = Resources.Load<TextAsset>("Localization");
			if (null != asset) bytes = asset.bytes;
		}
		localizationHasBeenSet = true;
		if (null != bytes) LoadCSV(bytes, false);
		return null != bytes;
	}

	static void LoadAndSelect(string value)
	{
		if (!string.IsNullOrEmpty(value) && !localizationHasBeenSet) LoadDictionary(value);
		SelectLanguage(value);
	}

	static void SelectLanguage(string value)
	{
		g_languageIndex = -1;
		if (null != g_languages && !string.IsNullOrEmpty(value))
		{
			for (int i = 0; i < g_languages.Length; ++i)
			{
				if (g_languages[i] == value) { g_languageIndex = i; break; }
			}
		}
		if (!string.IsNullOrEmpty(value)) PlayerPrefs.SetString("Language", value);
		if (null != onLocalize) onLocalize();
		UIRoot.Broadcast("OnLocalize");
	}

	public static bool LoadCSV(TextAsset asset, bool merge = false)
	{
		return null != asset && LoadCSV(asset.bytes, merge);
	}

	// Reads the CSV; with merge the rows are added to (and override) what is there, new languages become new columns.
	public static bool LoadCSV(byte[] bytes, bool merge = false)
	{
		if (null == bytes) return false;
		string text = Encoding.UTF8.GetString(bytes);
		if (0 < text.Length && '\uFEFF' == text[0]) text = text.Substring(1);
		List<List<string>> rows = ParseCSV(text);
		if (0 == rows.Count) return false;

		List<string> header = rows[0];
		if (2 > header.Count || "KEY" != header[0].Trim()) return false;

		if (!merge || null == g_languages)
		{
			g_dictionary = new Dictionary<string, string[]>();
			g_languages = new string[header.Count - 1];
			for (int i = 1; i < header.Count; ++i) g_languages[i - 1] = header[i].Trim();
			merge = false;
		}

		// Column of the file -> index in the known languages.
		int[] map = new int[header.Count - 1];
		for (int i = 1; i < header.Count; ++i)
		{
			string lang = header[i].Trim();
			int idx = System.Array.IndexOf(g_languages, lang);
			if (idx < 0)
			{
				idx = g_languages.Length;
				System.Array.Resize(ref g_languages, idx + 1);
				g_languages[idx] = lang;
				foreach (string k in new List<string>(g_dictionary.Keys))
				{
					string[] v = g_dictionary[k];
					System.Array.Resize(ref v, g_languages.Length);
					g_dictionary[k] = v;
				}
			}
			map[i - 1] = idx;
		}

		for (int r = 1; r < rows.Count; ++r)
		{
			List<string> row = rows[r];
			if (0 == row.Count || string.IsNullOrEmpty(row[0])) continue;
			string key = row[0];
			string[] values;
			if (!merge || !g_dictionary.TryGetValue(key, out values) || values.Length != g_languages.Length)
			{
				string[] old = merge && g_dictionary.TryGetValue(key, out values) ? values : null;
				values = new string[g_languages.Length];
				if (null != old) System.Array.Copy(old, values, System.Math.Min(old.Length, values.Length));
			}
			for (int c = 1; c < row.Count && c - 1 < map.Length; ++c) values[map[c - 1]] = row[c];
			g_dictionary[key] = values;
		}

		localizationHasBeenSet = true;
		if (!string.IsNullOrEmpty(g_language)) SelectLanguage(g_language);
		return true;
	}

	// Comma-separated fields; a quoted field may hold commas, line breaks and "" for a quote; \n in the text is a line break.
	static List<List<string>> ParseCSV(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false, rowHasData = false;

		for (int i = 0; i < text.Length; ++i)
		{
			char ch = text[i];
			if (quoted)
			{
				if ('"' == ch)
				{
					if (i + 1 < text.Length && '"' == text[i + 1]) { field.Append('"'); ++i; }
					else quoted = false;
				}
				else field.Append(ch);
				continue;
			}
			if ('"' == ch && 0 == field.Length) { quoted = true; rowHasData = true; }
			else if (',' == ch) { row.Add(field.ToString().Replace("\\n", "\n")); field.Length = 0; rowHasData = true; }
			else if ('\n' == ch || '\r' == ch)
			{
				if ('\r' == ch && i + 1 < text.Length && '\n' == text[i + 1]) ++i;
				if (rowHasData || 0 < field.Length) { row.Add(field.ToString().Replace("\\n", "\n")); rows.Add(row); }
				row = new List<string>();
				field.Length = 0;
				rowHasData = false;
			}
			else { field.Append(ch); rowHasData = true; }
		}
		if (rowHasData || 0 < field.Length) { row.Add(field.ToString().Replace("\\n", "\n")); rows.Add(row); }
		return rows;
	}

	public static bool Exists(string key)
	{
		return null != key && dictionary.ContainsKey(key);
	}

	// The key's text in the selected language (the first language when that one is not in the file); the key itself when there is none.
	public static string Get(string key)
	{
		if (string.IsNullOrEmpty(key)) return key;
		if (string.IsNullOrEmpty(g_language)) { string unused = language; }
		string[] vals;
		if (!dictionary.TryGetValue(key, out vals) || null == vals) return key;
		int idx = 0 <= g_languageIndex ? g_languageIndex : 0;
		if (idx < vals.Length && !string.IsNullOrEmpty(vals[idx])) return vals[idx];
		return key;
	}

	public static void Set(string key, string value)
	{
		if (null == key) return;
		int idx = 0 <= g_languageIndex ? g_languageIndex : 0;
		if (null == g_languages) g_languages = new string[] { string.IsNullOrEmpty(g_language) ? "English" : g_language };
		string[] vals;
		if (!g_dictionary.TryGetValue(key, out vals)) { vals = new string[g_languages.Length]; g_dictionary[key] = vals; }
		if (idx < vals.Length) vals[idx] = value;
	}
}

// Puts Localization.Get(key) on the UILabel (or UIInput / UISprite) of its object, on enable and on a language change.
// It sits on the widget it localizes (NGUI's requires a UIWidget): here a label, so a blank part made for a UILocalize field shows its text.
[RequireComponent(typeof(UILabel))]
public class UILocalize : MonoBehaviour
{
	public string key;

	bool m_started = false;

	// This project's NGUI: sets the key and shows its text at once.
	public string setKey
	{
		set
		{
			key = value;
			OnLocalize();
		}
	}

	public string value
	{
		set
		{
			if (string.IsNullOrEmpty(value)) return;
			UIWidget w = GetComponent<UIWidget>();
			UILabel lbl = w as UILabel;
			UISprite sp = w as UISprite;
			if (null != lbl)
			{
				UIInput input = NGUITools.FindInParents<UIInput>(lbl.gameObject);
				if (null != input && input.label == lbl) input.defaultText = value;
				else lbl.text = value;
			}
			else if (null != sp)
			{
				sp.spriteName = value;
			}
		}
	}

	protected virtual void OnEnable()
	{
		Localization.onLocalize -= OnLocalize;
		Localization.onLocalize += OnLocalize;
		if (m_started) OnLocalize();
	}

	protected virtual void OnDisable()
	{
		Localization.onLocalize -= OnLocalize;
	}

	protected virtual void OnDestroy()
	{
		Localization.onLocalize -= OnLocalize;
	}

	protected virtual void Start()
	{
		m_started = true;
		OnLocalize();
	}

	public void OnLocalize()
	{
		if (null == this) { Localization.onLocalize -= OnLocalize; return; }
		if (string.IsNullOrEmpty(key))
		{
			UILabel lbl = GetComponent<UILabel>();
			if (null != lbl) key = lbl.text;
		}
		if (!string.IsNullOrEmpty(key)) value = Localization.Get(key);
	}
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Base of every table (.csv) reader. The text is comma-separated; its first row holds the column
/// keys (matched exactly), and every following row is handed to the row callback as a
/// key -> text dictionary. A field may be quoted ("...") to hold commas, line breaks or JSON, with
/// a quote inside written twice (""). Blank rows are skipped.
/// The GetItem_* helpers read one cell: a missing column or an empty cell gives the type's zero
/// value ("" for text), and a cell that does not parse as the asked type throws FormatException.
/// </summary>
public class GCSVParser
{
	private Action<Dictionary<string, string>>	m_callbackRow	= null;
	private Action								m_callbackEnd	= null;
	private bool								m_IsLoaded		= false;

	public GCSVParser()
	{
	}

	/// <summary>
	/// True once a text has been read, until Release.
	/// </summary>
	public bool isLoaded
	{
		get { return m_IsLoaded; }
	}

	/// <summary>
	/// Marks the table unread, so the manager reads it again on its next use. Derived tables
	/// clear their own data and call this.
	/// </summary>
	public virtual void Release()
	{
		m_IsLoaded = false;
	}

	/// <summary>
	/// row is called once per data row; end, when given, once after the last row.
	/// </summary>
	public void SetCallback(Action<Dictionary<string, string>> row, Action end = null)
	{
		m_callbackRow = row;
		m_callbackEnd = end;
	}

	/// <summary>
	/// Reads a whole table text and feeds its rows to the callback.
	/// </summary>
	public void LoadString(string text)
	{
		m_IsLoaded = true;

		if (string.IsNullOrEmpty(text))
		{
			if (null != m_callbackEnd)
				m_callbackEnd();
			return;
		}

		List<List<string>> listRow = Split(text);
		if (0 < listRow.Count)
		{
			List<string> listKey = listRow[0];
			for (int k = 0; k < listKey.Count; ++k)
			{
				listKey[k] = listKey[k].Trim();
			}

			for (int i = 1; i < listRow.Count; ++i)
			{
				List<string> listCell = listRow[i];

				Dictionary<string, string> hashValue = new Dictionary<string, string>(listKey.Count);
				for (int k = 0; k < listKey.Count; ++k)
				{
					if (0 == listKey[k].Length)
						continue;
					hashValue[listKey[k]] = (k < listCell.Count) ? listCell[k] : string.Empty;
				}

				if (null != m_callbackRow)
				{
					try
					{
						m_callbackRow(hashValue);
					}
					catch (FormatException e)
					{
						throw new FormatException(string.Format("{0}: row {1}: {2}", GetType().Name, i + 1, e.Message), e);
					}
				}
			}
		}

		if (null != m_callbackEnd)
			m_callbackEnd();
	}

	/// <summary>
	/// Splits the text into rows of cells. Blank rows (no text in any cell) are dropped.
	/// </summary>
	private static List<List<string>> Split(string text)
	{
		List<List<string>> listRow = new List<List<string>>();
		List<string> listCell = new List<string>();
		StringBuilder sb = new StringBuilder();

		int i = 0, n = text.Length;
		// A byte order mark left at the front would become part of the first key.
		if (0 < n && '\uFEFF' == text[0])
			i = 1;

		bool IsQuoted = false;
		bool IsCellQuoted = false;

		for (; i < n; ++i)
		{
			char c = text[i];
			if (IsQuoted)
			{
				if ('"' == c)
				{
					if (i + 1 < n && '"' == text[i + 1])
					{
						sb.Append('"');
						++i;
					}
					else
					{
						IsQuoted = false;
					}
				}
				else
				{
					sb.Append(c);
				}
				continue;
			}

			switch (c)
			{
				case '"':
					// A quote opens a quoted part only at the start of a cell; elsewhere it is text.
					if (0 == sb.Length && false == IsCellQuoted)
					{
						IsQuoted = true;
						IsCellQuoted = true;
					}
					else
					{
						sb.Append(c);
					}
					break;
				case ',':
					listCell.Add(sb.ToString());
					sb.Length = 0;
					IsCellQuoted = false;
					break;
				case '\r':
					break;
				case '\n':
					listCell.Add(sb.ToString());
					sb.Length = 0;
					IsCellQuoted = false;
					_AddRow(listRow, listCell);
					listCell = new List<string>();
					break;
				default:
					sb.Append(c);
					break;
			}
		}

		if (0 < sb.Length || 0 < listCell.Count || IsCellQuoted)
		{
			listCell.Add(sb.ToString());
			_AddRow(listRow, listCell);
		}
		return listRow;
	}

	private static void _AddRow(List<List<string>> listRow, List<string> listCell)
	{
		for (int i = 0; i < listCell.Count; ++i)
		{
			if (0 < listCell[i].Trim().Length)
			{
				listRow.Add(listCell);
				return;
			}
		}
	}

	//------------------------------------------------------------------------------
	// Cell readers

	public string GetItem_Str(Dictionary<string, string> hashValue, string key)
	{
		string value = null;
		if (null != hashValue && hashValue.TryGetValue(key, out value) && null != value)
			return value;
		return string.Empty;
	}

	public int GetItem_Int(Dictionary<string, string> hashValue, string key)
	{
		string value = GetItem_Str(hashValue, key).Trim();
		if (0 == value.Length)
			return 0;

		int nOut = 0;
		if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out nOut))
			return nOut;

		// A whole number written with a decimal point ("3.0") is still read.
		double dOut = 0;
		if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out dOut)
			&& dOut == Math.Floor(dOut) && int.MinValue <= dOut && dOut <= int.MaxValue)
			return (int)dOut;

		throw new FormatException(string.Format("column '{0}': '{1}' is not an integer", key, value));
	}

	public float GetItem_Float(Dictionary<string, string> hashValue, string key)
	{
		string value = GetItem_Str(hashValue, key).Trim();
		if (0 == value.Length)
			return 0f;

		float fOut = 0f;
		if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out fOut))
			return fOut;

		throw new FormatException(string.Format("column '{0}': '{1}' is not a number", key, value));
	}

	/// <summary>
	/// true / false in any case, or a number (non-zero is true).
	/// </summary>
	public bool GetItem_Bool(Dictionary<string, string> hashValue, string key)
	{
		string value = GetItem_Str(hashValue, key).Trim();
		if (0 == value.Length)
			return false;

		bool IsOut = false;
		if (bool.TryParse(value, out IsOut))
			return IsOut;

		double dOut = 0;
		if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out dOut))
			return 0 != dOut;

		throw new FormatException(string.Format("column '{0}': '{1}' is not a bool", key, value));
	}

	/// <summary>
	/// By number or by member name; an empty cell or "0" gives the member of value 0.
	/// </summary>
	public T GetItem_Enum<T>(Dictionary<string, string> hashValue, string key) where T : struct
	{
		string value = GetItem_Str(hashValue, key).Trim();
		if (0 == value.Length)
			return (T)Enum.ToObject(typeof(T), 0);

		long lOut = 0;
		if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out lOut))
			return (T)Enum.ToObject(typeof(T), lOut);

		T eOut;
		if (Enum.TryParse<T>(value, false, out eOut) || Enum.TryParse<T>(value, true, out eOut))
			return eOut;

		throw new FormatException(string.Format("column '{0}': '{1}' is not a member of {2}", key, value, typeof(T).Name));
	}
}

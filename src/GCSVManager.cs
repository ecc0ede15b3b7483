using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the registered tables and reads each one when it is first asked for (Load(parser)), or
/// one at a time in registration order (Load()), e.g. during a loading screen.
/// </summary>
public class GCSVManager
{
	public enum E_DIRECTORY
	{
		/// <summary> path is a Resources path (no extension), loaded through GResources. </summary>
		Resources,
	}

	private class S_Table
	{
		public GCSVParser	parser;
		public string		path;
		public E_DIRECTORY	directory;
	}

	private List<S_Table>					m_listTable	= new List<S_Table>();
	private Dictionary<GCSVParser, S_Table>	m_hashTable	= new Dictionary<GCSVParser, S_Table>();

	/// <summary>
	/// Registers a table; registering the same parser again replaces its path.
	/// </summary>
	public void Add(GCSVParser parser, string path, E_DIRECTORY directory)
	{
		if (null == parser)
			return;

		S_Table table = null;
		if (false == m_hashTable.TryGetValue(parser, out table))
		{
			table = new S_Table();
			table.parser = parser;
			m_hashTable.Add(parser, table);
			m_listTable.Add(table);
		}
		table.path = path;
		table.directory = directory;
	}

	/// <summary>
	/// Reads the table unless it is already read (or unregistered).
	/// </summary>
	public void Load(GCSVParser parser)
	{
		S_Table table = null;
		if (null != parser && false == parser.isLoaded && m_hashTable.TryGetValue(parser, out table))
		{
			_Load(table);
		}
	}

	/// <summary>
	/// Reads the next unread table. True while unread tables remain after this one, so
	/// `while (Load()) {}` reads them all.
	/// </summary>
	public bool Load()
	{
		int i = 0;
		for (; i < m_listTable.Count; ++i)
		{
			if (false == m_listTable[i].parser.isLoaded)
			{
				_Load(m_listTable[i]);
				break;
			}
		}

		for (++i; i < m_listTable.Count; ++i)
		{
			if (false == m_listTable[i].parser.isLoaded)
				return true;
		}
		return false;
	}

	private void _Load(S_Table table)
	{
		string text = null;
		switch (table.directory)
		{
			case E_DIRECTORY.Resources:
				{
					TextAsset asset = GResources.Load<TextAsset>(table.path);
					if (null != asset)
						text = asset.text;
				}
				break;
		}

		if (null == text)
		{
			// The table is still marked read (empty), so a missing file is reported once.
			Debug.LogError(string.Format("GCSVManager: table not found: {0}", table.path));
		}
		table.parser.LoadString(text);
	}
}

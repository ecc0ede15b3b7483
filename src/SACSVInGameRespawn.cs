/*
 * Maps a respawn count to extra seconds, and remembers the largest count loaded so that higher
 * counts reuse the last row.
 */
using System.Collections.Generic;
using UnityEngine;

public class SACSVInGameRespawn : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int>		respawnCount;
		public GCryptValue<float>	addSec;
	}

	private Dictionary< int, S_Data >	m_hashList;
	public Dictionary<int, S_Data>		hashList { get { return m_hashList; } }
	private GCryptValue< int >			m_cvMaxRespawnCount;

    public SACSVInGameRespawn()
    {
        m_hashList	= new Dictionary< int, S_Data>();
        SetCallback(OnCallback, null);
    }

	~SACSVInGameRespawn()
    {
        Release();
    }

    public override void Release()
    {
        base.Release();
		m_hashList.Clear();
    }

	public void OnCallback(Dictionary< string, string > hashValue)
    {
		S_Data	data;
		data						= new S_Data();

		data.respawnCount.value		= GetItem_Int(hashValue, "respawn_count");
		data.addSec.value			= GetItem_Float(hashValue, "add_sec");

		m_hashList.Add( data.respawnCount.value, data );

		m_cvMaxRespawnCount.value	= Mathf.Max( m_cvMaxRespawnCount.value, data.respawnCount.value );
    }

	public float	GetData(int respawnCount)
	{
		// Clamps down to the largest loaded count, so with rows for 1 to 3 a count of 8 reads row
		// 3. A count with no row, such as a gap or a value below the first, returns 0.
		respawnCount				= Mathf.Min( respawnCount, m_cvMaxRespawnCount.value );
		S_Data	data;
		if(m_hashList.TryGetValue(respawnCount, out data))
			return data.addSec.value;

		return	0f;
	}
}

/*
 * Collects AI player names, one per CSV row, through the parser callback. MakeTable then copies
 * them into a draw pool, and GetData picks a name from that pool and removes it, so no name
 * repeats until MakeTable refills the pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SACSVAIPlayerName : GCSVParser {
    private List<string> m_listData;
    private List<string> m_listRandom;

    public SACSVAIPlayerName() {
        m_listData = new List<string>();
        m_listRandom = new List<string>();

        SetCallback(OnCallback);
    }
    
    ~SACSVAIPlayerName() {
        Release();
    }

    #region public-method
    public override void Release() {
        base.Release();
        m_listData.Clear();
        m_listRandom.Clear();
    }

    public void OnCallback(Dictionary<string, string> hashValue) {
        m_listData.Add(GetItem_Str(hashValue, "name"));
    }

    public void MakeTable() {
        m_listRandom.Clear();
        m_listRandom.AddRange(m_listData);
    }

    /// <summary>
    /// Reseeds Unity's shared random state, so the same seed on the same pool picks the same index;
    /// with three names, Range(0, 3) yields 0 to 2. MakeTable must have filled the pool, because
    /// indexing an empty list throws.
    /// </summary>
    public string GetData(int seed) {
        UnityEngine.Random.InitState(seed);

        int randIndex = UnityEngine.Random.Range(0, m_listRandom.Count);
        string strNick = m_listRandom[randIndex];
        
        m_listRandom.RemoveAt(randIndex);

        return strNick;
    }
    #endregion

}

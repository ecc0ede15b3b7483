/*
 * Holds the player's mailbox as S_Data records keyed by their string index, each field kept in a
 * GCryptValue and exposed through plain properties. Add inserts a record only when its index is
 * new, Remove drops one by index, and Destroy empties the whole box. hashList exposes the live
 * dictionary itself, not a copy built here.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

public class SAMailManager : GSingletonMono<SAMailManager>
{
    /// <summary>
    /// One mail entry; each property reads or writes the value held in its matching GCryptValue
    /// field.
    /// </summary>
    public class S_Data
    {
        GCryptValue<string> m_cvIndex;
        GCryptValue<int> m_cvID;
        GCryptValue<NetBase.E_ITEM> m_cvType;
        GCryptValue<int> m_cvArenaGrade;
        GCryptValue<int> m_cvBoxGrade;
        GCryptValue<int> m_cvItemID;
        GCryptValue<int> m_cvAmount;
        GCryptValue<DateTime> m_cvDestroyTime;

        public string index
        {
            get { return m_cvIndex.value; }
            set { m_cvIndex.value = value; }
        }

        public int id
        {
            get { return m_cvID.value; }
            set { m_cvID.value = value; }
        }

        public NetBase.E_ITEM type
        {
            get { return m_cvType.value; }
            set { m_cvType.value = value; }
        }

        public int arenaGrade
        {
            get { return m_cvArenaGrade.value; }
            set { m_cvArenaGrade.value = value; }
        }

        public int boxGrade
        {
            get { return m_cvBoxGrade.value; }
            set { m_cvBoxGrade.value = value; }
        }

        public int itemID
        {
            get { return m_cvItemID.value; }
            set { m_cvItemID.value = value; }
        }

        public int amount
        {
            get { return m_cvAmount.value; }
            set { m_cvAmount.value = value; }
        }

        public DateTime destroyTime
        {
            get { return m_cvDestroyTime.value; }
            set { m_cvDestroyTime.value = value; }
        }
    }


    Dictionary<string, S_Data> m_hashList = new Dictionary<string, S_Data>();


    public Dictionary<string, S_Data> hashList { get { return m_hashList; } }
    public int count { get { return m_hashList.Count; } }

    public void Destroy()
    {
        m_hashList.Clear();
    }

    public void Add(string index, int id, NetBase.E_ITEM type, int arenaGrade, int boxGrade, int itemID, int amount, DateTime destroyTime)
    {
        // A duplicate index is ignored, so the first record stays and none of its fields are
        // updated.
        if( m_hashList.ContainsKey(index) == true )
            return;

        S_Data data = new S_Data();
        data.index = index;
        data.id = id;
        data.type = type;
        data.arenaGrade = arenaGrade;
        // boxGrade is kept only for Box items and stored as 0 for every other type.
        data.boxGrade = (NetBase.E_ITEM.Box == type ? boxGrade : 0);
        data.itemID = itemID;
        data.amount = amount;
        data.destroyTime = destroyTime;
        m_hashList.Add(index, data);
    }

    public void Remove(string index)
    {
        // An unknown index does nothing; Dictionary.Remove just returns false.
        m_hashList.Remove(index);
    }
}

/*
 * Tracks the monsters spawned in play, keyed by index, pulling each from SAPlayManager's pool
 * using the prefab named in its SACSVManager monster row. New monsters take their index from
 * allocIndex, a counter kept in a GCryptValue that Destroy resets to 0. GetDataList and
 * AddDataList save and restore the set as SAData.S_Monster records holding id, hp, position and
 * rotation. Restoring first removes monsters missing from the data, then adds or updates the rest.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class SAMonsterManager
{
    GCryptValue<int> m_cvAllocIndex;
	Dictionary<int, SAObjectMonster> m_hashData = new Dictionary<int, SAObjectMonster>();

    public Dictionary<int, SAObjectMonster> hashData
    {
        get { return m_hashData; }
    }

    public int allocIndex
    {
        get { return m_cvAllocIndex.value; }
        set { m_cvAllocIndex.value = value; }
    }

    public void Destroy()
    {
        if (0 < m_hashData.Count)
        {
            var enm = m_hashData.GetEnumerator();
            while (enm.MoveNext())
            {
                if (null != enm.Current.Value)
                {
                    enm.Current.Value.Destroy();
                    GSingletonMono<SAPlayManager>.Inst.pool.Remove(enm.Current.Value.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
                }
            }
            m_hashData.Clear();
        }

        // Reset after clearing, so the next generated index starts at 1 again.
        this.allocIndex = 0;
    }

    public Dictionary<int, SAData.S_Monster> GetDataList()
    {
        Dictionary<int, SAData.S_Monster> hashDataList = new Dictionary<int, SAData.S_Monster>();

        var enm = m_hashData.GetEnumerator();
        while (enm.MoveNext())
        {
            if (null == enm.Current.Value)
                continue;

            SAData.S_Monster data = new SAData.S_Monster();
            data.index = enm.Current.Value.index;
            // The id comes from the monster's CSV row; on restore, Add uses it to pick the prefab.
            data.id = enm.Current.Value.csv.id.value;
            data.hp = enm.Current.Value.hp;

            data.pos = SAData.S_Vector3.Set(enm.Current.Value.tmCache.position);
            data.rot = SAData.S_Quaternion.Set(enm.Current.Value.tmCache.rotation);
            hashDataList.Add(enm.Current.Key, data);
        }
        return hashDataList;
    }

    public void AddDataList(Dictionary<int, SAData.S_Monster> hashData)
    {
        if (null == hashData || 0 == hashData.Count)
        {
            this.Destroy();
            return;
        }

        // Stale monsters are gathered first and removed after the loop, since Remove edits
        // m_hashData.
        List<SAObjectMonster> list = new List<SAObjectMonster>();

        var enm = m_hashData.GetEnumerator();
        while (enm.MoveNext())
        {
            if (false == hashData.ContainsKey(enm.Current.Key))
                list.Add(enm.Current.Value);
        }
        if (0 < list.Count)
        {
            for (int i = 0, max = list.Count; i < max; ++i)
            {
                this.Remove(list[i]);
            }
            list.Clear();
        }

        var enm_data = hashData.GetEnumerator();
        while (enm_data.MoveNext())
        {
            SAData.S_Monster monster_data = enm_data.Current.Value;
            // Saved indices are reused as given; allocIndex is not changed here.
            SAObjectMonster monster = this.Add(monster_data.index, monster_data.id, monster_data.pos.value, monster_data.rot.value);
            if (null != monster)
            {
                // Add sets hp to maxHP for a new monster, so the saved hp is applied afterwards to
                // override it.
                monster.hp = monster_data.hp;
            }
        }
    }
    
	public SAObjectMonster Add(int id, Vector3 pos, Quaternion rot)
	{
        // Pre-increment: with allocIndex at 0, the monster gets index 1 and the counter then holds
        // 1.
        int index = (++this.allocIndex);

        return this.Add(index, id, pos, rot);
    }

    public SAObjectMonster Add(int index, int id, Vector3 pos, Quaternion rot)
    {
        SAObjectMonster obj = this.Find(index);
        if (null == obj)
        {
            SACSVMonster.S_Data csvMonster = GSingleton<SACSVManager>.Inst.monster.GetData(id);
            // A row id of 0 is treated as no row, so an unknown id creates nothing and Add returns
            // null.
            if (0 != csvMonster.id.value)
            {
                obj = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectMonster>(csvMonster.prefab.value, false, GSingletonMono<SAPlayManager>.Inst.tmCache);
                if (null != obj)
                {
                    obj.index = index;

                    obj.csv = csvMonster;
                    obj.hp = obj.maxHP;

                    obj.enabled = true;
                    // Both the object and its AI component are enabled before the monster is
                    // registered.
                    obj.objectAI.enabled = true;
                    m_hashData.Add(index, obj);
                }
            }
        }
        if (null != obj)
        {
            // New and reused monsters alike are repositioned, activated and have their HP UI
            // shown.
            obj.tmCache.position = pos;
            obj.tmCache.rotation = rot;
            obj.gameObject.SetActive(true);
            obj.uiHP.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
        }

        return obj;
    }

    public void Remove(int index)
    {
        this.Remove(Find(index));
    }

    public void Remove(SAObjectMonster obj)
    {
        // There is no map-membership check: any non-null monster is destroyed and pooled, even one
        // that was never registered.
        if (null == obj)
            return;

        obj.Destroy();
        GSingletonMono<SAPlayManager>.Inst.pool.Remove(obj.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);

        obj.enabled = false;
        m_hashData.Remove(obj.index);
    }
    
    public SAObjectMonster Find(int index)
    {
        SAObjectMonster value = null;
        if (m_hashData.TryGetValue(index, out value))
        {
            if (null == value)
            {
                // Null entries are pruned on lookup.
                m_hashData.Remove(index);
                return null;
            }
            return value;
        }
        return null;
    }
}

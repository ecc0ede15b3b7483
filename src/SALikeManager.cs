/*
 * Keeps the like items currently spawned in play, keyed by an integer index, taking them from
 * SAPlayManager's pool under its tmCache transform and returning them there. GetDataList snapshots
 * each live item into an SAData.S_Like record, and AddDataList applies such a snapshot back. Items
 * absent from the snapshot are removed, and the rest are created or updated through Add. Find and
 * the removal paths keep m_hashData in step with the objects, dropping entries whose value has
 * become null.
 */
using UnityEngine;
using System.Collections.Generic;

public class SALikeManager
{
	Dictionary<int, SAObjectLike> m_hashData = new Dictionary<int, SAObjectLike>();
    /// <summary>
    /// Shared result buffer for FindList; each call clears and refills it, so a returned list
    /// changes on the next search.
    /// </summary>
    GList<SAObjectLike> m_listSearchItem = new GList<SAObjectLike>();


    public Dictionary<int, SAObjectLike> hashData
    {
        get { return m_hashData; }
    }

    /// <summary>
    /// Returns every non-null item to the pool, then empties the map in one Clear rather than
    /// removing entries during the enumeration.
    /// </summary>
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
    }

    public Dictionary<int, SAData.S_Like> GetDataList()
    {
        Dictionary<int, SAData.S_Like> hashDataList = new Dictionary<int, SAData.S_Like>();

        var enm = m_hashData.GetEnumerator();
        while (enm.MoveNext())
        {
            if (null == enm.Current.Value)
                continue;

            SAData.S_Like data = new SAData.S_Like();
            data.index = enm.Current.Value.index;
            data.point = enm.Current.Value.point;
            data.destroyTimestamp = enm.Current.Value.destroyTimestamp;

            // Position and rotation come from the live transform, so the snapshot holds where the
            // item is now, not where it was added.
            data.pos = SAData.S_Vector3.Set(enm.Current.Value.tmCache.position);
            data.rot = SAData.S_Quaternion.Set(enm.Current.Value.tmCache.rotation);
            hashDataList.Add(enm.Current.Key, data);
        }
        return hashDataList;
    }

    public void AddDataList(Dictionary<int, SAData.S_Like> hashData)
    {
        // A null or empty snapshot clears every item.
        if (null == hashData || 0 == hashData.Count)
        {
            this.Destroy();
            return;
        }

        // Removals are collected first and done after the enumeration, because Remove edits
        // m_hashData and changing a Dictionary while enumerating it throws.
        List<SAObjectLike> list = new List<SAObjectLike>();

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
            // The saved position is passed as both start and target, so a restored item has
            // beginPos equal to endPos.
            Add(enm_data.Current.Value.index, enm_data.Current.Value.pos.value, enm_data.Current.Value.pos.value, enm_data.Current.Value.rot.value, enm_data.Current.Value.point, enm_data.Current.Value.destroyTimestamp);
        }
    }

	public SAObjectLike Add(int index, Vector3 pos, Vector3 targetPos, Quaternion rot, int point, int destroyTimestamp)
	{
		// An item already stored under this index is reused. Only a new item gets index and point,
		// so a later call's point is ignored for existing items.
		SAObjectLike obj = this.Find(index);
		if (null == obj)
		{
			// If the pool returns null, nothing is stored and Add returns null.
			obj = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectLike>("Common/Prefabs/Item/item_like", false, GSingletonMono<SAPlayManager>.Inst.tmCache);
			if (null != obj)
			{
				obj.index = index;
				obj.point = point;

				obj.enabled = true;
				m_hashData.Add(index, obj);
			}
		}
		if (null != obj)
		{
            // Timestamp, start, target and transform are applied to both new and reused items.
            obj.destroyTimestamp = destroyTimestamp;
            obj.beginPos = pos;
            obj.endPos = targetPos;

            obj.tmCache.position = pos;
            obj.tmCache.rotation = rot;
            obj.gameObject.SetActive(true);
        }

        return obj;
	}

    public bool Remove(int index)
    {
        return this.Remove(Find(index));
    }

    public bool Remove(SAObjectLike obj)
    {
        // Only items still in the map are destroyed and pooled. Returns false otherwise, including
        // for null.
        if (null != obj && m_hashData.ContainsKey(obj.index))
        {
            obj.Destroy();
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(obj.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);

            obj.enabled = false;
            m_hashData.Remove(obj.index);
            return true;
        }
        return false;
    }

    public SAObjectLike Find(int index)
    {
        SAObjectLike value = null;
        if (m_hashData.TryGetValue(index, out value))
        {
            // A stored null is pruned so that later lookups and snapshots do not see it.
            if (null == value)
            {
                m_hashData.Remove(index);
                return null;
            }
            return value;
        }
        return null;
    }

    public GList<SAObjectLike> FindList(Vector3 pos, float distance)
    {
        m_listSearchItem.Clear();

        var enm = m_hashData.GetEnumerator();
        while (enm.MoveNext())
        {
            // Like the other loops, null or destroyed values are skipped.
            if (null == enm.Current.Value)
                continue;
            float distance_temp = (enm.Current.Value.tmCache.position - pos).magnitude;
            // The range is inclusive: an item exactly at distance is returned, with its measured
            // distance written to searchDistance.
            if (distance >= distance_temp)
            {
                enm.Current.Value.searchDistance = distance_temp;
                m_listSearchItem.Add(enm.Current.Value);
            }
        }

        return m_listSearchItem;
    }
}

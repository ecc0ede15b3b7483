/*
 * Tracks spawned weapon item objects by index, taking them from and returning them to the play
 * manager's pool. GetDataList turns the live items into serializable records. AddDataList syncs
 * the live set to such a snapshot: it first removes items whose keys are missing, then adds or
 * repositions the rest through Add. Remove and Destroy clean up each object before pooling it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 무기 아이템 총괄 관리 컨테이너
/// </summary>
public class SAWeaponItemManager
{
	// 데이터들
	private Dictionary<int, SAObjectWeaponItem> m_hashData = new Dictionary<int, SAObjectWeaponItem>();
	public Dictionary<int, SAObjectWeaponItem> hashData { get { return m_hashData; } }

	/// <summary>
	/// This one buffer is reused by FindRoomList, which clears it on each call, so a returned list
	/// is only valid until the next search.
	/// </summary>
	private GList<SAObjectWeaponItem> m_listSearchItem = new GList<SAObjectWeaponItem>();

	//------------------------------------------------------------------------------
	// 기능
	//------------------------------------------------------------------------------
	/// <summary>
	/// 리스트 풀리
	/// </summary>
	public void Destroy()
	{
		// 목록들 싸그리 없애주고
		if( 0 < m_hashData.Count )
		{
			// Each item is cleaned up and then returned to the pool under the play manager's
			// transform before the dictionary is cleared.
			var enumerator = m_hashData.GetEnumerator();
			while( enumerator.MoveNext() )
			{
				if( null == enumerator.Current.Value )
					continue;

				// 정리해주고
				enumerator.Current.Value.Destroy();
				// 회수
				GSingletonMono<SAPlayManager>.Inst.pool.Remove<SAObjectWeaponItem>( enumerator.Current.Value.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache );
			}

			// 날려버린다
			m_hashData.Clear();
		}
	}

	/// <summary>
	/// 데이터 얻어가기
	/// </summary>
	public Dictionary<int, SAData.S_WeaponItem> GetDataList()
	{
		Dictionary<int, SAData.S_WeaponItem> hashData = new Dictionary<int, SAData.S_WeaponItem>();

		var e = m_hashData.GetEnumerator();
		while( e.MoveNext() )
		{
			if( null == e.Current.Value )
				continue;

			SAData.S_WeaponItem stWeaponItem = new SAData.S_WeaponItem();
			stWeaponItem.index = e.Current.Value.index;
			stWeaponItem.itemID = e.Current.Value.csv.id.value;
			stWeaponItem.posIndex = e.Current.Value.posIndex;
			stWeaponItem.pos = SAData.S_Vector3.Set( e.Current.Value.tmCache.position );
			stWeaponItem.rot = SAData.S_Quaternion.Set( e.Current.Value.tmCache.rotation );

			hashData.Add( e.Current.Key, stWeaponItem );
		}

		return hashData;
	}

	/// <summary>
	/// 데이터 추가
	/// </summary>
	public void AddDataList(Dictionary<int, SAData.S_WeaponItem> hashData)
	{
		// A null or empty snapshot means no items should exist, so everything is destroyed.
		if( null == hashData || 0 == hashData.Count )
		{
			Destroy();
			return;
		}

		// 현재 있는 리스트에서 없어진 놈들 정리해주고
		var listRemove = new List<SAObjectWeaponItem>();
		{
			// Removals are gathered first because Remove changes m_hashData, and a dictionary
			// cannot be changed while it is being enumerated.
			var e = m_hashData.GetEnumerator();
			while( e.MoveNext() )
			{
				if( hashData.ContainsKey( e.Current.Key ) )
					continue;

				listRemove.Add( e.Current.Value );
			}
			if( 0 < listRemove.Count )
			{
				for( int i = 0; i < listRemove.Count; i++ )
				{
					Remove( listRemove[i] );
				}

				listRemove.Clear();
			}
		}

		// 추가해주기
		{
			var e = hashData.GetEnumerator();
			while( e.MoveNext() )
			{
				// The saved position is passed as both start and target, so the item stays still.
				// The saved rotation is not used, because Add resets the rotation to identity.
				Add( e.Current.Value.index, e.Current.Value.pos.value, e.Current.Value.pos.value, e.Current.Value.itemID, e.Current.Value.posIndex );
			}
		}
	}

	/// <summary>
	/// 추가
	/// </summary>
	public SAObjectWeaponItem Add(int index, Vector3 pos, Vector3 target, int itemID, int posIndex)
	{
		// An existing item is reused and only repositioned. A new one is taken from the pool using
		// the prefab of its CSV row; if the pool returns null, nothing is stored and null is
		// returned.
		var item = Find( index );
		if( null == item )
		{
			var csv = GSingleton<SACSVManager>.Inst.inGameItem.GetData( itemID );
			item = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectWeaponItem>( csv.prefab.value, false, GSingletonMono<SAPlayManager>.Inst.tmCache );
			if( null != item )
			{
				item.enabled = true;
				item.index = index;
				item.csv = csv;

				m_hashData.Add( index, item );
			}
		}

		// 위치 다시 셋팅하고
		if( null != item )
		{
			item.posIndex = posIndex;
			item.beginPos = pos;
			item.endPos = target;
			item.tmCache.position = pos;
			item.tmCache.rotation = Quaternion.identity;
			item.gameObject.SetActive( true );

			// 드랍 무기는 드랍시켜주자
			if( -1 != posIndex )
			{
				item.ResetDrop();
			}
		}

		return item;
	}

	/// <summary>
	/// 제거
	/// </summary>
	public bool Remove(int index)
	{
		return Remove( Find( index ) );
	}

	/// <summary>
	/// 제거
	/// </summary>
	public bool Remove(SAObjectWeaponItem obj)
	{
		// The dictionary is keyed by obj.index, so an object whose index is not present is left
		// alone and false is returned.
		if( null != obj && m_hashData.ContainsKey( obj.index ) )
		{
			obj.Destroy();
			GSingletonMono<SAPlayManager>.Inst.pool.Remove<SAObjectWeaponItem>( obj.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache );
			m_hashData.Remove( obj.index );

			return true;
		}

		return false;
	}

	/// <summary>
	/// 탐색
	/// </summary>
	public SAObjectWeaponItem Find(int index)
	{
		SAObjectWeaponItem item = null;
		if( m_hashData.TryGetValue( index, out item ) )
		{
			// A null entry found during lookup is removed from the dictionary, and null is
			// returned for it.
			if( null == item )
				m_hashData.Remove( index );

			return item;
		}

		return null;
	}

	/// <summary>
	/// 탐색
	/// </summary>
	public SAObjectWeaponItem FindRoom( int roomIndex )
	{
		var list = FindRoomList( roomIndex );
		if( null != list && 0 < list.Count )
		{
			// This is the first match in dictionary order, so with several items in one room the
			// pick is not tied to their index.
			return list[0];
		}

		return null;
	}

	/// <summary>
	/// 탐색
	/// </summary>
	public GList<SAObjectWeaponItem> FindRoomList( int roomIndex )
	{
		m_listSearchItem.Clear();

		var e = m_hashData.GetEnumerator();
		while( e.MoveNext() )
		{
			if( null != e.Current.Value && e.Current.Value.roomIndex == roomIndex )
			{
				m_listSearchItem.Add( e.Current.Value );
			}
		}

		return m_listSearchItem;
	}
}

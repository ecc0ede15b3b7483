/*
 * Runs one respawning item box slot on the map: a breakable box first, then the item it leaves
 * behind. CheckCreate picks a spawn position from the map, seeded from the room timestamp, and
 * builds the box once createItemBoxTimestamp is reached. CreateItem swaps the box for an item
 * chosen by a seeded weighted roll and parks the timer a day ahead. The OnUpdate coroutine polls
 * every 0.1 s for a live player within the item's size, records the claimer in myIndex, moves the
 * timer one itemBoxPeriod ahead and sends SendGetItem. GetData and SetData carry position, IDs,
 * box hp, timer and posIndex.
 */
using UnityEngine;
using System.Collections;


public class SAMapObjectItemBox : MonoBehaviour
{
	// external data
	public SAMap map { get; set; }
	public int index { get; set; }

	/// <summary>
	/// Pooled box and item; itemBoxID and itemID read their IDs from these and return 0 when they
	/// are null.
	/// </summary>
	public SAObjectItemBox objItemBox { get; set; }
	public SAObjectItem objItem { get; set; }
	/// <summary>
	/// World position used for both the box and the item; the setters read it, so assign it before
	/// itemBoxID or itemID.
	/// </summary>
	public Vector3 position { get; set; }

	// objects
	private Transform m_tmCache;
	public Transform tmCache { get { if( null == m_tmCache ) { m_tmCache = transform; } return m_tmCache; } }

	private GCryptValue<int> m_cvCreateItmeBoxTiemstamp = 0;
	public int itemBoxID
	{
		get { if( null != objItemBox ) { return objItemBox.csv.id.value; } return 0; }
		// Setting 0 fully releases the box; a nonzero ID builds one only when none exists. The new
		// box gets this slot's index, the current timer, full hp and the world position.
		set
		{
			if( 0 == value )
			{
				_ReleaseObjItemBox( false );
			}
			else if( null == objItemBox )
			{
				SACSVInGameItemBox.S_Data boxCSV = GSingleton<SACSVManager>.Inst.inGameItemBox.GetData( value );
				if( null != ( objItemBox = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectItemBox>( boxCSV.prefab.value, false, tmCache ) ) )
				{
					objItemBox.mapObjItemBox = this;
					objItemBox.index = index;
					objItemBox.createTimestamp = createItemBoxTimestamp;
					objItemBox.csv = boxCSV;
					objItemBox.hp = objItemBox.maxHP;
					objItemBox.tmCache.position = position;
					objItemBox.tmCache.localRotation = Quaternion.identity;
					objItemBox.tmCache.localScale = Vector3.one;
					objItemBox.gameObject.SetActive( true );
					objItemBox.uiHP.Show( true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default );
				}
			}
		}
	}

	public int itemID
	{
        get
        {
            if (null != objItem)
            {
                return objItem.csv.id.value;
            }
            return 0;
        }
		set
		{
			// Items flagged weaponChange go back through the generic pool Remove, and the rest
			// through the plain one.
			if( 0 == value )
			{
				if( null != objItem )
				{
					objItem.Destroy();
                    if (objItem.csv.weaponChange.value)
                    {
                        GSingletonMono<SAPlayManager>.Inst.pool.Remove<SAObjectItem>(objItem.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
                    }
                    else
                    {
                        GSingletonMono<SAPlayManager>.Inst.pool.Remove(objItem.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
                    }
                    objItem = null;
				}
			}
			else if( null == objItem )
			{
				SACSVInGameItem.S_Data itemCSV = GSingleton<SACSVManager>.Inst.inGameItem.GetData( value );
				if( null != ( objItem = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectItem>( itemCSV.prefab.value, false, tmCache ) ) )
				{
					objItem.index = index;
					objItem.csv = itemCSV;
					objItem.beginPos = position;
					objItem.endPos = position;
					objItem.tmCache.position = position;
					objItem.tmCache.rotation = Quaternion.identity;
					objItem.tmCache.localScale = Vector3.one;
                    // A new item starts at alpha 0 with a target of 1.
                    objItem.alphaTarget = 1f;
                    objItem.alpha = 0f;
					objItem.gameObject.SetActive( true );
				}
			}
		}
	}

	/// <summary>
	/// Index of the player who claimed the item; 0 while unclaimed.
	/// </summary>
	private GCryptValue<int> m_nMyIndex = 0;
	public int myIndex
	{
		get { return m_nMyIndex.value; }
		set { m_nMyIndex.value = value; }
	}

	/// <summary>
	/// Spawn point index filled by GetItemRespawnPos; -1 until one is chosen.
	/// </summary>
	private int m_nPosIndex = -1;
	public int posIndex
	{
		get { return m_nPosIndex; }
		set { m_nPosIndex = value; }
	}

	/// <summary>
	/// Photon time in ms for the next box spawn; 0 means a box has never spawned.
	/// </summary>
	public int createItemBoxTimestamp
	{
		get { return m_cvCreateItmeBoxTiemstamp.value; }
		set { m_cvCreateItmeBoxTiemstamp.value = value; }
	}

	// process control
	private Coroutine m_coroutineUpdate = null;
	void OnEnable()
	{
		if( null == m_coroutineUpdate )
		{
			m_coroutineUpdate = StartCoroutine( OnUpdate() );
		}
	}
	void OnDisable()
	{
		if( null != m_coroutineUpdate )
		{
			StopCoroutine( m_coroutineUpdate );
			m_coroutineUpdate = null;
		}
	}

	void Update()
	{
		if( !GSingletonPun<GPhotonManager>.Inst.inRoom )
			return;
		if( 0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp )
			return;

		// Only an empty slot, with neither a box nor an item, is checked for a new box.
		if( 0 == itemBoxID && 0 == itemID )
		{
			CheckCreate();
		}
	}

	IEnumerator OnUpdate()
	{
		WaitForSeconds delay = new WaitForSeconds( 0.1f );
		yield return null;
		while( enabled )
		{
			// Unlike the heal box, this poll runs without the room or game-over checks, and only
			// while an item is present and unclaimed.
			if( 0 == myIndex && 0 != itemID )
			{
				if( null != objItem )
				{
					if( !objItem.isDrop )
					{
                        Vector3 pos = objItem.tmCache.position;
                        if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && GSingletonMono<SAPlayManager>.Inst.myPlayer.gameObject.activeSelf && 0 < GSingletonMono<SAPlayManager>.Inst.myPlayer.hp)
                        {
                            if (objItem.size >= (pos - GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.position).magnitude)
                            {
                                // itemBoxPeriod seconds become whole ms, rounded up; 10 gives
                                // 10000, so the next box is due 10 s after the claim.
                                int nPeriod = Mathf.CeilToInt(GSingletonMono<SAPlayManager>.Inst.csvMap.itemBoxPeriod.value * 1000);
                                myIndex = GSingletonMono<SAPlayManager>.Inst.myPlayer.index;
                                createItemBoxTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp + nPeriod;
                                GSingletonMono<SAPlayManager>.Inst.myPlayer.SendGetItem(myIndex, index, createItemBoxTimestamp, itemID);
                            }
                        }
                        // Other players are skipped when null, still connecting, inactive or dead,
                        // and the first one in range claims the item.
                        if (0 == myIndex && null != GSingletonMono<SAPlayManager>.Inst.myPlayer)
                        {
                            foreach (var i in GSingletonMono<SAPlayManager>.Inst.hashPlayer)
                            {
                                if (null == objItem)
                                {
                                    break;
                                }

                                if (null == i.Value)
                                    continue;
                                if (null != i.Value.objSync)
                                {
                                    if (i.Value.objSync.connectting)
                                        continue;
                                }
                                if (!i.Value.gameObject.activeSelf || 0 >= i.Value.hp)
                                    continue;
                                if (objItem.size >= (pos - i.Value.tmCache.position).magnitude)
                                {
                                    int nPeriod = Mathf.CeilToInt(GSingletonMono<SAPlayManager>.Inst.csvMap.itemBoxPeriod.value * 1000);
                                    myIndex = i.Value.index;
                                    createItemBoxTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp + nPeriod;
                                    GSingletonMono<SAPlayManager>.Inst.myPlayer.SendGetItem(myIndex, index, createItemBoxTimestamp, itemID);
                                    break;
                                }
                            }
                        }
					}
				}
			}
			yield return delay;
		}
		m_coroutineUpdate = null;
	}

	/// <summary>
	/// Clears the item and the box through their setters, returning both to the pool; the timer and
	/// myIndex are left as they are.
	/// </summary>
	public void Destroy()
	{
		itemID = 0;
		itemBoxID = 0;
	}

	public void CreateItem( int timestamp )
	{
		// The CSV row is read before the box is released, because itemBoxID reads 0 once
		// objItemBox is null.
		SACSVInGameItemBox.S_Data csv = GSingleton<SACSVManager>.Inst.inGameItemBox.GetData( itemBoxID );

		// Passing true calls SetDestroy on the box and only drops the reference, without returning
		// the box to the pool here.
		_ReleaseObjItemBox( true );

		// A preset item ID on the play function manager wins and is then cleared, so it applies to
		// one box only.
		if( 0 != GSingletonMono<SAPlayFuncManager>.Inst.itemBoxItemID )
		{
			itemID = GSingletonMono<SAPlayFuncManager>.Inst.itemBoxItemID;
			GSingletonMono<SAPlayFuncManager>.Inst.itemBoxItemID = 0;
		}
		else
		{
			// Reseeds Unity's shared generator, so the same room timestamp, timestamp and index
			// always give the same pick. Example: with rates {3000, 5000, 2000}, an nSel of 7200
			// fails 7200 < 3000, then passes 7200 < 8000 and picks itemID[1].
			UnityEngine.Random.InitState( GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp + timestamp + index );
			int nSel = UnityEngine.Random.Range( 0, 10000 );
			int nRate = 0;
			for( int i = 0; i < csv.itemRate.Length; i++ )
			{
				if( nSel < csv.itemRate[i].value + nRate )
				{
					itemID = csv.itemID[i].value;
					break;
				}
				nRate += csv.itemRate[i].value;
			}
		}
		// If no rate range held the roll, or the item could not be created, the first listed item
		// is used.
		if( 0 == itemID )
		{
			itemID = csv.itemID[0].value;
		}

		// Adds 24 h in ms, so CheckCreate does not respawn a box while the item lies there; a
		// claim replaces this with the real period.
		createItemBoxTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp + 24*60*60*1000;
	}

	public void CheckCreate()
	{
		if( 0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp )
			return;

		// The first spawn seeds the position with the room timestamp plus the index; later spawns
		// also add the current timer, so each respawn can land elsewhere.
		if( 0 == createItemBoxTimestamp )
		{
			createItemBoxTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
			position = map.GetItemRespawnPos( GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp+index, index, out m_nPosIndex );
			itemBoxID = GSingletonMono<SAPlayManager>.Inst.csvMap.itemBoxID.value;
		}
		else if( createItemBoxTimestamp <= GSingletonPun<GPhotonManager>.Inst.timeStamp )
		{
			position = map.GetItemRespawnPos( GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp+createItemBoxTimestamp+index, index, out m_nPosIndex );
			itemBoxID = GSingletonMono<SAPlayManager>.Inst.csvMap.itemBoxID.value;
		}
	}

	public SAData.S_ItemBox GetData()
	{
		// Box hp is read only when itemBoxID is nonzero, which means objItemBox exists.
		return new SAData.S_ItemBox()
		{
			pos = SAData.S_Vector3.Set( position ),
			index = index,
			itemBoxID = itemBoxID,
			itemID = itemID,
            hp = 0 != itemBoxID ? objItemBox.hp : 0,
			createItemBoxTimestamp = createItemBoxTimestamp,
			posIndex = m_nPosIndex,
		};
	}
	public void SetData( SAData.S_ItemBox data )
	{
		// Position and timer are set first because the itemBoxID setter reads both when it builds
		// the box.
		position = data.pos.value;
		createItemBoxTimestamp = data.createItemBoxTimestamp;

		itemBoxID = data.itemBoxID;
		itemID = data.itemID;

		m_nPosIndex = data.posIndex;

		// Position and hp are applied again because the setter skips an existing box, which would
		// otherwise keep its old values.
		if( 0 != data.itemBoxID )
		{
			objItemBox.tmCache.position = position;
			objItemBox.hp = data.hp;
		}
	}

	private void _ReleaseObjItemBox( bool updateState )
	{
		if( null != objItemBox )
		{
			if( updateState )
			{
				objItemBox.SetDestroy();
			}
			else
			{
				objItemBox.Destroy();
				GSingletonMono<SAPlayManager>.Inst.pool.Remove( objItemBox.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache );
			}
			objItemBox = null;
		}
	}
}

/*
 * Keeps one pooled heal pickup at this map spot and decides which player gets it. CheckCreate runs
 * from Update and spawns the item once the shared Photon timestamp reaches createItemTimestamp.
 * The OnUpdate coroutine polls every 0.1 s for a live player within the item's size. A claim
 * stores that player's index in myIndex, pushes createItemTimestamp one hpItemPeriod ahead and
 * sends SendGetHealItem. While myIndex is nonzero, _IsUpdate fails, so spawning and claiming both
 * pause until myIndex returns to 0, as Destroy sets it.
 */
using UnityEngine;
using System.Collections;


public class SAMapObjectHealBox : MonoBehaviour
{
	// external data
	public SAMap map { get; set; }
	public int index { get; set; }

	// objects
	private Transform m_tmCache;
	public Transform tmCache { get { if( null == m_tmCache ) { m_tmCache = transform; } return m_tmCache; } }

	/// <summary>
	/// Pooled item parented to this spot; null means nothing is spawned, and itemID is read from
	/// it.
	/// </summary>
	private SAObjectItem m_objItem = null;

	// private data
	private GCryptValue<int> m_cvCreateItmeTiemstamp = 0;
	public int createItemTimestamp
	{
		get { return m_cvCreateItmeTiemstamp.value; }
		set { m_cvCreateItmeTiemstamp.value = value; }
	}
	public int itemID
	{
		get { if( null != m_objItem ) { return m_objItem.csv.id.value; } return 0; }
		// Setting 0 returns the item to the pool under the play manager's transform. A nonzero ID
		// builds the item from its CSV row only when none exists, so a different ID on an existing
		// item is ignored.
		set
		{
            if (value == 0)
            {
                if (null != m_objItem)
                {
                    m_objItem.Destroy();
                    GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objItem.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
                    m_objItem = null;
                }
			}
            else if (null == m_objItem)
            {
                SACSVInGameItem.S_Data itemCSV = GSingleton<SACSVManager>.Inst.inGameItem.GetData(value);
                if (null != (m_objItem = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectItem>(itemCSV.prefab.value, false, tmCache)))
                {
                    m_objItem.csv = itemCSV;
                    // The item sits at this spot's origin with identity rotation and unit scale,
                    // whatever state the pooled object was left in.
                    m_objItem.tmCache.localPosition = Vector3.zero;
                    m_objItem.tmCache.localRotation = Quaternion.identity;
                    m_objItem.tmCache.localScale = Vector3.one;
                    m_objItem.gameObject.SetActive(true);
                }
            }
        }
	}
	public SAObjectItem objItem { get { return m_objItem; } }

	/// <summary>
	/// Index of the player who claimed the item, 0 while unclaimed.
	/// </summary>
	private GCryptValue<int> m_nMyIndex = 0;
	public int myIndex
	{
		get { return m_nMyIndex.value; }
		set { m_nMyIndex.value = value; }
	}

	// process control
	private Coroutine m_coroutineUpdate = null;
	void OnEnable()
	{
		// The guard keeps a re-enable from starting a second polling coroutine.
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
		if( !_IsUpdate() )
			return;

		CheckCreate();
	}

	/// <summary>
	/// All four conditions must hold: the client is in a room, the room timestamp is set, the game
	/// is not over and no claim is pending.
	/// </summary>
	bool _IsUpdate()
	{
		if( !GSingletonPun<GPhotonManager>.Inst.inRoom )
			return false;
		if( 0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp )
			return false;
		if( GSingletonMono<SAPlayManager>.Inst.gameOver )
			return false;
		if( 0 != myIndex )
			return false;

		return true;
	}

	IEnumerator OnUpdate()
	{
		WaitForSeconds delay = new WaitForSeconds( 0.1f );
		// Waits one frame before the first poll.
		yield return null;
		while( enabled )
		{
			if( _IsUpdate() )
			{
                if (null != m_objItem)
                {
                    if (null != m_objItem)
                    {
                        if (!m_objItem.isDrop)
                        {
                            Vector3 pos = tmCache.position;
                            // The local player is tested first; a claim here sets myIndex, which
                            // skips the scan of other players below.
                            if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && GSingletonMono<SAPlayManager>.Inst.myPlayer.gameObject.activeSelf && 0 < GSingletonMono<SAPlayManager>.Inst.myPlayer.hp)
                            {
                                if (m_objItem.size >= (pos - GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.position).magnitude)
                                {
                                    // The period is read in seconds and turned into whole ms,
                                    // rounded up; 2.5 gives 2500, and 0.0004 gives 1.
                                    int nPeriod = Mathf.CeilToInt(GSingletonMono<SAPlayManager>.Inst.csvMap.hpItemPeriod.value * 1000);
                                    myIndex = GSingletonMono<SAPlayManager>.Inst.myPlayer.index;
                                    createItemTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp + nPeriod;
                                    GSingletonMono<SAPlayManager>.Inst.myPlayer.SendGetHealItem(GSingletonMono<SAPlayManager>.Inst.myPlayer.index, index, itemID, createItemTimestamp);
                                }
                            }
                            // Other players are skipped when null, still connecting, inactive or
                            // at 0 hp.
                            if (0 == myIndex && null != GSingletonMono<SAPlayManager>.Inst.myPlayer)
                            {
                                foreach (var i in GSingletonMono<SAPlayManager>.Inst.hashPlayer)
                                {
                                    if (null == m_objItem)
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
                                    // The first player in range claims the item, and the loop
                                    // stops after that claim.
                                    if (m_objItem.size >= (pos - i.Value.tmCache.position).magnitude)
                                    {
                                        int nPeriod = Mathf.CeilToInt(GSingletonMono<SAPlayManager>.Inst.csvMap.hpItemPeriod.value * 1000);
                                        myIndex = i.Value.index;
                                        createItemTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp + nPeriod;
                                        GSingletonMono<SAPlayManager>.Inst.myPlayer.SendGetHealItem(myIndex, index, itemID, createItemTimestamp);
                                        break;
                                    }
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
	/// Clearing all three makes the next CheckCreate spawn a new item at once, because a zero
	/// timestamp is replaced by the current time.
	/// </summary>
	public void Destroy()
	{
		itemID = 0;
		createItemTimestamp = 0;
		myIndex = 0;
	}
	/// <summary>
	/// Returns true when an item exists after the check. Example: with a timestamp of 5000 and a
	/// Photon time of 4800 no item exists and it returns false; at 5000 the map's hpItemID is
	/// spawned.
	/// </summary>
	public bool CheckCreate()
	{
		if( 0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp )
			return false;

		if( null == m_objItem )
		{
			if( 0 == createItemTimestamp )
			{
				createItemTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
			}
			if( createItemTimestamp <= GSingletonPun<GPhotonManager>.Inst.timeStamp )
			{
				itemID = GSingletonMono<SAPlayManager>.Inst.csvMap.hpItemID.value;
			}
		}

		return ( null != m_objItem );
	}

	/// <summary>
	/// Snapshot of the item ID and spawn time; an itemID of 0 means no item.
	/// </summary>
	public SAData.S_HealItem GetData()
	{
		return new SAData.S_HealItem()
		{
			itemID = itemID,
			createItemTimestamp = createItemTimestamp,
		};
	}
}

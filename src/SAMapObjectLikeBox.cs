/*
 * Drops like points around this object on a fixed schedule while the local player is connected. In
 * each autoViewPeriod one point is added to the play manager's like collection. The point is
 * offset from here in a random direction by up to half of autoViewRange, with the roll seeded from
 * the room timestamp and the slot number.
 */
using UnityEngine;


public class SAMapObjectLikeBox : MonoBehaviour
{
	// external data
	public SAMap map { get; set; }

	// objects
	private Transform m_tmCache;
	public Transform tmCache { get { if( null == m_tmCache ) { m_tmCache = transform; } return m_tmCache; } }

	// private data
	private GCryptValue<int> m_cvNextTimestamp = 0;
	public int nextTimestamp
	{
		get { return m_cvNextTimestamp.value; }
		set { m_cvNextTimestamp.value = value; }
	}

	/// <summary>
	/// Converts seconds to whole ms, rounded; 0 turns the drops off.
	/// </summary>
	private int autoViewperiod { get { return Mathf.RoundToInt( GSingletonMono<SAPlayManager>.Inst.csvMap.autoViewPeriod.value*1000 ); } }

	void Update()
	{
		if( !GSingletonPun<GPhotonManager>.Inst.inRoom )
			return;
		if( 0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp )
			return;
		if( GSingletonMono<SAPlayManager>.Inst.gameOver )
			return;

		if( 0 == autoViewperiod )
			return;
		if( null == GSingletonMono<SAPlayManager>.Inst.myPlayer || !GSingletonMono<SAPlayManager>.Inst.myPlayer.connected )
			return;

		if( 0 == nextTimestamp )
		{
			int nBasicPeriod = autoViewperiod;
			if( 0 < nBasicPeriod )
			{
				// The first slot is the next multiple of the period after now: a period of 30000
				// and a time of 95000 give 4 × 30000 = 120000.
				int nBasicTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp / nBasicPeriod + 1;
				nextTimestamp = nBasicTimestamp * nBasicPeriod;
			}
		}
		if( GSingletonMono<SAPlayFuncManager>.Inst.enableCreateLikePoint )
		{
			// Switching off parks the timer at int.MaxValue; switching on again sets it to now, so
			// a point drops at once.
			if( int.MaxValue == nextTimestamp )
			{
				nextTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
			}
		}
		else
		{
			nextTimestamp = int.MaxValue;
		}
		if( null != GSingletonMono<SAPlayManager>.Inst.myPlayer )
		{
			if( nextTimestamp <= GSingletonPun<GPhotonManager>.Inst.timeStamp )
			{
				Vector3 pos = tmCache.position;
				Vector3 pos2 = pos;

				float fValue = GSingletonMono<SAPlayManager>.Inst.csvMap.autoViewRange.value/2;

				// The slot number is the point's ID and seed, so the same room and slot give the
				// same offset; the point's end time is 10000 ms after the slot time.
				int nLikeIndex = nextTimestamp / autoViewperiod;
				UnityEngine.Random.InitState( GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp+nLikeIndex );
				Vector2 unitCircle = UnityEngine.Random.insideUnitCircle;
				Vector3 dir = new Vector3( unitCircle.x, 0, unitCircle.y ).normalized;
				pos2 += dir*UnityEngine.Random.Range( 0, fValue );

				GSingletonMono<SAPlayManager>.Inst.like.Add( nLikeIndex, pos, pos2, Quaternion.identity, GSingletonMono<SAPlayManager>.Inst.csvMap.autoViewPoint.value, nextTimestamp+Mathf.CeilToInt(10000) );

				// Adds one point per frame; a timer far behind catches up at one slot per frame.
				nextTimestamp += autoViewperiod;
			}
		}
	}
}

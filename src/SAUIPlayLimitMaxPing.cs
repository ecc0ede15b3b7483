/*
 * Watches connection quality while the popup is shown and forces a disconnect when it stays bad.
 * Show starts one polling coroutine and stops it on hide. Each 0.1-second tick updates two
 * counters kept in fields. One counts ticks of high round-trip time in a room and calls the Photon
 * manager's Disconnect after about five seconds. The other counts ticks in which
 * _IsShowLimitMaxPing reports a lost session, shows goActice, and calls SAWeb.Disconnect after
 * about ten seconds.
 */
using System.Collections;
using UnityEngine;

public class SAUIPlayLimitMaxPing : GUIBase
{
	public GameObject goActice;

	private float	m_fDisconnectTime	= 0f;
	private float	m_fLimitMaxPingTime	= 0f;

	private Coroutine m_coroutineUpdate;

	public override void Awake()
	{
		base.Awake();

		parent = GSingletonMono< SAUIManager >.Inst.tmTop;
	}

	public override bool Show( bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide )
	{
		if( false == base.Show( IsShow, ePopup, eType ) )
		{
			return false;
		}

		if( IsShow )
		{
			goActice.SetActive( false );

			// The guard keeps repeated shows from running two loops that would both add to the
			// counters.
			if( null == m_coroutineUpdate )
			{
				m_coroutineUpdate = StartCoroutine( OnUpdate() );
			}
		}
		else
		{
			if( null != m_coroutineUpdate )
			{
				StopCoroutine( m_coroutineUpdate );
				m_coroutineUpdate = null;
			}
		}

		return true;
	}

	#region Coroutine
	private IEnumerator OnUpdate()
	{
		WaitForSeconds delay = new WaitForSeconds( 0.1f );
		yield return null;

		while( isShow )
		{
			if( GSingletonMono< SAUserManager >.Inst.enabled )
			{
				if( GSingletonPun< GPhotonManager >.Inst.inRoom && null != GSingletonPun< GPhotonManager >.Inst.objMyPlayer )
				{
					// This needs more than one player in the room and a round-trip time of at
					// least 1000 ms. Each such tick adds 0.1, so about 50 ticks in a row reach 5.
					// Any good tick resets the count.
					if( 1 < GSingletonPun< GPhotonManager >.Inst.roomPlayerList.Length && 1000 <= PhotonNetwork.networkingPeer.RoundTripTime )
					{
						m_fLimitMaxPingTime += 0.1f;
						if( 5f <= m_fLimitMaxPingTime )
						{
							GSingletonPun< GPhotonManager >.Inst.Disconnect( null, true );
						}
					}
					else
					{
						m_fLimitMaxPingTime = 0f;
					}
				}

				if( _IsShowLimitMaxPing() )
				{
					if( false == goActice.activeSelf )
					{
						goActice.SetActive( true );
					}

					m_fDisconnectTime += 0.1f;

					if( 10f <= m_fDisconnectTime )
					{
						SAWeb.Disconnect( "SAConfig.INGAME_RECONNECT_TIME" );
					}
				}
				else
				{
					if( goActice.activeSelf )
					{
						goActice.SetActive( false );
					}

					// A tick where the session looks fine restarts the ten-second count from zero.
					m_fDisconnectTime = 0f;
				}
			}

			yield return delay;
		}

		// This runs only after isShow goes false; clearing the handle lets a later Show start a
		// new loop.
		m_coroutineUpdate = null;
	}
	#endregion

	//--------------------------------------------------------------------------------------------
	// functions
	//--------------------------------------------------------------------------------------------
	private bool _IsShowLimitMaxPing()
	{
		// Returns true when the session is not connected at all. With rejoin enabled, it also
		// returns true when the client is not in a room, has no own player object, or is in the
		// RoomUpdateTime state while the own player is disconnected. A started web disconnect or a
		// shown max-CCU popup suppresses all of these.
		if( true == SAWeb.DISCONNECT )
		{
			return false;
		}

		if( true == GSingletonMono< GUIManager >.Inst.Get< SAUIPhtonMaxCCU >().isShow )
		{
			return false;
		}

		if( false == GSingletonPun< GPhotonManager >.Inst.connected )
		{
			return true;
		}

		bool isRejoin = GSingletonPun< GPhotonManager >.Inst.isEnableRejoin;
		if( true == isRejoin )
		{
			if( false == GSingletonPun< GPhotonManager >.Inst.inRoom )
			{
				return true;
			}

			if( null == GSingletonPun< GPhotonManager >.Inst.objMyPlayer )
			{
				return true;
			}

			var state = GSingletonPun< GPhotonManager >.Inst.GetRoomProperties< SAProperties.E_ROOM_STATE >( "RS" );
			if( SAProperties.E_ROOM_STATE.RoomUpdateTime == state && false == GSingletonPun< GPhotonManager >.Inst.objMyPlayer.connected )
			{
				return true;
			}
		}

		return false;
	}
}

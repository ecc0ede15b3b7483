/*
 * Runs a like pickup: it slides from beginPos to endPos over DURATION seconds, then polls every
 * 0.1 s while in a room for a live player within that player's size of it, and calls SendGetLike
 * through the local player. OnEnable starts the OnUpdate coroutine and OnDisable stops it. Setting
 * destroyTimestamp also sets notifyTimestamp 3000 ms earlier. From that point OnDestroyNotify
 * blinks the pickup, and 5000 ms after destroyTimestamp the like manager removes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZeroFormatter;

public class SAObjectLike : SAObject
{
	private const float	DURATION	= 0.5f;
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	private GCryptValue<int>		m_cvPoint;
	private GCryptValue<int>		m_cvDestroyTimestamp;
	private GCryptValue<int>		m_cvNotifyTimestamp;
	/// <summary>
	/// Non-null while the blink coroutine runs; destroyWaitState and the start guard in OnUpdate
	/// read it.
	/// </summary>
	private Coroutine				m_coroutineNotify			= null;
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	private GList<SAObjectPlayer>	m_listPlayer				= new GList<SAObjectPlayer>();
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	private float					m_fTime						= 0f;
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	private Coroutine				m_coroutineUpdate			= null;
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	public Vector3		beginPos
	{
		get; set;
	}
	public Vector3		endPos
	{
		get; set;
	}
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	public int			point
	{
		get
		{
			return m_cvPoint.value;
		}
		set
		{
			m_cvPoint.value		= value;
		}
	}
	public int			notifyTimestamp
	{
		get
		{
			return m_cvNotifyTimestamp.value;
		}
		set
		{
			m_cvNotifyTimestamp.value		= value;
		}
	}
	public int			destroyTimestamp
	{
		get
		{
			return m_cvDestroyTimestamp.value;
		}
		set
		{
			if( m_cvDestroyTimestamp.value != value )
			{
				m_cvDestroyTimestamp.value	= value;

				// Blinking starts 3000 ms before destruction: a destroyTimestamp of 60000 gives a
				// notifyTimestamp of 57000. Only a changed value resets it.
				notifyTimestamp				= value - Mathf.CeilToInt( 3000f );
			}
		}
	}
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	public bool			isDrop
	{
		get
		{
			// Without an animator it never counts as dropping; with one, it drops until a Ready
			// tag or past half of Spawn.
			if( null != animator )
			{
				AnimatorStateInfo	stateInfo	= animator.GetCurrentAnimatorStateInfo( 0 );
				if( stateInfo.IsTag( "Ready" ) )
				{
					return false;
				}
				if( stateInfo.IsTag( "Spawn" ) && 0.5f <= stateInfo.normalizedTime )
				{
					return false;
				}
				return true;
			}
			return false;
		}
	}
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	public bool			destroyWaitState
	{
		get
		{
			// True once the pickup is invisible and no blink is running, as after OnDestroyNotify
			// ends.
			if( null == m_coroutineNotify && false == visible )
			{
				return true;
			}
			return false;
		}
	}
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	public override void OnEnable()
	{
		base.OnEnable();

		m_fTime		= 0f;
		visible		= true;

		// The guard keeps a second OnEnable from starting a second loop.
		if( null == m_coroutineUpdate )
		{
			m_coroutineUpdate	= StartCoroutine( OnUpdate() );
		}
	}
	public override void OnDisable()
	{
		base.OnDisable();

		if( null != m_coroutineUpdate )
		{
			StopCoroutine( m_coroutineUpdate );
			                m_coroutineUpdate = null;
		}
	}
	//--------------------------------------------------------------------------------------
	private IEnumerator	OnUpdate()
	{
		WaitForSeconds	delay				= new WaitForSeconds( 0.1f );
		bool	IsExit						= false;

		yield return null;

		while( false == IsExit )
		{
			// Slide phase, one step per frame: after 0.25 s the pickup is halfway, and polling
			// starts once m_fTime passes DURATION.
			if( DURATION >= m_fTime )
			{
				m_fTime				+= GDateTime.smoothDeltaTime;
				tmCache.position	= Vector3.Lerp( beginPos, endPos, Mathf.Clamp01( m_fTime / DURATION ) );

				yield return null;
			}
			else
			{
				// Nothing is checked outside a room or before the room has an update timestamp.
				if( GSingletonPun<GPhotonManager>.Inst.inRoom && 0 != GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp )
				{
					if( destroyTimestamp <= GSingletonPun<GPhotonManager>.Inst.timeStamp )
					{
						// After destroyTimestamp no pickup is allowed, and removal waits 5000 ms
						// more: a destroyTimestamp of 60000 is removed on the first poll at or
						// after 65000.
						if( destroyTimestamp + 5000 <= GSingletonPun<GPhotonManager>.Inst.timeStamp )
						{
							GSingletonMono<SAPlayManager>.Inst.like.Remove( index );
						}
					}
					else
					{
						Vector3	vPos	= tmCache.position;

						// The local player is checked first, and a pickup ends the loop.
						if( null != GSingletonMono<SAPlayManager>.Inst.myPlayer
							&& GSingletonMono<SAPlayManager>.Inst.myPlayer.gameObject.activeSelf
							&& 0 < GSingletonMono<SAPlayManager>.Inst.myPlayer.hp
							&& GSingletonMono<SAPlayManager>.Inst.myPlayer.size >= ( vPos - GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.position ).magnitude )
						{
							GSingletonMono<SAPlayManager>.Inst.myPlayer.SendGetLike( GSingletonMono<SAPlayManager>.Inst.myPlayer.index, index, point );
							IsExit	= true;
							break;
						}


						// Other players are checked too, but the request always goes through the
						// local player with the collecting player's index; players still
						// connecting, inactive or dead are skipped.
						if( enabled )
						{
							foreach( KeyValuePair<int, SAObjectPlayer> player in GSingletonMono<SAPlayManager>.Inst.hashPlayer )
							{
								if( false == enabled )	break;
								if( null == player.Value )	continue;

								if( null != player.Value.objSync )
								{
									if( player.Value.objSync.connectting )
										continue;
								}

								if( player.Value.gameObject.activeSelf == false )	continue;
								if( 0 >= player.Value.hp )							continue;
								if( null != GSingletonMono<SAPlayManager>.Inst.myPlayer
									&& player.Value.size >= ( vPos - player.Value.tmCache.position ).magnitude )
								{
									GSingletonMono<SAPlayManager>.Inst.myPlayer.SendGetLike( player.Value.index, index, point );
									IsExit	= true;
									break;
								}
							}
						}

						// A like just collected (with one player in the room its RPC runs at once) is
						// already back in the pool, inactive: no blinking for it.
						if( false == IsExit && null == m_coroutineNotify && notifyTimestamp <= GSingletonPun<GPhotonManager>.Inst.timeStamp )
						{
							// The blink starts once, when notifyTimestamp is reached.
							m_coroutineNotify	= StartCoroutine( OnDestroyNotify() );
						}
					}
				}

				yield return delay;
			}
		}

		// Clearing the handle lets a later OnEnable start a new loop.
		m_coroutineUpdate	= null;
	}
	public override void Destroy()
	{
		base.Destroy();

		// Stops any blink so a pooled pickup does not keep toggling its visibility.
		if( null != m_coroutineNotify )
		{
			StopCoroutine( m_coroutineNotify );
							m_coroutineNotify	= null;
		}
	}
	//--------------------------------------------------------------------------------------
	private IEnumerator		OnDestroyNotify()
	{
		WaitForSeconds	delay	= new WaitForSeconds( 0.08f );

		// Toggles visibility every 0.08 s until destroyTimestamp or until the room is left, then
		// leaves the pickup hidden: a 3000 ms notice gives about 37 toggles.
		while( destroyTimestamp > GSingletonPun<GPhotonManager>.Inst.timeStamp )
		{
			if( false == GSingletonPun<GPhotonManager>.Inst.inRoom )
				break;

			visible	= !visible;
			yield return delay;
		}
		visible	= false;

		m_coroutineNotify	= null;
	}
}

/*
 * Shows a reward box in the UI. slot binds the box to user box data and polls that data every 0.1
 * seconds to choose a lock, clock or open icon. action drives the Animator and the box sounds.
 * State icons are pooled children that take the box's layer, including whenever the box is
 * reparented. Actions set while the object is inactive are replayed from OnEnable. OnDisable
 * resets action to Total, so any later assignment other than Total counts as a change.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

public class SAObjectBoxUI : MonoBehaviour {
	public enum E_ACTION {
		Idle,
		Open,
		Spawn,
		SpawnReady,
		Total,
	}

	public enum E_STATE {
		Lock,
		Progress,
		Complete,
		Total,
	}
		
	private Transform m_tmCache;				// transform cache
	private Animator m_animator;				// animator
	private GCryptValue<int> m_cvSlot;			// slot
	private E_ACTION m_eAction = E_ACTION.Total;// action 검사 시 초기 값 구분 필요
	private E_STATE m_eState = E_STATE.Total;	// state
	private SAUserManager.S_Box m_stBox;		// box data
	private GameObject m_goState;				// state object ( clock, icon, open )
	private GSound m_sound;						// sound
	
	public Transform tmCache { get { if( null == m_tmCache ) { m_tmCache = transform; } return m_tmCache; } }
	public Animator animator { get { if( null == m_animator ) { m_animator = GetComponentInChildren<Animator>( true ); } return m_animator; } }	// also while the box waits inactive (SAUIOpenBox takes it from the pool hidden)
	public E_ACTION action { 
		get { return m_eAction; } 
		set { 
			if( m_eAction != value ) {
				m_eAction = value;
				_SetAnimation();
			}
		} 
	}
	/// <summary>
	/// Write-only, and value must be non-null because its layer is read. Resets the local transform
	/// to the parent's origin, then copies the parent's layer onto the box and onto its state icon.
	/// </summary>
	public Transform parent { 
		set { 
			tmCache.parent = value;
			tmCache.localPosition = Vector3.zero;
			tmCache.localRotation = Quaternion.identity;
			tmCache.localScale = Vector3.one;
			GLayer.SetLayer( gameObject, value.gameObject.layer );
			if( null != m_goState ) {
				GLayer.SetLayer( m_goState.gameObject, gameObject.layer );
			}
		} 
	}
	/// <summary>
	/// -1 unbinds: it clears the box data and stops polling. Any other slot fetches that slot's
	/// data and starts polling after 0.1 s. The IsInvoking check keeps the repeat from ever being
	/// scheduled twice.
	/// </summary>
	public int slot {
		get { return m_cvSlot.value; }
		set { 
			m_cvSlot.value = value;
			if( -1 == value ) {
				m_stBox = null;
				CancelInvoke( "_InvokeUpdateState" );
			}
			else {
				m_stBox = GSingletonMono<SAUserManager>.Inst.GetBoxData( value );
				if( false == IsInvoking( "_InvokeUpdateState" ) ) {
					InvokeRepeating( "_InvokeUpdateState", 0.1f, 0.1f );
				}
			}
		}
	}
	/// <summary>
	/// Write-only, and acts only on change. Each change returns the previous icon to the pool
	/// before adding the one for the new state. Total adds no icon.
	/// </summary>
	public E_STATE state { 
		set {
			if( m_eState != value ) {
				m_eState = value;
				_ReleaseState();
				switch( m_eState ) {
				case E_STATE.Lock:			m_goState = GSingletonMono<SAPlayManager>.Inst.pool.Add( "Common/Prefabs/Item/icon_rewardbox_locked", true, tmCache );			break;
				case E_STATE.Progress:		m_goState = GSingletonMono<SAPlayManager>.Inst.pool.Add( "Common/Prefabs/Item/icon_rewardbox_clock", true, tmCache );			break;
				case E_STATE.Complete:		m_goState = GSingletonMono<SAPlayManager>.Inst.pool.Add( "Common/Prefabs/Item/icon_rewardbox_open", true, tmCache );			break;
				}
				if( null != m_goState ) {
					var tmCache = m_goState.transform;
					tmCache.localPosition = Vector3.zero;
					tmCache.localRotation = Quaternion.identity;
					tmCache.localScale = Vector3.one;
					GLayer.SetLayer( m_goState.gameObject, gameObject.layer );
				}
			}
		}
	}

	/*
	 * invoke update state
	 */
	private void _InvokeUpdateState() {
		// Nothing changes while no box data is bound.
		if( null == m_stBox ) {
			return;
		}
		// open
		if( m_stBox.isOpen ) {
			// seconds 0
			if( 0f >= m_stBox.leftTime ) {
				// An open box with leftTime at or below 0 shows the open icon. An open box with
				// leftTime 3.5 shows the clock instead, and an unopened box always shows the lock.
				state = E_STATE.Complete;
			}
			// seconds progress
			else {
				state = E_STATE.Progress;
			}
		}
		else {
			state = E_STATE.Lock;
		}
	}

	/*
	 * enable
	 */
	private void OnEnable() {
		// Replays the current action, because _SetAnimation does nothing while the object is
		// inactive.
		_SetAnimation();
	}

	/*
	 * disable
	 */
	private void OnDisable() {
		// Forgetting the action makes the next set re-run the animation even for the same value.
		// The sound kept in m_sound is removed as well.
		m_eAction = E_ACTION.Total;
		GSingletonMono<GSoundManager>.Inst.Remove( m_sound );
	}

	/*
	 * release state
	 */
	private void _ReleaseState() {
		if( null != m_goState ) {
			GSingletonMono<SAPlayManager>.Inst.pool.Remove( m_goState, GSingletonMono<SAPlayManager>.Inst.tmCache );
			m_goState = null;
		}
	}

	/*
	 * set animation
	 */
	private void _SetAnimation() {
		// Any previously kept sound is removed first, so switching action away from SpawnReady
		// stops it.
		GSingletonMono<GSoundManager>.Inst.Remove( m_sound );

		if( false == gameObject.activeInHierarchy ) {
			return;
		}
		switch( m_eAction ) {
		case E_ACTION.Idle:
			break;

		case E_ACTION.Open: {
				animator.SetBool( "Open", true );
			}
			break;

		case E_ACTION.Spawn: {
				animator.SetTrigger( "Spawn" );
				animator.SetBool( "Ready", false );
			}
			break;

		case E_ACTION.SpawnReady: {
				// SpawnReady plays the drop sound without keeping its handle. The ready sound's
				// handle goes into m_sound so that _SetAnimation and OnDisable can remove it
				// later.
				animator.SetTrigger( "Spawn" );
				animator.SetBool( "Ready", true );
				// create sound
				var sndBoxDrop = GSingleton<SACSVManager>.Inst.systemSound.GetData( SACSVSystemSound.E_ID.BOX_DROP );
				GSingletonMono<GSoundManager>.Inst.Add( sndBoxDrop, false, null, true, 0.2f );
				var sndBoxReady = GSingleton<SACSVManager>.Inst.systemSound.GetData( SACSVSystemSound.E_ID.BOX_OPEN_READY );
				m_sound = GSingletonMono<GSoundManager>.Inst.Add( sndBoxReady, true, null, true, 0.15f );
			}
			break;
		}
	}
}

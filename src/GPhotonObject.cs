/*
 * Keeps a networked object's position and rotation in step across Photon clients by predicting
 * movement instead of snapping to each update. A repeating invoke samples inputMoveDir and starts
 * a coroutine that turns it into a queue of predicted waypoints. OnPhotonSerializeView writes the
 * first waypoint on one side and rebuilds the queue on the other, speeding up or teleporting to
 * close large gaps. Update walks that queue each frame unless a timed, optionally arcing move from
 * SetTargetPos is active; that move's timestamp makes older sync packets leave the position alone.
 * RPCs that arrive before the local player may sync are queued and replayed once room data
 * arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

[RequireComponent(typeof(PhotonView))] // 필수 컴포넌트
public class GPhotonObject : Photon.MonoBehaviour
{
	//////////////////////////////////////////////////////////////////////////
	// 기본 컴포넌트 설정
	//////////////////////////////////////////////////////////////////////////
	public bool autoRotate = true;

	/// <summary>
	/// One deferred RPC call: the handler name (null or empty means OnProcess) and its arguments,
	/// held in m_queueData until OnRPCRoomData replays it.
	/// </summary>
	public struct S_SyncData
	{
		public string strRpcMethodName;
		public object[] data;
	}

	public bool enabledSync { get; set; }
	public bool recvEnableSync { get; set; }
	public Vector3 inputMoveDir { get; set; }
	public float inputMoveSpeed { get; set; }
	public float rotationSpeed { get; set; }

	public float loadingState { get; private set; }
	public bool enabledRotation { get; set; }
	public bool InstantiateDone { get; set; }

	public bool movingObstacle { get; set; }

	/// <summary>
	/// Gap, in world units, between the predicted and local position beyond which
	/// ReadPhotonSerializeView snaps to the received position and rotation instead of catching up.
	/// </summary>
	public const float TELEPORT_DISTANCE = 3.0f;

	//////////////////////////////////////////////////////////////////////////
	// Transform 설정
	//////////////////////////////////////////////////////////////////////////
	private Transform			m_tmCache;
	private Transform			m_tmTarget;
	/// <summary>
	/// Attaching a new target copies this object's position, rotation and scale onto it and drops
	/// queued moves, so both transforms start out matching. Assigning the same transform again does
	/// nothing.
	/// </summary>
	public Transform tmTarget
	{
		set
		{
			if( m_tmTarget != value )
			{
				m_tmTarget = value;
				m_tmTarget.position = m_tmCache.position;
				m_tmTarget.rotation = m_tmCache.rotation;
				m_tmTarget.localScale = m_tmCache.localScale;

				ResetPos();
			}
		}
	}

	/// <summary>
	/// Reads prefer the attached target transform; writes go to both transforms so they never drift
	/// apart.
	/// </summary>
	public Vector3 position
	{
		get 
		{
			if( null != m_tmTarget ) 
				return m_tmTarget.position;
			return m_tmCache.position;
		}
		set
		{
			m_tmCache.position = value;
			if( null != m_tmTarget ) m_tmTarget.position = value;
		}
	}
	public Vector3 forward
	{
		get
		{
			if( null != m_tmTarget ) 
				return m_tmTarget.forward;
			return m_tmCache.forward;
		}
	}
	public Vector3 right
	{
		get
		{
			if( null != m_tmTarget ) 
				return m_tmTarget.right;
			return m_tmCache.right;
		}
	}
	public Quaternion rotation
	{
		get 
		{
			if( null != m_tmTarget ) 
				return m_tmTarget.rotation;
			return m_tmCache.rotation;
		}
		set 
		{
			m_tmCache.rotation = value;
			if( null != m_tmTarget ) m_tmTarget.rotation = value;
		}
	}
	public void Rotate( Vector3 rot )
	{
		m_tmCache.Rotate( rot );
		if( null != m_tmTarget ) m_tmTarget.Rotate( rot );
	}

	//////////////////////////////////////////////////////////////////////////
	// 움직임
	//////////////////////////////////////////////////////////////////////////
	protected bool m_IsEnableMoving = true;
	/// <summary>
	/// Turning movement off clears queued waypoints and move directions, so nothing resumes from
	/// stale data when it is turned back on. Update reassigns this every frame from
	/// _IsEnabledMoving.
	/// </summary>
	public bool enabledMoving
	{
		get { return m_IsEnableMoving; }
		set
		{
			if( m_IsEnableMoving != value )
			{
				m_IsEnableMoving = value;
				if( false == m_IsEnableMoving ) ResetPos();
			}
		}
	}

	//////////////////////////////////////////////////////////////////////////
	// 네트웍 VIEW ID 불러오기
	//////////////////////////////////////////////////////////////////////////
	private PhotonPlayer m_player = null;
	/// <summary>
	/// Looked up from the manager by the view's owner id and cached once found; while the lookup
	/// returns null it is retried on each access.
	/// </summary>
	public PhotonPlayer player
	{
		get
		{
			if( null == m_player ) m_player = GPhotonManager.Inst.GetPlayerData( photonView.ownerId );
			return m_player;
		}
	}
	public bool connected
	{
		get
		{
			if( connectting && enabledSync )
				return true;
			return false;
		} 
	}
	/// <summary>
	/// Besides answering, this getter clears recvEnableSync whenever the owner is missing or
	/// inactive, so reading it has a side effect.
	/// </summary>
	public bool connectting
	{
		get 
		{
			if( null != player && !player.IsInactive )
				return true;
			
			recvEnableSync = false;
			return false;
		} 
	}

	//////////////////////////////////////////////////////////////////////////
	// 타겟 좌표
	//////////////////////////////////////////////////////////////////////////
	private bool m_IsTargetPos = false;
	private Vector3 m_vTargetBeginPos = Vector3.zero;
	protected Vector3 m_vTargetEndPos = Vector3.zero;
	private float m_fTargetMaxHeight = 0;
	private float m_fTargetDuration = 0;
	private float m_fTargetTime = 0;
	private int m_nTargetPriority = 0;
	private float m_fTargetCheckDuration = 0;
	private bool m_IsTargetCharCollision = false;

	public bool isTargetPos { get { return m_IsTargetPos; } }
	public Vector3 targetBeginPos { get { return m_vTargetBeginPos; } }
	public Vector3 targetEndPos { get { return m_vTargetEndPos; } }
	public float targetTime { get { return m_fTargetTime; } set { m_fTargetTime = value; } }
	public float targetMaxHeight { get { return m_fTargetMaxHeight; } }
	public float targetDuration { get { return m_fTargetDuration; } }
	public int targetPriority { get { return m_nTargetPriority; } }

	//////////////////////////////////////////////////////////////////////////
	// 롤백 패킷 처리 타임스탬프
	//////////////////////////////////////////////////////////////////////////
	private int m_nTargetMoveTimestamp = 0;

	//////////////////////////////////////////////////////////////////////////

	public bool isMoving
	{
		get
		{
			if( false == enabledMoving || true == m_IsTargetPos )
				return false;

			if( 0 < m_listMoveTarget.Count )
				return true;

			return false;
		}
	}

	/// <summary>
	/// Requires the owner's player data as well as view ownership, so it reads false until the
	/// manager knows the owner.
	/// </summary>
	public bool isMine
	{
		get
		{
			return ( null != player && photonView.isMine );
		}
	}

	//////////////////////////////////////////////////////////////////////////

	private GQueue<S_SyncData> m_queueData = new GQueue<S_SyncData>();
	/// <summary>
	/// Cache from handler name to resolved method. Null results are cached too, so an unknown or
	/// disallowed name is looked up by reflection only once.
	/// </summary>
	private Dictionary<string, MethodInfo> m_hashRPC = new Dictionary<string, MethodInfo>();

	/// <summary>
	/// Replaces the whole waypoint queue with one target and its XZ direction from the current
	/// position. The two lists are always added to and removed from in pairs, so index 0 of each
	/// describes the same step.
	/// </summary>
	public Vector3 moveTarget
	{
		set
		{
			m_listMoveTarget.Clear();
			m_listMoveTarget.Add( value );
			m_listMoveDir.Clear();
			m_listMoveDir.Add( GMath.GetDistanceXZ( value, this.position ).normalized );
		}
	}

	/// <summary>
	/// Extra time still owed to catching up after a sync gap; Update spends it in proportion to
	/// frame time over m_fSyncDiff, the latency of the last packet in seconds.
	/// </summary>
	protected float m_fSyncDeltaTime = 0;
	protected float m_fSyncDiff = 0;
	protected Vector3 m_vMoveDir = Vector3.zero;
	protected GList<Vector3> m_listMoveTarget = new GList<Vector3>();
	protected GList<Vector3> m_listMoveDir = new GList<Vector3>();
	protected Quaternion m_qRotate = Quaternion.identity;

	protected Coroutine m_coroutineMove = null;

	

	/// <summary>
	/// Reparents under the manager's shared transform and zeroes the local transform. It then
	/// schedules the input sampler at sendRate / 1000 seconds: with a sendRate of 20 that is every
	/// 0.02 seconds.
	/// </summary>
	public virtual void Awake()
	{
		// 캐쉬
		m_tmCache = transform;
		m_tmCache.parent = GPhotonManager.Inst.tmCache;
		m_tmCache.localPosition = Vector3.zero;
		m_tmCache.localRotation = Quaternion.identity;
		m_tmCache.localScale = Vector3.one;

		// 기본
		enabledSync = false;
		inputMoveSpeed = 0;
		rotationSpeed = 0;
		enabledRotation = true;
		InstantiateDone = false;

		// invoke 설정
		float vInvokeTime = PhotonNetwork.sendRate / 1000.0f;
		InvokeRepeating("_OnInvokeWritePhotonSerializeViewLocal", vInvokeTime, vInvokeTime);
	}

	public virtual void Update()
	{
		enabledMoving = _IsEnabledMoving();

		Vector3 vPosFirst = this.position;
		// Catch-up example: with 0.2 s owed, a sync diff of 0.1 and a 0.016 s frame, the extra
		// time is 0.032. The frame then advances 0.048 s and 0.168 s stays owed.
		float fDelta = GDateTime.smoothDeltaTime * GPhotonManager.TIME_SCALE;

		if( 0 < m_fSyncDeltaTime )
		{
			float _fDelta = (( m_fSyncDeltaTime / m_fSyncDiff ) * fDelta);
			fDelta += _fDelta;
			m_fSyncDeltaTime -= _fDelta;
		}

		//////////////////////////////////////////////////////////////////////////
		// 고정된 좌표로
		if( true == m_IsTargetPos )
		{
			// Target mode: while m_fTargetCheckDuration lasts, the object moves at constant speed
			// through UpdateMoving, so an override can apply collision, and keeps its start
			// height. After that phase it is placed by interpolating from begin to end by elapsed
			// ratio.
			m_fTargetTime += fDelta;

			Vector3 vPos = Vector3.zero;
			float fRatio = Mathf.Clamp01( ( m_fTargetTime / m_fTargetDuration ) );

			//////////////////////////////////////////////////////////////////////////

			if( 0 < m_fTargetCheckDuration )
			{
				Vector3 vDir = m_vTargetEndPos - m_vTargetBeginPos;
				float fDistance = vDir.magnitude;
				float fSpeed = fDistance / m_fTargetDuration;
				vPos = vPosFirst + vDir.normalized * fSpeed * fDelta;

				//////////////////////////////////////////////////////////////////////////

				vPos = UpdateMoving( vPosFirst, vPos, this.rotation, fSpeed, fDelta, m_IsTargetCharCollision, false );
				vPos.y = m_vTargetBeginPos.y;

				m_fTargetCheckDuration -= fDelta;
			}
			else
			{
				vPos = Vector3.Lerp( m_vTargetBeginPos, m_vTargetEndPos, fRatio );
			}

			//////////////////////////////////////////////////////////////////////////
			
			vPos.y += Mathf.Sin( Mathf.PI * fRatio ) * m_fTargetMaxHeight;
			
			//////////////////////////////////////////////////////////////////////////
			
			this.position = vPos;

			// Once the duration is used up, target mode ends and queued moves are cleared so the
			// object does not jump to waypoints recorded before the scripted move.
			if( m_fTargetDuration <= m_fTargetTime )
			{
				m_IsTargetPos = false;
				m_fTargetMaxHeight = 0;
				ResetPos();
			}
		}
		//////////////////////////////////////////////////////////////////////////
		// 이동시키기
		else
		{
			if( false == m_IsEnableMoving )
				return;
			
			if( 0 < m_listMoveTarget.Count )
			{
				Vector3 vTarget = m_listMoveTarget[0];
				// Only the XZ direction is tested; a waypoint straight above or below, or already
				// reached, is dropped instead of moved toward.
				Vector3 vTargetDir = GMath.GetDistanceXZ( vTarget, vPosFirst ).normalized;

				if( 0.001f <= vTargetDir.sqrMagnitude )
				{
					bool IsChangeDir = false;
					Vector3 vPos = UpdateMoving( vPosFirst, vTarget, this.rotation, inputMoveSpeed, fDelta, true, out IsChangeDir, true );

					// A step shorter than about 0.003 units means the waypoint is reached or
					// blocked, so both parallel entries are popped and the next waypoint is taken
					// on a later frame.
					if( 0.00001f >= (vPos - vPosFirst).sqrMagnitude )
					{
						m_listMoveTarget.RemoveAt(0);
						m_listMoveDir.RemoveAt(0);
					}
					else
					{
						this.position = vPos;

						if( true == enabledRotation && autoRotate )
						{
							if( 0.001f <= m_listMoveDir[0].sqrMagnitude )
							{
								this.rotation = UpdateRotation( this.rotation, m_listMoveDir[0], rotationSpeed );
							}
						}
					}
				}
				else
				{
					m_listMoveTarget.RemoveAt(0);
					m_listMoveDir.RemoveAt(0);
				}
			}
		}
	}

	/// <summary>
	/// Unity does not call a method with this name by itself, so the repeating invoke and coroutine
	/// keep running until other code calls it.
	/// </summary>
	public virtual void Destroy()
	{
		m_queueData.Clear();
		m_hashRPC.Clear();

		if( null != m_coroutineMove )
		{
			StopCoroutine( m_coroutineMove );
			m_coroutineMove = null;
		}
		// 싱크받는 Invoke 취소
		CancelInvoke( "_OnInvokeWritePhotonSerializeViewLocal" );
	}

	public void ResetPos()
	{
		inputMoveDir = Vector3.zero;
		m_vMoveDir = Vector3.zero;
		
		m_listMoveTarget.Clear();
		m_listMoveDir.Clear();
	}

	/// <summary>
	/// Leaves target mode with begin and end set to the current position; duration and max height
	/// keep their last values.
	/// </summary>
	public void ResetTargetPos()
	{
		m_IsTargetPos = false;
		m_vTargetBeginPos = this.position;
		m_vTargetEndPos = m_vTargetBeginPos;
		m_fTargetTime = 0;
		m_fTargetCheckDuration = 0;
		m_IsTargetCharCollision = false;
		m_nTargetPriority = 0;
	}

	/// <summary>
	/// Ends the collision-check phase early and pins begin and end to the current XZ point at the
	/// start height. The interpolation that follows then holds in place, and only the arc still
	/// moves the object for the rest of the duration.
	/// </summary>
	public void ResetTargetCheck()
	{
		if( false == m_IsTargetPos || 0 >= m_fTargetCheckDuration ) return;

		float u = m_vTargetBeginPos.y;
		m_fTargetCheckDuration = 0;

		m_vTargetBeginPos = this.position;
		m_vTargetEndPos = this.position;

		m_vTargetBeginPos.y = u;
		m_vTargetEndPos.y = u;
	}

	/// <summary>
	/// 일정 좌표로 이동합니다. 
	/// checkDuration : 지정 시간만큼 충돌체크를 수행, 노드 메쉬 충돌체크 필요없음. (순서에 주의 포톤뷰시리얼라이즈 -> 캐릭터 업데이트 -> 해당 시점의 기본 이동 -> 해당 시점의 타켓 이동)
	/// </summary>
	/// <returns>The target position.</returns>
	/// <param name="timestamp"> 타임스탬프, 롤백 처리를 위함</param>
	/// <param name="pos">target pos.</param>
	/// <param name="duration">Duration.</param>
	/// <param name="priority">Priority.</param>
	public bool SetTargetPos( int timestamp, Vector3 pos, float duration, float maxHeight, int priority, float checkDuration, bool charCollision )
	{
		// A lower priority cannot interrupt a running target move; equal or higher replaces it.
		// The timestamp is stored so sync packets stamped earlier stop overriding the position.
		if( m_IsTargetPos && priority < m_nTargetPriority ) return false;

		m_nTargetMoveTimestamp = timestamp;

		// A zero duration is an instant teleport that also cancels any running target move; the
		// stored priority is left as it was.
		if( Mathf.Approximately( duration, 0 ) )
		{
			this.position = pos;
			m_IsTargetPos = false;
		}
		else
		{
			m_vTargetBeginPos = this.position;
			m_vTargetEndPos = pos;
			m_fTargetMaxHeight = maxHeight;
			m_fTargetDuration = duration;
			m_fTargetTime = 0;
			m_nTargetPriority = priority;
			m_fTargetCheckDuration = checkDuration;
			m_IsTargetCharCollision = charCollision;
			m_IsTargetPos = true;
		}
		ResetPos();
		
		return true;
	}

	/// <summary>
	/// Resumes a target move already in progress, such as one started elsewhere, from a given start
	/// point and elapsed time, with no collision-check phase. It is ignored entirely while another
	/// target move runs, whatever its priority.
	/// </summary>
	public void SetTargetPos( int timestamp, Vector3 pos, Vector3 target, float duration, float maxHeight, int priority, float time )
	{
		if( m_IsTargetPos ) return;

		m_nTargetMoveTimestamp = timestamp;

		m_vTargetBeginPos = pos;
		m_vTargetEndPos = target;
		m_fTargetMaxHeight = maxHeight;
		m_fTargetDuration = duration;
		m_fTargetTime = time;
		m_nTargetPriority = priority;
		m_fTargetCheckDuration = 0;
		m_IsTargetCharCollision = false;
		m_IsTargetPos = true;
		ResetPos();
	}
	
	private void _OnInvokeWritePhotonSerializeViewLocal()
	{
		// Only one prediction coroutine runs at a time; a tick that arrives while one is pending
		// is skipped, not queued.
		if( null == m_coroutineMove )
		{
			m_coroutineMove = StartCoroutine( OnUpdateMoveDir( inputMoveDir, PhotonNetwork.networkingPeer.RoundTripTime / 1000.0f ) );
		}
	}

	private IEnumerator OnUpdateMoveDir( Vector3 inputDir, float delay )
	{
		// Waits for the end of the frame so this frame's Update has already consumed inputMoveDir
		// and moved the object before the prediction is built from its position.
		yield return new WaitForEndOfFrame();

		if( connected )
		{
			float vPacketInterval = ( PhotonNetwork.sendRate / 1000.0f ) + GDateTime.smoothDeltaTime;
			// Look-ahead time: round trip plus one packet interval plus a frame. With a 100 ms
			// round trip, a sendRate of 20 and 0.016 s frames, that is 0.1 + 0.036 + 0.016 = 0.152
			// s, so a speed of 5 predicts 0.76 units ahead.
			float vMoveFlowTime = ( PhotonNetwork.networkingPeer.RoundTripTime / 1000.0f ) + vPacketInterval + GDateTime.smoothDeltaTime;

			Vector3 vPosBack = this.position;
			Vector3 vMoveTargetPos = Vector3.zero;

			// 이전에 이동하던게 있다.
			if( 0.001f <= m_vMoveDir.sqrMagnitude )
			{
				if( 0.001f > inputDir.sqrMagnitude ) /// 멈춤 (현재 방향과 이전 방향이 다르면, 이전 방향의 연산 기준이 멈춘 뒤 옮겨짐) 
				{
					vMoveTargetPos = this.position + (m_vMoveDir * inputMoveSpeed * vMoveFlowTime );
					vMoveTargetPos = UpdateMoving( vPosBack, vMoveTargetPos, this.rotation, inputMoveSpeed, vMoveFlowTime, true, true );
					
					m_listMoveTarget.Clear(); m_listMoveTarget.Add( (vMoveTargetPos) );
					m_listMoveDir.Clear(); m_listMoveDir.Add( m_vMoveDir );
				}
				// 충돌하여 패킷을 안보냈던 경우, 패킷 보낸것과 큰 차이가 발생하여, 예측이 빗나감
				else if( 0.001f <= (m_vMoveDir - inputDir).sqrMagnitude )
				{
					vMoveTargetPos = this.position + (m_vMoveDir * inputMoveSpeed * vMoveFlowTime );
					vMoveTargetPos = UpdateMoving( vPosBack, vMoveTargetPos, this.rotation, inputMoveSpeed, vMoveFlowTime, true, true );
					
					m_listMoveTarget.Clear(); m_listMoveTarget.Add( (vMoveTargetPos) );
					m_listMoveDir.Clear(); m_listMoveDir.Add( m_vMoveDir );
					
					vMoveTargetPos = UpdateMoving( vPosBack, (vMoveTargetPos + (inputDir * inputMoveSpeed * vMoveFlowTime)), this.rotation, inputMoveSpeed, vMoveFlowTime, true, true );
					
					m_listMoveTarget.Add( (vMoveTargetPos) );
					m_listMoveDir.Add( inputDir );
				}
				else
				{
					vMoveTargetPos = this.position + (m_vMoveDir * inputMoveSpeed * vMoveFlowTime );
					vMoveTargetPos = UpdateMoving( vPosBack, vMoveTargetPos, this.rotation, inputMoveSpeed, vMoveFlowTime, true, true );

					m_listMoveTarget.Clear(); m_listMoveTarget.Add( (vMoveTargetPos) );
					m_listMoveDir.Clear(); m_listMoveDir.Add( m_vMoveDir );
				}
			}
			else if( 0.001f <= inputDir.sqrMagnitude )
			{
				vMoveTargetPos = this.position + (inputDir * inputMoveSpeed * vMoveFlowTime );
				vMoveTargetPos = UpdateMoving( vPosBack, vMoveTargetPos, this.rotation, inputMoveSpeed, vMoveFlowTime, true, true );			
				
				m_listMoveTarget.Add( (vMoveTargetPos) );
				m_listMoveDir.Add( inputDir );
			}
			
			//////////////////////////////////////////////////////////////////////////
			
			m_vMoveDir = inputDir;
		}
		m_coroutineMove = null;
	}

	/// <summary>
	/// Photon calls this when the object is network-instantiated; the manager is told so it can
	/// track the new object.
	/// </summary>
	private void OnPhotonInstantiate()
	{
		GPhotonManager.Inst.AddPhotonInstantiate( this );
	}

	public virtual void OnProcess( object[] data )
	{

	}

	public Vector3 UpdateMoving( Vector3 now, Vector3 target, Quaternion rot, float moveSpeed, float deltaTime, bool checkCollision, bool autoDir )
	{
		bool second = false;
		return UpdateMoving( now, target, rot, moveSpeed, deltaTime, checkCollision, out second, autoDir );
	}

	/// <summary>
	/// Base step: moves toward the target by speed times time, clamped so it never overshoots. From
	/// (0,0,0) toward (3,0,4) at speed 10 for 0.1 s the step is 1, giving (0.6,0,0.8). Rotation,
	/// collision and autoDir are left to overrides, and changeDir is always false here.
	/// </summary>
	public virtual Vector3 UpdateMoving( Vector3 now, Vector3 target, Quaternion rot, float moveSpeed, float deltaTime, bool checkCollision, out bool changeDir, bool autoDir )
	{
		Vector3 vMoveDir = target - now;

		float fMoveDist = vMoveDir.magnitude;
		float fMoveStep = moveSpeed * deltaTime;
		fMoveStep = Mathf.Min( fMoveStep, fMoveDist );

		changeDir = false;
		return now + (vMoveDir.normalized * fMoveStep);
	}

	/// <summary>
	/// Subclasses override this to freeze movement; Update reads it every frame.
	/// </summary>
	protected virtual bool _IsEnabledMoving()
	{
		return true;
	}

	public void SendRPCData( string methodName, PhotonTargets target, params object[] parameters )
	{
		// Alone in the room the handler runs directly, with no network round trip; otherwise it
		// goes through Photon to the chosen targets.
		if( 1 == GPhotonManager.Inst.roomPlayerList.Length )
		{
			OnRPCData( methodName, parameters );
		}
		else
		{
			photonView.RPC( "OnRPCData", target, methodName, parameters );
		}
	}

	// rpcMethodName : 특정 메소드만 실행, null : OnProcess 처리로 
	[PunRPC]
	protected void OnRPCData( string rpcMethodName, object[] data )
	{
		// 싱크가 허락된 객체라면, 즉시 실행
		if( null != GPhotonManager.Inst.objMyPlayer && GPhotonManager.Inst.objMyPlayer.enabledSync )
		{
			// 특정 메소드
			if( false == string.IsNullOrEmpty( rpcMethodName ) ) 
			{
				MethodInfo find = null;

				// 이전 호출했던 메소드는 경우 캐쉬 처리
				if( false == m_hashRPC.TryGetValue( rpcMethodName, out find ) )
				{
					// A name that resolves to a method not starting with OnRPC is cached as null,
					// so only OnRPC handlers can be run by name from the network. If the argument
					// count or types do not match the method, MethodInfo.Invoke throws.
					find = GetType().GetMethod( rpcMethodName, BindingFlags.Instance|BindingFlags.NonPublic|BindingFlags.Public );
					// Only the OnRPC* handlers may be called by name from the network.
					if( null != find && false == find.Name.StartsWith( "OnRPC" ) )
						find = null;
					m_hashRPC.Add( rpcMethodName, find );
				}

				if( null != find )
					find.Invoke( this, data );
			}
			// OnProcess
			else
			{
				OnProcess( data );
			}
			
		}
		// 큐잉
		else
		{
			// The manager decides which handler names may be held; rejected calls are dropped.
			if( GPhotonManager.Inst.EnqueueRPC( rpcMethodName ) )
			{
				S_SyncData vData;
				vData.strRpcMethodName = rpcMethodName;
				vData.data = data;
				m_queueData.Enqueue( vData ); 
			}
		}
	}

	//////////////////////////////////////////////////////////////////////////
	// 최초 컨텐츠 정보 요청
	//////////////////////////////////////////////////////////////////////////
	public void SendRPCRoomData( int senderID )
	{
		// 방에 플레이어가 있는데 싱크가 허락안되있다면 리턴
		if( 1 < GPhotonManager.Inst.roomPlayerList.Length && 
		    false == GPhotonManager.Inst.objMyPlayer.connected ) return;
		
		// Stays null, and is still sent, unless a room timestamp exists and the request callback
		// returns a non-empty buffer, which is passed through GCompress.Encoding.
		byte[] dataTo = null;

		// 데이터 설정
		if( 0 != GPhotonManager.Inst.roomUpdateTimestamp && null != GPhotonManager.callbackRPCRoomDataReq )
		{
			// callback from server code
			byte[] buff = GPhotonManager.callbackRPCRoomDataReq();
			if( null != buff && 0 < buff.Length )
			{
				dataTo = GCompress.Encoding( buff );
			}
		}
		
		// The reply goes only to the requesting player, not to the whole room.
		PhotonPlayer vTarget = GPhotonManager.Inst.GetPlayerData( senderID );
		photonView.RPC( "OnRPCRoomData", vTarget, dataTo );
	}

	[PunRPC] // 해당 함수는 캐릭터를 생성 한 사용자에게 보낼 것 이므로 ow 함수이다.
	public void OnRPCRoomData( byte[] data )
	{
		// 씬이 로딩중이면 씬을 생성하고 덮어씌우게 된다.
		if( GPhotonManager.Inst.recvRoomData )
			return;

		// An empty reply leaves recvRoomData false, so a later reply can still be applied.
		if( null != data && 0 < data.Length )
		{
			// callback from server code
			if( null != GPhotonManager.callbackRPCRoomData )
			{
				GPhotonManager.callbackRPCRoomData( GCompress.Decoding( data ) );
			}
			
			// 다른 캐릭터 생성 요청
			for( int i = 0 ; i < GPhotonManager.Inst.roomPlayerList.Length ; i++ )
			{
				// Each room player's deferred RPCs are replayed in arrival order through
				// OnRPCData, after the room state has been applied by the callback.
				GPhotonObject photonObject = GPhotonManager.Inst.GetPlayerObject( GPhotonManager.Inst.roomPlayerList[i].ID );

				while( 0 < photonObject.m_queueData.Count )
				{
					S_SyncData data2 = photonObject.m_queueData.Dequeue();
					photonObject.OnRPCData( data2.strRpcMethodName, data2.data );
				}
			}
			GPhotonManager.Inst.recvRoomData = true;
		}
	}

	//////////////////////////////////////////////////////////////////////////
	// 객체 초기화
	//////////////////////////////////////////////////////////////////////////
	public void SendRPCInstantiate( string prefab, PunTeams.Team team, object[] data )
	{
		// AllBufferedViaServer keeps the call on the server, so players who join later also
		// receive it, and the sender receives it back through the server.
		photonView.RPC( "OnRPCInstantiate", PhotonTargets.AllBufferedViaServer, photonView.ownerId, prefab, team, data );
	}

	[PunRPC]
	protected void OnRPCInstantiate( int senderID, string prefab, PunTeams.Team team, object[] data )
	{
		InstantiateDone = true;
		
		if( null != GPhotonManager.callbackRPCInstantiate )
		{
			GPhotonManager.callbackRPCInstantiate( senderID, prefab, team, data );
		}
	}

	//////////////////////////////////////////////////////////////////////////
	// 로딩 상태 출력
	//////////////////////////////////////////////////////////////////////////
	public void SendRPCLoadingState( float progress )
	{
		// 로딩 완료했으면 아무것도 하지 않음
		if( loadingState >= 1.0f ) return;
		// Progress below 1 is sent unbuffered; the final value is buffered so late joiners see the
		// load as complete. loadingState changes only when the RPC arrives back, which then stops
		// further sends.
		photonView.RPC( "OnRPCLoadingState", 1.0f > progress ? PhotonTargets.All : PhotonTargets.AllBuffered, progress );
	}

	[PunRPC]
	protected void OnRPCLoadingState( float progress )
	{
		loadingState = progress;
	}

	/// <summary>
	/// Field order here must match ReadPhotonSerializeView exactly: the sync flag, then, only when
	/// it is set, timestamp, update flag, position, rotation, waypoint direction, speed and
	/// waypoint.
	/// </summary>
	public virtual bool WritePhotonSerializeView(PhotonStream stream, PhotonMessageInfo pmi)
	{
		stream.SendNext( enabledSync );

		if( enabledSync )
		{
			// Readers are told not to correct position while movement is disabled, a target move
			// runs, or the object is flagged as a moving obstacle.
			bool bUpdatePos = ( enabledMoving && false == isTargetPos && false == movingObstacle ) ? true : false;

			//////////////////////////////////////////////////////////////////////////
			// 위치 예측
			Vector3 vTargetPos = Vector3.zero;
			Vector3 vTargetPosDir = Vector3.zero;
			
			// With nothing queued, the current position is sent as the waypoint with a zero
			// direction, which readers treat as standing still.
			if ( 0 == m_listMoveTarget.Count || 0 == m_listMoveDir.Count )
			{
				vTargetPos = this.position;
			}
			else
			{
				vTargetPos = m_listMoveTarget[0];
				vTargetPosDir = m_listMoveDir[0];
			}
			
			stream.SendNext( GPhotonManager.Inst.timeStamp );
			stream.SendNext( bUpdatePos );
			stream.SendNext( this.position );
			stream.SendNext( this.rotation );
			stream.SendNext( vTargetPosDir );
			stream.SendNext( inputMoveSpeed );
			stream.SendNext( vTargetPos );
		}

		return enabledSync;
	}

	public virtual bool ReadPhotonSerializeView(PhotonStream stream, PhotonMessageInfo pmi)
	{
		recvEnableSync = true;
		enabledSync = (bool)stream.ReceiveNext();

		if( enabledSync )
		{
			int vTimestamp = (int)stream.ReceiveNext();
			bool bUpdatePos = (bool)stream.ReceiveNext();
			Vector3 vSyncPos = (Vector3)stream.ReceiveNext();
			Quaternion qSyncRot = (Quaternion)stream.ReceiveNext();
			Vector3 vMoveDir = (Vector3)stream.ReceiveNext();
			float fSpeed = (float)stream.ReceiveNext();
			Vector3 vTargetPos = (Vector3)stream.ReceiveNext();

			// Packets stamped before the last SetTargetPos, or arriving while this copy is frozen
			// or in a target move, leave the position alone; speed and rotation are still taken.
			if( vTimestamp < m_nTargetMoveTimestamp || false == enabledMoving || true == isTargetPos )
			{
				bUpdatePos = false;
			}

			//////////////////////////////////////////////////////////////////////////
			
			m_fSyncDiff = (GPhotonManager.Inst.timeStamp - vTimestamp) / 1000.0f;
			
			// Clock differences can make the latency negative; it is clamped to zero.
			if( 0 > m_fSyncDiff )
				m_fSyncDiff = 0;

			//////////////////////////////////////////////////////////////////////////

			if( bUpdatePos )
			{
				// Simulated time from the sender's position is 0.8 of the latency: for a 0.1 s
				// latency, 0.1 - 2 * 0.01 = 0.08 s.
				float fDelta = m_fSyncDiff - ( m_fSyncDiff / 0.05f ) * 0.01f;
				Vector3 vLayPos = this.position;
				Vector3 vUpdateMove = UpdateMoving( vSyncPos, vTargetPos, qSyncRot, fSpeed, fDelta, true, true );

				m_listMoveTarget.Clear(); 
				m_listMoveDir.Clear();

				// If the local copy already sits on the received waypoint, within about 0.03
				// units, the queue is left empty and the object stays put.
				if( 0.001f <= (vLayPos - vTargetPos).sqrMagnitude )
				{
					m_listMoveTarget.Add( (vTargetPos) );
					m_listMoveDir.Add( vMoveDir );
					
					Vector3 vGap = vUpdateMove - vLayPos;
					float fGapDist = vGap.magnitude;

					// Gaps under 0.5 need no catch-up, gaps over TELEPORT_DISTANCE snap, and gaps
					// between them owe extra time: a 1.5 gap at speed 5 owes (1.5 - 0.5) / 5 = 0.2
					// s, which Update spends.
					if( 0.5f <= fGapDist )
					{
						if( TELEPORT_DISTANCE < fGapDist )
						{
							this.position = vSyncPos;
							this.rotation = qSyncRot;
						}
						else
						{
							m_fSyncDeltaTime = (fGapDist - 0.5f) / fSpeed;
						}
					}
					else
					{
						m_fSyncDeltaTime = 0;
					}
				}
			}

			//////////////////////////////////////////////////////////////////////////
			
			m_qRotate = qSyncRot;
			inputMoveSpeed = fSpeed;
		}

		return enabledSync;
	}

	/// <summary>
	/// Photon calls this for both directions; the bool results of the read and write methods are
	/// discarded here.
	/// </summary>
	public virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo pmi)
	{
		if (stream.isWriting)
		{
			WritePhotonSerializeView( stream, pmi );
		}
		else
		{
			ReadPhotonSerializeView( stream, pmi );
		}
	}

	//////////////////////////////////////////////////////////////////////////

	public static Quaternion UpdateRotation( Quaternion rot, Vector3 dir, float speed )
	{
		// Only the horizontal heading is used; a vertical or zero direction keeps the current
		// rotation.
		dir.y = 0;
		if( 0.001f > dir.sqrMagnitude ) return rot;

		float fDelta = GDateTime.smoothDeltaTime * GPhotonManager.TIME_SCALE;

		Quaternion qNow = rot;
		Quaternion qNext = Quaternion.LookRotation( dir, Vector3.up );

		// Interpolation factor from the quaternion dot product, clamped to 0..1 by
		// Quaternion.Lerp. With a dot of 1, speed 10 and a 0.016 s frame it is 0.016 * (3.1416 -
		// 1) * 10 / 2, about 0.171.
		float fAngle = fDelta * ((Mathf.PI - Quaternion.Dot( qNow, qNext )) * speed / 2);

		return	Quaternion.Lerp( qNow, qNext, fAngle );
	}
}

/*
 * Drives a character either through a NavMeshAgent or, when navMeshEnabled is false, by stepping
 * its transform straight across the XZ plane at the agent's speed. When a target is set, it
 * periodically picks a free slot on a ring around the target. It avoids other followers that
 * registered in the target's m_listObject earlier in the same frame; that list is cleared in
 * LateUpdate. Off-mesh links, jumps and stuck partial paths are handled by the OnOffMeshLink
 * coroutine, which disables the agent and interpolates the transform, optionally along an arc.
 * Move enter and exit callbacks fire when the movement value changes to or from zero. The position
 * property reports foot level by removing the height offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public class GNavMeshAgent : MonoBehaviour
{
	/// <summary>
	/// Normal moves straight along the link, Jump adds a vertical arc, and Teleport places the
	/// character at the end in a single step.
	/// </summary>
	public enum E_OFFMESH_LINK
	{
		Normal,
		Jump,
		Teleport,

		Total,
	}

	public delegate void funcOffMeshLink(Vector3 vStartPos, Vector3 vEndPos, E_OFFMESH_LINK eOffMeshLink);

	[HideInInspector] 
	public E_OFFMESH_LINK	offMeshLinkType;

	[HideInInspector] 
	public float			jumpDistance;
	[HideInInspector] 
	public float			jumpHeight;

	[HideInInspector]
	public bool				navMeshEnabled = true;
	
	[HideInInspector]
	public bool				autoRotate = true;

	[HideInInspector]
	public float			partialDistance = 10f;

	[HideInInspector]
	public float			targetRotateSpeed = 5f;

	/// <summary>
	/// When set, Update periodically chooses a destination around this other agent.
	/// </summary>
	[HideInInspector]
	public GNavMeshAgent	target;
	/// <summary>
	/// Footprint radius used for spacing followers around a target and for overlap tests.
	/// </summary>
	[HideInInspector]
	public float			raduis;
	[HideInInspector]
	public float			stopDistance;
	[HideInInspector]
	public float			updateTime = 0.1f;
	/// <summary>
	/// Total arc of candidate slots, in degrees; the search spreads up to half of it on each side
	/// of the line behind the target.
	/// </summary>
	[HideInInspector]
	public float			searchAngle = 360f;

	[HideInInspector]
	public bool				autoJump = true;

	/// <summary>
	/// Followers of this agent that registered during the current frame.
	/// </summary>
	GList<GNavMeshAgent>	m_listObject = new GList<GNavMeshAgent>();
	/// <summary>
	/// Slots tried during a search that were occupied or off the navmesh; if no free slot is found,
	/// a random one of them is used.
	/// </summary>
	GList<Vector3>			m_listSearch = new GList<Vector3>();

	public System.Action callbackMoveEnter
	{
		get;
		set;
	}

	public System.Action callbackMoveExit
	{
		get;
		set;
	}

	Transform m_tmCache;

	public Transform tmCache
	{
		get 
		{
			if (null == m_tmCache)
			{
				m_tmCache = this.transform;
			}

			return m_tmCache;
		}
	}

	NavMeshAgent m_navMeshAgent;

	public NavMeshAgent navMeshAgent
	{
		get 
		{
			if (null == m_navMeshAgent)
			{
				m_navMeshAgent = this.GetComponent<NavMeshAgent>();
			}

			return m_navMeshAgent;
		}
	}

	GNavMeshAgent	m_nmTarget;
	GPosition		m_gPosition;

	public GPosition gPosition
	{
		get 
		{
			if (null == m_gPosition)
			{
				m_gPosition = this.GetComponent<GPosition>();
			}

			return m_gPosition;
		}
	}

	NavMeshPath		m_path;

	NavMeshPath path
	{
		get 
		{
			if (null == m_path)
			{
				m_path = new NavMeshPath();
			}

			return m_path;
		}
	}

	float							m_fRaduis;
	float		 					m_fHeight;
	float		 					m_fMovement;
	float		 					m_fUpdateTime;

	bool		 					m_IsNavMeshEnabled;
	bool		 					m_IsOffMeshOn;
	bool							m_IsPathPartial;
	bool		 					m_IsStop;

	Vector3		 					m_vOffMeshLink = Vector3.zero;
	Vector3		 					m_vOffMeshEndPos = Vector3.zero;
	Vector3		 					m_vJumpPos = Vector3.zero;
	Vector3		 					m_vTargetPos = Vector3.zero;
	Vector3							m_vDestination = Vector3.zero;

	funcOffMeshLink					m_callbackOffMeshEnter;
	funcOffMeshLink					m_callbackOffMeshExit;

	public funcOffMeshLink callbackOffMeshEnter
	{
		set { m_callbackOffMeshEnter = value; }
	}			

	public funcOffMeshLink callbackOffMeshExit
	{
		set { m_callbackOffMeshExit = value; }
	}				

	void Start()
	{
		if (null == navMeshAgent)
		{
			navMeshEnabled = false;
		}
		else
		{
			if(false == autoRotate)
			{
				navMeshAgent.angularSpeed = 0f;
			}
		}

		// Set to the opposite value so the first Update sees a difference and applies the enabled
		// state to the agent and to GPosition.
		m_IsNavMeshEnabled = !navMeshEnabled;
		destination = position;
	}

    void OnEnable()
	{
		if (null != gPosition)
		{
			position = gPosition.GetPos();
		}
	}

	void Update()
	{		
		if (m_IsNavMeshEnabled != navMeshEnabled)
		{
			m_IsNavMeshEnabled = navMeshEnabled;

			navMeshAgent.enabled = m_IsNavMeshEnabled;

			if (null != gPosition)
			{
				gPosition.enabled = !m_IsNavMeshEnabled;
			}
		}

		if (m_nmTarget != target)
		{
			m_nmTarget = target;

			if (null != m_nmTarget)
			{
				// Preloads the timer so the search runs this frame, because adding the frame delta
				// pushes it past updateTime.
				m_fUpdateTime = updateTime;
			}
		}

		if (null != target)
		{			
			m_fUpdateTime += Time.smoothDeltaTime;

			if (m_fUpdateTime > updateTime)
			{			
				Vector3 vTarget = target.position;

				// The ring search only reruns when the target has moved.
				if (m_vTargetPos != vTarget)
				{
					m_fRaduis = raduis;
					m_vTargetPos = vTarget;

					Vector3 vDistance = GMath.GetDistanceXZ(vTarget, position);

					// Gap left to the target's stop ring; for example, at 5 units away with
					// stopDistance 1 and target raduis 0.5, the gap is 3.5.
					float distance = vDistance.magnitude - (stopDistance + target.raduis);

					// Also searches when already inside the ring if the current destination
					// overlaps another follower.
					if(0.0001f < distance || null != _GetColliderRange(m_vDestination, m_fRaduis))
					{
						Vector3 vForward = vDistance.normalized;
						float fStartDistance = stopDistance + target.raduis;
						float fDirection = 0f;
						int nIndex = 0;

						if (0.1f <= m_fRaduis)
						{
							float fHalfAngle = searchAngle * 0.5f;

							// Sides alternate (odd indices use a positive angle, even ones a
							// negative angle) while the angle grows each step. For example, raduis
							// 0.5 next to a free slot and a target raduis of 1 adds atan2(0.25, 1)
							// × 2 ≈ 28.07°. Once half of searchAngle is reached, the ring shrinks
							// by raduis and the probe radius halves. The search stops when the
							// probe radius drops below 0.1 or the ring below 1.
							while (0.1f <= m_fRaduis && 1f <= fStartDistance)
							{
								Vector3 vStartPos = vTarget + GMath.GetAnglePos(-vForward, (0 < nIndex && 1 == (nIndex % 2)) ? fDirection : -fDirection) * fStartDistance;
								GNavMeshAgent c = _GetColliderRange(vStartPos, m_fRaduis);

								float fRaduis = 0f;

								if (null == c)
								{
									// 이동 가능한 위치인지 검사
									if (m_IsNavMeshEnabled && IsValidPos(vStartPos))
									{
										destination = vStartPos;
										m_listSearch.Clear();
										break;
									}

									// An occupied slot widens the next step by the occupant's
									// radius, a free but rejected slot by this agent's own.
									fRaduis = raduis;
								}
								else
								{
									fRaduis = c.raduis;
								}

								m_listSearch.Add(vStartPos);

								fDirection += Mathf.Atan2((raduis + fRaduis) * 0.5f * 0.5f, target.raduis) * Mathf.Rad2Deg * 2f;
								nIndex++;

								if (fHalfAngle <= fDirection)
								{
									nIndex = 0;
									fDirection = 0f;									
									fStartDistance -= raduis;
									m_fRaduis *= 0.5f;
								}
							}

							// Reached only when the loop ran out without a free slot, since a
							// success clears the list before breaking.
							if (0 < m_listSearch.Count)
							{
								int k = UnityEngine.Random.Range(0, m_listSearch.Count);
								destination = m_listSearch[k];
								m_listSearch.Clear();
							}
						}
					}
				}

				m_fUpdateTime = 0f;
			}

			// Registers after searching, so followers updated later in the frame avoid this
			// agent's destination.
			target.m_listObject.Add(this);
		}

		float fMovementOld = m_fMovement;

		if (false == m_IsOffMeshOn)
		{
			if (m_IsNavMeshEnabled)
			{
				bool IsOffMeshStarted = false;

				if (false == m_IsStop && navMeshAgent.isOnOffMeshLink)
				{
					// Comparing end positions keeps the same link from starting the coroutine
					// again on every frame.
					if (m_vOffMeshLink != navMeshAgent.currentOffMeshLinkData.endPos)
					{
						m_vOffMeshLink = navMeshAgent.currentOffMeshLinkData.endPos;

						if (false == m_IsOffMeshOn)
						{
							// The link type is cast to E_OFFMESH_LINK, so whichever link type
							// shares Teleport's numeric value is crossed instantly.
							StartCoroutine(OnOffMeshLink(navMeshAgent.currentOffMeshLinkData.endPos, 0f, (E_OFFMESH_LINK.Teleport == (E_OFFMESH_LINK)navMeshAgent.currentOffMeshLinkData.linkType), false));
						}

						IsOffMeshStarted = true;
					}
				}

				if (false == IsOffMeshStarted)
				{
					// The agent finished a partial path short of its goal, so it tries a jump
					// toward the goal, or else steps out of overlaps with other followers.
					if (false == m_IsStop && false == navMeshAgent.pathPending && false == navMeshAgent.hasPath && m_IsPathPartial)
					{
						Vector3 vDistance = GMath.GetDistanceXZ(m_vDestination, this.position);
						Vector3 vJumpPos = Vector3.zero;
						bool IsJumped = false;

						if(autoJump)
						{
							if (null == target || (null != target && stopDistance < vDistance.magnitude))
							{
								if (_GetJumpPos(vDistance.normalized, out vJumpPos) && IsValidPos(vJumpPos))
								{
									_JumpPos(vJumpPos, true);
									IsJumped = true;
								}
							}
						}

						if (false == IsJumped)
						{
							Vector3 vPosition = position;
							int nIndex = 0;

							GNavMeshAgent nmObject = null;
							// At most ten push-out steps, each moving away from one overlapping
							// follower by the overlap depth. For example, radii 0.5 and 0.5 at a
							// gap of 0.4 move it 0.6; coincident positions use a random direction.
							while (10 > nIndex && null != (nmObject = _GetColliderPosRange(vPosition, m_fRaduis)))
							{
								Vector3 v = GMath.GetDistanceXZ(nmObject.position, vPosition);
								Vector3 vForward = Vector3.zero;

								if (0.0001f >= v.magnitude)
								{
									vForward = UnityEngine.Random.insideUnitSphere;
								}
								else
								{
									vForward = v.normalized;
								}

								vPosition -= vForward.normalized * ((m_fRaduis + nmObject.raduis) - v.magnitude);

								if (IsValidPos(vPosition))
								{
									destination = vPosition;
								}

								nIndex++;
							}
						}

						m_IsPathPartial = false;
					}

					Vector3 v2 = navMeshAgent.velocity;
					v2.y = 0f;
					// Speed as a fraction of the agent's top speed; a zero speed with zero
					// velocity gives 0/0, which is caught below.
					m_fMovement = v2.magnitude / navMeshAgent.speed;

					if (float.IsNaN(m_fMovement))
					{
						m_fMovement = 0f;
					}
				}
			}
			else
			{
				if (false == m_IsStop)
				{
					Vector3 vPosition = tmCache.position;
					Vector3 vDistance = GMath.GetDistanceXZ(m_vDestination, vPosition);

					float fDistance = vDistance.magnitude;
					// Manual mode steps at the agent's speed, for example 3 × 0.02 s = 0.06 units
					// per frame. The final step is clamped to the remaining distance and reports
					// zero movement.
					float fSpeed = Time.smoothDeltaTime * navMeshAgent.speed;

					if (fDistance < fSpeed)
					{
						fSpeed = fDistance;
						m_fMovement = 0f;
					}
					else
					{
						m_fMovement = fSpeed;
					}

					tmCache.position = vPosition + vDistance.normalized * fSpeed;
				}					
			}

			// Callbacks fire only on a change: exit when movement falls to roughly zero, enter
			// when it becomes nonzero.
			if (m_fMovement != fMovementOld)
			{
				if (Mathf.Approximately(m_fMovement, 0f))
				{
					if (null != callbackMoveExit)
					{
						callbackMoveExit.Invoke();
					}
				}
				else
				{
					if (null != callbackMoveEnter)
					{
						callbackMoveEnter.Invoke();
					}
				}
			}
		}
	}

	void LateUpdate()
	{
		// Runs after every Update, so each frame's follower registrations start from an empty
		// list.
		m_listObject.Clear();
	}

	public int GetMaskLayer()
	{
		NavMeshHit navMeshHit;

		// Navmesh area mask at the nearest point within the agent radius, or 0 when there is none.
		if (NavMesh.SamplePosition(position, out navMeshHit, navMeshAgent.radius, NavMesh.AllAreas))
		{
			return navMeshHit.mask;
		}

		return 0;
	}

	// 현재 위치가 유효한 위치인지 검사
	public bool IsValidPos(Vector3 vPos)
	{
		NavMeshHit navMeshHit;

		if (NavMesh.SamplePosition(vPos, out navMeshHit, navMeshAgent.radius, NavMesh.AllAreas))
		{
			return true;
		}

		return false;
	}

	public void ResetPath()
	{
		navMeshAgent.ResetPath();
		navMeshAgent.SetDestination(tmCache.position);

		if (null != callbackMoveExit)
		{
			callbackMoveExit.Invoke();
		}
	}

	/// <summary>
	/// With an enabled agent, snaps the goal to the nearest navmesh point at any range and computes
	/// a path from position. Update reads the partial-path flag set here. When no path can be
	/// computed, the agent heads to the snapped point, and that point is stored as the destination;
	/// otherwise the requested value is stored.
	/// </summary>
	private void _SetDestination(Vector3 vDestination)
	{
		//만약 목표지점이 갈수 없는 곳이라면, 갈수있는 최단거리로 경로를 찾자
		NavMeshHit navMeshHit;

		if (navMeshAgent.enabled && NavMesh.SamplePosition(vDestination, out navMeshHit, float.PositiveInfinity, NavMesh.AllAreas))
		{			
			if (NavMesh.CalculatePath(position, navMeshHit.position, NavMesh.AllAreas, path))
			{
				if (false == navMeshAgent.SetPath(path))
				{
					navMeshAgent.ResetPath();
					navMeshAgent.SetDestination(vDestination);
				}

				if (path.status == NavMeshPathStatus.PathComplete)
				{
					m_IsPathPartial = false;
				}
				else
				{
					m_IsPathPartial = true;
				}
			}
			else
			{
				vDestination = navMeshHit.position;
				navMeshAgent.SetDestination(vDestination);
			}
		}

		m_vDestination = vDestination;
	}

	public Vector3 position
	{
		get 
		{
			Vector3 vPosition = Vector3.zero;

			if (m_IsOffMeshOn)
			{
				vPosition = m_vOffMeshEndPos;
			}
			else
			{
				vPosition = this.tmCache.position;
			}

			// During a link this reports the end point, so distance checks treat the character as
			// already there.
			vPosition.y -= m_fHeight;

			return vPosition;
		}
		set
		{
            // Disabling the agent around the move lets it re-attach at the new transform position
            // when it is re-enabled.
            if (null != this.navMeshAgent)
            {
                this.navMeshAgent.enabled = false;
            }

			this.tmCache.position = value;

            if (null != this.navMeshAgent)
            {
                this.navMeshAgent.enabled = true;
            }

            destination = value;
        }				
	}

	public Vector3 destination
	{
		get 
		{
			return m_vDestination;
		}
		set
		{			
			// Setting the same value again does not recompute the path.
			if (m_vDestination != value)
			{
				_SetDestination(value);
			}
		}
	}

	public bool endDestination
	{
		get 
		{			
			// Arrived means not moving with no path pending, or no pending and no current path at
			// all.
			if ((Mathf.Approximately(m_fMovement, 0f) && false == navMeshAgent.pathPending) || (false == navMeshAgent.pathPending && false == navMeshAgent.hasPath))
			{
				return true;
			}

			return false;
		}
	}

	public bool stop
	{
		get 
		{
			return m_IsStop;
		}
		set
		{
			if (m_IsStop != value)
			{
				m_IsStop = value;

				if (m_IsNavMeshEnabled)
				{
					// Only agent mode toggles the agent here; manual mode just checks m_IsStop in
					// Update.
					if (value)
                    {
						navMeshAgent.SetDestination(position);
						navMeshAgent.enabled = false;
                    }
					else
					{
						navMeshAgent.enabled = true;
						navMeshAgent.SetDestination(m_vDestination);
					}
				}
			}
		}
	}

	public float height
	{
		get 
		{
			return m_fHeight;
		}
		set
		{
			if (false == Mathf.Approximately(m_fHeight, value))
			{
				m_fHeight = value;

				// baseOffset is in the agent's local units, so height 2 at a scale of 2 becomes 1.
				navMeshAgent.baseOffset = value / tmCache.lossyScale.y;

				if (null != gPosition)
				{
					gPosition.height = value;
				}
			}
		}
	}

	public bool Jump(Vector3 vDirMove)
	{
		if (false == m_IsOffMeshOn)
		{			
			Vector3 vPos = position;

			// A near-zero direction jumps in place with a jumpHeight arc; otherwise a landing
			// point must be found.
			if (0.0001f > vDirMove.magnitude || _GetJumpPos(vDirMove, out vPos))
			{
				navMeshAgent.enabled = false;

				StartCoroutine(OnOffMeshLink(vPos, jumpHeight, true, true));

				return true;
			}			
		}

		return false;
	}

	private bool _GetJumpPos(Vector3 vDirMove, out Vector3 vResult)
	{
		bool IsSuccess = false;

		vResult = Vector3.zero;

		if (false == m_IsOffMeshOn && false == Mathf.Approximately(jumpDistance, 0f))
		{
			// Probes in 1-unit steps below jumpDistance (4 probes 1, 2 and 3). Each probe casts a
			// ray down from 1000 units up against the "BG" layer and snaps the hit to the navmesh.
			// It keeps the last valid landing and stops at the first one with at least 1 unit of
			// height change.
			for (float step = 1f; step < jumpDistance; step += 1f)
			{
				Vector3 vPos = position + (vDirMove * step);

				RaycastHit HitInfo;

				if (Physics.Raycast(vPos + Vector3.up * 1000f, Vector3.down, out HitInfo, float.PositiveInfinity, 1 << LayerMask.NameToLayer("BG")))
				{					
					NavMeshHit navmeshHit;

					if (NavMesh.SamplePosition(HitInfo.point, out navmeshHit, navMeshAgent.radius, NavMesh.AllAreas))
					{
						vResult = navmeshHit.position;

						IsSuccess = true;

						if(1f <= Mathf.Abs(navmeshHit.position.y - position.y))
                        {
							break;
						}						
					}					
				}
			}
		}
	
		return IsSuccess;
	}

	private void _JumpPos(Vector3 vPos, bool IsUpdateDestination)
	{
		// Ignored while a link is running, or when the landing is the same as the previous jump's.
		if (m_IsOffMeshOn || m_vJumpPos == vPos)
		{
			return;
		}

		m_vJumpPos = vPos;

		this.navMeshAgent.enabled = false;

		StartCoroutine(OnOffMeshLink(vPos, jumpHeight, true, IsUpdateDestination));
	}

	private IEnumerator OnOffMeshLink(Vector3 vEndPos, float fHeight, bool IsEnableJump, bool IsUpdateDestination)
	{		
		E_OFFMESH_LINK eOffMeshLink = IsEnableJump ? E_OFFMESH_LINK.Jump : offMeshLinkType;

		Vector3 vStartPos = position;
		Vector3 vDistance = vEndPos - vStartPos;
		float fDistance = vDistance.magnitude;

		float fOffMeshY = Mathf.Max(0f, vEndPos.y - vStartPos.y);

		// Duration comes from the straight distance, or from height plus rise when the move is in
		// place; 6 units at speed 3 take 2 seconds.
		float fJumpHeight = Mathf.Approximately(fDistance, 0f) ? fHeight + fOffMeshY : fDistance;
		
		float fTotal = fJumpHeight / navMeshAgent.speed;
		float fAngularSpeed = navMeshAgent.angularSpeed;
		float fOffMeshHeight = 0f;

		m_IsOffMeshOn = true;
		m_vOffMeshEndPos = vEndPos;

		navMeshAgent.angularSpeed = 0f;
        navMeshAgent.autoRepath = false;             
        navMeshAgent.autoTraverseOffMeshLink = false;

		if (navMeshAgent.enabled)
		{
			navMeshAgent.CompleteOffMeshLink();
		}

        if (eOffMeshLink == E_OFFMESH_LINK.Jump)
        {
            // The arc peak includes the jump distance only for real jumps; a link whose configured
            // type is Jump rises just by m_fHeight.
            fOffMeshHeight = ((IsEnableJump ? fJumpHeight : 0f) + m_fHeight);
		}

		if (null != m_callbackOffMeshEnter)
		{
			m_callbackOffMeshEnter.Invoke(vStartPos, vEndPos, eOffMeshLink);
		}
		
		// Waits one frame after the enter callback before moving.
		yield return null;
		
		// Teleport starts at the end time, so the loop runs once with t = 1.
		float fTime = eOffMeshLink == E_OFFMESH_LINK.Teleport ? fTotal : 0f;

        while (fTime <= fTotal)
		{			
			fTime += Time.smoothDeltaTime;		
			float t = Mathf.Clamp01(fTime / fTotal);

			Vector3 vPos = Vector3.Lerp(vStartPos, vEndPos, t);

			if (eOffMeshLink == E_OFFMESH_LINK.Jump)
			{
				// Lerping between two lerps gives a curve; with start and end at 0 and a peak
				// offset of 4, the midpoint height is 2.
				float y1 = Mathf.Lerp(vStartPos.y, vStartPos.y + fOffMeshHeight, t);
				float y2 = Mathf.Lerp(vStartPos.y + fOffMeshHeight, vEndPos.y, t);

				vPos.y = Mathf.Lerp(y1, y2, t);
			}
			
			vPos.y += m_fHeight;

			tmCache.position = vPos;
			
			yield return null;
		}

		m_fMovement = 0f;		
		navMeshAgent.angularSpeed = fAngularSpeed;
		navMeshAgent.autoRepath = true;
		navMeshAgent.autoTraverseOffMeshLink = true;
        // The agent comes back only in agent mode; manual mode keeps it disabled.
        navMeshAgent.enabled = m_IsNavMeshEnabled;       

		if (null != m_callbackOffMeshExit)
		{
			m_callbackOffMeshExit.Invoke(vStartPos, vEndPos, eOffMeshLink);
		}

		if (IsUpdateDestination)
		{
			_SetDestination(m_vDestination);
		}

		// Cleared last, so position keeps reporting the end point until the agent settings are
		// restored.
		m_IsOffMeshOn = false;
	}

	/// <summary>
	/// Returns another follower of the same target whose destination touches or overlaps a circle
	/// of fRange around vDestination, searching only followers that registered earlier this frame.
	/// </summary>
	private GNavMeshAgent _GetColliderRange(Vector3 vDestination, float fRange)
	{
		if (null != target)
		{
			int nIndex = target.m_listObject.Count;

			while (0 < nIndex)
			{
				GNavMeshAgent c = target.m_listObject[--nIndex];

				if (c == this)
				{
					continue;
				}

				Vector3 vDistance = GMath.GetDistanceXZ(vDestination, c.m_vDestination);

				if (0.0001f >= vDistance.magnitude - (fRange + c.raduis))
				{
					return c;
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Same test as _GetColliderRange, but against the followers' current positions instead of
	/// their destinations.
	/// </summary>
	private GNavMeshAgent _GetColliderPosRange(Vector3 vPos, float fRange)
	{
		if (null != target)
		{
			int nIndex = target.m_listObject.Count;

			while (0 < nIndex)
			{
				GNavMeshAgent c = target.m_listObject[--nIndex];

				if (c == this)
				{
					continue;
				}

				Vector3 vDistance = GMath.GetDistanceXZ(vPos, c.position);

				if (0.0001f >= vDistance.magnitude - (fRange + c.raduis))
				{
					return c;
				}
			}
		}

		return null;
	}
}

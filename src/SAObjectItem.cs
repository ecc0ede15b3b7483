/*
 * Moves a dropped item from beginPos to endPos and, when the prefab has no spawn animation, also
 * lets it fall under simulated gravity. OnEnable trims endPos against obstacles, chooses between
 * an animated and a physics drop, resets the timers and records the Blackout room where the item
 * lands. Update then applies the horizontal slide and the fall. beginPos and endPos must be set
 * before the object is enabled.
 */
using UnityEngine;

public class SAObjectItem : SAObject
{
	private float		m_fDropPower		= 0f;
	private float		m_fTime				= 0f;
	private float		m_fHeight			= 0f;
	private float		m_fTotalTime		= 0f;
	private bool		m_IsDrop			= false;
	//----------------------------------------------------------------
	// 
	//----------------------------------------------------------------
	public SACSVInGameItem.S_Data	csv
	{
		get; set;
	}
	public Vector3					beginPos
	{
		get; set;
	}
	public Vector3					endPos
	{
		get; set;
	}
	public int						roomIndex
	{
		get; set;
	}
	//----------------------------------------------------------------
	// 
	//----------------------------------------------------------------
	public override float			size
	{
		get
		{
			return csv.size.value;
		}
	}
	public bool						isDrop
	{
		get
		{
			// While a spawn animation plays, the item counts as dropping until its state is tagged
			// Ready or is past half of the Spawn clip; without one, the physics flag decides.
			if( isAniDrop )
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
			return m_IsDrop;
		}
	}
	public virtual bool				isAniDrop
	{
		get
		{
			if( null != animator )
			{
				AnimatorStateInfo	stateInfo	= animator.GetCurrentAnimatorStateInfo( 0 );
				if( stateInfo.IsTag( "Spawn" ) )
				{
					return true;
				}
				return false;
			}
			return false;
		}
	}
	//----------------------------------------------------------------
	// 
	//----------------------------------------------------------------
	public override void OnEnable()
	{
		base.OnEnable();

		Vector3	vDir	= endPos - beginPos;
		Vector3	vNormal	= vDir.normalized;
		float	fMag	= vDir.magnitude;

		RaycastHit	sHit;
		// The ray starts 0.5 units above beginPos, and on a hit endPos is pulled back to 1 unit
		// short of it: a wall 4 units away gives an endPos 3 units along.
		if( Physics.Raycast( beginPos + Vector3.up * ( 0.5f ), vNormal, out sHit, fMag, layerMask[1] ) )
		{
			float	fSubMag	= sHit.distance - 1f;
			endPos			= beginPos + vNormal * fSubMag;
		}

		if( isAniDrop )
		{
			m_IsDrop		= false;
		}
		else
		{
			m_fTotalTime	= GMath.GetJumpPosTime( Vector3.up, endPos.y, 9.87f, 1.5f );
			m_fDropPower	= 1.5f;
			m_IsDrop		= true;
		}

		m_fTime			= 0f;
		m_fHeight		= 0f;

		#region Room Create
		if( GSingletonMono<SAPlayManager>.Inst.csvMap.type.value == SACSVMap.E_TYPE.Blackout )
		{
			roomIndex	= (GSingletonMono<SAPlayManager>.Inst.map as SAMapBlackout).GetRoomIndex( endPos );
		}
		else
		{
			// -1 means the item belongs to no room on maps other than Blackout.
			roomIndex	= -1;
		}
		#endregion
	}
	public override void Update()
	{
		base.Update();

		// Horizontal slide from beginPos to endPos over m_fTotalTime seconds.
		if( m_fTotalTime > m_fTime )
		{
			m_fTime				+= GDateTime.smoothDeltaTime;
			tmCache.position	= Vector3.Lerp( beginPos, endPos, Mathf.Clamp01( m_fTime / m_fTotalTime ) );
		}

		if( m_IsDrop )
		{
			Vector3	vPos		= tmCache.position;
			float	fDeltaTime	= GDateTime.smoothDeltaTime * GPhotonManager.TIME_SCALE;
			// Height is tracked in m_fHeight, reset to 0 in OnEnable, and the fall ends with a
			// snap to endPos once y reaches endPos.y.
			vPos.y				= m_fHeight;
			vPos				= GMath.GetJumpPos( vPos, Vector3.up, fDeltaTime, 9.87f, ref m_fDropPower, 1.5f );
			if( endPos.y >= vPos.y )
			{
				vPos			= endPos;
				m_IsDrop		= false;
			}
			m_fHeight			= vPos.y;
			tmCache.position	= vPos;
		}
	}
	public void	ResetDrop()
	{
		// Finishes a physics drop at once and sets alpha to 0; does nothing if no physics drop is
		// running.
		if( false == m_IsDrop )	return;

		tmCache.position	= endPos;
		m_IsDrop			= false;

		alpha				= 0f;
	}
}

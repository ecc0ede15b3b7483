/*
 * Spawns a pooled practice dummy on a path of transforms and moves it back and forth between them.
 * Start picks a random start point and direction, then sets up the dummy with hp, speed and a back
 * reference to this object. NextPos and waitDelay give the next point and the pause there.
 */
using UnityEngine;

public class SAMapObjectPractice : MonoBehaviour
{
	// external data
	public SAMap map { get; set; }
	public int index { get; set; }
	public Transform[] tmPath = null;
	public float speed = 3.5f;
	public float[] delay = null;
	public int hp = 1000;

	private SAObjectPractice m_objPractice = null;
	public SAObjectPractice obj { get { return m_objPractice; } }

	private int m_nSelPath = 0;
	private bool m_IsDirForward = true;

	public Vector3 NextPos()
	{
		// The direction flips at either end: with four points, moving forward from 3 gives 2 and
		// moving back from 0 gives 1. With a single point the index stays 0.
		if( 1 < tmPath.Length )
		{
			int nNewPath = m_IsDirForward ? m_nSelPath+1 : m_nSelPath-1;
			if( 0 > nNewPath )
			{
				nNewPath = 1;
				m_IsDirForward = !m_IsDirForward;
			}
			else if( tmPath.Length <= nNewPath )
			{
				nNewPath = tmPath.Length-1-1;
				m_IsDirForward = !m_IsDirForward;
			}
			m_nSelPath = nNewPath;
		}

		return tmPath[m_nSelPath].position;
	}

	public float waitDelay
	{
		get
		{
			// Points without a delay entry wait 0 s.
			if( 0 > m_nSelPath || delay.Length <= m_nSelPath )
				return 0f;
			return delay[m_nSelPath];
		}
	}

	void Start()
	{
		if ( 1 < tmPath.Length )
		{
			// With int arguments the upper bound is exclusive, so five points give a start index
			// of 1, 2 or 3.
			m_nSelPath = Random.Range( 1, tmPath.Length-1 );
			if( 0 == m_nSelPath )
			{
				m_IsDirForward = true;
			}
			else if( tmPath.Length-1 == m_nSelPath )
			{
				m_IsDirForward = false;
			}
			else
			{
				// Values 51 to 99 choose forward, so forward has 49 chances in 100.
				if( 50 < Random.Range( 0, 100 ) )
				{
					m_IsDirForward = true;
				}
				else
				{
					m_IsDirForward = false;
				}
			}
		}

		if( null != ( m_objPractice= GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectPractice>( "Map_Common/NPC/Prefabs/player_dummy_black", true, transform ) ) )
		{
			m_objPractice.mapObjectPractice = this;
            m_objPractice.index = index;
			m_objPractice.maxHP = hp;
			m_objPractice.hp = m_objPractice.maxHP;
			m_objPractice.movementSpeed = speed;
			m_objPractice.tmCache.position = tmPath[m_nSelPath].position;
			m_objPractice.tmCache.rotation = tmPath[m_nSelPath].rotation;
			m_objPractice.targetPos = m_objPractice.tmCache.position;
            m_objPractice.uiHP.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
        }
    }

	/// <summary>
	/// Returns the dummy to the pool under the play manager's transform; a second call does
	/// nothing.
	/// </summary>
	public void Destroy()
	{
		if( null != m_objPractice )
		{
			m_objPractice.Destroy();
			GSingletonMono<SAPlayManager>.Inst.pool.Remove( m_objPractice.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache );
			m_objPractice = null;
		}
    }
}

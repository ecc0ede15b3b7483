/*
 * Runs a breakable item box that loses exactly 1 hp per accepted hit and, when hp reaches 0,
 * counts the destruction and has its map object create an item. Setting createTimestamp fades the
 * box in and turns its colliders on. SetDestroy fades it out, turns the colliders off and
 * schedules _InvokeRemove, which resets the box and returns it to the pool. SetDamage runs in two
 * passes: with sendRPC it only forwards the hit through the sending player, and without sendRPC it
 * applies buffs and hp loss.
 */
using UnityEngine;
using ZeroFormatter;

public class SAObjectItemBox : SAObject
{
	public static int					ANI_ID_DEATH			= Animator.StringToHash("Death");
	public static int					ANI_ID_DAMAGE			= Animator.StringToHash("Damage");

	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	private GCryptValue<int>			m_cvCreateTimestamp;
	/// <summary>
	/// All child colliders, found once in Awake and always switched together.
	/// </summary>
	private Collider[]					m_collider				= null;
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	public SACSVInGameItemBox.S_Data	csv
	{
		get; set;
	}
	public SAMapObjectItemBox			mapObjItemBox
	{
		get; set;
	}
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	public override E_OBJECT			type
	{
		get
		{
			return E_OBJECT.ItemBox;
		}
	}
	public override int					maxHP
	{
		get
		{
			return csv.hp.value;
		}
	}
	public override float				size
	{
		get
		{
			return csv.size.value;
		}
	}
	public int							createTimestamp
	{
		get
		{
			return m_cvCreateTimestamp.value;
		}
		set
		{
			// Only a changed value acts. A non-zero one fades the box in from the time already
			// elapsed since creation over 0.3 s: created 150 ms ago gives a starting alpha of 0.5,
			// and 300 ms or more gives 1. Zero only stores the value.
			if( m_cvCreateTimestamp.value != value )
			{
				m_cvCreateTimestamp.value		= value;
				if( 0 != value )
				{
					float	fTime				= Mathf.Clamp01( ( GSingletonPun<GPhotonManager>.Inst.timeStamp - value ) / 1000f / 0.3f );
					alpha						= fTime;
					alphaTarget					= 1f;

					_EnabledCollider( true );
				}
			}
		}
	}
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	public override void Awake()
	{
		base.Awake();

		GLayer.SetLayer( this.gameObject, layerMask[ 12 ] );

		m_collider					= GetComponentsInChildren<Collider>();
		navMeshObstacle.enabled		= true;
		m_vUIHPPos					= SAConfig.UI_ITEMBOX_NAME_POS;
	}
	public override void Destroy()
	{
		base.Destroy();

		// Resetting to 0 makes the next non-zero timestamp count as a change, so a pooled box
		// fades in and gets its colliders back on reuse.
		createTimestamp				= 0;
	}
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	public void		SetDestroy()
	{
		// A removal already scheduled means the box is being destroyed, so a second call does
		// nothing.
		if( IsInvoking( "_InvokeRemove" ) )
		{
			return;
		}

		alphaTarget				= 0f;
		uiHP					= null;

		_EnabledCollider( false );

		if( null != animator )
		{
			animator.SetTrigger( ANI_ID_DEATH );
		}

		GSingletonMono<GSoundManager>.Inst.Add( csv.destroySound.value, false, tmCache, true, 0f, true, 2f, 10f, 1f );

		// The delay is the remaining alpha divided by alphaSpeed: 1 / 2 gives 0.5 s.
		Invoke( "_InvokeRemove", ( alpha - alphaTarget ) / alphaSpeed );
	}
	private void	_InvokeRemove()
	{
		Destroy();
		GSingletonMono<SAPlayManager>.Inst.pool.Remove( this.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache );
	}
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	public override void SetHeal( E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int heal, int seq, bool sendRPC, int timestamp, int bulletIndex )
	{
	}
	public override bool SetDamage( E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq, bool sendRPC, int timestamp, bool Invincibility, int shieldResult, int bulletIndex )
	{
		if( sendRPC )
		{
			SAObjectPlayer	sender	= _GetSender( sendType, sendIndex, this.type, this.index );
			if( null != sender )
			{
				sender.SendDamageObject( sendType, sendIndex, type, index, charID, skillID, buffID, costumeBuffID, damage, seq, Invincibility, shieldResult, bulletIndex );
			}
			return false;
		}

		if( 0 != buffID )		buff.Add( buffID, 0, 0, 0, timestamp );
		if( 0 != costumeBuffID)	buff.Add( costumeBuffID, 0, 0, 0, timestamp );

		// Damage is forced to 1, so hp counts hits: a box with 3 hp breaks on the third accepted
		// hit.
		damage	= 1;
		if( base.SetDamage( sendType, sendIndex, charID, skillID, buffID, costumeBuffID, damage, seq, sendRPC, timestamp, Invincibility, shieldResult, bulletIndex ) )
		{
			// A box already at 0 hp ignores further hits, so the item is not created twice.
			if( hp == 0 )
				return false;

			hp	-= damage;
			if( 0 >= hp )
			{
				hp		= 0;

				if( E_OBJECT.Player == sendType )
				{
					GSingletonMono<SAPlayManager>.Inst.UpdateCountInfo( GSingletonMono<SAPlayManager>.Inst.hashDestroyItemBoxCount, sendIndex, 1 );
					// The action log entry is written only on the client whose player broke the
					// box.
					if( null != GSingletonMono<SAPlayManager>.Inst.myPlayer && sendIndex == GSingletonMono<SAPlayManager>.Inst.myPlayer.index )
					{
						SAActon.Log( SAActon.E_TYPE.DestroyItemBox, index, 1 );
					}
				}
				mapObjItemBox.CreateItem( timestamp );
			}
			else if( null != animator )
			{
				// The damage animation plays only on hits that leave hp above 0.
				animator.SetTrigger( ANI_ID_DAMAGE );
			}

			return true;
		}
		return false;
	}
	//--------------------------------------------------------------------------------------
	// 
	//--------------------------------------------------------------------------------------
	private void	_EnabledCollider( bool enabled )
	{
		if( null == m_collider )	return;
		for( int i0=0; i0<m_collider.Length; i0++ )
		{
			m_collider[i0].enabled	= enabled;
		}
	}
}

/*
 * Runs one player character in a networked match: Init reads its character, costume and weapon
 * rows from the CSV manager, attaches the weapon models and animator controller, and sets up
 * skills and the name, HP and gauge widgets. Movement, target moves and skill, damage and heal
 * messages go through objSync when it exists, and otherwise through objectAI, where the local
 * player's objSync relays for AI players it owns. Update drives the animator's movement
 * parameters, the run effect and the queue of picked-up random items. A coroutine started in
 * OnEnable ticks every 0.1 s to handle respawn at a shared timestamp, SP charging, the forest
 * raycast and the progress bar for the map input the player stands on. Pooled UI widgets are
 * created lazily by their property getters and returned by assigning null, and most getters read
 * the CSV rows, so Init must run before the object is used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SAObjectPlayer : SAObject
{
	/// <summary>
	/// Same value as the weaponID that LoadWeapon(int) checks for when it switches the animator to
	/// the emoticon controller.
	/// </summary>
	public const int ANI_CHAR_UI = -1;

	/// <summary>
	/// Animator parameter hashes are computed once, so the SetFloat, SetBool and SetTrigger calls
	/// each frame skip string hashing.
	/// </summary>
	public static int ANI_ID_MOVEMENT = Animator.StringToHash("Movement");
	public static int ANI_ID_MOVEMENTSPEED = Animator.StringToHash("MovementSpeed");
	public static int ANI_ID_ATTACKSPEED = Animator.StringToHash("AttackSpeed");
	public static int ANI_ID_SKILLEND = Animator.StringToHash("SkillEnd");
	public static int ANI_ID_DAMAGE = Animator.StringToHash("Damage");
	public static int ANI_ID_SELECTID = Animator.StringToHash("SelectID");
	public static int ANI_ID_END = Animator.StringToHash("End");
	public static int ANI_ID_DEATH = Animator.StringToHash("Death");

	/// <summary>
	/// State names and tags, not parameters: Ready and Damage are compared with IsAnimationState in
	/// SetDamage, and Ready with IsTag in OnPlayEmotion.
	/// </summary>
	public const string ANI_STR_READY = "Ready";
	public const string ANI_STR_DAMAGE = "Damage";
	public const string ANI_STR_WIN = "Win";
	public const string ANI_STR_LOSE = "Lose";

	/// <summary>
	/// Only the cannonMotion setter toggles these two bools, and it sets them as an exclusive pair.
	/// </summary>
	public static int ANI_ID_CANNONREADY = Animator.StringToHash("CannonReady");
	public static int ANI_ID_CANNONFLY = Animator.StringToHash("CannonFly");

	/// <summary>
	/// Mount points: LoadWeapon(int) parents the pooled left and right weapon prefabs here and
	/// zeroes their local transform.
	/// </summary>
	public Transform tmWeaponLeft;
	public Transform tmWeaponRight;

	/// <summary>
	/// Controller of the current weapon; OnPlayEmotion and the cannonMotion Total case restore it
	/// after the emoticon controller was in use.
	/// </summary>
	private RuntimeAnimatorController m_acWeapon;

	/// <summary>
	/// Returned by nickName only when character names are off and no network player is attached.
	/// </summary>
	private string m_strNickName = string.Empty;

	/// <summary>
	/// Cached cast of uiHP; the uiHP setter clears it on null so the next uiName read re-casts and
	/// resets the widget.
	/// </summary>
	private SAUIObjectName m_uiName;

	/// <summary>
	/// Init shows or hides this according to the costume level's addParts flag; SetCostumeDecoUI
	/// moves its renderers in and out of this object's renderer set.
	/// </summary>
	public  GameObject		goCostumeDeco;
	/// <summary>
	/// Non-null exactly while the deco's renderers are removed from this object and owned by this
	/// separate SAObject.
	/// </summary>
	private SAObject		m_objCostumeDeco;

	private SAUIObjectGauge	m_uiGauge;
	private SAUIPlayEmoticon	m_uiEmoticon;
	private SAUIObjectProgress	m_uiObjProgress;

	/// <summary>
	/// Recreated by Update only when null or inactive, so at most one run effect is alive from this
	/// code.
	/// </summary>
	private SAObjectEffect	m_objRunFX;
	/// <summary>
	/// Replaced each time a target move is accepted; an active previous effect is destroyed first.
	/// </summary>
	private SAObjectEffect	m_objTargetMoveEffect;

	/// <summary>
	/// Kept in 0..20 by the likePoint setter.
	/// </summary>
	private GCryptValue<int> m_cvLikePoint = new GCryptValue<int>();

	/// <summary>
	/// 0 means no repair item is carried; m_objRepairItem is the pooled visual placed on tmBlockPos
	/// while the ID is non-zero.
	/// </summary>
	private GCryptValue<int> m_cvRepairItemID = new GCryptValue<int>();
	private SAObjectItem	 m_objRepairItem;

	/// <summary>
	/// Pending weapon change: a non-zero ID makes _GetInputType report WeaponChange, and the end
	/// time becomes the progress bar's endTimestamp.
	/// </summary>
	private GCryptValue<int> m_cvWeaponChangeID = new GCryptValue<int>();
	private GCryptValue<int> m_cvWeaponChangeLevel = new GCryptValue<int>();
	private GCryptValue<int> m_cvWeaponChangeEndTime = new GCryptValue<int>();
	/// <summary>
	/// Incremented each time a weapon-change supply (buffID 0) is applied from the random item
	/// queue.
	/// </summary>
	private GCryptValue<int> m_cvWeaponChangeSeed = new GCryptValue<int>();

	/// <summary>
	/// Set true by _UpdateGetRandomItem when a weapon-change supply is applied.
	/// </summary>
	private GCryptValue<bool> m_cvEnableWeaponChange = new GCryptValue<bool>();
	/// <summary>
	/// Photon timestamp in ms at which the next SP point is granted; 0 means no charge is scheduled
	/// yet.
	/// </summary>
	private GCryptValue<int> m_cvCharSkillChargeTime = new GCryptValue<int>();

	/// <summary>
	/// Count of random items received; feeds the name widget and sets how many weapon items drop on
	/// death in Blackout.
	/// </summary>
	private GCryptValue<int> m_cvGetWeaponChangeItemCount = new GCryptValue<int>();

	/// <summary>
	/// Gates automatic SP charging in OnUpdate; Init turns it on.
	/// </summary>
	private GCryptValue<bool> m_cvEnableAutoSP = new GCryptValue<bool>();

	/// <summary>
	/// When null, position, rotation and skill calls go to objectAI, and connected reports
	/// objectAI.enabled.
	/// </summary>
	public SAObjectSync objSync { get; set; }

	/// <summary>
	/// Filled by Init and LoadWeapon; id, maxHP, size, movementSpeed and the weapon getters read
	/// these, so they require Init first.
	/// </summary>
	public SACSVCharacter.S_Data		csvChar { get; private set; }
	public SACSVCharacterLevel.S_Data	csvCharLevel { get; private set; }
	
	public SACSVCostume.S_Data			csvCostume { get; private set; }
	public SACSVCostumeLevel.S_Data		csvCostumeLevel { get; private set; }
	
	public SACSVWeapon.S_Data			csvWeapon { get; private set; }
	public SACSVWeaponLevel.S_Data		csvWeaponLevel { get; private set; }

	/// <summary>
	/// Slot 0 holds the left-hand weapon, slot 1 the right-hand one; either may be null.
	/// </summary>
	private SAObjectWeapon[] m_objWeapon = new SAObjectWeapon[2];

	/// <summary>
	/// Effect shown while the front item of m_queueGetRandomItem waits to be applied.
	/// </summary>
	private SAObjectEffect m_objGetRandomItemFX;

	/// <summary>
	/// A queued random pickup: buffID 0 marks a weapon-change supply, and timestamp is when it is
	/// applied.
	/// </summary>
	private struct S_RandomItem
	{
		public GCryptValue<int>	buffID;
		public GCryptValue<int>	itemID;
		public GCryptValue<int>	timestamp;
	}
	/// <summary>
	/// Drained from the front by _UpdateGetRandomItem, at most one item per two frames.
	/// </summary>
	private Queue<S_RandomItem> m_queueGetRandomItem = new Queue<S_RandomItem>();
	
	/// <summary>
	/// Photon timestamp at which OnUpdate revives this player; 0 means no respawn is pending.
	/// </summary>
	public int respawnTimestamp { get; set; }

	/// <summary>
	/// Holds the OnUpdate coroutine so OnEnable never starts a second one.
	/// </summary>
	private Coroutine m_coroutineUpdate;

	public override SAObject.E_OBJECT type{ get{return SAObject.E_OBJECT.Player;} }
	public override int id{ get{return csvChar.id.value;} }
	/// <summary>
	/// With a sync component the index follows the Photon owner ID and is written back to
	/// base.index, so code reading the base value stays in step after an ownership change.
	/// </summary>
	public override int index{ get{
			if( objSync != null )
			{
				int newIndex = objSync.photonView.ownerId;
				if( base.index != newIndex )
				{
					base.index = newIndex;
				}
				return newIndex;
			}
			return base.index;
	} }
	/// <summary>
	/// Truncates toward zero: hp 1000 with maxHPRate 0.25 gives (int)(1000 * 1.25) = 1250.
	/// </summary>
	public override int maxHP{ get{ return (int)(csvCharLevel.hp.value * (1.0f + buff.status.maxHPRate.value));} }
	public override float size { get { return csvChar.size.value; } }
	
	/// <summary>
	/// Mirrored to objSync so the synced copy uses the same obstacle setting.
	/// </summary>
	public override bool movingObstacle
	{ 
		get { return base.movingObstacle; }
		set 
		{
			base.movingObstacle = value;
			
			if( objSync != null )
			{
				objSync.movingObstacle = value;
			}
		}
	}
	
	/// <summary>
	/// The local player also needs the Photon client to be in a room; a remote player relies on
	/// objSync.connected alone; without objSync it reports whether objectAI runs.
	/// </summary>
	public bool connected{ get{ return objSync != null ? ((isMine == true) ? (objSync.connected == true && GSingletonPun<GPhotonManager>.Inst.inRoom == true) : objSync.connected) : objectAI.enabled; } }
	
	/// <summary>
	/// Order of precedence: the localized character name when useCharName is set, then the Photon
	/// player's NickName, then the stored value.
	/// </summary>
	public string nickName
	{
		get
		{
			if( true == GSingletonMono<SAPlayFuncManager>.Inst.useCharName )
			{
				return Localization.Get(csvChar.name.value);	
			}
			else if( objSync != null && objSync.player != null )
			{
				return objSync.player.NickName;
			}
			return m_strNickName;
		}
		set { m_strNickName = value; }
	}
	
	public override SAUIObjectHP uiHP
	{
		get 
		{
			if( null == m_uiHP )
			{
				// The name widget doubles as the HP widget; hooking m_cvHP.callbackChanged makes
				// each HP change update it.
				m_uiHP = GSingletonMono<GUIManager>.Inst.GetPool<SAUIObjectName>( GUIBase.E_SHOW_TYPE.Default );
				if( null != m_uiHP )
				{
					m_uiHP.objSrc = this;
					m_cvHP.callbackChanged = m_uiHP.OnUpdateHPCB;
					m_uiHP.uiWorldToScreen.target = tmCache;
					m_uiHP.uiWorldToScreen.wolrdLocalPos = m_vUIHPPos;	
				}
			}
			return m_uiHP;	
		}
		
		// Clearing m_uiName here makes the next uiName read take the new HP widget.
		set
		{
			base.uiHP = value;			
			if( null == value )
			{
				m_uiName = null;
			}
		}
	}
	public SAUIObjectName uiName
	{ 
		get
		{
			if( null == m_uiName )
			{
				// Reset only when freshly cached: the widget starts with like point and
				// weapon-change count 0 and shares this object's buff and skill slot.
				m_uiName = uiHP as SAUIObjectName;
				m_uiName.buff = buff;
				m_uiName.skillSlot =  skillSlot;
				m_uiName.likePoint = 0;
				m_uiName.weaponChangeCount = 0;
			}
			return m_uiName;
		}
	}
	/// <summary>
	/// Getting creates and shows a pooled gauge on tmCache; only a null assignment has an effect,
	/// which hides and releases it.
	/// </summary>
	public SAUIObjectGauge uiGauge
	{ 
		get
		{
			if( null == m_uiGauge )
			{
				if( null != (m_uiGauge = GSingletonMono<GUIManager>.Inst.GetPool<SAUIObjectGauge>( GUIBase.E_SHOW_TYPE.Default )) )
				{
					m_uiGauge.parent = tmCache;
					m_uiGauge.objPlayer = this;
					m_uiGauge.Show( true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default );
				}
			}
			return m_uiGauge; 
		}
		// Non-null values are ignored.
		set
		{
			if( null == value && null != m_uiGauge )
			{
				m_uiGauge.Show( false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide );
				m_uiGauge = null;
			}
		}
	}
	/// <summary>
	/// Created hidden (visible false) and shown only when an emotion plays.
	/// </summary>
	public SAUIPlayEmoticon uiEmoticon
	{ 
		get
		{
			if( null == m_uiEmoticon )
			{
				if( null != (m_uiEmoticon = GSingletonMono<GUIManager>.Inst.GetPool<SAUIPlayEmoticon>( GUIBase.E_SHOW_TYPE.Default )) )
				{
					m_uiEmoticon.uiWorldToScreen.target = tmCache;
					m_uiEmoticon.Show( true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default );
					m_uiEmoticon.visible = false;
				}
			}
			return m_uiEmoticon; 
		}
		set
		{
			if( null == value && null != m_uiEmoticon )
			{
				m_uiEmoticon.Show( false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide );
				// hidden between emotions (visible false), the Show above changes nothing: back to the pool
				m_uiEmoticon.isUsed = false;
				m_uiEmoticon = null;
			}
		}
	}

	/// <summary>
	/// Reading this property creates and shows a progress bar, so code that only tests for one
	/// checks m_uiObjProgress instead.
	/// </summary>
	public SAUIObjectProgress uiProgress
	{
		get
		{
			if( null == m_uiObjProgress )
			{
				m_uiObjProgress = GSingletonMono<GUIManager>.Inst.GetPool<SAUIObjectProgress>( GUIBase.E_SHOW_TYPE.Default );
				m_uiObjProgress.objPlayer = this;
				m_uiObjProgress.Show( true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default );
			}
			return m_uiObjProgress;
		}
		set
		{
			// Assigning null is the only way to hide and drop the bar; other values are ignored.
			if( null == value && null != m_uiObjProgress )
			{
				m_uiObjProgress.Show( false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide );
				m_uiObjProgress = null;
			}
		}
	}

	/// <summary>
	/// Checks the field, so it never creates a widget.
	/// </summary>
	public bool showUIProgress{ get { if( null != m_uiObjProgress ) { return true; } return false; } }
	
	public override float alpha
	{
		get { return base.alpha; }
		set 
		{ 
			base.alpha = value;
			
			if( null != m_uiName )
			{
				// The name fades over the lower half of the range only: alpha 0.25 gives 0.25 /
				// 0.5 = 0.5, and anything from 0.5 up gives 1.
				uiName.uiWidgetAlpha.alpha = 0.5f > value ? value / 0.5f : 1.0f;
			}
		
			// The gauge follows alpha only while alphaRateTarget is about 0, as set after death in
			// Blackout.
			if( null != m_uiGauge && Mathf.Approximately(alphaRateTarget, 0.0f)	)
			{
				uiGauge.nguiPanel.alpha = value;
			}
			
			if( null != m_objRepairItem )
			{
				m_objRepairItem.alphaTarget = value;
			}
		}
	}
	
	/// <summary>
	/// Weapon speed is a fraction added to the base: base 5, weapon 0.1 and rate 0.8 give 5 * 1.1 *
	/// 0.8 = 4.4.
	/// </summary>
	public override float movementSpeed{ get {float speed = csvChar.movementSpeed.value * (1.0f + weaponMovementSpeed); return speed * movementSpeedRate;} }
	public override float attackSpeed{ get {return 1.0f + buff.status.attackSpeedRate.value;} }
	public override float weaponMovementSpeed{ get {return csvWeapon.movementSpeed.value;} }
	public override float weaponAttackDistance{ get {return csvWeapon.attackDistance.value;} }
	public override float weaponAttackAngle{ get {return csvWeapon.attackAngle.value;} }
	public override float weaponAttackStartAngleWidth{ get {return csvWeapon.attackStartAngleWidth.value;} }
	
	public int likePoint
	{
		get { return m_cvLikePoint.value; }
		set
		{
			// Clamps to 0..20: 25 becomes 20 and -3 becomes 0; the UI is touched only when the
			// clamped value changes.
			int newLikePoint = Mathf.Max( 0, Mathf.Min(value, 20) );
			if( m_cvLikePoint.value != newLikePoint )
			{
				m_cvLikePoint.value = newLikePoint;
				
				// Writing through uiName creates the name widget if it does not exist yet.
				uiName.likePoint = newLikePoint;
				
				// Dropping to zero removes the progress bar, which belongs to the like input.
				if( 0 == newLikePoint )
				{
					uiProgress = null;
				}
			}
		}
	}
	
	public int repairItemID
	{
		get { return m_cvRepairItemID.value; }
		set
		{
			if( m_cvRepairItemID.value != value )
			{
				m_cvRepairItemID.value = value;
				
				// Zero returns both the progress bar and the carried item visual to their pools.
				if( 0 == value )
				{
					uiProgress = null;
					
					if( null != m_objRepairItem )
					{
						GSingletonMono<SAPlayManager>.Inst.pool.Remove( m_objRepairItem.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache );
						m_objRepairItem = null;
					}
				}
				else
				{
					// A non-zero ID spawns the item's prefab under tmBlockPos with an identity
					// local transform.
					SACSVInGameItem.S_Data csvItem = GSingleton<SACSVManager>.Inst.inGameItem.GetData(value);
					if( null != (m_objRepairItem = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectItem>( csvItem.prefab.value, true, tmBlockPos)) )
					{
						m_objRepairItem.tmCache.localPosition = Vector3.zero;
						m_objRepairItem.tmCache.localRotation = Quaternion.identity;
						m_objRepairItem.tmCache.localScale = Vector3.one;
					}
				}
			}
		}
	}
	
	public int weaponChangeID
	{
		get { return m_cvWeaponChangeID.value; }
		set { m_cvWeaponChangeID.value = value; }
	}

	public int weaponChangeLevel
	{
		get { return m_cvWeaponChangeLevel.value; }
		set { m_cvWeaponChangeLevel.value = value; }
	}

	public int weaponChangeEndTime
	{
		get { return m_cvWeaponChangeEndTime.value; }
		set { m_cvWeaponChangeEndTime.value = value; }
	}
	
	public int weaponChangeSeed
	{
		get { return m_cvWeaponChangeSeed.value; }
		set { m_cvWeaponChangeSeed.value = value; }
	}

	public bool enableWeaponChange
	{
		get { return m_cvEnableWeaponChange.value; }
		set { m_cvEnableWeaponChange.value = value; }
	}

	public int charSkillChargeTime
	{
		get { return m_cvCharSkillChargeTime.value; }
		set { m_cvCharSkillChargeTime.value = value; }
	}

	public int getWeaponChangeItemCount
	{
		get { return m_cvGetWeaponChangeItemCount.value; }
		set
		{
			if( m_cvGetWeaponChangeItemCount.value != value )
			{
				m_cvGetWeaponChangeItemCount.value = value;
				
				// Checks the field so a count change never creates the name widget.
				if( null != m_uiName )
				{
					uiName.weaponChangeCount = value;
				}
			}
		}
	}

	public bool enableAutoCharSP
	{
		get { return m_cvEnableAutoSP.value; }
		set { m_cvEnableAutoSP.value = value; }
	}
	
	/// <summary>
	/// Movement is refused while an RPC is pending, even if the base allows it.
	/// </summary>
	public override bool enableMoving
	{
		get
		{
			if( base.enableMoving )
			{
				if( isSendRPC == true )
				{
					return false;
				}
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Reference comparison with the play manager's myPlayer; AI-driven players are never mine.
	/// </summary>
	public override bool isMine{ get{ if( this == GSingletonMono<SAPlayManager>.Inst.myPlayer ) { return true; } return false;} }

	/// <summary>
	/// Each target property below reads objSync when present; without it they fall back to the
	/// current position, 0 or false.
	/// </summary>
	public override bool isTargetPos
	{
		get { if( null != objSync ) { return objSync.isTargetPos; } return false; }
	}
	
	public override Vector3 targetBeginPos
	{
		get { if( null != objSync ) { return objSync.targetBeginPos; } return tmCache.position; }
	}

	public override Vector3 targetEndPos
	{ 
		get { if( null != objSync ) { return objSync.targetEndPos; } return tmCache.position; }
	}

	public override float targetTime
	{
		get { if( null != objSync ) { return objSync.targetTime; } return 0.0f; }
		set { if( null != objSync ) { objSync.targetTime = value; } }
	}
	
	public override float targetMaxHeight
	{
		get { if( null != objSync ) { return objSync.targetMaxHeight; } return 0.0f; }
	}
	
	public override float targetDuration
	{
		get { if( null != objSync ) { return objSync.targetDuration; } return 0.0f; }
	}
	
	public override int targetPriority
	{
		get { if( null != objSync ) { return objSync.targetPriority; } return 0; }
	}
	
	public override bool enabledRotation
	{
		get 
		{
			if( null != objSync) { return objSync.enabledRotation; }
			return base.enabledRotation;
		}
		
		set 
		{ 
			if( null != objSync) 
			{ 
				objSync.enabledRotation = value;
			}
			else
			{
				base.enabledRotation = value;
			}
		}
	}
	
	/// <summary>
	/// Reads come from objSync whenever it exists; writes go to objSync only while connected is
	/// true and otherwise to the base value.
	/// </summary>
	public override bool isSendRPC
	{
		get 
		{
			if( null != objSync) { return objSync.isSendRPC; }
			return base.isSendRPC;
		}
		set 
		{ 
			if( null != objSync && true == connected) 
			{ 
				objSync.isSendRPC = value; 
			}
			else
			{
				base.isSendRPC = value;
			}
		}
	}
	
	public SAObject objCostumeDeco{ get{ return m_objCostumeDeco; } }
	
	public override void ResetTargetCheck()
	{
		if( null != (objSync) )
		{
			objSync.ResetTargetCheck();
		}
		else
		{
			objectAI.ResetTargetCheck();
		}
	}
	
	/// <summary>
	/// Only the synced path uses timestamp; the AI path takes the same move without it.
	/// </summary>
	public override bool	SetTargetPos( int timestamp, Vector3 target, float duration, float maxHeight, int priority, float checkDuration, bool charCollision )
	{
		if( null != (objSync) )
		{
			return objSync.SetTargetPos( timestamp, target, duration, maxHeight, priority, checkDuration, charCollision);
		}
		else
		{
			return objectAI.SetTargetPos( target, duration, maxHeight, priority, checkDuration, charCollision );
		}
	}
	
	public override void	SetTargetPos( int timestamp, Vector3 pos, Vector3 target, float duration, float maxHeight, int priority, float time )
	{
		if( null != (objSync) )
		{
			objSync.SetTargetPos( timestamp, pos, target, duration, maxHeight, priority, time );
		}
		else
		{
			objectAI.SetTargetPos( pos, target, duration, maxHeight, priority, time );
		}
	}
	
	public override void	SetTargetPos( int timestamp, Vector3 pos, Vector3 target, Quaternion rot, float duration, float maxHeight, int priority, bool charCollision, string hitEffect )
	{
		// Both points are flattened to the ground plane before the collider cast clamps the
		// target.
		pos.y = 0.0f;
		target.y = pos.y;
		
		if( null != (objSync) )
		{
			// 0 < maxHeight tells the cast whether the move is a jump; the hit effect is spawned
			// only when the move is accepted.
			if( true == objSync.SetTargetPos(timestamp, GetColliderCastPos(pos, target, rot, charCollision, 0.0f < maxHeight), duration, maxHeight, priority, 0.0f, false) )
			{
				if( null != m_objTargetMoveEffect && true == m_objTargetMoveEffect.gameObject.activeSelf )
				{
					m_objTargetMoveEffect.Destroy();						
				}
				m_objTargetMoveEffect = SAObjectEffect.Create( hitEffect, tmCache, false, false );	
			}
		}
		else
		{
			if( true == objectAI.SetTargetPos(GetColliderCastPos(pos, target, rot, charCollision, 0.0f < maxHeight), duration, maxHeight, priority, 0.0f, false ) )
			{
				if( null != m_objTargetMoveEffect && true == m_objTargetMoveEffect.gameObject.activeSelf )
				{
					m_objTargetMoveEffect.Destroy();
				}
				m_objTargetMoveEffect = SAObjectEffect.Create( hitEffect, tmCache, false, false );
			}	
		}
	}
	/// <summary>
	/// Target is pos plus dir scaled: pos (1,3,2), dir (1,0,0), distance 4 gives pos (1,0,2) and
	/// target (5,0,2); the cast uses the current rotation.
	/// </summary>
	public override void	SetTargetPos( int timestamp, Vector3 pos, Vector3 dir, float distance, float duration, float maxHeight, int priority, bool charCollision, string hitEffect )
	{
		Vector3 target = Vector3.zero;
		
		pos.y = 0.0f;		
		target = pos + dir * distance;
		
		if( null != (objSync) )
		{
			if( true == objSync.SetTargetPos(timestamp, GetColliderCastPos(pos, target, tmCache.rotation, charCollision, 0.0f < maxHeight), duration, maxHeight, priority, 0.0f, false) )
			{
				if( null != m_objTargetMoveEffect && true == m_objTargetMoveEffect.gameObject.activeSelf )
				{
					m_objTargetMoveEffect.Destroy();						
				}
				m_objTargetMoveEffect = SAObjectEffect.Create( hitEffect, tmCache, false, false );	
			}
		}
		else
		{
			if( true == objectAI.SetTargetPos(GetColliderCastPos(pos, target, tmCache.rotation, charCollision, 0.0f < maxHeight), duration, maxHeight, priority, 0.0f, false ) )
			{
				if( null != m_objTargetMoveEffect && true == m_objTargetMoveEffect.gameObject.activeSelf )
				{
					m_objTargetMoveEffect.Destroy();
				}
				m_objTargetMoveEffect = SAObjectEffect.Create( hitEffect, tmCache, false, false );
			}			
		}
	}

	public override void	Awake ()
	{	
		base.Awake();

		// m_vUIHPPos must be set here because the uiHP getter copies it when the widget is first
		// created.
		nextAttackRate = 0.6f;
		m_vUIHPPos = SAConfig.UI_PLAYER_NAME_POS;
	}

	/// <summary>
	/// Does nothing when goCostumeDeco is null; the null checks on m_objCostumeDeco make repeated
	/// calls with the same flag harmless.
	/// </summary>
	public void SetCostumeDecoUI( bool active )
	{
		if( null == goCostumeDeco ) return;

		Renderer[] trsRenderers = goCostumeDeco.GetComponentsInChildren<Renderer>();
		// true takes the deco's renderers away from this object and gives them their own SAObject;
		// false hands them back and destroys that component.
		if( true == active )
		{
			if( null == m_objCostumeDeco )
			{
				for( int n = 0, max =  trsRenderers.Length; n < max; ++n ) _RemoveRenderer(trsRenderers[n]);
				m_objCostumeDeco = goCostumeDeco.AddComponent<SAObject>();
			}
		}
		else 
		{
			if( null != m_objCostumeDeco )
			{
				for( int n = 0, max = trsRenderers.Length; n < max; ++n ) _AddRenderer(trsRenderers[n]);	
				Destroy( m_objCostumeDeco );
				m_objCostumeDeco = null;
			}
		}
	}
	
	public override void OnEnable()
	{
		base.OnEnable();
		
		// The handle check keeps a re-enable from starting a second coroutine; OnUpdate also
		// clears the handle itself when its loop ends.
		if( null == m_coroutineUpdate )
		{
			m_coroutineUpdate = StartCoroutine( OnUpdate() );
		}
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		
		if( null != m_coroutineUpdate )
		{
			StopCoroutine(m_coroutineUpdate);
			m_coroutineUpdate = null;
		}
	}

	public override void Update ()
	{
		base.Update ();

		if( objSync != null )
		{
			// objectAI runs exactly while the sync component is not connectting.
			objectAI.enabled = !objSync.connectting;
		}

		if( false == playEmotion && false == ride )
		{
			float speedRate = 0;

			// A held press skill freezes the movement animation and drives the gauge with the
			// remaining time rate.
			if( skill.pressSkillID != 0 )
			{
				if( null != m_uiGauge )
				{
					uiGauge.amount = skill.pressSkillLeftTimeRate;
				}	
				speedRate = 0.0f;
			}
			else
			{
				// 움직임 방향 전송.
				if( false == objectAI.enabled ) 
				{
					// With AI off, rotation follows the synced moving flag and is blocked while an
					// RPC is pending.
					enabledRotation = (objSync.enabledMoving == true) && (isSendRPC == false);
				}
				else
				{
					enabledRotation = (isSendRPC == false);
				}
				
				// 이동 애니 처리.
				if( ((true == objectAI.enabled) && (true == objectAI.isMoving)) || (null != objSync && true == objSync.isMoving) || true == skill.targetMoving.pushSearch )
				{
					// Treated as moving when the running AI moves, the sync moves, or a push
					// search is active.
					speedRate = 1.0f;
				}
				else
				{
					speedRate = 0.0f;
				}
			}

			// A buff that swaps the character's animator receives the movement value in place of
			// the own animator.
			if( null != buff.animatorChar )
			{
				buff.animatorChar.SetFloat(ANI_ID_MOVEMENT, speedRate);
			}
			else
			{
				animator.SetFloat(ANI_ID_MOVEMENT, speedRate);
			}
			
			// 이동 이펙트 처리.
			if( ((true == objectAI.enabled) && (true == objectAI.isTargetPos)) || (null != objSync && (true == objSync.isTargetPos)  || false == Mathf.Approximately(speedRate, 0.0f)))
			{
				// A new run effect is made only if none is alive and the player is not hiding.
				if( null == m_objRunFX || (null != m_objRunFX && false == m_objRunFX.gameObject.activeSelf) )
				{
					if( false == buff.Has(SACSVBuff.E_TYPE.Hiding) )
					{
						m_objRunFX = SAObjectEffect.Create( csvChar.runEffect.value, tmCache, false, false );
					}
				}
			}
			
			// Rotation speed scales with movementSpeedRate; inputMoveSpeed on the sync takes the
			// full movementSpeed.
			float moveRate = movementSpeedRate;
			float speed = movementSpeed * 1.0f;
			
			if( true == objectAI.enabled )
			{
				objectAI.rotationSpeed = csvChar.rotationSpeed.value * moveRate;
			}
			else
			{
				objSync.inputMoveSpeed = speed;
				objSync.rotationSpeed = csvChar.rotationSpeed.value * moveRate;
			}
			
			// Playback rate relative to the base speed: 4.4 / 5 = 0.88.
			float ms = speed / csvChar.movementSpeed.value;

			animator.SetFloat(ANI_ID_MOVEMENTSPEED, ms);
			animator.SetFloat(ANI_ID_ATTACKSPEED, attackSpeed);
		}

		// Runs even during an emotion or a ride, so queued items still get applied.
		_UpdateGetRandomItem();
	}
	
	private IEnumerator	OnUpdate()
	{
		WaitForSeconds delay = new WaitForSeconds(0.1f);
	
		RaycastHit hit;
		
		// The first pass waits one frame; later passes run every 0.1 s while the component stays
		// enabled.
		yield return null; 

		while( true == enabled )
		{
			// Nothing is processed until the client is in a room with a non-zero
			// roomUpdateTimestamp.
			if( true == GSingletonPun<GPhotonManager>.Inst.inRoom && GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp != 0 )
			{
				// 부활. 
				if( 0 != respawnTimestamp && respawnTimestamp <= GSingletonPun<GPhotonManager>.Inst.timeStamp )
				{
					// Seeding Unity's Random with the shared timestamp makes the following respawn
					// position and voice pick come out the same on each client that runs this with
					// the same timestamp.
					Random.InitState( respawnTimestamp );
					
					hp = maxHP;
					
					skillSlot.mp = skillSlot.maxMP;
					
					// respawnTimestamp + index gives each player a distinct key for the same
					// respawn moment.
					GSingletonMono<SAPlayManager>.Inst.map.SetPlayerRespawnPos( this, respawnTimestamp + index );
					
					if( this == GSingletonMono<SAPlayManager>.Inst.myPlayer )
					{
						SACSVCharacterVoice.S_Data csvVoice = GSingleton<SACSVManager>.Inst.characterVoice.GetData( csvChar.id.value );
						if( null != csvVoice.gameStart && 0 < csvVoice.gameStart.Length )
						{
							int random = Random.Range( 0, csvVoice.gameStart.Length );
							GSingletonMono<GSoundManager>.Inst.Add( csvVoice.gameStart[random].value );
						}
					}
					
					buff.Add(100, 0, 0, 0, respawnTimestamp );
					// Clearing the timestamp makes the respawn run once.
					respawnTimestamp = 0;
				}
				
				// 캐릭터 스킬.
				if( 0 < hp && skillSlot.maxSP > skillSlot.sp )
				{
					// The first tick schedules a charge, a later tick grants one SP and clears it,
					// and the next tick schedules again, so SP grows by one per interval.
					if( GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp != 0 && true == enableAutoCharSP )
					{
						if( 0 == charSkillChargeTime )
						{
							// Interval is 7 s, or 3.5 s once 60 s or less remain: timeStamp 50000
							// with leftTime 90 gives 57000, and with leftTime 30 it gives 53500.
							float rate = (60.0f >= GSingletonMono<SAPlayManager>.Inst.leftTime) ? 0.5f : 1.0f;
							charSkillChargeTime = GSingletonPun<GPhotonManager>.Inst.timeStamp + Mathf.CeilToInt(7.0f * rate * 1000.0f);
						}
						
						if( charSkillChargeTime <= GSingletonPun<GPhotonManager>.Inst.timeStamp )
						{
							charSkillChargeTime = 0;
							skillSlot.sp++;
						}
					}
				}
				else 
				{
					// A dead or full player drops any scheduled charge.
					charSkillChargeTime = 0;
				}
				
				// Casts down from one unit above the player on layerMask[3]; the hit collider, or
				// null, is kept as colliderForest.
				if( true == Physics.Raycast(tmCache.position + Vector3.up, Vector3.down, out hit, float.PositiveInfinity, SAObject.layerMask[3]) )
				{
					colliderForest = hit.collider;
				}
				else
				{
					colliderForest = null;
				}
				
				// Each case drops a bar owned by a different callback, then builds a new one only
				// when none exists, so a bar of the same input keeps running across ticks.
				int inputIndex;
				switch( _GetInputType(out inputIndex) )
				{
					case SAObjectPlayer.E_INPUT.Like:
								if( null != m_uiObjProgress && m_uiObjProgress.callbackEnd != this.OnEndLikeInputCB )
								{
									uiProgress = null;
								}
								if( null == m_uiObjProgress )
								{
									// Only the local player hears the like progress sound.
									if( this == GSingletonMono<SAPlayManager>.Inst.myPlayer )
									{
										uiProgress.sound = GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.LIKE_PROGRESS);
									}
									else
									{
										uiProgress.sound = string.Empty;
									}
									uiProgress.index = inputIndex;
									uiProgress.endTimestamp = 0;
									uiProgress.enableHitReset = true;
									uiProgress.callbackEnd = OnEndLikeInputCB; 
									uiProgress.duration = 6.0f;
									uiProgress.Show( true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide );
								}
							break;
					case SAObjectPlayer.E_INPUT.Antenna:
								if( null != m_uiObjProgress && m_uiObjProgress.callbackEnd != this.OnEndBatteryInputAntennaCB )
								{
									uiProgress = null;
								}
								if( null == m_uiObjProgress )
								{
									uiProgress.sound = string.Empty;
									uiProgress.index = inputIndex;
									uiProgress.endTimestamp = 0;
									uiProgress.enableHitReset = true;
									uiProgress.callbackEnd = OnEndBatteryInputAntennaCB;
									uiProgress.duration = 3.0f;
									uiProgress.Show( true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide );
								}
							break;
						
					case SAObjectPlayer.E_INPUT.Defence:
								if( null != m_uiObjProgress && m_uiObjProgress.callbackEnd != this.OnEndBatteryInputDefenceCB )
								{
									uiProgress = null;
								}
								if( null == m_uiObjProgress )
								{
									uiProgress.sound = string.Empty;
									uiProgress.index = inputIndex;
									uiProgress.endTimestamp = 0;
									uiProgress.enableHitReset = true;
									uiProgress.callbackEnd = OnEndBatteryInputDefenceCB;
									uiProgress.duration = 3.0f;
									uiProgress.Show( true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide );
								}
							break;

						case SAObjectPlayer.E_INPUT.WeaponChange:
								if( null != m_uiObjProgress && m_uiObjProgress.callbackEnd != this.OnEndWeaponChangeCB )
								{
									uiProgress = null;
								}
								if( null == m_uiObjProgress )
								{
									uiProgress.sound = string.Empty;
									uiProgress.index = 0;		// dummy index
									// Weapon change uses the stored end time and ignores hits,
									// unlike the other inputs.
									uiProgress.endTimestamp = m_cvWeaponChangeEndTime.value;
									uiProgress.enableHitReset = false;
									uiProgress.callbackEnd = OnEndWeaponChangeCB;
									uiProgress.duration = 1.0f;
									uiProgress.Show( true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide );
								}
							break;
							
						case SAObjectPlayer.E_INPUT.Rocket:
								if( null != m_uiObjProgress && m_uiObjProgress.callbackEnd != this.OnEndRocketRideCB )
								{
									uiProgress = null;
								}
								if( null == m_uiObjProgress )
								{
									uiProgress.sound = string.Empty;
									uiProgress.index = inputIndex;
									uiProgress.endTimestamp = 0;
									uiProgress.enableHitReset = true;
									uiProgress.callbackEnd = OnEndRocketRideCB;
									uiProgress.duration = 1.5f;
									uiProgress.Show( true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide );
								}
							break;
							
					case SAObjectPlayer.E_INPUT.Total:
							// Total means no input is available here, so any bar is removed.
							uiProgress = null;
							break;
					default:
							break;
				}	
			}
			
			yield return delay;
		}
		
		// Reached only after enabled turns false; clearing the handle lets OnEnable start a new
		// loop.
		m_coroutineUpdate = null;
	}

	public override void Destroy ()
	{
		base.Destroy ();

		// The setters return the pooled widgets and repair item; resetting the count pushes 0 to
		// the name widget if one exists.
		uiGauge = null;
		uiEmoticon = null;
		uiProgress = null;
		repairItemID = 0;
		getWeaponChangeItemCount = 0;

		if( null != m_objRunFX )
		{
			m_objRunFX.Destroy();
			m_objRunFX = null;
		}

		ReleaseWeapon();
		
		// SetDeath disables the cast collider, so it is turned back on before the object is
		// reused.
		if( null != objSync && null != colliderCast)
		{
			colliderCast.collider.enabled = true;
		}

		weaponChangeID = 0;
		weaponChangeLevel = 0;
		weaponChangeEndTime = 0;
	}

	public override void UpdateMovingObstacle( string prefabEffect )
	{
		base.UpdateMovingObstacle(prefabEffect);
		if( null != objSync )
		{
			// Setting the sync's move target to its own position leaves it no pending move.
			objSync.moveTarget = objSync.position;
		}
	}
	
	public void Init( int charID, int charLevel, int costumeID, int costumeLevel, int weaponID, int weaponLevel )
	{
		enabled = true;
		buff.enabled = true;

		// layerMask[11] is applied to the whole hierarchy; LoadWeapon later gives weapons the same
		// layer.
		GLayer.SetLayer(gameObject, layerMask[11]);

		csvChar = GSingleton<SACSVManager>.Inst.character.GetData(charID);
		csvCharLevel = GSingleton<SACSVManager>.Inst.characterLevel.GetData(charID, charLevel);
		
		csvCostume = GSingleton<SACSVManager>.Inst.costume.GetData(costumeID);
		csvCostumeLevel = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(costumeID, costumeLevel);
		
		// Without a costume the deco's active state is left as it was.
		if( 0 != costumeID && null != goCostumeDeco )
		{
			goCostumeDeco.SetActive( csvCostumeLevel.addParts.value );
		}
		
		// Set before hp so skill slot values exist; hp = maxHP reads csvCharLevel, which must
		// already be loaded.
		skillSlot.maxMP = csvChar.mp.value;		// 일단 스킬칸에 보관.
		hp = maxHP;
		
		if( null != objSync )
		{
			objSync.inputMoveSpeed = csvChar.movementSpeed.value;
			objSync.rotationSpeed = csvChar.rotationSpeed.value;
		}
		
		// LoadWeapon needs csvChar and csvCharLevel above, because the skill slot reads their
		// skill IDs and levels.
		LoadWeapon(weaponID, weaponLevel);
		
		uiName.uiLabelName.text = nickName;
		uiName.team = team;
		
		uiGauge.amount = 0.0f;

		enableAutoCharSP = true;
	}

	/// <summary>
	/// For weaponID 0 or -1 the inner LoadWeapon leaves csvWeapon unchanged, so the level and skill
	/// setup below read the weapon row loaded before.
	/// </summary>
	public void LoadWeapon( int weaponID, int weaponLevel )
	{
		// 무기 모델 & 애니메이션.
		LoadWeapon( weaponID );
		
		// 레벨별 무기 스테이터스.
		csvWeaponLevel = GSingleton<SACSVManager>.Inst.weaponLevel.GetData(weaponID, weaponLevel);
		
		// 캐릭터와 무기 스킬.
		skill.Init( csvWeapon.defaultAttackID.value, csvWeapon.skillID.value, csvChar.skillID.value );
		// The trailing 0 and E_TARGET.Total give no costume skill to the slot.
		skillSlot.Init( 
			csvChar.skillID.value, csvCharLevel.skillLevel.value,
			csvWeapon.skillID.value, csvWeaponLevel.skillLevel.value,
			csvWeapon.defaultAttackID.value, csvWeaponLevel.normalSkillLevel.value, csvWeaponLevel.chargeSkillLevel.value,
			0, SACSVSkill.E_TARGET.Total);
		skillSlot.LoadUI();
	}

	/// <summary>
	/// Always releases the current weapons first; -1 selects the emoticon controller, 0 a fixed
	/// default controller, and any other ID loads the weapon's prefabs, controller and bullet.
	/// </summary>
	public void LoadWeapon( int weaponID )
	{
		ReleaseWeapon();
		
		// 기본.
		if( weaponID == -1 )
		{
			animator.runtimeAnimatorController = m_acEmoticon;
		}
		// 지급.
		else if( weaponID != 0 )
		{
			// Empty prefab names leave that hand's slot null.
			csvWeapon = GSingleton<SACSVManager>.Inst.weapon.GetData(weaponID);
			if( false == string.IsNullOrEmpty(csvWeapon.prefabLeft.value) )
			{
				m_objWeapon[0] = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectWeapon>( csvWeapon.prefabLeft.value, true, tmWeaponLeft);
			}
			
			if( false == string.IsNullOrEmpty(csvWeapon.prefabRight.value) )
			{
				m_objWeapon[1] = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectWeapon>( csvWeapon.prefabRight.value, true, tmWeaponRight);
			}
			
			for( int n = 0; n < m_objWeapon.Length; ++n )
			{
				if( null != m_objWeapon[n] )
				{
					Transform tm = m_objWeapon[n].tmCache;
					
					GLayer.SetLayer( m_objWeapon[n].gameObject, gameObject.layer );
					
					tm.localPosition = Vector3.zero;
					tm.localRotation = Quaternion.identity;
					tm.localScale = Vector3.one;
					
					Renderer[] renders = m_objWeapon[n].GetComponentsInChildren<Renderer>();
					for( int m = 0; m < renders.Length; ++m ) _AddRenderer(renders[m]);	
				}
			}
						
			// m_acWeapon is kept so emotions and cannon motion can switch back to it.
			m_acWeapon = GResources.Load(csvWeapon.aniControl.value) as RuntimeAnimatorController;
			animator.runtimeAnimatorController = m_acWeapon;
			
			_LoadWeaponBullet( csvWeapon.prefabBullet.value );
			
			// Writing 1 and then the old value runs the alpha setter again, so the current
			// transparency reaches the newly added weapon renderers.
			if( false == Mathf.Approximately(alpha, 1.0f) )
			{
				float origin = alpha;
				alpha = 1.0f;
				alpha = origin;
			}
		}
		else
		{
			m_acWeapon = GResources.Load("Weapon_Animation/Controllers/c_anim_stick") as RuntimeAnimatorController;
			animator.runtimeAnimatorController = m_acWeapon;
		}
		
		// Speeds start at 1 until the next Update writes the real values.
		animator.SetFloat(ANI_ID_ATTACKSPEED, 1.0f);
		animator.SetFloat(ANI_ID_MOVEMENTSPEED, 1.0f);
	}

	public void ReleaseWeapon()
	{
		for( int n = 0; n < m_objWeapon.Length; ++n )
		{
			if( null != m_objWeapon[n] )
			{
				Renderer[] renders = m_objWeapon[n].GetComponentsInChildren<Renderer>();
				for( int m = 0; m < renders.Length; ++m ) _RemoveRenderer(renders[m]);	
				
				// Renderers are removed from this object first, then the weapon is destroyed and
				// its GameObject handed back to the pool under the play manager.
				m_objWeapon[n].Destroy();
				GSingletonMono<SAPlayManager>.Inst.pool.Remove( m_objWeapon[n].gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache );
				m_objWeapon[n] = null;
			}
		}
		
		_ReleaseWeaponBullet();
	}

	/// <summary>
	/// Only stores the pending change; OnUpdate then offers the WeaponChange input and
	/// OnEndWeaponChangeCB applies it.
	/// </summary>
	public void SetWeaponChange( int weaponID, int weaponLevel, int endTimestamp )
	{
		weaponChangeID = weaponID;
		weaponChangeLevel = weaponLevel;
		weaponChangeEndTime = endTimestamp;
	}
		
	/// <summary>
	/// index is -1 unless a map place is found; nothing is offered before the room starts or while
	/// dead.
	/// </summary>
	private E_INPUT _GetInputType( out int index )
	{
		index = -1;
		if( 0 != GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp && 0 < hp )
		{
			// Priority on Antenna and Practice maps: like place, then antenna battery, then
			// defence battery, then rocket; WeaponChange is checked last on any map.
			if( SACSVMap.E_TYPE.Antenna == GSingletonMono<SAPlayManager>.Inst.csvMap.type.value ||
				SACSVMap.E_TYPE.Practice == GSingletonMono<SAPlayManager>.Inst.csvMap.type.value )
			{
				SAMapAntenna map = GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna;
				if( 0 < likePoint )
				{
					// Reached only with like points; a player with 5 points at a like place gets
					// Like even while carrying a repair item.
					index = map.GetEnableLikePlace(this);
					if( -1 != index )
					{
						return SAObjectPlayer.E_INPUT.Like;
					}
				}
				
				if( 0 != repairItemID )
				{
					// 방사능.
					if( -1 != (index = map.GetEnableBatteryPlaceAntenna(this)) )
					{
						return SAObjectPlayer.E_INPUT.Antenna;
					}
					
					// 공습.
					if( -1 != (index = map.GetEnableBatteryPlaceDefence(this)) )
					{
						return SAObjectPlayer.E_INPUT.Defence;
					}
				}
				
				if( -1 != (index = map.GetEnableRocketPlace(this)) )
				{
					return SAObjectPlayer.E_INPUT.Rocket;
				}
			}
			
			if( 0 != weaponChangeID )
			{
				return SAObjectPlayer.E_INPUT.WeaponChange;					
			}
		}
		return SAObjectPlayer.E_INPUT.Total;
	}

	public override bool SetDeath( bool isDeath, bool update )
	{
		if( true == base.SetDeath(isDeath, update) )
		{
			if( true == isDeath )
			{
				// Zeroing the input direction stops the synced movement at once.
				if( null != objSync )
				{
					objSync.inputMoveDir = Vector3.zero;
				}
				colliderCast.collider.enabled = false;
				
				// 초기화.
				buff.RemoveAll();					// 버프 제거.
				// Goes through the setter, so the item visual and progress bar are released.
				repairItemID = 0;
				skill.pressSkillID = 0;				// 스킬 동작(기모음) 취소.
				
				// In Blackout the dead player fades out.
				if( SACSVMap.E_TYPE.Blackout == GSingletonMono<SAPlayManager>.Inst.csvMap.type.value )
				{
					alphaRateTarget = 0.0f;
				}
			}
			else
			{
				// Reviving restores the cast collider that death disabled.
				colliderCast.collider.enabled = true;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Checks the field so resetting never creates a gauge; SkillEnd lets the animator leave the
	/// charge state.
	/// </summary>
	public void OnPressSkillReset( int skillID )
	{
		if( null != m_uiGauge )
		{
			uiGauge.amount = 0.0f;
		}		
		animator.SetBool( ANI_ID_SKILLEND, true);
	}
	
	/// <summary>
	/// An AI player is sent through the local player's sync only when aiPlayer owns its index, and
	/// other AI players send nothing; whenever a send returns false, the skill is applied locally
	/// instead.
	/// </summary>
	public override void SendSkillReady( int skillID, int skillLevel, Vector3 target, Quaternion rot, bool enableMoving, int seq )
	{
		if( true == objectAI.enabled )
		{
			if( true == GSingletonMono<SAPlayManager>.Inst.aiPlayer.IsObjectOwner(index) ) 	 // 해당 캐릭터는 AlPlayer 오브젝트가 조종한다.
			{
				if( false == GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync.SendSkillReady(index, skillID, skillLevel, target, rot, enableMoving, seq) )
				{
					skill.OnSkillReady(skillID, skillLevel, target, rot, enableMoving, seq);	
				}
			}
		}
		else
		{
			if( false == objSync.SendSkillReady(index, skillID, skillLevel, target, rot, enableMoving, seq) )
			{
				skill.OnSkillReady(skillID, skillLevel, target, rot, enableMoving, seq);	
			}
		}
	}
	
	public override void	SendSkillUse( int skillID, int skillLevel, Vector3 pos, Quaternion rot, Vector3 dir, Vector3 target, string jsonSearchIndex, string jsonSearchIndexExt, string jsonSearchIndexCostume, bool enableMoving, bool isDamage, int seq, int costumeBuffID, SACSVSkill.E_TARGET costumeBuffTarget )
	{
		SACSVSkillLevel.S_Data csvSkillLevel = GSingleton<SACSVManager>.Inst.skillLevel.GetData( skillID, skillLevel );
		// Out-of-range seq falls back to 0: with 3 damage entries, seq 5 uses entry 0; a skill
		// with no damage entries sends nothing.
		if( 0 > seq || seq >= csvSkillLevel.damage.Length )
		{
			if( 0 == csvSkillLevel.damage.Length )
			{
				return;
			}
			seq = 0;
		}
		// Attack buffs scale up and round up: damage 100 with attackRate 0.25 gives 125.
		int damage = Mathf.CeilToInt(csvSkillLevel.damage[seq].value * (1.0f + buff.status.attackRate.value));
		int heal = csvSkillLevel.heal[seq].value;

		if( true == objectAI.enabled )
		{
			if( true == GSingletonMono<SAPlayManager>.Inst.aiPlayer.IsObjectOwner(index) ) 	 // 해당 캐릭터는 AI PLayer 오브젝트가 조종한다면 주인에게 RPC 보냄.
			{
				if( false == GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync.SendSkillUse(index, skillID, skillLevel, pos, rot, dir, target, damage, heal, jsonSearchIndex, jsonSearchIndexExt, jsonSearchIndexCostume, enableMoving, isDamage, seq, costumeBuffID, costumeBuffTarget) )
				{
					skill.OnSkillUse(GSingletonPun<GPhotonManager>.Inst.timeStamp, index, skillID, skillLevel, pos, rot, dir, target, damage, heal, jsonSearchIndex, jsonSearchIndexExt, jsonSearchIndexCostume, enableMoving, isDamage, seq, costumeBuffID, costumeBuffTarget);
				}
			}
		}
		else
		{
			if( false == objSync.SendSkillUse(index, skillID, skillLevel, pos, rot, dir, target, damage, heal, jsonSearchIndex, jsonSearchIndexExt, jsonSearchIndexCostume, enableMoving, isDamage, seq, costumeBuffID, costumeBuffTarget) )
			{
				skill.OnSkillUse(GSingletonPun<GPhotonManager>.Inst.timeStamp, index, skillID, skillLevel, pos, rot, dir, target, damage, heal, jsonSearchIndex, jsonSearchIndexExt, jsonSearchIndexCostume, enableMoving, isDamage, seq, costumeBuffID, costumeBuffTarget);
			}
		}
	}
	
	/// <summary>
	/// Same routing as SendSkillUse: relay through the local player's sync for owned AI players,
	/// local fallback when the send returns false.
	/// </summary>
	public override void	SendPressSkillApply( int skillID, int skillLevel, int damage, string jsonSearchIndex, string jsonSearchIndexExt )
	{
		if( true == objectAI.enabled ) 
		{
			if( true == GSingletonMono<SAPlayManager>.Inst.aiPlayer.IsObjectOwner(index) ) 	 // 해당 캐릭터는 AI PLayer 오브젝트가 조종한다면 주인에게 RPC 보냄.
			{
				if( false == GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync.SendPressSkillApply(index, skillID, skillLevel, damage, jsonSearchIndex, jsonSearchIndexExt) )
				{
					skill.OnPressSkillApply( GSingletonPun<GPhotonManager>.Inst.timeStamp, index, skillID, skillLevel, damage, jsonSearchIndex, jsonSearchIndexExt );
				}
			}
		}
		else
		{
			if( false == objSync.SendPressSkillApply(index, skillID, skillLevel, damage, jsonSearchIndex, jsonSearchIndexExt) )
			{
				skill.OnPressSkillApply( GSingletonPun<GPhotonManager>.Inst.timeStamp, index, skillID, skillLevel, damage, jsonSearchIndex, jsonSearchIndexExt );
			}
		}
	}

	public override void	SendPushSearch( SAObject.E_OBJECT type, int index, int charID, int skillID, int buffID, int damage, Vector3 localPos )
	{
		if( true == objectAI.enabled ) 
		{
			// The index parameter names the target, so ownership is checked with this.index.
			if( true == GSingletonMono<SAPlayManager>.Inst.aiPlayer.IsObjectOwner(this.index) ) 	 // 해당 캐릭터는 AI PLayer 오브젝트가 조종한다면 주인에게 RPC 보냄.
			{
				if( false == GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync.SendPushSearch(type, index , charID, skillID, buffID, damage, localPos ) )
				{
					skill.OnPushSearch( type, index, charID, skillID, buffID, damage, localPos );
				}
			}
		}
		else
		{
			if( false == objSync.SendPushSearch(type, index, charID, skillID, buffID, damage, localPos) )
			{
				skill.OnPushSearch( type, index, charID, skillID, buffID, damage, localPos );
			}
		}
	}

	/// <summary>
	/// Same ownership rule as SendPushSearch: this.index decides the relay and index is the target
	/// passed along.
	/// </summary>
	public override void	SendTargetPos( SAObject.E_OBJECT type, int index, Vector3 targetPos, int skillID, int priority, bool charCollision, bool isPush )
	{
		if( true == objectAI.enabled ) 
		{
			if( true == GSingletonMono<SAPlayManager>.Inst.aiPlayer.IsObjectOwner(this.index) ) 	 // 해당 캐릭터는 AI PLayer 오브젝트가 조종한다면 주인에게 RPC 보냄.
			{
				if( false == GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync.SendTargetPos(type, index , targetPos, skillID, priority, charCollision, isPush ) )
				{
					skill.OnTargetPos( type, index, targetPos, skillID, priority, charCollision, isPush );
				}
			}
		}
		else
		{
			if( false == objSync.SendTargetPos(type, index, targetPos, skillID, priority, charCollision, isPush) )
			{
				skill.OnTargetPos( type, index, targetPos, skillID, priority, charCollision, isPush );
			}
		}
	}
	
	/// <summary>
	/// Returns false without a sync; while movement is blocked a zero direction is still sent, so a
	/// stop reaches the network.
	/// </summary>
	public bool SetMoving( Vector3 dir )
	{
		if( null == objSync)
		{
			return false;
		}
		
		if( false == enableMoving )
		{
			dir = Vector3.zero;
		}
		
		return objSync.SetMoving(dir);
	}
	
	/// <summary>
	/// A ride, an emotion, a pending RPC or a skill check failing each block the skill.
	/// </summary>
	public override bool IsSkillReady( int skillID, bool checkIsInTransition )
	{
		if( true == ride )
		{
			return false;
		}
		
		if( true == playEmotion )
		{
			return false;
		}
		
		if( false == base.IsSkillReady(skillID, checkIsInTransition) )
		{
			return false;
		}
		
		if( true == isSendRPC )
		{
			return false;
		}
		
		if( false == skill.IsEnableSkill( skillID, checkIsInTransition ) )
		{
			return false;
		}
		
		// 스킬마다 bulletID 체크 해서 무기 총알 상태에 따라 스킬을 내야한다.
		if( null != objWeaponBullet )
		{
			// The bullet rule reads level 1 of the skill: a skill with a bulletID waits until the
			// weapon bullet is Idle.
			SACSVSkillLevel.S_Data skillLevel = GSingleton<SACSVManager>.Inst.skillLevel.GetData( skillID, 1 );
			if( 0 != skillLevel.bulletID.value && SAObjectWeaponBullet.E_STATE.Idle != objWeaponBullet.state )
			{
				return false;	
			}
		}
		
		return true;
	}

	/// <summary>
	/// With sendRPC the heal is only forwarded through the sender's player and nothing is applied
	/// here.
	/// </summary>
	public override void SetHeal( SAObject.E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int heal, int seq, bool sendRPC, int timestamp, int bulletIndex )
	{
		if( true == sendRPC )
		{
			SAObjectPlayer sender = _GetSender(sendType, sendIndex, type, index);
			if( null != sender )
			{
				sender.SendHealObject( sendType, sendIndex, type, index, charID, skillID, buffID, costumeBuffID, heal, seq, bulletIndex );
			}
			
			return;
		}	
		
		// Recovery buffs scale heals: 40 with hpRecoveryRate 0.5 gives 60.
		int damage = Mathf.CeilToInt(heal * (1.0f + buff.status.hpRecoveryRate.value));
		
		base.SetHeal(sendType, sendIndex, charID, skillID, buffID, costumeBuffID, damage, seq, sendRPC, timestamp, bulletIndex);
		
		if( 0 != buffID )
		{
			buff.Add(buffID, 0, 0, 0, timestamp);
		}

		if( 0 != costumeBuffID )
		{
			buff.Add(costumeBuffID, 0, 0, 0, timestamp);
		}
	}

	/// <summary>
	/// Two passes: with sendRPC it decides invincibility and shield absorption and forwards the raw
	/// damage; the receiving pass applies buffs, shield, HP loss and death handling.
	/// </summary>
	public override bool SetDamage( SAObject.E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq, bool sendRPC, int timestamp, bool Invincibility, int shieldResult, int bulletIndex )
	{
		// Damage buffs scale the incoming value: 100 with damageRate 0.2 gives 120.
		int damageRate = Mathf.CeilToInt(damage * (1.0f + buff.status.damageRate.value));
		SABuff shield = buff.Find(SACSVBuff.E_TYPE.Shield);
		var value = damageRate;	
		
		if( true == sendRPC )
		{
			// Riding makes the player invincible; otherwise the Invincibility buff decides, and
			// only a vulnerable player's shield absorbs.
			if(true == ride)
			{
				Invincibility = true;
			}
			else if( false == (Invincibility = buff.Has(SACSVBuff.E_TYPE.Invincibility)) )
			{
				// The shield result is what it absorbed: 120 in, 70 left, so shieldResult is 50.
				if( null != shield && true == shield.UpdateValue( out value, damageRate ) )
				{
					shieldResult = damageRate - value;
				}
			}
			
			SAObjectPlayer sender = _GetSender(sendType, sendIndex, type, index);
			if( null != sender )
			{
				// The unscaled damage is sent; the receiving pass applies damageRate again on its
				// side.
				sender.SendDamageObject( sendType, sendIndex, type, index, charID, skillID, buffID, costumeBuffID, damage, seq, Invincibility, shieldResult, bulletIndex );
			}
			return false;
		}

		if( 0 != buffID )
		{
			buff.Add(buffID, 0, 0, 0, timestamp);
		}	

		if( 0 != costumeBuffID )
		{
			buff.Add(costumeBuffID, 0, 0, 0, timestamp);
		}	
		
		// Buffs from the hit are already added before invincibility cancels the damage.
		if( true == Invincibility )
		{
			SAUIPlayDamage.Create( tmCache, Localization.Get("TEXT_INGAME_DAMAGE_TEXT_NO_DAMAGE") );
			return false;
		}

		// With 120 scaled and shieldResult 50, value becomes 70 and the shield is reduced by 50.
		if( 0 < shieldResult )
		{
			value -= shieldResult;
			if( null != shield ) 
			{		
				shield.UpdateValue( shieldResult );
			}
			SAUIPlayDamage.Create( tmCache, Localization.Get("TEXT_INGAME_DAMAGE_TEXT_SHIELD") );
		}
	
		// Any hit ends hiding.
		buff.Remove(SACSVBuff.E_TYPE.Hiding);
		if( true == base.SetDamage(sendType, sendIndex, charID, skillID, buffID, costumeBuffID, value, seq, sendRPC, timestamp, Invincibility, shieldResult, bulletIndex) )
		{
			// A player already at 0 HP takes no more damage, and the call returns false.
			if( 0 == hp )
			{
				return false;
			}
			
			if( true == objectAI.enabled )
			{
				objectAI.SetDamage(sendType, sendIndex, value);
			}
			
			hp -= value;
			if( 0 >= hp )
			{
				Vector3 dieWorldPos = tmCache.position;
				
				// Kill count goes to the sender and death count to this player.
				GSingletonMono<SAPlayManager>.Inst.UpdateCountInfo( GSingletonMono<SAPlayManager>.Inst.hashKillCount, sendIndex, 1);
				GSingletonMono<SAPlayManager>.Inst.UpdateCountInfo( GSingletonMono<SAPlayManager>.Inst.hashDeathCount, index, 1 );
	
				// 킬로그.
				GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessageKill>().Player(sendType, sendIndex, index);
				
				hp = 0;
				
				if( true == objectAI.enabled )
				{
					objectAI.SendEmoticon(SAObjectAI.E_EMOTICON.Death);
				}
				if( sendType == SAObject.E_OBJECT.Player )
				{
					SAObjectPlayer sendPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(sendIndex);
					if( null != sendPlayer && true == sendPlayer.objectAI.enabled )
					{
						sendPlayer.objectAI.SendEmoticon(SAObjectAI.E_EMOTICON.Kill);
					}					
				}
				
				// 부활타임.
				if( SACSVMap.E_TYPE.Blackout != GSingletonMono<SAPlayManager>.Inst.csvMap.type.value )
				{
					// Respawn time is added in ms: timestamp 100000 with a 5 s respawn gives
					// 105000; Blackout never sets one.
					respawnTimestamp = timestamp + Mathf.CeilToInt(GSingletonMono<SAPlayManager>.Inst.GetPlayerRespawnTime(index) * 1000.0f);
				}
				
				// 액토로그.
				if( sendType == SAObject.E_OBJECT.Player && null != GSingletonMono<SAPlayManager>.Inst.myPlayer && sendIndex == GSingletonMono<SAPlayManager>.Inst.myPlayer.index )
				{
					SAActon.Log(SAActon.E_TYPE.PlayerKill, csvChar.id.value, 1);
				}
				
				// 이펙트, 아이템, 돌같은거 생성/삭제.
				switch( GSingletonMono<SAPlayManager>.Inst.csvMap.type.value )
				{
					case SACSVMap.E_TYPE.Blackout:
						{
							// Drops one item plus one per random item received, at most 10: with 3
							// received, 4 items drop.
							int createCount = Mathf.Min( 1 + getWeaponChangeItemCount, 10 );
							for( int n = 0; n < createCount; ++n )
							{
								int tempKey = index * 1000 + n;
								// Seeding with roomUpdateTimestamp plus the key puts each drop at
								// the same spot on each client that runs this with the same
								// values.
								Random.InitState( GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp + tempKey );
								Vector2 randCircle = Random.insideUnitCircle;
								// Each drop lies 4 units out along the circle sample's direction
								// plus the sample itself: (0.6, 0) lands 4.6 units along x.
								Vector3 dir = new Vector3(randCircle.x, 0.0f, randCircle.y).normalized;
								Vector3 target = dieWorldPos + (dir * 4.0f);
								target.x += randCircle.x;
								target.z += randCircle.y;
								target = GSingletonMono<SAPlayManager>.Inst.GetFloorPos(dieWorldPos, target);
								
								GSingletonMono<SAPlayManager>.Inst.weaponItem.Add(tempKey, dieWorldPos, target, GSingletonMono<SAPlayManager>.Inst.csvMap.weaponItemID.value, -1 );
							}
							
							// Records who died, with character, weapon and kill count, at this
							// timestamp.
							GSingletonMono<SAPlayManager>.Inst.AddDeathTimestamp( index,
									nickName,
									csvChar.id.value, csvCharLevel.level.value, 
									csvWeapon.id.value, csvWeaponLevel.level.value, 
						                GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashKillCount, index )
									, timestamp);
							
							// 블랙아웃일 땐 안보이게 변신처리.
							alphaRateTarget = 0.0f;
						}
						break;
						
					case SACSVMap.E_TYPE.Antenna:
					case SACSVMap.E_TYPE.Practice:
						
						// The killer gains 5 like points.
						GSingletonMono<SAPlayManager>.Inst.UpdateLikePoint( sendIndex, 5 );
						
						if( 0 < likePoint )
						{
							// 다시생성할 하트 생성.
							int deathCount = GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashDeathCount, index );
							// 죽은 위치에 있는 하트 생성.
							int totalLikePoint = likePoint;
							// Keys are unique per death: index 2 with deathCount 3 starts at
							// 20030, and deathCount already includes this death.
							int tempKey = index * 10000 + deathCount * 10;
							while( 0 < totalLikePoint )
							{
								// Points drop in chunks of 5: 12 points make hearts of 5, 5 and 2
								// with keys 20030, 20031 and 20032.
								int point = 5;
								if( point > totalLikePoint )
								{
									point = totalLikePoint;
								}
								totalLikePoint -= point;
								
								Random.InitState( GSingletonMono<SAPlayManager>.Inst.roomJoinBeginTime + tempKey );
								Vector2 randCircle = Random.insideUnitCircle;
								Vector3 dir = new Vector3(randCircle.x, 0.0f, randCircle.y).normalized * 4.0f;
								Vector3 target = GSingletonMono<SAPlayManager>.Inst.GetFloorPos(dieWorldPos, dieWorldPos + dir);
								
								// Each heart expires 10 s after the death timestamp.
								GSingletonMono<SAPlayManager>.Inst.like.Add(tempKey, dieWorldPos + SAConfig.LIKE_OBJECT_PLAYER_DEATH_LOCAL_POS, target, Quaternion.identity, point, timestamp + Mathf.CeilToInt(10000.0f) );
								tempKey++;
							}
							
							// Goes through the setter, which also removes the progress bar.
							likePoint = 0;
						}
						break;
					default :
						break;
				}
				
				// 나의 캐릭터가 망하면...
				if( this == GSingletonMono<SAPlayManager>.Inst.myPlayer )
				{
					// Only the local player's death plays a voice line, picked at random.
					SACSVCharacterVoice.S_Data csvVoice = GSingleton<SACSVManager>.Inst.characterVoice.GetData( csvChar.id.value );
					if( null != csvVoice.death && 0 < csvVoice.death.Length )
					{
						int random = Random.Range( 0, csvVoice.death.Length );
						GSingletonMono<GSoundManager>.Inst.Add( csvVoice.death[random].value, false, tmCache, false, 0.0f, true, 2.0f, 10.0f );
					}
				}
			}
		
			// No hit reaction during a press skill or for sender type Total; the skill must be 0
			// or marked as a hit animation.
			if( 0 == skill.pressSkillID )
			{
				if( SAObject.E_OBJECT.Total != sendType )
				{
					SACSVSkill.S_Data skillData = GSingleton<SACSVManager>.Inst.skill.GetData( skillID );
					if( (0 == skillID || true == skillData.isHitAnimation.value) )
					{
						// Triggers only from the Ready or Damage states, so attack animations are
						// not interrupted.
						if( IsAnimationState(ANI_STR_READY) || IsAnimationState(ANI_STR_DAMAGE))
						{
							animator.SetTrigger( ANI_ID_DAMAGE );
						}
					}
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// This and the Send methods below only forward to objSync and do nothing without it, except
	/// SendEmoticon.
	/// </summary>
	public void SendBuff( int buffID, int itemID )
	{		
		if( null == objSync ) return;
		objSync.SendBuff(buffID, itemID);
	}
	
	/// <summary>
	/// SendEmoticon routes like the skill sends: owned AI players go through the local player's
	/// sync and other AI players send nothing.
	/// </summary>
	public void SendEmoticon( int id )
	{
		if( true == objectAI.enabled ) 
		{
			if( true == GSingletonMono<SAPlayManager>.Inst.aiPlayer.IsObjectOwner(index) )	 // 해당 캐릭터는 AI PLayer 오브젝트가 조종한다면 주인에게 RPC 보냄.
			{
				GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync.SendEmoticon(index, id);
			}
		}
		else
		{
			objSync.SendEmoticon(index, id);	
		}
	}

	/// <summary>
	/// The current Photon timestamp is appended so the pickup carries when it happened.
	/// </summary>
	public void SendGetItem( int onwerID, int itemIndex, int createItemBoxTime, int itemID )
	{
		if( null == objSync ) return;
		objSync.SendGetItem(onwerID, itemIndex, createItemBoxTime, itemID, GSingletonPun<GPhotonManager>.Inst.timeStamp );
	}
	
	
	public void SendGetHealItem( int onwerID, int itemIndex, int itemID, int createItemTime )
	{
		if( null == objSync) return;
		objSync.SendGetHealItem( onwerID, itemIndex, itemID, createItemTime );
	}

	public void SendBatteryInputAntenna( int senderIndex, int antennaIndex , float decTime )
	{
		if( null == objSync) return;
		objSync.SendBatteryInputAntenna( senderIndex, antennaIndex, decTime );
	}
	
	public void SendBatteryInputDefence( int senderIndex, int defenceIndex, float decTime )
	{
		if( null == objSync) return;
		objSync.SendBatteryInputDefence( senderIndex, defenceIndex, decTime );
	}
	
	public void SendLikeInput( int senderIndex, int antennaIndex )
	{
		if( null == objSync) return;
		objSync.SendLikeInput( senderIndex, antennaIndex );

	}

	public void SendGetLike( int senderIndex, int likeIndex, int point )
	{
		if( null == objSync ) return;
		objSync.SendGetLike( senderIndex, likeIndex, point );
	}

	public void SendDefenceAttack(int index, int damage, string jsonSearchIndex, int attackDelayTimestamp, int attackIndex )
	{
		if( null == objSync) return;
		objSync.SendDefenceAttack( index, damage, jsonSearchIndex, attackDelayTimestamp, attackIndex );
	}

	public void SendRocketRideTime( PunTeams.Team team, int senderIndex, int rocketIndex )
	{
		if( null == objSync) return;
		objSync.SendRocketRideTime( team, senderIndex, rocketIndex );
	}

	public void SendDamageObject(SAObject.E_OBJECT sendType, int sendID, SAObject.E_OBJECT recvType, int recvIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq, bool Invincibility, int shieldResult, int bulletIndex )
	{
		if( null == objSync) return;
		objSync.SendDamageObject( sendType, sendID, recvType, recvIndex, charID, skillID, buffID, costumeBuffID, damage, seq, Invincibility, shieldResult, bulletIndex );
	}

	public void SendHealObject(SAObject.E_OBJECT sendType, int sendID, SAObject.E_OBJECT recvType, int recvIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq, int bulletIndex)
	{
		if( null == objSync) return;
		objSync.SendHealObject( sendType, sendID, recvType, recvIndex, charID, skillID, buffID, costumeBuffID, damage, seq, bulletIndex );
	}

	public void SendGetWeaponItem( int senderIndex, int index, int itemID, int posIndex )
	{
		if(null == objSync ) return;
		objSync.SendGetWeaponItem( senderIndex, index, itemID, posIndex, GSingletonPun<GPhotonManager>.Inst.timeStamp );
	}

	public void SendWeaponChange( int snedID, int weaponID, int weaponLevel, int endTimestamp )
	{
		if( null == objSync ) return;
		objSync.SendWeaponChange(snedID, weaponID, weaponLevel, endTimestamp );
	}

	public void SendCloseRoomPlayer( int playerID, int deathTimestamp )
	{
		if( null == objSync ) return;
		objSync.SendCloseRoomPlayer( playerID, deathTimestamp );
	}
	
	/// <summary>
	/// Runs until the animator returns to a Ready-tagged state outside a transition, or until HP
	/// reaches 0; looping clips restart when normalizedTime reaches 1.
	/// </summary>
	protected override IEnumerator OnPlayEmotion( string trigger, bool loop )
	{
		// Cancels any held press skill before switching to the emoticon controller.
		skill.pressSkillID = 0;
		animator.runtimeAnimatorController = m_acEmoticon;
		animator.SetTrigger(trigger);
		
		if( 0 == csvCostume.id.value )
		{
			animator.SetInteger( ANI_ID_SELECTID, csvChar.id.value);
		}
		else
		{
			animator.SetInteger( ANI_ID_SELECTID, csvCostume.id.value);
		}
		
		// SelectID picks the costume's animation when one is worn, else the character's.
		animator.SetBool( ANI_ID_END, false );
		
		for( int n = 0; n < m_objWeapon.Length; ++n )
		{
			if( null != m_objWeapon[n] )
			{
				m_objWeapon[n].gameObject.SetActive(false);
			}
		}
		
		yield return new WaitForEndOfFrame();
		
		while( 0 < hp )
		{
			AnimatorStateInfo asi = animator.GetCurrentAnimatorStateInfo(0);
			
			// Transition 아니고 Tag Ready 면 멈추자. 
			if( false == animator.IsInTransition(0) && asi.IsTag(ANI_STR_READY) )
			{
				break;
			}	
			
			// 반복...	
			if(	true == loop && 1.0f <= asi.normalizedTime )
			{
				animator.Play(asi.fullPathHash, 0, 0);
			}
			
			yield return null;
		}
		
		// Restores the weapon controller and shows the weapons again on both exits.
		animator.runtimeAnimatorController = m_acWeapon;
		
		for( int n = 0; n < m_objWeapon.Length; ++n )
		{
			if( null != m_objWeapon[n] )
			{
				m_objWeapon[n].gameObject.SetActive(true);
			}
		}
		
		// A player who died during the emotion still gets the death animation.
		if( 0 >= hp )
		{
			animator.SetTrigger( ANI_ID_DEATH );
		}
		m_coroutineEmotion = null;
	}
	
	public enum E_CANNON_MOTION : int
	{
		Ready = 0,
		Fire,
		Total,
	}
	
	/// <summary>
	/// Ready and Fire hide the weapons and use the emoticon controller; Total restores the weapons
	/// and the weapon controller; controllers are assigned only when they differ.
	/// </summary>
	public E_CANNON_MOTION cannonMotion
	{
		set
		{
			switch( value )
			{
				case E_CANNON_MOTION.Ready :
					{
						for( int n = 0; n < m_objWeapon.Length; ++n )
						{
							if( null != m_objWeapon[n] )
							{
								m_objWeapon[n].gameObject.SetActive(false);
							}
						}
						if( animator.runtimeAnimatorController != m_acEmoticon )
						{
							animator.runtimeAnimatorController = m_acEmoticon;
						}
						animator.SetBool(ANI_ID_CANNONREADY, true);
						animator.SetBool(ANI_ID_CANNONFLY, false);
					}
					break;
						
				case E_CANNON_MOTION.Fire :
					{
						for( int n = 0; n < m_objWeapon.Length; ++n )
						{
							if( null != m_objWeapon[n] )
							{
								m_objWeapon[n].gameObject.SetActive(false);
							}
						}
						if( animator.runtimeAnimatorController != m_acEmoticon )
						{
							animator.runtimeAnimatorController = m_acEmoticon;
						}
						animator.SetBool(ANI_ID_CANNONREADY, false);
						animator.SetBool(ANI_ID_CANNONFLY, true);
					}
					break;
					
				case E_CANNON_MOTION.Total :
					{
						for( int n = 0; n < m_objWeapon.Length; ++n )
						{
							if( null != m_objWeapon[n] )
							{
								m_objWeapon[n].gameObject.SetActive(true);
							}
						}
						if( animator.runtimeAnimatorController != m_acWeapon )
						{
							animator.runtimeAnimatorController = m_acWeapon;	
						}
					}
					break;
			}
		}
	}
	
	/// <summary>
	/// Total means no input is available.
	/// </summary>
	public enum E_INPUT : int
	{
		Like,
		Antenna,
		Defence,
		WeaponChange,
		Rocket,
		Total,
	}
	
	/// <summary>
	/// Increments getWeaponChangeItemCount, which also updates the name widget.
	/// </summary>
	public void AddGetRandomItem( int buffID, int itemID, int timestamp )
	{
		S_RandomItem rdItem = new S_RandomItem();
		rdItem.buffID.value = buffID;
		rdItem.itemID.value = itemID;
		rdItem.timestamp.value = timestamp;

		m_queueGetRandomItem.Enqueue( rdItem );
		
		getWeaponChangeItemCount++;
	}
	

	/// <summary>
	/// Replaces the queue with the given list without touching getWeaponChangeItemCount.
	/// </summary>
	public void SetDataListGetRandomItem( List<SAData.S_RandomItem> listData )
	{
		m_queueGetRandomItem.Clear();
		for( int i = 0, max = listData.Count; i < max; ++i )
		{
			S_RandomItem data = new S_RandomItem();
			data.buffID.value = listData[i].buffID;
			data.itemID.value = listData[i].itemID;
			data.timestamp.value = listData[i].timestamp;
			m_queueGetRandomItem.Enqueue( data );
		}
	}

	/// <summary>
	/// Drains the queue into a list and enqueues the same items again in order, so the queue is
	/// unchanged.
	/// </summary>
	public List<SAData.S_RandomItem>	GetDataListGetRandomItem()
	{
		List<SAData.S_RandomItem> list = new List<SAData.S_RandomItem>();
		
		while( 0 < m_queueGetRandomItem.Count )
		{
			SAData.S_RandomItem data = new SAData.S_RandomItem();
			S_RandomItem crypt = m_queueGetRandomItem.Dequeue();
			
			data.buffID = crypt.buffID.value;
			data.itemID = crypt.itemID.value;
			data.timestamp = crypt.timestamp.value;
			list.Add(data);
		}
		
		for( int i = 0, max = list.Count; i < max; ++i )
		{
			S_RandomItem rdItem = new S_RandomItem();
			rdItem.buffID.value = list[i].buffID;
			rdItem.itemID.value = list[i].itemID;
			rdItem.timestamp.value = list[i].timestamp;
			
			m_queueGetRandomItem.Enqueue( rdItem );
		}
		
		return list;
	}
	

	/// <summary>
	/// Destroys the effect, hands its GameObject back to the pool and clears the field so a new one
	/// can be made.
	/// </summary>
	private void _ReleaseGetRandomItemFX()
	{
		if( null != m_objGetRandomItemFX ) 
		{
			m_objGetRandomItemFX.Destroy();
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objGetRandomItemFX.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
			m_objGetRandomItemFX = null;
		}
	}

	/// <summary>
	/// Shows an effect for the front item in one frame and applies it in a later frame once its
	/// timestamp arrives, or at once when more items wait.
	/// </summary>
	private void _UpdateGetRandomItem()
	{
		if( 0 < m_queueGetRandomItem.Count ) 
		{
			S_RandomItem rdItem = m_queueGetRandomItem.Peek();
			
			if( null == m_objGetRandomItemFX ) 
			{
				string prefab = string.Empty;
				// buffID 0 shows the weapon-change effect, a buff raising max HP the HP effect,
				// and any other buff the attack effect.
				if( 0 == rdItem.buffID.value )
				{
					prefab = "Effect/Prefabs/Common/effect_common_supply_change";
				}
				else
				{
					SACSVBuff.S_Data csvBuff = GSingleton<SACSVManager>.Inst.buff.GetData( rdItem.buffID.value );
					
					if( 0 < csvBuff.status.maxHPRate.value )
					{
						prefab = "Effect/Prefabs/Common/effect_common_supply_hp";
					}
					else
					{
						prefab = "Effect/Prefabs/Common/effect_common_supply_attack";
					}
				}
				
				if( null != (m_objGetRandomItemFX = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectEffect>( prefab, true, tmCache)) )
				{
					m_objGetRandomItemFX.tmCache.localPosition = Vector3.zero;
					m_objGetRandomItemFX.tmCache.localRotation = Quaternion.identity;
					m_objGetRandomItemFX.tmCache.localScale = Vector3.one;
				}
			}
			else if( rdItem.timestamp.value <= GSingletonPun<GPhotonManager>.Inst.timeStamp || 1 < m_queueGetRandomItem.Count )
			{
				// A weapon-change supply enables the change and bumps the seed; the local player
				// also sees the weapon change UI.
				if( 0 == rdItem.buffID.value )
				{
					enableWeaponChange = true;
					weaponChangeSeed++;

					// UI 보이기.
					if( true == isMine )
					{
						GSingletonMono<GUIManager>.Inst.Get<SAUIPlayWeaponChange>().Show( true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide );
					}
				}
				else
				{
					// Other items add their buff with the item ID at the item's timestamp.
					buff.Add(rdItem.buffID.value, rdItem.itemID.value, 0, 0, rdItem.timestamp.value);	
				}
				
				// 획득 로그.
				if( true == isMine )
				{
					GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().GetItemRandomSelect(rdItem.buffID.value);
				}
				
				// 큐 빼기.
				m_queueGetRandomItem.Dequeue();
				
				// 이펙트 다시 레디.
				if( 0 < m_queueGetRandomItem.Count )
				{
					// The effect is released only when more items wait so the next gets its own;
					// the last one is dropped once inactive.
					_ReleaseGetRandomItemFX();
				}
			}
		}
		else 
		{
			if( null != m_objGetRandomItemFX && false == m_objGetRandomItemFX.gameObject.activeSelf ) 
			{
				m_objGetRandomItemFX = null;
			}
		}
	}
	
	private void OnEndBatteryInputAntennaCB( SAUIObjectProgress uiProgress )
	{
		// Handled by the local player, or by the master client for a player with no active sync;
		// results go through the local player's sync with this player's index.
		if( true == isMine || (GSingletonPun<GPhotonManager>.Inst.isMasterClient && (null == objSync || null != objSync && false == objSync.connectting) ) )
		{		
			SAMapObjectAntenna antenna = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindAntenna( uiProgress.index );
			if( null != antenna )
			{
				// The battery speed comes from the carried repair item's regenSpeed.
				SACSVInGameItem.S_Data csvItem = GSingleton<SACSVManager>.Inst.inGameItem.GetData(repairItemID);
				GSingletonMono<SAPlayManager>.Inst.myPlayer.SendBatteryInputAntenna( index, uiProgress.index, csvItem.regenSpeed.value );
			}
		}
	}
	
	private void OnEndBatteryInputDefenceCB( SAUIObjectProgress uiProgress )
	{
		if( true == isMine || (GSingletonPun<GPhotonManager>.Inst.isMasterClient && (null == objSync || null != objSync && false == objSync.connectting) ) )
		{		
			SAMapObjectDefence defence = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindDefence( uiProgress.index );
			if( null != defence )
			{
				SACSVInGameItem.S_Data csvItem = GSingleton<SACSVManager>.Inst.inGameItem.GetData(repairItemID);
				GSingletonMono<SAPlayManager>.Inst.myPlayer.SendBatteryInputDefence( index, uiProgress.index, csvItem.regenSpeed.value );
			}
		}
	}
	
	/// <summary>
	/// Like input uses the same handler rule and sends the like place index from the bar.
	/// </summary>
	private void OnEndLikeInputCB( SAUIObjectProgress uiProgress )
	{
		if( true == isMine || (GSingletonPun<GPhotonManager>.Inst.isMasterClient && (null == objSync || null != objSync && false == objSync.connectting) ) )
		{
			GSingletonMono<SAPlayManager>.Inst.myPlayer.SendLikeInput( index, uiProgress.index );
		}
	}
	
	/// <summary>
	/// Rocket ride uses the same handler rule and sends this player's team.
	/// </summary>
	private void OnEndRocketRideCB( SAUIObjectProgress uiProgress )
	{
		if( true == isMine || (GSingletonPun<GPhotonManager>.Inst.isMasterClient && (null == objSync || null != objSync && false == objSync.connectting) )) 
		{
			GSingletonMono<SAPlayManager>.Inst.myPlayer.SendRocketRideTime( team, index, uiProgress.index );
		}
	}
	
	/// <summary>
	/// Applies the pending weapon on each client that reaches the bar's end, then clears the
	/// pending state.
	/// </summary>
	private void OnEndWeaponChangeCB( SAUIObjectProgress uiProgress )
	{
		LoadWeapon( weaponChangeID, weaponChangeLevel ); 
		// this.uiProgress is used because the parameter shares the property's name.
		this.uiProgress = null;
		weaponChangeID = 0;
		weaponChangeLevel = 0;
		weaponChangeEndTime = 0;
		
		// 로컬이면...
		if( GSingletonMono<SAPlayManager>.Inst.myPlayer == uiProgress.objPlayer ) 
		{
			// Only the local player resets the input's weapon skill.
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().ResetWeaponSkillID();
				
			// 사운드 이펙트.
			SACSVCharacterVoice.S_Data csvVoice = GSingleton<SACSVManager>.Inst.characterVoice.GetData( GSingletonMono<SAUserManager>.Inst.charID );
			// The voice is looked up by the user's selected character ID, not by this object's
			// csvChar.
			if( null != csvVoice.selectWeapon && 0 < csvVoice.selectWeapon.Length )
			{
				int random = Random.Range( 0, csvVoice.selectWeapon.Length );
				GSingletonMono<GSoundManager>.Inst.Add( csvVoice.selectWeapon[random].value, false, tmCache, false, 0.0f, true, 2.0f, 10.0f );
			}
		}
	}
}

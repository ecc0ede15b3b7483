/*
 * Runs a character's skills, from the local request through to the effects applied on every
 * client. The Send methods check whether a skill may be used, turn the stick direction, and gather
 * target lists as JSON. They pass these to objSrc to go over the network. The On methods apply the
 * received result: they add buffs, start coroutines for push, pull and summon, or put timestamped
 * entries into the damage and bullet queues. Each frame Update drains those queues against the
 * Photon timestamp, ticks held (PressDown) skills, carries pushed targets during a dash, and
 * starts queued action animations one at a time. objSrc must be set, and Init called, before
 * skills can be used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Works beside an SAObject that is assigned through objSrc. Every method reads that object's
/// transform, animator, buffs and skill slot, so nothing here works while objSrc is null.
/// </summary>
public class SAObjectSkill : MonoBehaviour
{
	#region 변수
	#region 참조
	/// <summary>
	/// 참조
	/// </summary>
	public SAObject									objSrc								{ get; set; }
	#endregion

	#region 스킬
	/// <summary>
	/// 스킬 시퀀스 정보
	/// </summary>
	public class S_SkillSeq
	{
		/// <summary>
		/// 스킬 순번
		/// </summary>
		public int		nSel;
		/// <summary>
		/// 초기화 시간 체크
		/// </summary>
		public float	fResetTime;
	}
	/// <summary>
	/// 스킬 시퀀스 정보
	/// </summary>
	private Dictionary<int, S_SkillSeq>				m_hashSkillSeq						= new Dictionary<int, S_SkillSeq>();						// 스킬
	#endregion
	#region 액션
	/// <summary>
	/// 스킬 시퀀스 애니메이션 해시
	/// </summary>
	private int										m_nSkillSeqAniHash;															// 스킬 시퀀스 애니메이션
	/// <summary>
	/// 스킬 시퀀스 애니메이션 플레이 시간
	/// </summary>
	private float									m_fSkillSeqAniTime;
	/// <summary>
	/// 스킬 코루틴
	/// </summary>
	private Coroutine								m_coroutineActionSkill;														// 스킬 코루틴
	/// <summary>
	/// 스킬 이펙트
	/// </summary>
	private SAObjectEffect							m_objSkillEffect;															// 스킬 이펙트
	/// <summary>
	/// 스킬 사운드
	/// </summary>
	private GSound									m_soundSkill;																// 스킬 사운드
	#endregion

	#region 서버 판정
	/// <summary>
	/// 사용 스킬 ID
	/// </summary>
	private GCryptValue<int>						m_cvUseSkillID;																// 사용 스킬 ID
	/// <summary>
	/// 누르고 있는 스킬 ID
	/// </summary>
	private GCryptValue<int>						m_cvPressSkillID;															// 누르고 있는 스킬 ID
	/// <summary>
	/// 누르고 있는 스킬 레벨
	/// </summary>
	private GCryptValue<int>						m_cvPressSkillLevel;														// 누르고 있는 스킬 레벨
	/// <summary>
	/// 사용 스킬 제한 시간 스탬프
	/// </summary>
	private GCryptValue<int>						m_cvSkillLimitTimestamp;													// 사용 스킬 제한 시간 스탬프
	#endregion

	#region 무빙 공격
	/// <summary>
	/// 이동 공격 관련 정보
	/// </summary>
	public class S_TargetMoving
	{
		/// <summary>
		/// 스킬 ID
		/// </summary>
		private GCryptValue<int>					m_cvSkillID							= new GCryptValue<int>();									// 스킬 ID
		/// <summary>
		/// 스킬 레벨
		/// </summary>
		private GCryptValue<int>					m_cvSkillLevel						= new GCryptValue<int>();									// 스킬 레벨
		/// <summary>
		/// 대미지
		/// </summary>
		private GCryptValue<int>					m_cvDamage							= new GCryptValue<int>();									// 대미지
		/// <summary>
		/// 버프 ID
		/// </summary>
		private GCryptValue<int>					m_cvBuffID							= new GCryptValue<int>();									// 버프 ID
		/// <summary>
		/// 밀치기 판정
		/// </summary>
		private GCryptValue<bool>					m_cvPushSearch						= new GCryptValue<bool>();									// 밀치기 판정
		/// <summary>
		/// 무장 스킬 CSV 데이터
		/// </summary>
		public SACSVSkill.S_Data					csvSkill;																		// 무장 스킬 CSV 데이터

		/// <summary>
		/// 스킬 ID
		/// </summary>
		public int									skillID
		{
			// Each property of S_TargetMoving reads or writes the value of its GCryptValue field.
			// Those fields are created in their initializers, so the properties work on a fresh
			// instance.
			get { return m_cvSkillID.value; }
			set { m_cvSkillID.value = value; }
		}
		/// <summary>
		/// 스킬 레벨
		/// </summary>
		public int									skillLevel
		{
			get { return m_cvSkillLevel.value; }
			set { m_cvSkillLevel.value = value; }
		}
		/// <summary>
		/// 대미지
		/// </summary>
		public int									damage
		{
			get { return m_cvDamage.value; }
			set { m_cvDamage.value = value; }
		}
		/// <summary>
		/// 버프 ID
		/// </summary>
		public int									buffID
		{
			get { return m_cvBuffID.value; }
			set { m_cvBuffID.value = value; }
		}
		/// <summary>
		/// 밀치기 판정
		/// </summary>
		public bool									pushSearch
		{
			get { return m_cvPushSearch.value; }
			set { m_cvPushSearch.value = value; }
		}
	}
	/// <summary>
	/// 이동 공격 관련 정보
	/// </summary>
	private S_TargetMoving							m_stTargetMoving					= new S_TargetMoving();						// 이동 공격 관련 정보
	/// <summary>
	/// 밀치는 중인 대상 리스트
	/// </summary>
	private GList<SAObject>							m_listPushSearchTarget				= new GList<SAObject>();					// 밀치는 중인 대상 리스트
	#endregion

	#region 발사체 공격
	/// <summary>
	/// A projectile launch waiting in m_queueBullet. AddQueueBullet fills every field, and
	/// _ProcessBullet hands them to CreateBullet once the Photon timestamp reaches timestamp.
	/// </summary>
	public struct S_Bullet
	{
		#region 값
		/// <summary>
		/// 시간 스탬프
		/// </summary>
		private GCryptValue<int>					m_cvTimestamp;																// 시간 스탬프
		/// <summary>
		/// 발사체 ID
		/// </summary>
		private GCryptValue<int>					m_cvBulletID;																// 발사체 ID
		/// <summary>
		/// 최대 발사체 이동 거리
		/// </summary>
		private GCryptValue<float>					m_cvDistance;																// 최대 발사체 이동 거리
		/// <summary>
		/// 공격자 캐릭터 번호
		/// </summary>
		private GCryptValue<int>					m_cvSenderIndex;															// 공격자 캐릭터 번호
		/// <summary>
		/// 발신자 타입
		/// </summary>
		private GCryptValue<SAObject.E_OBJECT>		m_cvSendType;																// 발신자 타입
		/// <summary>
		/// 대미지
		/// </summary>
		private GCryptValue<int>					m_cvDamage;																	// 대미지
		/// <summary>
		/// 소환물 추가 대미지
		/// </summary>
		private GCryptValue<int>					m_cvSummonDamage;															// 소환물 추가 대미지
		/// <summary>
		/// 회복값
		/// </summary>
		private GCryptValue<int>					m_cvHeal;																	// 회복값
		/// <summary>
		/// 연속 시퀀스
		/// </summary>
		private GCryptValue<int>					m_cvSeq;																	// 연속 시퀀스
		/// <summary>
		/// 대미지 처리 여부
		/// </summary>
		private GCryptValue<bool>					m_cvIsDamage;																// 대미지 처리 여부
		/// <summary>
		/// 캐릭터 ID
		/// </summary>
		private GCryptValue<int>					m_cvCharID;																	// 캐릭터 ID
		/// <summary>
		/// 스킬 ID
		/// </summary>
		private GCryptValue<int>					m_cvSkillID;																// 스킬 ID
		/// <summary>
		/// 코스튬 버프 ID
		/// </summary>
		private GCryptValue<int>					m_cvCostumeBuffID;															// 코스튬 버프 ID
		/// <summary>
		/// 버프 적용 대상
		/// </summary>
		private GCryptValue<SACSVSkill.E_TARGET>	m_cvTarget;																	// 버프 적용 대상
		/// <summary>
		/// 버프 ID
		/// </summary>
		private GCryptValue<int>					m_cvBuffID;																	// 버프 ID
		/// <summary>
		/// 공격자 진영
		/// </summary>
		public PunTeams.Team						senderTeam;																	// 공격자 진영
		/// <summary>
		/// 캐릭터 위치
		/// </summary>
		public Vector3								charPos;																	// 캐릭터 위치
		/// <summary>
		/// 시전 방향
		/// </summary>
		public Vector3								forward;																	// 시전 방향
		/// <summary>
		/// 발사체 실제 도착 위치
		/// </summary>
		public Vector3								targetPos;																	// 발사체 실제 도착 위치
		/// <summary>
		/// 대상 리스트
		/// </summary>
		public List<SAObject.S_Index>				searchIndex;																// 대상 리스트
		/// <summary>
		/// 발신자 위치
		/// </summary>
		public Vector3								senderPos;																	// 발신자 위치
		/// <summary>
		/// 레이어
		/// </summary>
		public int									layerMask;																	// 레이어

		/// <summary>
		/// 시간 스탬프
		/// </summary>
		public int									timestamp
		{
			get { return m_cvTimestamp.value; }
			set { m_cvTimestamp.value = value; }
		}
		/// <summary>
		/// 발사체 ID
		/// </summary>
		public int									bulletID
		{
			get { return m_cvBulletID.value; }
			set { m_cvBulletID.value = value; }
		}
		/// <summary>
		/// 최대 발사체 이동 거리
		/// </summary>
		public float								distance
		{
			get { return m_cvDistance.value; }
			set { m_cvDistance.value = value; }
		}
		/// <summary>
		/// 공격자 캐릭터 번호
		/// </summary>
		public int									senderIndex
		{
			get { return m_cvSenderIndex.value; }
			set { m_cvSenderIndex.value = value; }
		}
		/// <summary>
		/// 발신자 타입
		/// </summary>
		public SAObject.E_OBJECT					sendType
		{
			get { return m_cvSendType.value; }
			set { m_cvSendType.value = value; }
		}
		/// <summary>
		/// 대미지
		/// </summary>
		public int									damage
		{
			get { return m_cvDamage.value; }
			set { m_cvDamage.value = value; }
		}
		/// <summary>
		/// 소환물 추가 대미지
		/// </summary>
		public int									summonDamage
		{
			get { return m_cvSummonDamage.value; }
			set { m_cvSummonDamage.value = value; }
		}
		/// <summary>
		/// 회복값
		/// </summary>
		public int									heal
		{
			get { return m_cvHeal.value; }
			set { m_cvHeal.value = value; }
		}
		/// <summary>
		/// 연속 시퀀스
		/// </summary>
		public int									seq
		{
			get { return m_cvSeq.value; }
			set { m_cvSeq.value = value; }
		}
		/// <summary>
		/// 대미지 처리 여부
		/// </summary>
		public bool									isDamage
		{
			get { return m_cvIsDamage.value; }
			set { m_cvIsDamage.value = value; }
		}
		/// <summary>
		/// 캐릭터 ID
		/// </summary>
		public int									charID
		{
			get { return m_cvCharID.value; }
			set { m_cvCharID.value = value; }
		}
		/// <summary>
		/// 스킬 ID
		/// </summary>
		public int									skillID
		{
			get { return m_cvSkillID.value; }
			set { m_cvSkillID.value = value; }
		}
		/// <summary>
		/// 코스튬 버프 ID
		/// </summary>
		public int									costumeBuffID
		{
			get { return m_cvCostumeBuffID.value; }
			set { m_cvCostumeBuffID.value = value; }
		}
		/// <summary>
		/// 버프 적용 대상
		/// </summary>
		public SACSVSkill.E_TARGET					target
		{
			get { return m_cvTarget.value; }
			set { m_cvTarget.value = value; }
		}
		/// <summary>
		/// 버프 ID
		/// </summary>
		public int									buffID
		{
			get { return m_cvBuffID.value; }
			set { m_cvBuffID.value = value; }
		}
		#endregion
	}
	/// <summary>
	/// 발사체들
	/// </summary>
	private GQueue<S_Bullet>						m_queueBullet						= new GQueue<S_Bullet>();					// 발사체들
	#endregion

	#region 대미지 지연 처리
	/// <summary>
	/// 대미지 정보
	/// </summary>
	public struct S_Damage
	{
		/// <summary>
		/// Due time in milliseconds: AddQueueDamage stores the skill's timestamp plus the delay,
		/// and _ProcessDamage compares it with the Photon timestamp.
		/// </summary>
		private GCryptValue<int>								m_cvTimestamp;														// 시간 스탬프
		private GCryptValue<int>								m_cvDamage;															// 대미지
		private GCryptValue<int>								m_cvHeal;															// 회복값
		private GCryptValue<int>								m_cvSeq;															// 연속 시퀀스
		/// <summary>
		/// 대상 리스트
		/// </summary>
		public List<SAObject.S_Index>							searchIndex;														// 대상 리스트
		private GCryptValue<SAObject.E_OBJECT>					m_cvSendType;														// 발신자 타입
		private GCryptValue<int>								m_cvSenderIndex;													// 공격자 캐릭터 번호
		private GCryptValue<int>								m_cvCharID;															// 캐릭터 ID
		private GCryptValue<int>								m_cvSkillID;														// 스킬 ID
		private GCryptValue<int>								m_cvBuffID;															// 버프 ID
		private GCryptValue<int>								m_cvCostumeBuffID;													// 코스튬 버프 ID

		/// <summary>
		/// 시간 스탬프
		/// </summary>
		public int												timestamp
		{
			get { return m_cvTimestamp.value; }
			set { m_cvTimestamp.value = value; }
		}
		/// <summary>
		/// 대미지
		/// </summary>
		public int												damage
		{
			get { return m_cvDamage.value; }
			set { m_cvDamage.value = value; }
		}
		/// <summary>
		/// 회복값
		/// </summary>
		public int												heal
		{
			get { return m_cvHeal.value; }
			set { m_cvHeal.value = value; }
		}
		/// <summary>
		/// 연속 시퀀스
		/// </summary>
		public int												seq
		{
			get { return m_cvSeq.value; }
			set { m_cvSeq.value = value; }
		}
		/// <summary>
		/// 발신자 타입
		/// </summary>
		public SAObject.E_OBJECT								sendType
		{
			get { return m_cvSendType.value; }
			set { m_cvSendType.value = value; }
		}
		/// <summary>
		/// 공격자 캐릭터 번호
		/// </summary>
		public int												senderIndex
		{
			get { return m_cvSenderIndex.value; }
			set { m_cvSenderIndex.value = value; }
		}
		/// <summary>
		/// 캐릭터 ID
		/// </summary>
		public int												charID
		{
			get { return m_cvCharID.value; }
			set { m_cvCharID.value = value; }
		}
		/// <summary>
		/// 스킬 ID
		/// </summary>
		public int												skillID
		{
			get { return m_cvSkillID.value; }
			set { m_cvSkillID.value = value; }
		}
		/// <summary>
		/// 버프 ID
		/// </summary>
		public int												buffID
		{
			get { return m_cvBuffID.value; }
			set { m_cvBuffID.value = value; }
		}
		/// <summary>
		/// 코스튬 버프 ID
		/// </summary>
		public int												costumeBuffID
		{
			get { return m_cvCostumeBuffID.value; }
			set { m_cvCostumeBuffID.value = value; }
		}
	}
	/// <summary>
	/// 지연 대미지 처리 목록
	/// </summary>
	private GQueue<S_Damage>						m_queueDamage						= new GQueue<S_Damage>();					// 지연 대미지 처리 목록
	#endregion

	#region 적용 대상
	/// <summary>
	/// 적용 대상 리스트
	/// </summary>
	private GList<SAObject>							m_listApply							= new GList<SAObject>();					// 적용 대상 리스트
	#endregion

	#region 캐릭터 액션
	/// <summary>
	/// 시퀀스 애니메이션
	/// </summary>
	private struct S_ActionSkill
	{
		/// <summary>
		/// 시퀀스 스킬 ID
		/// </summary>
		public int										skillID;															// 시퀀스 스킬 ID
		/// <summary>
		/// 타입
		/// </summary>
		public int										type;																// 타입
		/// <summary>
		/// 마지막 모션 여부
		/// </summary>
		public bool										end;																// 마지막 모션 여부
		/// <summary>
		/// 이펙트
		/// </summary>
		public string									effect;																// 이펙트
		/// <summary>
		/// 사운드
		/// </summary>
		public string									sound;																// 사운드
	}
	/// <summary>
	/// 시퀀스 애니메이션들
	/// </summary>
	private GQueue<S_ActionSkill>					m_queueActionSkill					= new GQueue<S_ActionSkill>();				// 시퀀스 애니메이션들

	/// <summary>
	/// 이전 프레임 위치
	/// </summary>
	private Vector3									m_vPos								= Vector3.zero;
	#endregion
	#endregion

	#region 프로퍼티
	/// <summary>
	/// 이동 공격 관련 정보
	/// </summary>
	public S_TargetMoving							targetMoving										{ get { return m_stTargetMoving; } }
	/// <summary>
	/// 콜백 - 액션 스킬 누르고 있는 스킬 버튼 초기화
	/// </summary>
	public Action<int>								callbackPressSkillReset								{ get; set; }
	/// <summary>
	/// 발사되어 날아가는 투사체 갯수
	/// </summary>
	public int										bulletCount											{ get { return m_queueBullet.Count; } }
	/// <summary>
	/// 캐릭터 액션 플레이 여부
	/// </summary>
	public bool										isPlayActionSkill									{ get { return (null != m_coroutineActionSkill); } }
	/// <summary>
	/// 스킬 사용 판정 여부
	/// </summary>
	private bool									isMine
	{
		// Decides whether this client makes the skill judgements for objSrc. An AI-driven object
		// counts as local on the client whose aiPlayer owns its index; any other object uses
		// objSrc.isMine.
		get
		{
			if (true == objSrc.objectAI.enabled)
				return GSingletonMono<SAPlayManager>.Inst.aiPlayer.IsObjectOwner(objSrc.index);
			return objSrc.isMine;
		}
	}
	
	
	/// <summary>
	/// 사용 스킬 ID
	/// </summary>
	public int										useSkillID
	{
		get { return m_cvUseSkillID.value; }
		set { m_cvUseSkillID.value = value; }
	}
	/// <summary>
	/// 누르고 있는 스킬 ID
	/// </summary>
	public int										pressSkillID
	{
		get { return m_cvPressSkillID.value; }
		set
		{
			// A dead object (hp at or below zero) always stores 0, so a held skill ends when its
			// user dies, even if the caller keeps passing the held ID.
			int nSkillID = value;
			if (0 >= objSrc.hp)
				nSkillID = 0;
			// Nothing happens when the value is unchanged, so assigning the same held skill every
			// frame does not restart its action or effects.
			if (m_cvPressSkillID.value != nSkillID)
			{
				int nPressSkill = m_cvPressSkillID.value;
				m_cvPressSkillID.value = nSkillID;
				// Only the change from a held skill to none clears the time limit, tells
				// callbackPressSkillReset which skill was released, and stops the looping effect
				// and sound. A direct switch from one held skill to another skips this.
				if ((0 != nPressSkill) && (0 == nSkillID))
				{
					skillLimitTimestamp = 0;
					if (null != callbackPressSkillReset)
						callbackPressSkillReset(nPressSkill);
					ReleaseSkillFX();
				}
				if (0 != m_cvPressSkillID.value)
				{
					// Starting a hold applies the skill's move-while-using flag. It plays the
					// first motion (index 0) as a looping action that does not wait for the
					// current animation, and points the beam or lightning at this skill so its
					// distance can be read while ticking.
					SACSVSkill.S_Data stCSV = GSingleton<SACSVManager>.Inst.skill.GetData(m_cvPressSkillID.value);
					objSrc.enableMovingSkill = stCSV.enableMovingUse.value;
					SetActionSkill(nSkillID, stCSV.motionType[0].value, false, stCSV.useEffect[0].value, stCSV.useSound[0].value, false, true);
					switch (stCSV.beamType.value)
					{
						case SACSVSkill.E_BEAM.Beam:
							objSrc.objBeam.tmPos = (objSrc as SAObjectPlayer).objWeaponBullet.tmAttackPos[0];
							objSrc.objBeam.skillID = nSkillID;
							break;
						case SACSVSkill.E_BEAM.Lightning:
							objSrc.objLightning.count = 3;
							objSrc.objLightning.skillID = nSkillID;
							break;
					}
				}
				else
				{
					// With no held skill, both the beam and the lightning are detached by zeroing
					// their skill IDs.
					objSrc.objBeam.skillID = 0;
					objSrc.objLightning.skillID = 0;
				}
			}
		}
	}
	/// <summary>
	/// 누르고 있는 스킬 레벨
	/// </summary>
	public int										pressSkillLevel
	{
		get { return m_cvPressSkillLevel.value; }
		set { m_cvPressSkillLevel.value = value; }
	}
	/// <summary>
	/// 사용 스킬 남은 시간 비율
	/// </summary>
	public float									pressSkillLeftTimeRate
	{
		get
		{
			if (0 == pressSkillID)
				return 0.0f;
			SACSVSkill.S_Data stCSV = GSingleton<SACSVManager>.Inst.skill.GetData(pressSkillID);
			// The remaining milliseconds are turned into seconds and divided by the skill's
			// limitTime. For example, a limit stamp of 12000 at a current stamp of 10000 with a
			// limitTime of 4 gives (2000 / 1000) / 4 = 0.5. Clamp01 turns a passed limit (a
			// negative rate) into 0.
			float fRate = ((skillLimitTimestamp - GSingletonPun<GPhotonManager>.Inst.timeStamp) / 1000.0f) / stCSV.limitTime.value;
			return Mathf.Clamp01(fRate);
		}
	}
	/// <summary>
	/// 사용 스킬 제한 시간 스탬프
	/// </summary>
	public int										skillLimitTimestamp
	{
		get { return m_cvSkillLimitTimestamp.value; }
		set { m_cvSkillLimitTimestamp.value = value; }
	}
	#endregion

	#region 함수
	#region 업데이트
	/// <summary>
	/// 업데이트
	/// </summary>
	private void Update()
	{
		// The component stays idle until objSrc is assigned.
		if (null == objSrc)
			return;
		
		// While riding, the whole update is skipped, including the bullet and damage queues.
		// Entries that fall due meanwhile all fire on the first frame after the ride ends.
		if (true == objSrc.ride)
			return;

		#region 이동 기술 밀치기
		// During a dash with push search, m_vPos holds last frame's position (written in
		// LateUpdate). vDelta is therefore this frame's movement, and fDistance is how far the
		// object travelled.
		if (true == m_stTargetMoving.pushSearch)
		{
			Vector3 vPos = objSrc.tmCache.position;
			Vector3 vDelta = vPos - m_vPos, vDirection = vDelta.normalized;
			float fDistance = vDelta.magnitude;
			// Only the owning client looks for new targets. It sweeps from last frame's position
			// along the movement direction, over at least objSrc.size. On Blackout maps it
			// searches with isNotBlock set to true.
			if (true == isMine)
			{
				bool isNotBlock;
				SACSVMap.S_Data stCSV = GSingletonMono<SAPlayManager>.Inst.csvMap;
				isNotBlock = (stCSV.type.value == SACSVMap.E_TYPE.Blackout) ? true : false;
				GList<SAObject> listObject = GSingletonMono<SAPlayManager>.Inst.Search(m_vPos, vDirection, objSrc.tmCache.rotation, m_stTargetMoving.csvSkill.angle.value, Mathf.Max(objSrc.size, fDistance), m_stTargetMoving.csvSkill.startAngleWidth.value,
					objSrc.index, SAObject.E_OBJECT.Player, objSrc.team, m_stTargetMoving.csvSkill.target.value, true, isNotBlock);
				for (int i = 0, cnt = listObject.Count; i < cnt; i++)
				{
					SAObject objTarget = listObject[i];
					if (null == objTarget)
						continue;
					// A player target is skipped this frame while its searchDistance minus half of
					// objSrc.size is larger than the distance just travelled.
					if ((SAObject.E_OBJECT.Player == objTarget.type) && ((objTarget.searchDistance - objSrc.size * 0.5f) > fDistance))
						continue;

					Vector3 vDist = objTarget.tmCache.position - vPos;
					// _AddPushSearchTarget returns true only for a target not yet carried, so each
					// target gets one SendPushSearch per dash. That send deals the damage, and
					// OnPushSearch adds the target on the other clients.
					if (true == _AddPushSearchTarget(objTarget, vDist))
						SendPushSearch(objTarget.type, objTarget.index, objSrc.id, m_stTargetMoving.skillID, m_stTargetMoving.buffID, m_stTargetMoving.damage, vDist);
				}
			}
			// Carried targets are only moved after real movement (more than 0.001). Each one is
			// placed one objSrc.size ahead of the source along the travel direction, plus the
			// offset it had when it was caught.
			if ((0.001f < fDistance) && (0 < m_listPushSearchTarget.Count))
			{
				int nPrevIndex = -1;
				for (int i = 0, cnt = m_listPushSearchTarget.Count; i < cnt; i++)
				{
					SAObject objTarget = m_listPushSearchTarget[i];
					if (null == objTarget)
						continue;
					// Only players, practice objects and monsters are moved; any other type in the
					// list stays where it is.
					if ((SAObject.E_OBJECT.Player != objTarget.type) && (SAObject.E_OBJECT.Practice != objTarget.type) && (SAObject.E_OBJECT.Monster != objTarget.type))
						continue;
					Vector3 vTargetPos = objTarget.tmCache.position;
					Vector3 vTarget = vPos + vDirection * objSrc.size + objTarget.pushSearchLocalPos;
					float fSize = objTarget.size * 0.5f;
					// If this target would land within half its own size of the previously placed
					// target, it is pushed further out by half its size along its own offset
					// direction, so the two do not overlap.
					if (0 <= nPrevIndex)
					{
						Vector3 vDiff = m_listPushSearchTarget[nPrevIndex].tmCache.position - vTarget;
						if (fSize > vDiff.magnitude)
							vTarget += objTarget.pushSearchLocalPos.normalized * fSize;
					}
					Vector3 vPushDistance = vTarget - vTargetPos;
					Vector3 vPushDirection = vPushDistance.normalized;
					GColliderCast.S_Collider stCollider;
					// The wall cast starts 0.1 behind the target so that a wall it already touches
					// is still found. On a hit the target stops short of the wall by half its size
					// plus that 0.1. For example, a hit at distance 2 with size 1 leaves it 2 -
					// 0.5 - 0.1 = 1.4 from the query point, at its original height.
					Vector3 vQueryTargetPos = vTargetPos - vPushDirection * 0.1f;
					
					if (objSrc.colliderCast.colliderCast.Cast(vQueryTargetPos, objTarget.tmCache.rotation, vPushDirection, out stCollider, vPushDistance.magnitude, objSrc.layerMaskWall))
					{
						vTarget = vQueryTargetPos + vPushDirection * (stCollider.distance - fSize - 0.1f);
						vTarget.y = vTargetPos.y;
					}
					objTarget.tmCache.position = vTarget;
					if (SAObject.E_OBJECT.Player == objTarget.type)
					{
						SAObjectPlayer objPlayer = objTarget as SAObjectPlayer;
						// Players moved directly like this also get ResetPos on their sync object.
						if (null != objPlayer.objSync)
							objPlayer.objSync.ResetPos();
					}
					// Only targets that were actually placed become the reference for the next
					// overlap check; skipped entries leave nPrevIndex alone.
					nPrevIndex = i;
				}
			}
		}
		#endregion

		// Once objSrc no longer has a target position, the dash is over. Every carried target is
		// released, and push search is turned off.
		if ((false == objSrc.isTargetPos) && (true == m_stTargetMoving.pushSearch))
		{
			if (0 < m_listPushSearchTarget.Count)
			{
				for (int i = 0, cnt = m_listPushSearchTarget.Count; i < cnt; i++)
					m_listPushSearchTarget[i].pushSearchTarget = false;
				m_listPushSearchTarget.Clear();
			}
			m_stTargetMoving.pushSearch = false;
		}

		if (0 != pressSkillID)
		{
			SACSVSkill.S_Data stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(pressSkillID);
			SACSVSkillLevel.S_Data stCSVSkillLevel = GSingleton<SACSVManager>.Inst.skillLevel.GetData(pressSkillID, pressSkillLevel);
			float fDistance = 0.0f;

			// A held skill ends when hp is exactly 0, or when the owner reaches
			// skillLimitTimestamp. Setting pressSkillID to 0 runs the reset path in its setter.
			if ((0 == objSrc.hp) || ((true == isMine) && (skillLimitTimestamp <= GSingletonPun<GPhotonManager>.Inst.timeStamp)))
			{
				pressSkillID = 0;
			}
			else
			{
				int nTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
				// Tick damage is the level's first damage value raised by the attack-rate buff and
				// rounded up. For example, 33 with an attackRate of 0.1 gives ceil(36.3) = 37.
				int nDamage = Mathf.CeilToInt(stCSVSkillLevel.damage[0].value * (1.0f + objSrc.buff.status.attackRate.value));

				// The loop can run several ticks in one frame. Each pass moves the stored apply
				// time forward by pressApplyDelay in milliseconds (0.2 s gives 200). The loop ends
				// once that time passes the current stamp, or when the client is no longer in a
				// room.
				while (objSrc.GetPressApplyTime(objSrc.type, objSrc.index, pressSkillID, nTimestamp) <= nTimestamp)
				{
					if (false == GSingletonPun<GPhotonManager>.Inst.inRoom)
						break;
					
					if (true == isMine)
					{
						// The reach sent with each tick comes from the CSV for plain skills. Beam
						// and lightning skills use the live distance of their beam or lightning
						// object.
						switch (stCSVSkill.beamType.value)
						{
							case SACSVSkill.E_BEAM.None:			fDistance = stCSVSkill.distance.value;		break;
							case SACSVSkill.E_BEAM.Beam:			fDistance = objSrc.objBeam.distance;		break;
							case SACSVSkill.E_BEAM.Lightning:		fDistance = objSrc.objLightning.distance;	break;
						}
						// Only the owner sends ticks. Every client still advances the apply time,
						// so all clients step through ticks together.
						SendPressSkillApply(pressSkillID, pressSkillLevel, objSrc.size, nDamage, fDistance);
					}

					objSrc.UpdatePressApplyTime(objSrc.type, objSrc.index, pressSkillID, Mathf.CeilToInt(stCSVSkill.pressApplyDelay.value * 1000.0f), nTimestamp);
				}
			}

			// A skill with a rotationSpeed turns off normal facing and spins the object at that
			// many degrees per second, using smoothDeltaTime.
			if (0.0f < stCSVSkill.rotationSpeed.value)
			{
				objSrc.enabledRotation = false;
				objSrc.tmCache.Rotate(new Vector3(0.0f, stCSVSkill.rotationSpeed.value * GDateTime.smoothDeltaTime, 0.0f));
			}
		}

        // Queued actions start only when none is running. An entry with skillID 0 is the end
        // marker queued by OnSkillUse: it only sets the SkillEnd animator flag and does not start
        // a coroutine.
        if ((0 < m_queueActionSkill.Count) && (null == m_coroutineActionSkill))
        {
            S_ActionSkill stActionSkill = m_queueActionSkill.Dequeue();
			if (0 == stActionSkill.skillID)
			{
				objSrc.animator.SetBool("SkillEnd", stActionSkill.end);
			}
			else
			{
				m_coroutineActionSkill = StartCoroutine(OnActionSkillEffect(stActionSkill, true, false));
			}
        }
        #region 애니메이션 타임 갱신
        // SkillSeqTime counts up while the current state carries the Skill tag.
        // OnActionSkillEffect resets it to zero for every new action.
        if (true == objSrc.animator.GetCurrentAnimatorStateInfo(0).IsTag("Skill"))
		{
			m_fSkillSeqAniTime += GDateTime.deltaTime;
			objSrc.animator.SetFloat("SkillSeqTime", m_fSkillSeqAniTime);
		}
		#endregion

		#region 발사체 기술 처리
		// Bullets are released before delayed damage; each queue stops at its first entry that is
		// not yet due.
		_ProcessBullet();
		#endregion

		#region 대미지 기술 처리
		_ProcessDamage();
		#endregion
	}

	/// <summary>
	/// 위치 기억
	/// </summary>
	private void LateUpdate()
	{
		// Runs after all Update movement, so the next frame's push sweep starts from where the
		// object actually ended this frame.
		m_vPos = objSrc.tmCache.position;
	}

	/// <summary>
	/// 비활성화
	/// </summary>
	private void OnDisable()
	{
		#region 밀치는 중인 대상 리스트 원상 복귀
		// Carried targets get their pushSearchTarget flag cleared when this component is disabled,
		// so none are left marked as pushed.
		if (0 < m_listPushSearchTarget.Count)
		{
			for (int i = 0, cnt = m_listPushSearchTarget.Count; i < cnt; i++)
				m_listPushSearchTarget[i].pushSearchTarget = false;
			m_listPushSearchTarget.Clear();
		}
		#endregion
		// The sequence table is emptied, so SendSkillReady rejects every skill until Init is
		// called again. The bullet and damage queues are not cleared here and resume when the
		// component runs again.
		m_hashSkillSeq.Clear();
		ReleaseSkillFX();
		if (null != m_coroutineActionSkill)
		{
			StopCoroutine(m_coroutineActionSkill);
			m_coroutineActionSkill = null;
		}
		// StopAllCoroutines also ends pending push, pull, summon and delay coroutines; their
		// effects are then never applied.
		StopAllCoroutines();
	}
	#endregion

	#region 스킬
	/// <summary>
	/// 스킬 초기화
	/// </summary>
	/// <param name="defaultAttackID">일반 공격 스킬 ID</param>
	/// <param name="weaponSkillID">무장 스킬 ID</param>
	/// <param name="charSkillID">필살기 스킬 ID</param>
	public void Init(int defaultAttackID, int weaponSkillID, int charSkillID)
	{
		// Rebuilds the table of skills this object may use. IDs of 0 are skipped. Dictionary.Add
		// throws if two of the three given IDs are equal.
		m_hashSkillSeq.Clear();
		if (0 != defaultAttackID)
			m_hashSkillSeq.Add(defaultAttackID, new S_SkillSeq());
		if (0 != weaponSkillID)
			m_hashSkillSeq.Add(weaponSkillID, new S_SkillSeq());
		if (0 != charSkillID)
			m_hashSkillSeq.Add(charSkillID, new S_SkillSeq());

		// Each listed skill's pressSkillID is added too, so the held version passes the
		// ContainsKey check in SendSkillReady. ContainsKey keeps one held skill shared by several
		// skills from being added twice.
		List<int> listPressSkill = new List<int>();
		var pair = m_hashSkillSeq.GetEnumerator();
		while (pair.MoveNext())
		{
			SACSVSkill.S_Data stCSV = GSingleton<SACSVManager>.Inst.skill.GetData(pair.Current.Key);
			if (0 != stCSV.pressSkillID.value)
				listPressSkill.Add(stCSV.pressSkillID.value);
		}
		if (0 < listPressSkill.Count)
		{
			for (int i = 0, cnt = listPressSkill.Count; i < cnt; i++)
			{
				if (false == m_hashSkillSeq.ContainsKey(listPressSkill[i]))
					m_hashSkillSeq.Add(listPressSkill[i], new S_SkillSeq());
			}
			listPressSkill.Clear();
		}
	}

    /// <summary>
    /// 스킬 준비
    /// </summary>
    /// <param name="skillID">스킬 ID</param>
    /// <param name="skillLevel">스킬 레벨</param>
    /// <param name="inputDir">조이스틱 히든 조이스틱 방향</param>
    /// <param name="isChargeSkill">차지 스킬 판정</param>
    /// <returns>사용 시 true, 실패 시 false</returns>
    public bool SendSkillReady(int skillID, int skillLevel, Vector3 inputDir, bool isChargeSkill = false)
    {
        // Each guard returns false before any state changes: no object, riding, zero hp, slot not
        // usable, stunned, or skill not registered by Init.
        if (null == objSrc)
            return false;
        if (true == objSrc.ride)
            return false;
        if (0 == objSrc.hp)
            return false;
        if (false == objSrc.skillSlot.IsUse(skillID))
            return false;
        if (true == objSrc.buff.Has(SACSVBuff.E_TYPE.Stun))
            return false;
        if (false == m_hashSkillSeq.ContainsKey(skillID))
            return false;
        SACSVSkill.S_Data stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
        #region 스킬 시퀀스
        useSkillID = skillID;
        // Combo step: if motionTypeResetDelay has passed since the last use, the sequence restarts
        // at 0; otherwise it advances and wraps at motionTypeCount. With 3 motions and a 1 s
        // delay, uses at 10.0, 10.5, 10.9 and 11.2 give steps 0, 1, 2, 0, and a use at 13.0 gives
        // 0 again.
        if (Time.time - m_hashSkillSeq[stCSVSkill.id.value].fResetTime >= stCSVSkill.motionTypeResetDelay.value)
            m_hashSkillSeq[stCSVSkill.id.value].nSel = 0;
        else
        {
            ++m_hashSkillSeq[stCSVSkill.id.value].nSel;
            if (stCSVSkill.motionTypeCount.value <= m_hashSkillSeq[stCSVSkill.id.value].nSel)
                m_hashSkillSeq[stCSVSkill.id.value].nSel = 0;
        }
        m_hashSkillSeq[stCSVSkill.id.value].fResetTime = Time.time;
        #endregion

        #region 누르고 있는 기술이라면 Press~ RPC 전송 시 MP 값이 동기화가 되면서 게임에서 소모한 MP가 역으로 계산되는 버그가 발생되므로 미리 임시적으로 적용
        // Only PressDown skills take their MP cost here, at the moment the hold begins.
        if (SACSVSkill.E_PRESS_TYPE.PressDown == stCSVSkill.pressType.value)
        {
            objSrc.skillSlot.mp -= stCSVSkill.mp.value;
            // mp 감소하는것 보이기 (sp 는 누르고 있는 스킬의 mp 감소가 보이지 않아서 추가한 것)
            objSrc.skillSlot.sp += stCSVSkill.mp.value; 
        }
        #endregion

        #region 캐릭터 회전
        // The character turns to the stick only when the input is longer than about 0.03 (squared
        // length 0.001), so a released stick keeps the current facing.
        if (0.001f <= inputDir.sqrMagnitude)
            objSrc.tmCache.rotation = Quaternion.LookRotation(inputDir, Vector3.up);
        #endregion

        #region 캐릭터 액션 스킬 이펙트
        // Only held skills and skills with a cast time send a ready message. Instant skills run
        // OnSkillReady from OnSkillUse instead.
        if ((SACSVSkill.E_PRESS_TYPE.PressDown == stCSVSkill.pressType.value)
            || (0.0f < stCSVSkill.castTime.value))
        {
            Vector3 vPos = Vector3.zero;
            #region 윗벽에 붙어서 발사체 발사 시 발사체가 날아가도록 처리
            // For skills aimed at a UI point, the ready position is that point after a collider
            // cast from the character. For other skills it stays zero.
            if (SACSVSkill.E_UI_INPUT.UIPos == stCSVSkill.uiInput.value)
                vPos = objSrc.GetColliderCastPos(objSrc.tmCache.position, objSrc.skillSlot.uiPos, objSrc.tmCache.rotation, stCSVSkill.moveCharCollision.value, (true == stCSVSkill.isCharSkill.value && 0.0f < stCSVSkill.moveMaxHeight.value) ? true : false);
            #endregion
            // The current combo step goes with the message, so every client plays the same motion
            // index.
            objSrc.SendSkillReady(skillID, skillLevel, vPos, objSrc.tmCache.rotation, stCSVSkill.enableMovingReady.value, GetSelSkilSeq(stCSVSkill.id.value));
        }
        #endregion

        #region 내 캐릭터 행동 로그
        // Logs only the local player. The order matters: charge skills first, then skills that
        // have a held follow-up (logged as normal attacks), then character skills, and everything
        // else as weapon skills.
        if (GSingletonMono<SAPlayManager>.Inst.myPlayer && (objSrc == GSingletonMono<SAPlayManager>.Inst.myPlayer))
        {
            if (true == isChargeSkill)
                SAActon.Log(SAActon.E_TYPE.ChargeSkill, stCSVSkill.id.value, 1);
            else if (0 != stCSVSkill.pressSkillID.value)
                SAActon.Log(SAActon.E_TYPE.NormalAttack, stCSVSkill.id.value, 1);
            else if (true == stCSVSkill.isCharSkill.value)
                SAActon.Log(SAActon.E_TYPE.CharSkill, stCSVSkill.id.value, 1);
            else
                SAActon.Log(SAActon.E_TYPE.WeaponSkill, stCSVSkill.id.value, 1);
        }
        #endregion

        return true;
    }
    /// <summary>
    /// 스킬 준비 적용
    /// </summary>
    /// <param name="skillID">스킬 ID</param>
    /// <param name="skillLevel">스킬 레벨</param>
    /// <param name="target">액션 목표 지점</param>
    /// <param name="rot">캐릭터 회전</param>
    /// <param name="enableMoving">공격 중 이동 판단</param>
    /// <param name="seq">스킬 시퀀스 번호</param>
    public void OnSkillReady(int skillID, int skillLevel, Vector3 target, Quaternion rot, bool enableMoving, int seq)
    {
        if (null == objSrc)
            return;
        if (true == objSrc.ride)
            return;
        SACSVSkill.S_Data stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
        objSrc.tmCache.rotation = rot;
        objSrc.enableMovingSkill = enableMoving;
        // For held skills no action is queued here, because the pressSkillID setter starts the
        // looping one. Players count a weapon-skill use, other clients mirror the slot use, and
        // isSendRPC is cleared.
        if (SACSVSkill.E_PRESS_TYPE.PressDown == stCSVSkill.pressType.value)
        {
            if (SAObject.E_OBJECT.Player == objSrc.type)
            {
                var player = objSrc as SAObjectPlayer;
                GSingletonMono<SAPlayManager>.Inst.UpdateCountInfo(GSingletonMono<SAPlayManager>.Inst.hashUseWeaponSkill, player.index, player.csvWeapon.id.value, 1);
            }
            if (!isMine)
                objSrc.skillSlot.Use(skillID, true);
            objSrc.isSendRPC = false;
        }
        else
        {
            // Other skills queue a synced action from the seq entry of the motion, effect and
            // sound arrays, so seq must be a valid index into them.
            SetActionSkill(skillID, stCSVSkill.motionType[seq].value, false, stCSVSkill.useEffect[seq].value, stCSVSkill.useSound[seq].value, true, false);
        }
        #region 은신 버프 해제
        // Readying any skill removes the Hiding buff.
        objSrc.buff.Remove(SACSVBuff.E_TYPE.Hiding);
        #endregion
        #region 대상 시간 인디게이터
        if (false == string.IsNullOrEmpty(stCSVSkill.prefabIndicator.value))
        {
            // The indicator is placed where the summon will land and stays for cast time plus
            // summon apply time.
            Vector3 vPos = _GetSummonTargetPos(stCSVSkill.uiInput.value, target, objSrc.tmCache.forward, stCSVSkill.summonDistance.value);
            SAObjectEffect.Create(stCSVSkill.prefabIndicator.value, vPos, stCSVSkill.castTime.value + stCSVSkill.summonApplyTime.value);
        }
        #endregion

        // Character-skill voices play on every client. Other non-held skills only voice when
        // objSrc itself is local; isMine is not used for this check. A random line is picked from
        // the character's list.
        if (stCSVSkill.isCharSkill.value)
        {
            SACSVCharacterVoice.S_Data stCSVCharacterVoice = GSingleton<SACSVManager>.Inst.characterVoice.GetData(objSrc.id);
            if ((null != stCSVCharacterVoice.charSkill) && (0 < stCSVCharacterVoice.charSkill.Length))
            {
                int nSel = UnityEngine.Random.Range(0, stCSVCharacterVoice.charSkill.Length);
                GSingletonMono<GSoundManager>.Inst.Add(stCSVCharacterVoice.charSkill[nSel].value, false,
                    objSrc.tmCache, false, 0.0f, true, 2.0f, 10.0f, 1.0f);
            }
        }
        else if (0 == stCSVSkill.pressSkillID.value && objSrc.isMine)
        {
            SACSVCharacterVoice.S_Data stCSVCharacterVoice = GSingleton<SACSVManager>.Inst.characterVoice.GetData(objSrc.id);
            if ((null != stCSVCharacterVoice.skill) && (0 < stCSVCharacterVoice.skill.Length))
            {
                int nSel = UnityEngine.Random.Range(0, stCSVCharacterVoice.skill.Length);
                GSingletonMono<GSoundManager>.Inst.Add(stCSVCharacterVoice.skill[nSel].value, false,
                    objSrc.tmCache, false, 0.0f, true, 2.0f, 10.0f, 1.0f);
            }
        }
    }

    /// <summary>
    /// 스킬 사용
    /// </summary>
    /// <param name="skillID">스킬 ID</param>
    /// <param name="skillLevel">스킬 레벨</param>
    /// <param name="costumeBuffID">코스튬 버프 아이디</param>
    /// <param name="costumeBuffTarget">코스튬 버프 대상</param>
    /// <param name="uiPos">UI 위치</param>
    public bool SendSkillUse(int skillID, int skillLevel, Vector3 inputDir, int costumeBuffID, SACSVSkill.E_TARGET costumeBuffTarget, Vector3 uiPos)
    {
        if (null == objSrc)
            return false;
        if (true == objSrc.ride)
            return false;
        if (true == objSrc.buff.Has(SACSVBuff.E_TYPE.Stun))
            return false;
        SACSVSkill.S_Data stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
        SACSVSkillLevel.S_Data stCSVSkillLevel = GSingleton<SACSVManager>.Inst.skillLevel.GetData(skillID, skillLevel);
        // Held skills use their slot without syncing the UI.
        bool isSyncUI = (SACSVSkill.E_PRESS_TYPE.PressDown == stCSVSkill.pressType.value) ? false : true;
        // A false result from the skill slot's Use aborts the whole use, as does zero hp.
        if ((0 == objSrc.hp) || (false == objSrc.skillSlot.Use(skillID, isSyncUI)))
            return false;
        // 일반 공격을 누르고 있으면 추가적인거 안해도 됨
        if (SACSVSkill.E_PRESS_TYPE.PressDown == stCSVSkill.pressType.value)
            return true;

        #region 캐릭터 회전
        if (0.001f <= inputDir.sqrMagnitude)
            objSrc.tmCache.rotation = Quaternion.LookRotation(inputDir, Vector3.up);
        #endregion

        #region 돌진 처리
        // fDistance is the search reach. For dashing skills it becomes the distance actually
        // covered plus the part of the skill's distance that reaches past the dash.
        float fDistance = stCSVSkill.distance.value;
        Vector3 vPos = objSrc.tmCache.position;
        bool isSearchTypePriority = false;
        bool isPushSearch = SACSVBullet.GetSearchType(stCSVSkillLevel.bulletID.value, out isSearchTypePriority);
        if (0.0f < Mathf.Abs(stCSVSkill.moveDistance.value))
        {
            Vector3 vDest = vPos;
            #region 행동 불가 처리
            if (!objSrc.buff.Has(SACSVBuff.E_TYPE.Stun))
            {
                SACSVBuff.S_Status stBuffStatus = objSrc.buff.status;
                // While the stop buff is active the dash position stays at the start, so the
                // distance covered counts as 0.
                if (!stBuffStatus.stop.value)
                {
                    Vector3 vInputDir = uiPos;
                    bool isCollision = stCSVSkill.moveCharCollision.value;
					// Skills with a push distance cast their dash without character collision.
					if (0.0f < Mathf.Abs(stCSVSkill.pushDistance.value))
                        isCollision = false;
                    // UI-aimed dashes go to the UI point at the character's height. Others go
                    // moveDistance along inputDir, and a negative moveDistance goes backwards.
                    if (SACSVSkill.E_UI_INPUT.UIPos == stCSVSkill.uiInput.value)
                    {
                        vInputDir.y = vDest.y;
                        #region 벽에 붙어서 무빙공격시 벽까지 올라가는현상 수정
						vPos = objSrc.GetColliderCastPos(vDest, vInputDir, objSrc.tmCache.rotation, isCollision, (0.0f < stCSVSkill.moveMaxHeight.value) ? true : false);
						#endregion
                    }
                    else
                    {
                        #region 벽에붙어서 무빙공격시 벽까지 올라가는현상 수정
						vPos = objSrc.GetColliderCastPos(vDest, vDest + inputDir * stCSVSkill.moveDistance.value, objSrc.tmCache.rotation, isCollision, (true == stCSVSkill.isCharSkill.value && 0.0f < stCSVSkill.moveMaxHeight.value) ? true : false);
						#endregion
                    }
                }
            }
            #endregion
            // For example, a skill distance of 6 and a moveDistance of 4, with the dash blocked
            // after 2.5, gives a reach of 2.5 + (6 - 4) = 4.5.
            fDistance = (vPos - vDest).magnitude + (stCSVSkill.distance.value - stCSVSkill.moveDistance.value);
        }
        #endregion

        #region 대상
        bool isNotBlock;
        SACSVMap.S_Data stCSV = GSingletonMono<SAPlayManager>.Inst.csvMap;
        // Blackout maps search with isNotBlock set to true; every target search below reuses this
        // flag.
        isNotBlock = (stCSV.type.value == SACSVMap.E_TYPE.Blackout) ? true : false;

        Vector3 vInput = Vector3.zero;
        #region UIPos일때만 uiPos 값 넘기게 처리
        // The UI position is only sent for UI-aimed skills; otherwise zero goes out.
        if (SACSVSkill.E_UI_INPUT.UIPos == stCSVSkill.uiInput.value)
            vInput = uiPos;
        #endregion

        // Each target list defaults to the JSON text "[]", which OnSkillUse reads back as an empty
        // list.
        string strJsonExt = "[]";
        if (0 != stCSVSkillLevel.extBuffID.value)
        {
            // When both the angle and the start width are about zero, the search width falls back
            // to objSrc.size. The same fallback appears in every search below.
            float fAngleWidth = ((Mathf.Approximately(stCSVSkill.extBuffAngle.value, 0.0f)) && (Mathf.Approximately(stCSVSkill.extBuffStartAngleWidth.value, 0.0f))) ? objSrc.size : stCSVSkill.extBuffStartAngleWidth.value;
            strJsonExt = GSingletonMono<SAPlayManager>.Inst.SearchIndexString(objSrc, stCSVSkill.extBuffAngle.value,
                stCSVSkill.extBuffDistance.value, fAngleWidth, objSrc.team, stCSVSkill.extBuffTarget.value, true, isNotBlock);
        }
        string strJsonExtCostume = "[]";
        // The costume buff gets its own search only when its target kind differs from the skill's.
        // MySelf targets search a full 360 degrees. When the kinds match, the buff travels with
        // the main target list instead.
        if ((0 != costumeBuffID) && (stCSVSkill.target.value != costumeBuffTarget))
        {
            float fAngle = (SACSVSkill.E_TARGET.MySelf == costumeBuffTarget) ? 360.0f : stCSVSkill.angle.value;
            float fAngleWidth = ((Mathf.Approximately(fAngle, 0.0f)) && (Mathf.Approximately(stCSVSkill.startAngleWidth.value, 0.0f))) ? objSrc.size : stCSVSkill.startAngleWidth.value;
            strJsonExtCostume = GSingletonMono<SAPlayManager>.Inst.SearchIndexString(objSrc, fAngle,
                fDistance, fAngleWidth, objSrc.team, costumeBuffTarget, true, isNotBlock);
        }

		// Skills with both a push distance and a push search distance send no main list. Their
		// targets are found later by the push coroutines started in OnSkillUse.
		if (!Mathf.Approximately(stCSVSkill.pushDistance.value, 0.0f) && !Mathf.Approximately(stCSVSkill.pushSearchDistance.value, 0.0f))
			isPushSearch = false;

		string strJson = "[]";
        // Whether the main list is searched at all comes from SACSVBullet.GetSearchType for the
        // level's bullet, which also sets the priority flag sent along.
        if (isPushSearch)
        {
            float fAngleWidth = ((Mathf.Approximately(stCSVSkill.angle.value, 0.0f)) && (Mathf.Approximately(stCSVSkill.startAngleWidth.value, 0.0f))) ? objSrc.size : stCSVSkill.startAngleWidth.value;
            strJson = GSingletonMono<SAPlayManager>.Inst.SearchIndexString(objSrc, stCSVSkill.angle.value,
                fDistance, fAngleWidth, objSrc.team, stCSVSkill.target.value, true, isNotBlock);
        }
        #endregion
        // isSendRPC stays true until OnSkillUse clears it. OnActionSkillEffect waits for that
        // before it starts the move-time wait.
        objSrc.isSendRPC = true;
        objSrc.SendSkillUse(skillID, skillLevel, vPos, objSrc.tmCache.rotation, inputDir,
            vInput, strJson, strJsonExt, strJsonExtCostume, stCSVSkill.enableMovingUse.value, isSearchTypePriority,
            m_hashSkillSeq[stCSVSkill.id.value].nSel, costumeBuffID, costumeBuffTarget);
        return true;
    }
    /// <summary>
    /// 스킬 사용 적용
    /// </summary>
    /// <param name="timestamp">사용 시점 스탬프</param>
    /// <param name="senderID">사용자 ID</param>
    /// <param name="skillID">스킬 ID</param>
    /// <param name="skillLevel">스킬 레벨</param>
    /// <param name="pos">시전 위치</param>
    /// <param name="rot">시전 회전</param>
    /// <param name="target">도착 위치</param>
    /// <param name="damage">대미지</param>
    /// <param name="heal">회복값</param>
    /// <param name="jsonSearchIndex">대상 리스트</param>
    /// <param name="jsonSearchIndexExt">추가 적용 대상 리스트</param>
    /// <param name="jsonSearchIndexCostume">코스튬 버프 적용 대상 리스트</param>
    /// <param name="enableMoving">공격 중 이동 판단</param>
    /// <param name="isDamage">대미지 처리 여부</param>
    /// <param name="seq">스킬 시퀀스 번호</param>
    /// <param name="costumeBuffID">코스튬 버프 아이디</param>
    /// <param name="costumeBuffTarget">코스튬 버프 대상</param>
    public void OnSkillUse(int timestamp, int senderID, int skillID, int skillLevel, Vector3 pos, Quaternion rot, Vector3 dir, Vector3 target, int damage, int heal, string jsonSearchIndex, string jsonSearchIndexExt, string jsonSearchIndexCostume, bool enableMoving, bool isDamage, int seq, int costumeBuffID, SACSVSkill.E_TARGET costumeBuffTarget)
    {
        if (null == objSrc)
            return;
        // The pending-send flag is cleared even when the object is riding and nothing else is
        // applied.
        objSrc.isSendRPC = false;
        if (true == objSrc.ride)
            return;
        // The three lists are read back from the JSON built in SendSkillUse; "[]" yields empty
        // lists.
        var listSearch = JsonConvert.DeserializeObject<List<SAObject.S_Index>>(jsonSearchIndex);
        var listSearchExt = JsonConvert.DeserializeObject<List<SAObject.S_Index>>(jsonSearchIndexExt);
        var listSearchCostume = JsonConvert.DeserializeObject<List<SAObject.S_Index>>(jsonSearchIndexCostume);

        SACSVSkill.S_Data stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
        SACSVSkillLevel.S_Data stCSVSkillLevel = GSingleton<SACSVManager>.Inst.skillLevel.GetData(skillID, skillLevel);
        // Costume ID and level are only filled in for players' character skills; every other use
        // passes 0 to buff.Add.
        int nCostumeID = 0, nCostumeLevel = 0;
        if (SAObject.E_OBJECT.Player == objSrc.type)
        {
            var player = objSrc as SAObjectPlayer;
            if (stCSVSkill.isCharSkill.value)
            {
                nCostumeID = player.csvCostume.id.value;
                nCostumeLevel = player.csvCostumeLevel.level.value;
                GSingletonMono<SAPlayManager>.Inst.UpdateCountInfo(GSingletonMono<SAPlayManager>.Inst.hashUseCharSkill, player.index, player.csvChar.id.value, 1);
            }
            else if (0 == stCSVSkill.pressSkillID.value)
            {
                GSingletonMono<SAPlayManager>.Inst.UpdateCountInfo(GSingletonMono<SAPlayManager>.Inst.hashUseWeaponSkill, player.index, player.csvWeapon.id.value, 1);
            }
        }
        #region 캐릭터 액션
        // Instant skills run the ready step here. An end marker is then queued, so Update sets
        // SkillEnd once the skill's own action has been dequeued.
        if (Mathf.Approximately(stCSVSkill.castTime.value, 0.0f))
        {
            OnSkillReady(skillID, skillLevel, target, rot, enableMoving, seq);
        }
        SetActionSkill(0, 0, true, string.Empty, string.Empty, true, false);
        #endregion

        // Other clients mirror the slot use so their cooldown and MP views match.
        if (!isMine)
            objSrc.skillSlot.Use(skillID, true);

        #region 캐릭터 회전
        objSrc.tmCache.rotation = rot;
        #endregion

        #region 코스튬 버프 처리
        // A costume buff aimed at a different kind of target is applied now to the living targets
        // of its own list. costumeBuffID is then set to 0, so the summon, damage and bullet paths
        // below do not apply it again.
        if (costumeBuffTarget != stCSVSkill.target.value)
        {
            #region 대상 버프 처리
            if (null != listSearchCostume)
            {
                for (int i = 0; i < listSearchCostume.Count; i++)
                {
                    SAObject objTarget = SAObject.GetIndexTarget(listSearchCostume[i]);
                    if ((null == objTarget) || (0 >= objTarget.hp))
                        continue;

                    objTarget.buff.Add(costumeBuffID, 0, nCostumeID, nCostumeLevel, timestamp);
                }
            }
            #endregion

            costumeBuffID = 0;
        }
        #endregion

        #region 소환 스킬 적용
        if (0 != stCSVSkillLevel.summonID.value)
        {
            // Summons from dashing skills (nonzero moveDistance and positive moveTime) appear at
            // the cast position instead of the aimed point. The summon uses the level's
            // summonDamage, not the damage argument.
            if ((0.0f < Mathf.Abs(stCSVSkill.moveDistance.value)) && (0.0f < stCSVSkill.moveTime.value))
                target = pos;
            StartCoroutine(OnSummonApply(stCSVSkill.summonApplyTime.value, senderID, stCSVSkillLevel.summonID.value, target, objSrc.tmCache.forward, objSrc.id, skillID, stCSVSkillLevel.summonDamage.value, heal, costumeBuffID, nCostumeID, nCostumeLevel));
        }
        #endregion

        #region 돌진/이동
        // Dashes with a push run OnMovingPushApply for moveTime and pass moveTime as checkDuration
        // to SetTargetMoving. Dashes without a push pass 0. Both move at priority 1.
        if (0.0f < Mathf.Abs(stCSVSkill.moveDistance.value))
        {
            float fPushDelay = 0.0f;
            if (0.0f < Mathf.Abs(stCSVSkill.pushDistance.value))
            {
                fPushDelay = stCSVSkill.moveTime.value;
                StartCoroutine(OnMovingPushApply(stCSVSkill.moveTime.value, stCSVSkill, damage, heal, seq, senderID, stCSVSkillLevel.buffID.value, costumeBuffID, timestamp));
            }
			SetTargetMoving(timestamp, pos, 1, skillID, skillLevel, damage, fPushDelay, stCSVSkill.moveCharCollision.value);
        }
        #endregion
        else
        {
            #region 밀치기
            // Without a dash, push and pull run as separate delayed coroutines around the cast
            // position and the current position.
            if (0.0f < Mathf.Abs(stCSVSkill.pushDistance.value))
            {
                StartCoroutine(OnPushApply(stCSVSkill.pushApplyTime.value, pos, stCSVSkill, damage, heal, seq, senderID, stCSVSkillLevel.buffID.value, costumeBuffID, timestamp));
            }
            #endregion

            #region 당기기
            if (0.0f < Mathf.Abs(stCSVSkill.pullDistance.value))
            {
                StartCoroutine(OnPullApply(stCSVSkill.pullApplyTime.value, stCSVSkill));
            }
            #endregion
        }

        // This block is skipped only for dashes that also push; for those, OnMovingPushApply
        // queues the damage instead.
        if (Mathf.Approximately(stCSVSkill.moveDistance.value, 0.0f) || (!Mathf.Approximately(stCSVSkill.moveDistance.value, 0.0f) && Mathf.Approximately(stCSVSkill.pushDistance.value, 0.0f)))
        {
			// Skills with movePushSearch deal their damage through SendPushSearch during the dash,
			// so the normal damage and bullet handling is skipped.
			if (false == stCSVSkill.movePushSearch.value)
			{
				#region 대상 버프 및 발사체 처리
				if (0 == stCSVSkillLevel.bulletID.value)
				{
					// Without a bullet, damage or heal is queued with the skill delay in
					// milliseconds. An entry with neither is never queued.
					if ((0 < damage) || (0 < heal))
						AddQueueDamage(Mathf.CeilToInt(stCSVSkill.delay.value * 1000.0f), damage, heal, seq, listSearch, SAObject.E_OBJECT.Player, senderID, objSrc.id, skillID, stCSVSkillLevel.buffID.value, costumeBuffID, timestamp);
				}
				else
				{
					SACSVBullet.S_Data stCSVBullet = GSingleton<SACSVManager>.Inst.bullet.GetData(stCSVSkillLevel.bulletID.value);
					Vector3 vAttackPos = objSrc.tmAttackPos[0].position;
					float fDistance = stCSVSkill.distance.value;
					int nDelay = Mathf.CeilToInt(stCSVBullet.delay.value * 1000.0f);
					int nCount = Mathf.Max(1, stCSVBullet.continuousAttackCount.value);
					// A weapon bullet object fires its own attack. Otherwise continuousAttackCount
					// shots (at least one) are queued, spaced by continuousAttackDelay. For
					// example, a delay of 0.1, a count of 3 and a spacing of 0.2 release them at
					// 100, 300 and 500 ms after the timestamp.
					if (null != objSrc.objWeaponBullet)
						objSrc.objWeaponBullet.SetAttack(timestamp, stCSVSkillLevel.bulletID.value, vAttackPos, dir, fDistance, target, senderID, damage, stCSVSkillLevel.summonDamage.value, heal, seq, listSearch, isDamage, skillID, objSrc.id, costumeBuffID, stCSVSkill.target.value, stCSVSkillLevel.buffID.value, objSrc.team);
					else
					{
						int nWeaponDelayMs = nDelay;
						for (var n = 0; n < nCount; ++n)
						{
							AddQueueBullet(nWeaponDelayMs, stCSVSkillLevel.bulletID.value, vAttackPos, dir, fDistance, target, senderID, SAObject.E_OBJECT.Player, damage, stCSVSkillLevel.summonDamage.value, heal, seq, listSearch, isDamage, skillID, objSrc.id, costumeBuffID, stCSVSkill.target.value, stCSVSkillLevel.buffID.value, objSrc.team, timestamp, objSrc.tmCache.position, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Ray_WallObject]);
							nWeaponDelayMs += Mathf.CeilToInt(stCSVBullet.continuousAttackDelay.value * 1000.0f);
						}
					}
				}

				// When the skill neither damages nor heals, its buff and any costume buff go
				// straight onto the living listed targets. Otherwise the buff IDs travel inside
				// the damage or bullet entries.
				if ((0 == damage) && (0 == heal) && (null != listSearch))
				{
					if ((0 != stCSVSkillLevel.buffID.value) || (0 != costumeBuffID))
					{
						for (int i = 0; i < listSearch.Count; i++)
						{
							SAObject objTarget = SAObject.GetIndexTarget(listSearch[i]);
							if ((null == objTarget) || (0 >= objTarget.hp))
								continue;
							if (0 != stCSVSkillLevel.buffID.value)
								objTarget.buff.Add(stCSVSkillLevel.buffID.value, 0, nCostumeID, nCostumeLevel, timestamp);
							if (0 != costumeBuffID)
								objTarget.buff.Add(costumeBuffID, 0, nCostumeID, nCostumeLevel, timestamp);
						}
					}
				}
				#endregion
			}

			#region 거리에 맞춰 추가 버프 처리
			// Extra buffs from the range search are added to living targets whenever this block
			// runs, even for movePushSearch skills.
			if (null != listSearchExt)
			{
				for (int i = 0; i < listSearchExt.Count; i++)
				{
					SAObject objTarget = SAObject.GetIndexTarget(listSearchExt[i]);
					if ((null == objTarget) || (0 >= objTarget.hp))
						continue;
					objTarget.buff.Add(stCSVSkillLevel.extBuffID.value, 0, nCostumeID, nCostumeLevel, timestamp);
				}
			}
			#endregion
        }

        // The final move-while-using flag is applied last, after OnSkillReady may have set it. The
        // owner then refreshes the skill UI.
        objSrc.enableMovingSkill = enableMoving;
        if (objSrc.isMine)
			objSrc.skillSlot.ResetUI(true, false);
	}

	/// <summary>
	/// 누르고 있는 스킬 적용
	/// </summary>
	/// <param name="skillID">스킬 ID</param>
	/// <param name="skillLevel">스킬 레벨</param>
	/// <param name="size">사이즈</param>
	/// <param name="damage">대미지</param>
	/// <param name="distance">레이저형 등의 발사체 거리</param>
	public void SendPressSkillApply(int skillID, int skillLevel, float size, int damage, float distance)
	{
		if (null == objSrc)
			return;
		SACSVSkill.S_Data stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
		SACSVSkillLevel.S_Data stCSVSkillLevel = GSingleton<SACSVManager>.Inst.skillLevel.GetData(skillID, skillLevel);
		// Only held skills send ticks; any other skill returns here.
		if (SACSVSkill.E_PRESS_TYPE.PressDown != stCSVSkill.pressType.value)
			return;

		Vector3 vPos = Vector3.zero;
		// Searches start from the weapon bullet object when there is one; otherwise they start
		// from the character.
		var objAttacker = GetWeaponBulletPos(objSrc, out vPos);
		bool isNotBlock;
		SACSVMap.S_Data stCSV = GSingletonMono<SAPlayManager>.Inst.csvMap;
		isNotBlock = (stCSV.type.value == SACSVMap.E_TYPE.Blackout) ? true : false;
		string strJsonExt = "[]";
		if (0 != stCSVSkillLevel.extBuffID.value)
		{
			float fAngleWidth = ((Mathf.Approximately(stCSVSkill.extBuffAngle.value, 0.0f)) && (Mathf.Approximately(stCSVSkill.extBuffStartAngleWidth.value, 0.0f))) ? size : stCSVSkill.extBuffStartAngleWidth.value;
			strJsonExt = GSingletonMono<SAPlayManager>.Inst.SearchIndexString(vPos, objAttacker.tmCache.forward, objAttacker.tmCache.rotation, stCSVSkill.extBuffAngle.value,
				stCSVSkill.extBuffDistance.value, fAngleWidth, objSrc.index, objSrc.type, objSrc.team, stCSVSkill.extBuffTarget.value, true, isNotBlock);
		}
		// A reach of zero falls back to the CSV distance. The main search uses startAngleWidth as
		// it is, without the objSrc.size fallback used elsewhere.
		objSrc.SendPressSkillApply(skillID, skillLevel, damage,
			GSingletonMono<SAPlayManager>.Inst.SearchIndexString(vPos, objAttacker.tmCache.forward, objAttacker.tmCache.rotation, stCSVSkill.angle.value,
			(Mathf.Approximately(distance, 0.0f)) ? stCSVSkill.distance.value : distance, stCSVSkill.startAngleWidth.value, objSrc.index, objSrc.type, objSrc.team, stCSVSkill.target.value, true, isNotBlock),
			strJsonExt);
	}
	/// <summary>
	/// 누르고 있는 스킬 적용
	/// </summary>
	/// <param name="timestamp">사용 시점 스탬프</param>
	/// <param name="senderID">사용자 ID</param>
	/// <param name="skillID">스킬 ID</param>
	/// <param name="skillLevel">스킬 레벨</param>
	/// <param name="damage">대미지</param>
	/// <param name="jsonSearchIndex">대상 리스트</param>
	public void OnPressSkillApply(int timestamp, int senderID, int skillID, int skillLevel, int damage, string jsonSearchIndex, string jsonSearchIndexExt)
	{
		if (null == objSrc)
			return;
		// Each resolved target gets one SetDamage carrying the level's buff, with no costume data
		// and seq 0. Targets that cannot be resolved are skipped.
		SACSVSkillLevel.S_Data stCSVSkillLevel = GSingleton<SACSVManager>.Inst.skillLevel.GetData(skillID, skillLevel);
		var listSearch = JsonConvert.DeserializeObject<List<SAObject.S_Index>>(jsonSearchIndex);
		if (null != listSearch)
		{
			for (int i = 0; i < listSearch.Count; i++)
			{
				SAObject objTarget = SAObject.GetIndexTarget(listSearch[i]);
				if (null != objTarget)
					objTarget.SetDamage(SAObject.E_OBJECT.Player, senderID, objSrc.id, skillID, stCSVSkillLevel.buffID.value,
						0, damage, 0, true, 0, false, 0, 0);
			}
		}

		var listSearchExt = JsonConvert.DeserializeObject<List<SAObject.S_Index>>(jsonSearchIndexExt);
		if (null != listSearchExt)
		{
			for (int i = 0; i < listSearchExt.Count; i++)
			{
				SAObject objTarget = SAObject.GetIndexTarget(listSearchExt[i]);
				if ((null == objTarget) || (0 >= objTarget.hp))
					continue;
				// Extra buffs skip dead targets and carry no costume ID or level.
				objTarget.buff.Add(stCSVSkillLevel.extBuffID.value, 0, 0, 0, timestamp);
			}
		}
	}

	/// <summary>
	/// 밀치기 대상 지정
	/// </summary>
	/// <param name="type">타입</param>
	/// <param name="index">인덱스</param>
	/// <param name="charID">캐릭터 ID</param>
	/// <param name="skillID">스킬 ID</param>
	/// <param name="buffID">버프 ID</param>
	/// <param name="damage">대미지</param>
	/// <param name="localPos">로컬 위치</param>
	public void SendPushSearch(SAObject.E_OBJECT type, int index, int charID, int skillID, int buffID, int damage, Vector3 localPos)
	{
		if (null == objSrc)
			return;
		// Forwards to objSrc, which sends the push-search hit that OnPushSearch applies.
		objSrc.SendPushSearch(type, index, charID, skillID, buffID, damage, localPos);
	}
	/// <summary>
	/// 밀치기 대상 지정
	/// </summary>
	/// <param name="type">타입</param>
	/// <param name="index">인덱스</param>
	/// <param name="charID">캐릭터 ID</param>
	/// <param name="skillID">스킬 ID</param>
	/// <param name="buffID">버프 ID</param>
	/// <param name="damage">대미지</param>
	/// <param name="localPos">로컬 위치</param>
	public void OnPushSearch(SAObject.E_OBJECT type, int index, int charID, int skillID, int buffID, int damage, Vector3 localPos)
	{
		// Deals the dash damage at once, with this object's type and index as the sender. The
		// target is then recorded with its offset, so this client's Update carries it as well.
		// _AddPushSearchTarget ignores a null target and any target when no push search is active.
		SAObject objTarget = SAObject.GetIndexTarget(new SAObject.S_Index() { type = type, index = index });
		if (null != objTarget)
		{
			objTarget.SetDamage(objSrc.type, objSrc.index, charID, skillID, buffID, 0, damage, 0, true, 0, false, 0, 0);
		}
		_AddPushSearchTarget(objTarget, localPos);
	}

	/// <summary>
	/// 대미지 정보 대상 응답
	/// </summary>
	/// <param name="type">타입</param>
	/// <param name="index">인덱스</param>
	/// <param name="targetPos">대상 위치</param>
	/// <param name="skillID">스킬 ID</param>
	/// <param name="priority">해당 행동의 우선도</param>
	/// <param name="charCollision">캐릭터 충돌 체크 여부</param>
	/// <param name="isPush">밀치기 판단</param>
	public void SendTargetPos(SAObject.E_OBJECT type, int index, Vector3 targetPos, int skillID, int priority, bool charCollision, bool isPush)
	{
		SAObject objTarget = SAObject.GetIndexTarget(new SAObject.S_Index() { type = type, index = index });
		if (null != objTarget)
		{
			// The resolved target sends the move itself; the push and pull code uses this route
			// for player targets and moves other targets directly.
			objTarget.SendTargetPos(type, index, targetPos, skillID, priority, charCollision, isPush);
		}
	}
	/// <summary>
	/// 대미지 정보 대상 적용
	/// </summary>
	/// <param name="type">타입</param>
	/// <param name="index">인덱스</param>
	/// <param name="targetPos">대상 위치</param>
	/// <param name="skillID">스킬 ID</param>
	/// <param name="priority">해당 행동의 우선도</param>
	/// <param name="charCollision">캐릭터 충돌 체크 여부</param>
	/// <param name="isPush">밀치기 판단</param>
	public void OnTargetPos(SAObject.E_OBJECT type, int index, Vector3 targetPos, int skillID, int priority, bool charCollision, bool isPush)
	{
		SAObject objTarget = SAObject.GetIndexTarget(new SAObject.S_Index() { type = type, index = index });
		if (null != objTarget)
		{
			RaycastHit hitInfo;
			// The destination is dropped onto the ground layer, 0.001 above the hit. It stays
			// unchanged if nothing is below it.
			if (true == Physics.Raycast(targetPos, Vector3.down, out hitInfo, float.PositiveInfinity, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Ray_BG]))
				targetPos = hitInfo.point + (Vector3.up * 0.001f);
			SACSVSkill.S_Data stCSV = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
			// isPush picks the push or the pull values of time, peak height and hit effect from
			// the skill CSV.
			if (true == isPush)
				objTarget.SetTargetPos(GSingletonPun<GPhotonManager>.Inst.timeStamp, objTarget.tmCache.position, targetPos, objTarget.tmCache.rotation, stCSV.pushTime.value, stCSV.pushMaxHeight.value, priority, charCollision, stCSV.pushHitEffect.value);
			else
				objTarget.SetTargetPos(GSingletonPun<GPhotonManager>.Inst.timeStamp, objTarget.tmCache.position, targetPos, objTarget.tmCache.rotation, stCSV.pullTime.value, stCSV.pullMaxHeight.value, priority, charCollision, stCSV.pullHitEffect.value);
		}
	}
	#endregion

	#region 적용
	/// <summary>
	/// 딜레이
	/// </summary>
	/// <param name="delay">딜레이 시간</param>
	/// <returns>반복자</returns>
	private IEnumerator OnDelay(float delay)
	{
		// Sums GDateTime.deltaTime once per frame and ends on the first frame where the sum
		// reaches delay. A delay of zero or less ends without yielding.
		float fTime = 0.0f;
		while (fTime < delay)
		{
			fTime += GDateTime.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// 돌진 밀치기
	/// </summary>
	/// <param name="delay">딜레이</param>
	/// <param name="csv">스킬 CSV</param>
	/// <param name="damage">대미지</param>
	/// <param name="heal">회복값</param>
	/// <param name="seq">연속 시퀀스</param>
	/// <param name="senderIndex">대미지 대상</param>
	/// <param name="costumeBuffID">코스튬 버프 ID</param>
	/// <param name="timestamp">지연 시간</param>
	/// <returns>반복자</returns>
	private IEnumerator OnMovingPushApply(float delay, SACSVSkill.S_Data csv, int damage, int heal, int seq, int senderIndex, int buffID, int costumeBuffID, int timestamp)
	{
		// m_listApply remembers who has already been pushed during this dash, so each target is
		// hit once. The first frame is skipped before searching.
		m_listApply.Clear();
		yield return null;

		int nTimestamp = timestamp;
		// nTimestamp is advanced by each frame's milliseconds. Searching starts when delay runs
		// out, or once pushApplyTime has passed since the skill's timestamp. For example, with a
		// pushApplyTime of 0.3, the search runs every frame from 300 ms on.
		while (0.0f <= delay)
		{
			float fDeltaTime = GDateTime.deltaTime;
			nTimestamp += (int)(fDeltaTime * 1000.0f);
			delay -= GDateTime.deltaTime;
			if ((0.0f >= delay) || ((timestamp + (int)(csv.pushApplyTime.value * 1000.0f)) <= nTimestamp))
			{
				Vector3 vPos = objSrc.tmCache.position;
				float fDistance = (Mathf.Approximately(csv.pushSearchDistance.value, 0.0f)) ? csv.distance.value : csv.pushSearchDistance.value;
				float fAngleWidth = ((Mathf.Approximately(csv.angle.value, 0.0f)) && (Mathf.Approximately(csv.startAngleWidth.value, 0.0f))) ? objSrc.size : csv.startAngleWidth.value;
				bool isNotBlock;
				SACSVMap.S_Data stCSV = GSingletonMono<SAPlayManager>.Inst.csvMap;
				isNotBlock = (stCSV.type.value == SACSVMap.E_TYPE.Blackout) ? true : false;
				GList<SAObject> listSearch = GSingletonMono<SAPlayManager>.Inst.Search(vPos, objSrc.tmCache.forward, objSrc.tmCache.rotation, csv.angle.value, fDistance, fAngleWidth,
					objSrc.index, SAObject.E_OBJECT.Player, objSrc.team, csv.target.value, true, isNotBlock);
				if (null != listSearch)
				{
					int idx = listSearch.Count;
					while (0 < idx)
					{
						// The list is walked backwards so that RemoveAt does not skip entries.
						// Dead targets and those already pushed are removed, leaving only new
						// hits.
						SAObject objTarget = listSearch[--idx];
						if (null != objTarget)
						{
							if ((0 >= objTarget.hp) || (true == m_listApply.Contains(objTarget)))
								listSearch.RemoveAt(idx);
							else
							{
								// A positive push sends the target pushDistance away from the
								// source in the horizontal plane. A zero or negative push sends it
								// to a point pushDistance along the source's forward, which is
								// behind the source when the value is negative.
								if (0.0f < csv.pushDistance.value)
								{
									Vector3 vTargetPos = objTarget.tmCache.position;
									Vector3 vDir = GMath.GetDistanceXZ(vTargetPos, vPos).normalized;
									if (SAObject.E_OBJECT.Player == objTarget.type)
										SendTargetPos(objTarget.type, objTarget.index, vTargetPos + vDir * csv.pushDistance.value, csv.id.value, 2, true, true);
									else
										objTarget.SetTargetPos(nTimestamp, objTarget.tmCache.position, vDir, csv.pushDistance.value, csv.pushTime.value, csv.pushMaxHeight.value, 2, false, csv.pushHitEffect.value);
								}
								else
								{
									Vector3 vTargetPos = objSrc.tmCache.position + objSrc.tmCache.forward * csv.pushDistance.value;
									if (SAObject.E_OBJECT.Player == objTarget.type)
										SendTargetPos(objTarget.type, objTarget.index, vTargetPos, csv.id.value, 2, false, true);
									else
										objTarget.SetTargetPos(nTimestamp, objTarget.tmCache.position, vTargetPos, objTarget.tmCache.rotation, csv.pushTime.value, csv.pushMaxHeight.value, 2, false, csv.pushHitEffect.value);
								}
								m_listApply.Add(objTarget);
							}
						}
					}
					// Damage is queued only for the new hits, at the simulated timestamp. Setting
					// delay to 0 leaves one more pass: next frame delay drops below zero, a final
					// search runs, and the loop ends.
					if (0 < listSearch.Count)
					{
						if ((0 < damage) || (0 < heal))
							AddQueueDamage(Mathf.CeilToInt(csv.delay.value * 1000.0f), damage, heal, seq, GSingletonMono<SAPlayManager>.Inst.GetObjectListToIndexList(listSearch), SAObject.E_OBJECT.Player, senderIndex, objSrc.id, csv.id.value, buffID, costumeBuffID, nTimestamp);
						objSrc.ResetTargetCheck();
						delay = 0.0f;
					}
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// 밀치기
	/// </summary>
	/// <param name="delay">딜레이</param>
	/// <param name="pos">지점</param>
	/// <param name="csv">스킬 CSV</param>
	/// <param name="damage">대미지</param>
	/// <param name="heal">회복값</param>
	/// <param name="seq">연속 시퀀스</param>
	/// <param name="senderIndex">대미지 대상</param>
	/// <param name="costumeBuffID">코스튬 버프 ID</param>
	/// <param name="timestamp">지연 시간</param>
	/// <returns>반복자</returns>
	private IEnumerator OnPushApply(float delay, Vector3 pos, SACSVSkill.S_Data csv, int damage, int heal, int seq, int senderIndex, int buffID, int costumeBuffID, int timestamp)
	{
		// The wait uses the delay argument but only happens when the CSV pushApplyTime is
		// positive.
		if (0.0f < csv.pushApplyTime.value)
			yield return StartCoroutine(OnDelay(delay));

		if (null != objSrc)
		{
			// The push area is centred on the cast position, not on the current position. It uses
			// the push search distance when set, else the skill distance.
			float fDistance = (Mathf.Approximately(csv.pushSearchDistance.value, 0.0f)) ? csv.distance.value : csv.pushSearchDistance.value;
			float fAngleWidth = ((Mathf.Approximately(csv.angle.value, 0.0f)) && (Mathf.Approximately(csv.startAngleWidth.value, 0.0f))) ? objSrc.size : csv.startAngleWidth.value;
			bool isNotBlock;
			SACSVMap.S_Data stCSV = GSingletonMono<SAPlayManager>.Inst.csvMap;
			isNotBlock = (stCSV.type.value == SACSVMap.E_TYPE.Blackout) ? true : false;
			GList<SAObject> listSearch = GSingletonMono<SAPlayManager>.Inst.Search(pos, objSrc.tmCache.forward, objSrc.tmCache.rotation, csv.angle.value, fDistance, fAngleWidth,
				objSrc.index, SAObject.E_OBJECT.Player, objSrc.team, csv.target.value, true, isNotBlock);
			if (null != listSearch)
			{
				for (int i = 0, cnt = listSearch.Count; i < cnt; i++)
				{
					if (null != listSearch[i])
					{
						if (0 >= listSearch[i].hp)
							continue;
						if (0.0f < csv.pushDistance.value)
						{
							Vector3 vTargetPos = listSearch[i].tmCache.position;
							// The push direction here is the full 3D direction from the cast
							// position, while the dash version only uses the horizontal plane.
							Vector3 vDir = (vTargetPos - pos).normalized;
							if (SAObject.E_OBJECT.Player == listSearch[i].type)
								SendTargetPos(listSearch[i].type, listSearch[i].index, vTargetPos + vDir * csv.pushDistance.value, csv.id.value, 2, true, true);
							else
								listSearch[i].SetTargetPos(GSingletonPun<GPhotonManager>.Inst.timeStamp, listSearch[i].tmCache.position, vDir, csv.pushDistance.value, csv.pushTime.value, csv.pushMaxHeight.value, 2, false, csv.pushHitEffect.value);
						}
						else
						{
							Vector3 vTargetPos = objSrc.tmCache.position + objSrc.tmCache.forward * csv.pushDistance.value;
							if (SAObject.E_OBJECT.Player == listSearch[i].type)
								SendTargetPos(listSearch[i].type, listSearch[i].index, vTargetPos, csv.id.value, 2, false, true);
							else
								listSearch[i].SetTargetPos(GSingletonPun<GPhotonManager>.Inst.timeStamp, listSearch[i].tmCache.position, vTargetPos, listSearch[i].tmCache.rotation, csv.pushTime.value, csv.pushMaxHeight.value, 2, false, csv.pushHitEffect.value);
						}
					}
				}
				// Damage is queued only for skills with a push search distance, whose main target
				// list was left empty in SendSkillUse. Its time is the skill's timestamp plus the
				// delay in milliseconds.
				if (false == Mathf.Approximately(csv.pushSearchDistance.value, 0.0f))
				{
					if ((0 < damage) || (0 < heal))
						AddQueueDamage(Mathf.CeilToInt(csv.delay.value * 1000.0f), damage, heal, seq, GSingletonMono<SAPlayManager>.Inst.GetObjectListToIndexList(listSearch), SAObject.E_OBJECT.Player, senderIndex, objSrc.id, csv.id.value, buffID, costumeBuffID, timestamp + (int)(delay * 1000.0f));
				}
			}
		}
	}

	/// <summary>
	/// 당기기
	/// </summary>
	/// <param name="delay">딜레이</param>
	/// <param name="csv">스킬 CSV</param>
	/// <returns>반복자</returns>
	private IEnumerator OnPullApply(float delay, SACSVSkill.S_Data csv)
	{
		if (0.0f < csv.pullApplyTime.value)
			yield return StartCoroutine(OnDelay(delay));

		if (null != objSrc)
		{
			Vector3 vPos = objSrc.tmCache.position;
			float fAngleWidth = ((Mathf.Approximately(csv.angle.value, 0.0f)) && (Mathf.Approximately(csv.startAngleWidth.value, 0.0f))) ? objSrc.size : csv.startAngleWidth.value;
			bool isNotBlock;
			SACSVMap.S_Data stCSV = GSingletonMono<SAPlayManager>.Inst.csvMap;
			isNotBlock = (stCSV.type.value == SACSVMap.E_TYPE.Blackout) ? true : false;
			GList<SAObject> listSearch = GSingletonMono<SAPlayManager>.Inst.Search(vPos, objSrc.tmCache.forward, objSrc.tmCache.rotation, csv.angle.value, csv.distance.value, fAngleWidth,
				objSrc.index, SAObject.E_OBJECT.Player, objSrc.team, csv.target.value, true, isNotBlock);
			if (null != listSearch)
			{
				// Every living target is pulled to the source's position at search time. Players
				// go through SendTargetPos; the others move directly with character collision on.
				Vector3 vPullPos = objSrc.tmCache.position;
				for (int i = 0, cnt = listSearch.Count; i < cnt; i++)
				{
					if (null != listSearch[i])
					{
						if (0 >= listSearch[i].hp)
							continue;
						if (SAObject.E_OBJECT.Player == listSearch[i].type)
							SendTargetPos(listSearch[i].type, listSearch[i].index, vPullPos, csv.id.value, 2, true, false);
						else
							listSearch[i].SetTargetPos(GSingletonPun<GPhotonManager>.Inst.timeStamp, listSearch[i].tmCache.position, vPullPos, listSearch[i].tmCache.rotation, csv.pullTime.value, csv.pullMaxHeight.value, 2, true, csv.pullHitEffect.value);
					}
				}
			}
		}
	}

	/// <summary>
	/// 소환물 적용
	/// </summary>
	/// <param name="delay">딜레이</param>
	/// <param name="senderID">송신 번호</param>
	/// <param name="summonID">소환물 ID</param>
	/// <param name="target">도착 위치</param>
	/// <param name="forward">캐릭터 방향</param>
	/// <param name="charID">캐릭터 ID</param>
	/// <param name="skillID">스킬 ID</param>
	/// <param name="damage">대미지</param>
	/// <param name="heal">회복값</param>
	/// <param name="costumeBuffID">코스튬 버프 ID</param>
	/// <param name="costumeID">코스튬 ID</param>
	/// <param name="costumeLevel">코스튬 레벨</param>
	/// <returns>반복자</returns>
	public IEnumerator OnSummonApply(float delay, int senderID, int summonID, Vector3 target, Vector3 forward, int charID, int skillID, int damage, int heal, int costumeBuffID, int costumeID, int costumeLevel)
	{
		// A zero or negative delay places the summon at once.
		if (0.0f < delay)
			yield return StartCoroutine(OnDelay(delay));

		SACSVSkill.S_Data stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
		Vector3 vPos = objSrc.tmCache.position;
		Vector3 vTarget = _GetSummonTargetPos(stCSVSkill.uiInput.value, target, forward, stCSVSkill.summonDistance.value);

		SACSVSummon.S_Data stCSVSummon = GSingleton<SACSVManager>.Inst.summon.GetData(summonID);
		// Summons face the identity rotation, except Bomb and Object summons from non-character
		// skills, which take the source's rotation.
		Quaternion qRot = Quaternion.identity;
		if (false == stCSVSkill.isCharSkill.value)
		{
			if (stCSVSummon.type.value == SACSVSummon.E_TYPE.Bomb || stCSVSummon.type.value == SACSVSummon.E_TYPE.Object)
				qRot = objSrc.tmCache.rotation;
		}
		// A collider cast from the source toward the target keeps summons from being placed
		// through walls, and the point is then dropped onto the ground.
		vTarget = objSrc.GetColliderCastPos(vPos, vTarget, qRot, false, false);

		RaycastHit hit;
		if(UnityEngine.Physics.Raycast(vTarget, Vector3.down, out hit, float.PositiveInfinity, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Ray_BG]))
			vTarget = hit.point + (Vector3.up * 0.001f);

		GSingletonMono<SAPlayManager>.Inst.summon.Add(SAObject.E_OBJECT.Player, senderID, summonID, vTarget, qRot, charID, skillID, damage, heal, costumeBuffID, costumeID, costumeLevel);
    }
    #endregion

    #region 캐릭터 액션
    /// <summary>
    /// 캐릭터 액션 시퀀스
    /// </summary>
    /// <param name="skillID">스킬 ID</param>
    /// <param name="type">타입</param>
    /// <param name="end">마지막 모션 여부</param>
    /// <param name="effect">이펙트</param>
    /// <param name="sound">사운드</param>
    /// <param name="aniSync">애니메이션 동조 플레이 여부</param>
    /// <param name="loop">루프 플레이 여부</param>
    public void SetActionSkill(int skillID, int type, bool end, string effect, string sound, bool aniSync, bool loop)
    {
        // Unity cannot start coroutines on an inactive object, so actions for an inactive object
        // are dropped.
        if ((null == objSrc) || !objSrc.gameObject.activeSelf)
            return;
        S_ActionSkill stActionSkill = new S_ActionSkill();
        stActionSkill.skillID = skillID;
        stActionSkill.type = type;
        stActionSkill.end = end;
        stActionSkill.effect = effect;
        stActionSkill.sound = sound;
        // Synced actions wait in the queue until Update finds no action running. A non-synced
        // action stops the running one and starts at once, without waiting for the current
        // animation.
        if (true == aniSync)
        {
            m_queueActionSkill.Enqueue(stActionSkill);
        }
        else
        {
            if (null != m_coroutineActionSkill)
                StopCoroutine(m_coroutineActionSkill);
            m_coroutineActionSkill = StartCoroutine(OnActionSkillEffect(stActionSkill, aniSync, loop));
        }
    }
    /// <summary>
    /// 캐릭터 액션 스킬 이펙트 재생
    /// </summary>
    /// <param name="stData">스킬 기술</param>
    /// <param name="aniSync">애니메이션 동조 플레이 여부</param>
    /// <param name="loop">루프 플레이 여부</param>
    /// <returns>반복자</returns>
    private IEnumerator OnActionSkillEffect(S_ActionSkill stData, bool aniSync, bool loop)
    {
		AnimatorStateInfo asi;

		// A synced action first records the skill ID on other clients. It then waits until the
		// current Skill-tagged state has played through (normalizedTime of 1) or has left that
		// tag.
		if (aniSync)
		{
			if (false == isMine)
				useSkillID = stData.skillID;
			while (true)
			{
				asi = objSrc.animator.GetCurrentAnimatorStateInfo(0);
				if (true == asi.IsTag("Skill"))
				{
					if (1.0f <= asi.normalizedTime)
						break;
					yield return null;
				}
				else
					break;
			}
		}

		// During a transition, the Skill trigger is set whenever the next state is not tagged
		// Skill, and only that case sets IsSetTrigger. Outside a transition, it is set whenever
		// the current state is not a Skill state.
		bool IsSetTrigger = false;
		asi = objSrc.animator.GetCurrentAnimatorStateInfo(0);
		if (true == objSrc.animator.IsInTransition(0))
		{
			AnimatorStateInfo nextState = objSrc.animator.GetNextAnimatorStateInfo(0);
			if ((!asi.IsTag("Skill") && !nextState.IsTag("Skill")) || (asi.IsTag("Skill") && !nextState.IsTag("Skill")))
			{
				objSrc.animator.SetTrigger("Skill");
				IsSetTrigger = true;
			}
		}
		else if (!asi.IsTag("Skill"))
			objSrc.animator.SetTrigger("Skill");
		objSrc.animator.SetInteger("SkillType", stData.type);
		objSrc.animator.SetBool("SkillEnd", stData.end);
		// Waits until the end of the frame after setting SkillType and SkillEnd, before reading
		// the animator again.
		yield return new WaitForEndOfFrame();

		if (aniSync)
		{
			float fTimeout = 0.0f;

			// For up to 0.25 s, the full path hash of the Skill state that was reached is
			// recorded; IsEnableSkill compares it to allow combo chaining. A Damage state ends the
			// wait. The timeout only advances in the branch where the trigger was set.
			while (0.25f > fTimeout)
			{
				asi = objSrc.animator.GetCurrentAnimatorStateInfo(0);
				if (IsSetTrigger)
				{
					if (true == asi.IsTag("Skill"))
					{
						m_nSkillSeqAniHash = asi.fullPathHash;	// 연속 공격 여부!!!
						break;
					}
					else if (true == asi.IsTag("Damage"))
						break;
					else
					{
						fTimeout += GDateTime.deltaTime;
						yield return new WaitForEndOfFrame();
					}
				}
				else
				{
					if (true == asi.IsTag("Skill"))
					{
						m_nSkillSeqAniHash = asi.fullPathHash;	// 연속 공격 여부!!!
						break;
					}
					else if (true == objSrc.animator.IsInTransition(0))
						yield return new WaitForEndOfFrame();
					else
						break;
				}
			}
		}
		else
			m_nSkillSeqAniHash = 0;

		m_fSkillSeqAniTime = 0.0f;

		SACSVSkill.S_Data stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(stData.skillID);
		// Looping effect and sound are kept through SetSkillFX, so ReleaseSkillFX can stop them
		// when the hold ends or the component is disabled. Non-looping ones are not tracked here.
		SAObjectEffect objEffect = SAObjectEffect.Create(stData.effect, objSrc.tmCache, false, loop);
		GSound soundObj = GSingletonMono<GSoundManager>.Inst.Add(stData.sound, loop, objSrc.tmCache, false, 0.0f, true, 2.0f, 10.0f, 1.0f);
		if ((null != objEffect) && (true == stCSVSkill.isCharSkill.value))
			objEffect.rotationFix = true;
		if (loop)
			SetSkillFX(objEffect, soundObj);
		// For skills with a move time, the action stays busy until the use message has arrived and
		// moveTime seconds have passed. During that time Update starts no queued action and
		// IsEnableSkill returns false.
		if (0.0f < stCSVSkill.moveTime.value)
		{
			while (objSrc.isSendRPC)
				yield return null;
			yield return new WaitForSeconds(stCSVSkill.moveTime.value);
		}
		// Clearing the handle lets Update start the next queued action.
		m_coroutineActionSkill = null;
	}

	/// <summary>
	/// 스킬 이펙트 설정
	/// </summary>
	/// <param name="effect">이펙트</param>
	/// <param name="sound">사운드</param>
	public void SetSkillFX(SAObjectEffect effect, GSound sound)
	{
		// A new pair always replaces and releases the previous one, so only one looping effect and
		// sound are kept.
		ReleaseSkillFX();
		m_objSkillEffect = effect;
		m_soundSkill = sound;
	}
	/// <summary>
	/// 스킬 이펙트 해제
	/// </summary>
	public void ReleaseSkillFX()
	{
		if (null != m_objSkillEffect)
		{
			m_objSkillEffect.Destroy();
			m_objSkillEffect = null;
		}
		if (null != m_soundSkill)
		{
			GSingletonMono<GSoundManager>.Inst.Remove(m_soundSkill);
			m_soundSkill = null;
		}
	}

	/// <summary>
	/// 스킬 시퀀스 정보 가져오기
	/// </summary>
	/// <param name="skillID">스킬 ID</param>
	public int GetSelSkilSeq(int skillID)
	{
		// Skills not registered by Init report step 0.
		S_SkillSeq stSeqSkill = null;
		if (m_hashSkillSeq.TryGetValue(skillID, out stSeqSkill))
			return stSeqSkill.nSel;
		return 0;
	}

	/// <summary>
	/// 스킬 사용 가능 여부
	/// </summary>
	/// <param name="skillID">스킬ID</param>
	/// <param name="checkIsInTransition">트랜지션 체크 여부</param>
	/// <returns>스킬 사용 가능 시 true, 이외에 false</returns>
	public bool IsEnableSkill(int skillID, bool checkIsInTransition)
	{
		if ((null == objSrc) || (null == objSrc.animator))
			return false;
		// Nothing can be used while an action is queued or running.
		if ((0 < m_queueActionSkill.Count) || (null != m_coroutineActionSkill))
			return false;
		AnimatorStateInfo nowState = objSrc.animator.GetCurrentAnimatorStateInfo(0);
		bool isSkill = nowState.IsTag("Skill");
		// During a transition, moves between Ready and Run always allow a skill. Otherwise only a
		// transition from a Skill state to Ready continues to the checks below; all others return
		// false.
		if (checkIsInTransition && objSrc.animator.IsInTransition(0))
		{
			AnimatorStateInfo nextState = objSrc.animator.GetNextAnimatorStateInfo(0);
			if ((nowState.IsTag("Ready") && nextState.IsTag("Run")) || (nowState.IsTag("Run") && nextState.IsTag("Ready")))
				return true;
			else if ((false == nowState.IsTag("Skill")) || (false == nextState.IsTag("Ready")))
				return false;
		}
		if (isSkill)
		{
			SACSVSkill.S_Data stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
			// Inside a Skill state, the same skill may chain only when it has several motions and
			// the state has played at least nextAttackRate of its length. The state must also be
			// the one recorded by OnActionSkillEffect. For example, with 3 motions and a
			// nextAttackRate of 0.6, it becomes usable at normalizedTime 0.7.
			if ((useSkillID == skillID) && (1 < stCSVSkill.motionTypeCount.value) && (stCSVSkill.motionTypeCount.value > GetSelSkilSeq(skillID)) && (objSrc.nextAttackRate <= nowState.normalizedTime))
			{
				if (m_nSkillSeqAniHash == nowState.fullPathHash)
					return true;
				else
					return false;
			}
			else
				return false;
		}
		// Any state without the Skill tag allows the skill.
		return true;
	}
	#endregion

	#region 인게임 기능

	/// <summary>
	/// 타겟 위치 찾기
	/// </summary>
	/// <param name="inputType">입력 타입</param>
	/// <param name="target">목표 위치</param>
	/// <param name="dir">캐릭터 방향</param>
	/// <param name="distance">거리</param>
	/// <returns>타겟 위치</returns>
	private Vector3 _GetSummonTargetPos(SACSVSkill.E_UI_INPUT inputType, Vector3 target, Vector3 dir, float distance)
	{
		// UI-aimed skills use the given point; all others use a point distance ahead along dir
		// from the current position.
		if (SACSVSkill.E_UI_INPUT.UIPos == inputType)
			return target;

		return objSrc.tmCache.position + dir * distance;
	}

	/// <summary>
	/// 밀치는 대상 추가
	/// </summary>
	/// <param name="objTarget">대상</param>
	/// <param name="localPos">로컬 위치</param>
	private bool _AddPushSearchTarget(SAObject objTarget, Vector3 localPos)
	{
		if (null == objTarget)
			return false;
		// Returns true only when a push search is active and the target is not yet carried. It
		// then marks the target and stores its offset, which Update uses to place it ahead of the
		// source.
		if ((true == m_stTargetMoving.pushSearch) && (false == m_listPushSearchTarget.Contains(objTarget)))
		{
			objTarget.pushSearchTarget = true;
			objTarget.pushSearchLocalPos = localPos;
			m_listPushSearchTarget.Add(objTarget);
			return true;
		}
		return false;
	}
	#endregion

	#region 데이터
	/// <summary>
	/// 이동 공격에서 목표 설정
	/// </summary>
	/// <param name="timestamp">네트워크 타임 스탬프</param>
	/// <param name="pos">위치</param>
	/// <param name="priority">높을수록 현재 진행 중인 행동을 캔슬함</param>
	/// <param name="skillID">스킬 ID</param>
	/// <param name="skillLevel">스킬 레벨</param>
	/// <param name="damage">대미지</param>
	/// <param name="checkDuration">중복 이동시 해당 시간 이후에만 처리 없으면 무시됨</param>
	/// <param name="charCollision">캐릭터 충돌체크 여부</param>
	public void SetTargetMoving(int timestamp, Vector3 pos, int priority, int skillID, int skillLevel, int damage, float checkDuration, bool charCollision)
	{
        SACSVSkill.S_Data stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
		// For movePushSearch dashes, the move time is scaled by the share of the skill distance
		// actually covered, and priority goes up by one. For example, a moveTime of 0.5 with a
		// distance of 8 and a target 4 away gives 0.25.
		float fMoveTime = stCSVSkill.moveTime.value;
		if (stCSVSkill.movePushSearch.value)
		{
			fMoveTime = fMoveTime * ((pos - objSrc.tmCache.position).magnitude / stCSVSkill.distance.value);
			++priority;
		}
        RaycastHit hitInfo;
        // The dash end is dropped onto the ground layer, 0.001 above the hit.
        if (true == Physics.Raycast(pos, Vector3.down, out hitInfo, float.PositiveInfinity, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Ray_BG]))
            pos = hitInfo.point + (Vector3.up * 0.001f);
		// Dash state changes only when SetTargetPos accepts the move. A skill without
		// movePushSearch sets pushSearch to false, ending any earlier carry. m_vPos is set to the
		// destination.
		if (true == objSrc.SetTargetPos(timestamp, pos, fMoveTime, stCSVSkill.moveMaxHeight.value, priority, checkDuration, charCollision))
		{
			if (stCSVSkill.movePushSearch.value)
			{
				SACSVSkillLevel.S_Data stCSVSkillLevel = GSingleton<SACSVManager>.Inst.skillLevel.GetData(skillID, skillLevel);
				m_stTargetMoving.csvSkill = stCSVSkill;
				m_stTargetMoving.skillID = skillID;
				m_stTargetMoving.skillLevel = skillLevel;
				m_stTargetMoving.damage = damage;
				m_stTargetMoving.buffID = stCSVSkillLevel.buffID.value;
			}
			m_stTargetMoving.pushSearch = stCSVSkill.movePushSearch.value;
			m_vPos = pos;
		}
	}

	/// <summary>
	/// 대미지 큐에 대미지 정보 추가
	/// </summary>
	/// <param name="delay">지연 시간</param>
	/// <param name="damage">대미지</param>
	/// <param name="heal">회복값</param>
	/// <param name="seq">연속 시퀀스</param>
	/// <param name="searchIndex">대상 리스트</param>
	/// <param name="sendType">발신자 타입</param>
	/// <param name="senderID">발신자 ID</param>
	/// <param name="charID">캐릭터 ID</param>
	/// <param name="skillID">스킬 ID</param>
	/// <param name="buffID">버프 ID</param>
	/// <param name="costumeBuffID">코스튬 버프 ID</param>
	/// <param name="timestamp">타임스탬프</param>
	public void AddQueueDamage(int delay, int damage, int heal, int seq, List<SAObject.S_Index> searchIndex, SAObject.E_OBJECT sendType, int senderID, int charID, int skillID, int buffID, int costumeBuffID, int timestamp)
	{
		// A null target list queues nothing. Entries are due at timestamp plus delay in
		// milliseconds.
		if (null == searchIndex)
			return;
		S_Damage stDamage = new S_Damage();
		stDamage.timestamp = timestamp + delay;
		stDamage.damage = damage;
		stDamage.heal = heal;
		stDamage.seq = seq;
		stDamage.searchIndex = searchIndex;
		stDamage.sendType = sendType;
		stDamage.senderIndex = senderID;
		stDamage.charID = charID;
		stDamage.skillID = skillID;
		stDamage.buffID = buffID;
		stDamage.costumeBuffID = costumeBuffID;
		// The queue is strictly first in, first out. An entry added later but due earlier waits
		// behind the one in front of it.
		m_queueDamage.Enqueue(stDamage);
	}

	/// <summary>
	/// 발사체 큐에 발사체 정보 추가
	/// </summary>
	/// <param name="delay">지연 시간</param>
	/// <param name="bulletID">발사체 ID</param>
	/// <param name="pos">소환 위치</param>
	/// <param name="forward">소환 방향</param>
	/// <param name="distance">비행 거리</param>
	/// <param name="targetPos">목표 지점</param>
	/// <param name="senderID">송신자 ID</param>
	/// <param name="sendType">송신자 타입</param>
	/// <param name="damage">대미지</param>
	/// <param name="summonDamage">소환물 추가 대미지</param>
	/// <param name="heal">회복값</param>
	/// <param name="seq">연속 시퀀스</param>
	/// <param name="searchIndex">대상들</param>
	/// <param name="isDamage">대미지 처리 여부</param>
	/// <param name="skillID">스킬 ID</param>
	/// <param name="charID">캐릭터 ID</param>
	/// <param name="costumeBuffID">코스튬 버프 ID</param>
	/// <param name="target">버프 대상</param>
	/// <param name="buffID">버프 ID</param>
	/// <param name="senderTeam">공격자 진영</param>
	/// <param name="timestamp">타임스탬프</param>
	public void AddQueueBullet(int delay, int bulletID, Vector3 pos, Vector3 forward, float distance, Vector3 targetPos, int senderID, SAObject.E_OBJECT sendType, int damage, int summonDamage, int heal, int seq, List<SAObject.S_Index> searchIndex, bool isDamage, int skillID, int charID, int costumeBuffID, SACSVSkill.E_TARGET target, int buffID, PunTeams.Team senderTeam, int timestamp, Vector3 senderPos, int layerMask)
	{
		S_Bullet stBullet = new S_Bullet();
		// The launch time is timestamp plus delay in milliseconds. searchIndex may be null here;
		// CreateBullet then gives every bullet no first target.
		stBullet.timestamp = timestamp + delay;
		stBullet.bulletID = bulletID;
		stBullet.charPos = pos;
		stBullet.forward = forward;
		stBullet.distance = distance;
		stBullet.targetPos = targetPos;
		stBullet.senderIndex = senderID;
		stBullet.sendType = sendType;
		stBullet.damage = damage;
		stBullet.summonDamage = summonDamage;
		stBullet.heal = heal;
		stBullet.seq = seq;
		stBullet.searchIndex = searchIndex;
		stBullet.isDamage = isDamage;
		stBullet.charID = charID;
		stBullet.skillID = skillID;
		stBullet.costumeBuffID = costumeBuffID;
		stBullet.target = target;
		stBullet.buffID = buffID;
		stBullet.senderTeam = senderTeam;
		stBullet.senderPos = senderPos;
		stBullet.layerMask = layerMask;
		m_queueBullet.Enqueue(stBullet);
	}

	#region 큐 처리
	/// <summary>
	/// 발사체 기술 처리
	/// </summary>
	private void _ProcessBullet()
	{
		// Releases every due bullet in queue order and stops at the first one not yet due.
		while (0 < m_queueBullet.Count)
		{
			var stBullet = m_queueBullet.Peek();
			if (stBullet.timestamp <= GSingletonPun<GPhotonManager>.Inst.timeStamp)
			{
				CreateBullet(stBullet.bulletID, stBullet.charPos, stBullet.forward, stBullet.distance, stBullet.targetPos, stBullet.senderIndex, stBullet.sendType, stBullet.damage, stBullet.summonDamage, stBullet.heal, stBullet.searchIndex, stBullet.isDamage, stBullet.skillID, stBullet.charID, stBullet.costumeBuffID, stBullet.seq, stBullet.target, stBullet.buffID, stBullet.senderTeam, stBullet.senderPos, stBullet.layerMask);
				m_queueBullet.Dequeue();
			}
			else
				break;
		}
	}

	/// <summary>
	/// 대미지 기술 처리
	/// </summary>
	private void _ProcessDamage()
	{
		while (0 < m_queueDamage.Count)
		{
			var stDamage = m_queueDamage.Peek();
			// Damage and heal are applied separately, each only when positive. Targets that no
			// longer resolve are skipped. searchIndex is never null here because AddQueueDamage
			// refuses null lists.
			if (stDamage.timestamp <= GSingletonPun<GPhotonManager>.Inst.timeStamp)
			{
				for (int i = 0; i < stDamage.searchIndex.Count; i++)
				{
					SAObject objTarget = SAObject.GetIndexTarget(stDamage.searchIndex[i]);
					if (null != objTarget)
					{
						if (0 < stDamage.damage)
							objTarget.SetDamage(stDamage.sendType, stDamage.senderIndex, stDamage.charID, stDamage.skillID, stDamage.buffID,
								stDamage.costumeBuffID, stDamage.damage, stDamage.seq, true, 0, false, 0, 0);
						if (0 < stDamage.heal)
							objTarget.SetHeal(stDamage.sendType, stDamage.senderIndex, stDamage.charID, stDamage.skillID,
								stDamage.buffID, stDamage.costumeBuffID, stDamage.heal, stDamage.seq, true, 0, 0);
					}
				}
				m_queueDamage.Dequeue();
			}
			else break;
		}
	}
	#endregion

	/// <summary>
	/// 발사체 생성
	/// </summary>
	/// <param name="bulletID">발사체 ID</param>
	/// <param name="pos">소환 위치</param>
	/// <param name="dir">소환 방향</param>
	/// <param name="distance">비행 거리</param>
	/// <param name="targetPos">목표 지점</param>
	/// <param name="senderID">송신자 ID</param>
	/// <param name="sendType">송신자 타입</param>
	/// <param name="damage">대미지</param>
	/// <param name="summonDamage">대미지</param>
	/// <param name="heal">회복값</param>
	/// <param name="searchIndex">대상 리스트</param>
	/// <param name="isDamage">대미지 처리 여부</param>
	/// <param name="skillID">스킬 ID</param>
	/// <param name="charID">캐릭터 ID</param>
	/// <param name="costumeBuffID">코스튬 버프 ID</param>
	/// <param name="seq">연속 시퀀스</param>
	/// <param name="targetType">버프 대상</param>
	/// <param name="buffID">버프 ID</param>
	/// <param name="senderTeam">공격자 진영</param>
	public static void CreateBullet(int bulletID, Vector3 pos, Vector3 dir, float distance, Vector3 targetPos, int senderID, SAObject.E_OBJECT sendType, int damage, int summonDamage, int heal, List<SAObject.S_Index> searchIndex, bool isDamage, int skillID, int charID, int costumeBuffID, int seq, SACSVSkill.E_TARGET targetType, int buffID, PunTeams.Team senderTeam, Vector3 senderPos, int layerMask)
	{
		SACSVBullet.S_Data stCSVBullet = GSingleton<SACSVManager>.Inst.bullet.GetData(bulletID);
		// The bullets fan out evenly around dir. For example, a count of 3 with a dirAngle of 15
		// gives angles -15, 0 and 15, and a count of 1 fires straight along dir.
		float fAngle = -(stCSVBullet.count.value - 1) * stCSVBullet.dirAngle.value * 0.5f;
		SAObject objTarget = null;
		for (int i = 0; i < stCSVBullet.count.value; i++)
		{
			Vector3 vDir = GMath.GetAnglePos(dir, fAngle);
			SAObject objFirstTarget = null;
			// When isDamage is set, bullet i gets the target at index i of searchIndex as its
			// first target while the list has one; the remaining bullets get none.
			if (true == isDamage)
			{
				if ((null != searchIndex) && (i < searchIndex.Count) && (null == objTarget))
					objFirstTarget = SAObject.GetIndexTarget(searchIndex[i]);
			}
			GSingletonMono<SAPlayManager>.Inst.bullet.Add(bulletID, objFirstTarget, pos, vDir, distance, targetPos, senderID, sendType, layerMask,
				damage: damage, summonDamage: summonDamage, heal: heal, skillID: skillID, charID: charID, costumeBuffID: costumeBuffID, seq: seq,
				targetType: targetType, buffID: buffID, senderTeam: senderTeam, senderPos: senderPos);
			fAngle += stCSVBullet.dirAngle.value;
		}
	}
	
	/// <summary>
	/// 무기의 탄환 위치 반환
	/// </summary>
	/// <param name="objSrc">캐릭터</param>
	/// <param name="pos">무기 탄환 위치</param>
	/// <returns>탄환 오브젝트</returns>
	public static SAObject GetWeaponBulletPos(SAObject objSrc, out Vector3 pos)
	{
		SAObject objAttacker = null;
		// With a weapon bullet object, the position is that object's, raised to 0.5 above the
		// character's height, and the object is returned for its facing. Otherwise the character
		// itself is used.
		if (null != objSrc.objWeaponBullet)
		{
			objAttacker = objSrc.objWeaponBullet;
			pos = objAttacker.tmCache.position;
			pos.y = objSrc.tmCache.position.y + 0.5f;
		}
		else
		{
			objAttacker = objSrc;
			pos = objAttacker.tmCache.position;
		}
		return objAttacker;
	}
	#endregion
	#endregion
}

using System;
using System.Collections.Generic;
using UnityEngine;
using ZeroFormatter;

// Object Type.
// SAObject.E_OBJECT

namespace SAData
{
	/// <summary>
	/// ZeroFormatter serializes by Index and needs the properties to be virtual. Existing indexes
	/// must keep their numbers and types, and new fields should take the next free index, or peers
	/// running other builds will read the wrong fields.
	/// </summary>
	[ZeroFormattableAttribute]
	public class S_Vector2
	{
		[Index(0)]
		public virtual float x { get; set; }

		[Index(1)]
		public virtual float y { get; set; }

		/// <summary>
		/// Excluded from serialization; it only converts to and from the Unity type, so the wire
		/// data is just x and y.
		/// </summary>
		[IgnoreFormat]
		public Vector2 value
		{
			// Returns a new struct, so changing its components does not write back; assign the
			// whole value instead.
			get	{ return new Vector2(x, y); }
			set	{ x = value.x; y = value.y;	}
		}

		public static S_Vector2 Set(Vector2 data)
		{
			return new S_Vector2 { x = data.x, y = data.y };
		}
	}

    [ZeroFormattableAttribute]
    public class S_Vector3
    {
		[Index(0)]
		public virtual float x { get; set; }
	
		[Index(1)]
		public virtual float y { get; set; }
	
		[Index(2)]
		public virtual float z { get; set; }

		[IgnoreFormat]
		public Vector3 value
		{
			// Returns a copy; assign the whole value to change x, y and z.
			get	{ return new Vector3(x, y, z); }
			set
			{
				x = value.x;
				y = value.y;
				z = value.z;
			}
		}
		
		public static S_Vector3 Set(Vector3 data)
		{
			return new S_Vector3 { x = data.x, y = data.y, z = data.z };
		}
	}

    [ZeroFormattableAttribute]
    public class S_Quaternion
    {
		[Index(0)]
		public virtual float x { get; set; }
	
		[Index(1)]
		public virtual float y { get; set; }

		[Index(2)]
		public virtual float z { get; set; }
	
		[Index(3)]
		public virtual float w { get; set; }

		[IgnoreFormat]
		public Quaternion value
		{
			// Components are copied without normalizing, so whatever quaternion was stored comes
			// back unchanged.
			get	{ return new Quaternion(x, y, z, w); }
			set
			{
				x = value.x;
				y = value.y;
				z = value.z;
				w = value.w;
			}
		}
		
		public static S_Quaternion Set(Quaternion data)
		{
			return new S_Quaternion { x = data.x, y = data.y, z = data.z, w = data.w };
		}
    }

    /// <summary>
    /// Reference-type fields such as pos and rot are null unless set, so they must be filled in
    /// before use on either side.
    /// </summary>
    [ZeroFormattableAttribute]
    public class S_Monster
    {
		[Index(0)]
		public virtual S_Vector3 pos { get; set; }		// 위치.		
	
		[Index(1)]
		public virtual S_Quaternion rot { get; set; }	// 회전.
	
		[Index(2)]
		public virtual int index { get; set; }			// 발사할 Asset의 index.
	
		[Index(3)]
		public virtual int id { get; set; }

		[Index(4)]
		public virtual int hp { get; set; }
    }

	[ZeroFormattableAttribute]
	public class S_Summon
	{
		[Index(0)]
		public virtual S_Vector3 pos { get; set; }		// 위치.		

		[Index(1)]
		public virtual S_Quaternion rot { get; set; }	// 회전.

		[Index(2)]
		public virtual int index { get; set; }			// 발사할 Asset의 index.

		/// <summary>
		/// This enum is stored by its numeric value, so reordering or renumbering SAObject.E_OBJECT
		/// changes how existing data is read.
		/// </summary>
		[Index(3)]
		public virtual SAObject.E_OBJECT sendType { get; set; } 

		[Index(4)]
		public virtual int senderIndex { get; set; }

		[Index(5)]
		public virtual int id { get; set; }

		[Index(6)]
		public virtual int hp { get; set; }

		/// <summary>
		/// Timestamps here are int, unlike the float second durations in SAConfig, so both sides
		/// must use the same time base.
		/// </summary>
		[Index(7)]
		public virtual int createTimestamp { get; set; }

		// 캐릭터 ID.
		[Index(8)]
		public virtual int charID { get; set; }

		// 캐릭터 스킬 ID.
		[Index(9)]
		public virtual int skillID { get; set; }

		// 코스튬 버프 ID.
		[Index(10)]
		public virtual int costumeBuffID { get; set; }

		[Index(11)]
		public virtual int costumeID { get; set; }
	
		[Index(12)]
		public virtual int costumeLevel { get; set; }

		// Damage.
		[Index(13)]
		public virtual int damage { get; set; }

		// Heal.
		[Index(14)]
		public virtual int heal { get; set; }
	}

	/// <summary>
	/// Every client of the room must use the same index layout for bullet data to be read
	/// correctly.
	/// </summary>
	[ZeroFormattableAttribute]
	public class S_Bullet
	{	
		[Index(0)]
		public virtual S_Vector3 pos { get; set; }									// 위치.		

		[Index(1)]
		public virtual S_Quaternion rot { get; set; }								// 회전.

		[Index(2)]
		public virtual int index { get; set; }										// 발사할 Asset의 인덱스. Seed로 대체 가능.

		[Index(3)]
		public virtual int bulletID { get; set; }									// 발사할 Bullet. 리소스 로딩에 사용.	

		[Index(4)]
		public virtual SAObject.E_OBJECT targetType { get; set; }					// 타겟 타입.

		[Index(5)]
		public virtual int targetIndex { get; set; }								// 타겟 인덱스.
		
		[Index(6)]
		public virtual S_Vector3 startPos { get; set; }								// 시작 위치.

		[Index(7)]
		public virtual S_Vector3 moveDir { get; set; }								// 이동 방향.

		[Index(8)]
		public virtual float distance { get; set; }									// 이동 거리.
			
		[Index(9)]
		public virtual S_Vector3 targetPos { get; set; }							// 타겟 위치.

		[Index(10)]
		public virtual int senderIndex { get; set; }								// 보낸 사람의 인덱스.		

		[Index(11)]
		public virtual SAObject.E_OBJECT sendType { get; set; } 					// 보낸 객체의 타입.		

		[Index(12)]
		public virtual int layerMask { get; set; }									// Object Mask.
		
		// 데미지.
		[Index(13)]
		public virtual int damage { get; set; }

		[Index(14)]
		public virtual int summonDamage { get; set; }

		// Heal.
		[Index(15)]
		public virtual int heal { get; set; }

		// 스킬 ID.
		[Index(16)]
		public virtual int skillID { get; set; }

		// 캐릭터 ID.
		[Index(17)]
		public virtual int charID { get; set; }

		// 코스튬 버프 ID.
		[Index(18)]
		public virtual int costumeBuffID { get; set; }
	
		[Index(19)]
		public virtual int seq { get; set; }

		// 큰 루틴 타겟 체크를 위한 타입.	
		[Index(20)]
		public virtual SACSVSkill.E_TARGET skillTargetType { get; set; }

		[Index(21)]
		public virtual int buffID { get; set; }

		/// <summary>
		/// Stored as the numeric value of the PunTeams.Team enum.
		/// </summary>
		[Index(22)]
		public virtual PunTeams.Team senderTeam { get; set; }

		[Index(23)]
		public virtual S_Vector3 senderPos { get; set; }							// 발사체 Owner의 위치.
	}

    [ZeroFormattableAttribute]
    public class S_Buff
    {
		[Index(0)]
		public virtual int id { get; set; }
	
		[Index(1)]
		public virtual int itemID { get; set; }
		
		[Index(2)]
		public virtual int costumeID { get; set; }
	
		[Index(3)]
		public virtual int costumeLevel { get; set; }

		[Index(4)]
		public virtual float buffValue { get; set; }
	
		[Index(5)]
		public virtual int beginTimestamp { get; set; }
	
		[Index(6)]
		public virtual int endTimestamp { get; set; }
    }

    [ZeroFormattableAttribute]
    public class S_RandomItem
    {
		// 버프의 ID.
		[Index(0)]
		public virtual int buffID { get; set; }

		// 아이템의 ID.
		[Index(1)]
		public virtual int itemID { get; set; }

		// 타임스탬프.
		[Index(2)]
		public virtual int timestamp { get; set; }
    }

	[ZeroFormattableAttribute]
	public class S_Player
	{
		[Index(0)]
		public virtual S_Vector3 pos { get; set; }									// 위치.		

		[Index(1)]
		public virtual S_Quaternion rot { get; set; }								// 회전.

		[Index(2)]
		public virtual int hp { get; set; }											// 현재 HP.

		[Index(3)]
		public virtual int mp { get; set; }											// 현재 MP.

		[Index(4)]
		public virtual int mpUseTimestamp { get; set; }								// MP 사용 시간.

		[Index(5)]
		public virtual int sp { get; set; }											// 현재 SP.

		[Index(6)]
		public virtual float moveSpeed { get; set; }								// 이동 속도.

		[Index(7)]
		public virtual float rotateSpeed { get; set; }								// 회전 속도.

		[Index(8)]
		public virtual int respawnTimestamp { get; set; }							// 부활시간.

		/// <summary>
		/// Null and empty lists are different states to the serializer; code that reads this must
		/// handle null.
		/// </summary>
		[Index(9)]
		public virtual List< S_Buff > listBuff { get; set; }						// 버프목록.

		[Index(10)]
		public virtual int likePoint { get; set; }									// 라이크 포인트.

		[Index(11)]
		public virtual int repairItemID { get; set; }								// 수리 아이템 ID.

		[Index(12)]
		public virtual int weaponID { get; set; }									// 무기 아이템 ID.

		[Index(13)]
		public virtual int weaponLevel { get; set; }								// 무기 레벨.

		[Index(14)]
		public virtual int weaponChangeID { get; set; }								// 변형시킬 무기.

		[Index(15)]
		public virtual int weaponChangeLevel { get; set; }							// 변형시킬 무기 레벨.

		[Index(16)]
		public virtual int weaponChangeEndTime { get; set; }						// 변형이 종료되는 시간.

		[Index(17)]
		public virtual int weaponChangeSeed { get; set; }				// 포탈 랜덤.

		[Index(18)]
		public virtual bool enableWeaponChange { get; set; }						// 무기 변형.

		[Index(19)]
		public virtual int charSkillChargeTime { get; set; }						// 캐릭터 스킬 게이지 충전.

		[Index(20)]
		public virtual int getWeaponChangeItemCount { get; set; }					// 획득한 무기 아이템 갯수.

		/// <summary>
		/// Can be null as well as empty.
		/// </summary>
		[Index(21)]
		public virtual List< S_RandomItem > listGetRandomItem { get; set; }			// 획득한 랜덤 아이템 목록.

		// 타겟 위치.
		[Index(22)]
		public virtual S_Vector3 targetBeginPos { get; set; }

		// 타겟 위치.
		[Index(23)]
		public virtual S_Vector3 targetEndPos { get; set; }

		// 시간 측정.
		[Index(24)]
		public virtual float targetTime { get; set; }

		// 총 시간.
		[Index(25)]
		public virtual float targetDuration { get; set; }	

		// 최대 탄도 높이 체크.
		[Index(26)]
		public virtual float targetMaxHeight { get; set; }

		// 타겟 타입.
		[Index(27)]
		public virtual int targetPriority { get; set; }

		// 타겟 위치 사용.
		[Index(28)]
		public virtual bool isTargetPos { get; set; }
	}

	/// <summary>
	/// Keys in the player-keyed dictionaries are PhotonView viewIDs, according to the field
	/// comments. Any of the dictionaries may be null, so readers must check before indexing.
	/// </summary>
	[ZeroFormattableAttribute]
	public class S_Room
	{
		// 몬스터의 인덱스 할당.
		[Index( 0 )]
		public virtual int monsterAllocIndex { get; set; }

		// 소환수 할당.
		[Index( 1 )]
		public virtual int summonAllocIndex { get; set; }

		// 총알 인덱스 할당.
		[Index( 2 )]
		public virtual int bulletAllocIndex { get; set; }

		// Red 팀 점수.
		[Index( 3 )]
		public virtual int redScore { get; set; }

		// Blue 팀 점수.
		[Index( 4 )]
		public virtual int blueScore { get; set; }

		// 라이크 박스가 생성될 시간.
		[Index( 5 )]
		public virtual int likeBoxNextTimestamp { get; set; }

		// Player의 Kill 갯수.
		[Index( 6 )]
		public virtual Dictionary< int, int > hashKillCount { get; set; }		// PhotonView::viewID, Kill 갯수.

		// Player의 Death 갯수.
		[Index( 7 )]
		public virtual Dictionary< int, int > hashDeathCount { get; set; }

		// Player의 안테나 Repair 횟수.
		[Index( 8 )]
		public virtual Dictionary< int, int > hashRepairCount { get; set; }	

		// Player의 Like 획득 횟수.
		[Index( 9 )]
		public virtual Dictionary< int, int > hashLikeInputCount { get; set; }			// PhotonView::viewID, Like 획득 횟수.

		// Player의 ItemBox 파괴 횟수.
		[Index( 10 )]
		public virtual Dictionary< int, int > hashDestroyItemBoxCount { get; set; }		// PhotonView::viewID, Item상자 파괴 횟수.

		// Player의 안테나 파괴 횟수.
		[Index( 11 )]
		public virtual Dictionary< int, int > hashDestroyAntennaCount { get; set; }		// PhotonView::viewID, 안테나 파괴 횟수.

		// Player의 수비형 적 파괴 횟수.
		[Index( 12 )]
		public virtual Dictionary< int, int > hashDestroyDefenceCount { get; set; }		// PhotonView::viewID, 수비형 적 파괴 횟수.

		// Player의 Rocket 사용 횟수.
		[Index( 13 )]
		public virtual Dictionary< int, int > hashUseRocketCount { get; set; }			// PhotonView::viewID, Rocket 사용 횟수.

		// Player의 캐릭터 스킬 사용 횟수.
		[Index( 14 )]
		public virtual Dictionary< int, Dictionary< int, int > > hashUseCharSkill { get; set; }// PhotonID (캐릭터 ID, 횟수).

		// Player의 무기(캐릭터 액션) 스킬 사용 횟수.
		[Index( 15 )]
		public virtual Dictionary< int, Dictionary< int, int > > hashUseWeaponSkill { get; set; }// PhotonID (캐릭터 ID, 횟수).

		// Photon ID + Player Data.
		[Index( 16 )]
		public virtual Dictionary< int, S_Player > hashPlayer { get; set; }

		// Photon ID + Monster Data.
		[Index( 17 )]
		public virtual Dictionary< int, S_Monster > hashMonster { get; set; }		

		// Photon ID + Summon Data.
		[Index(18)]
		public virtual Dictionary< int, S_Summon > hashSummon { get; set; }

		// 맵의 인덱스 + ItemBox Data.
		[Index( 19 )]
		public virtual Dictionary< int, S_ItemBox > hashItemBox { get; set; }

		// Photon ID + Defence Data.
		[Index( 20 )]
		public virtual Dictionary< int, S_Defence > hashDefence { get; set; }

		// Photon ID + Like Data.
		[Index( 21 )]
		public virtual Dictionary< int, S_Like > hashLike { get; set; }			

		// Photon ID + WeaponItem Data.
		[Index( 22 )]
		public virtual Dictionary< int, S_WeaponItem > hashWeaponItem { get; set; }		

		// Photon ID + Bullet Data.
		[Index( 23 )]
		public virtual Dictionary< int, S_Bullet > hashBullet { get; set; }	

		// 안테나 Data.
		[Index( 24 )]
		public virtual Dictionary< PunTeams.Team, S_Antenna > hashAntenna { get; set; }

		// Photon ID + 회복 아이템 Data.
		[Index( 25 )]
		public virtual Dictionary< int, S_HealItem > hashHealItem { get; set; }

		// BlackOut 정보.
		[Index( 26 )]
		public virtual S_Blackout blackout { get; set; }

		// Rocket 정보.
		[Index( 27 )]
		public virtual Dictionary< int, S_Rocket > hashRocketRed { get; set; }

		// Rocket 정보.
		[Index( 28 )]
		public virtual Dictionary< int, S_Rocket > hashRocketBlue { get; set; }
	}

	[ZeroFormattableAttribute]
	public class S_ItemBox
	{
		[Index( 0 )]
		public virtual S_Vector3 pos { get; set; }											// 위치.		

		[Index( 1 )]
		public virtual S_Quaternion rot { get; set; }										// 회전.		

		/// <summary>
		/// Both index and posIndex are sent; hashItemBox in S_Room is keyed by a map index.
		/// </summary>
		[Index( 2 )]
		public virtual int index { get; set; }												// 인덱스.

		[Index( 3 )]
		public virtual int itemBoxID { get; set; }											// 상자 파일명.

		[Index( 4 )]
		public virtual int itemID { get; set; }												// 아이템 ItemID.

		[Index( 5 )]
		public virtual int hp { get; set; }													// 체력.

		[Index( 6 )]
		public virtual int createItemBoxTimestamp { get; set; }								// 생성 시간.

		[Index( 7 )]
		public virtual int posIndex { get; set; }
	}
}

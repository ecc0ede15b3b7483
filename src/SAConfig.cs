using UnityEngine;
using System;
using Amazon;

public class SAConfig
{
	// Client.
	public const string CLIENT_CONFIG = "http://cdn.example/config/config_aos.json";

	// AWS.
	public const	string AWS_IDENTITY_POOL_ID						= "YOUR_IDENTITY_POOL_ID";
	public const	string AWS_S3_BUCKET							= "YOUR_S3_BUCKET";
	public const	string AWS_S3_CRASH								= "client/crash";

	// Web Server.	
	public const	string WEB_SERVER_URL_DEV 						= "http://dev.example:3301/" ; 
	public const	string WEB_SERVER_URL_TALTEVIK_QA					= "http://203.0.113.10:3301/" ;
	public const	string WEB_SERVER_URL_SERVICE					= "http://service.example:3301/" ;// ELB

	// URL
	public const	string URL_COMMUNITE							= "https://community.example/studio";
	public const	string URL_REPORT								= "report@studio.example";

	// Web server ccu_server
	public const	string CCU_URL_DEV 								= "https://ccu.example/dev/Dev_CCU" ;
	public const	string CCU_URL_TALTEVIK_QA							= "https://ccu.example/dev/Dev_CCU" ;

	// Intro Scene
	public static	bool			DEV 						= false;
	public static	bool			TUTORIAL_MODE				= true;
	public static	string			PATCH_VERSION_URL 			= "http://cdn.example/data/Android";	// 패치버전 데이터.

	// AWS 설정.
	public static   RegionEndpoint  AWS_REGION_CREDENTIAL		= RegionEndpoint.APNortheast2;
	public static 	RegionEndpoint 	AWS_REGION_S3 				= RegionEndpoint.APNortheast2;

	// Web Server.	
	public static	string			WEB_SERVER_URL 				= string.Empty;
	
	// CCU.
	public static	int				MAX_CCU 					= 20;
	/// <summary>
	/// Starts empty, like WEB_SERVER_URL, and has to be assigned before use.
	/// </summary>
	public static	string			CUU_SERVER_URL 				= string.Empty;

	// Photon Room
	public const	float			PHOTON_BG_TIMEOUT			= 300f;	// 5분의 초단위.	
	public const	float			PHOTON_EMPTY_TTL			= 180f;	// 3분.

	// In Game Ping.
	public const	float			LOADING_TIME_OUT			= 10f;	// 로딩 타임아웃.	
	public const	float			INGAME_RECONNECT_TIME		= 10f;	// 인게임에서 재연결 시간.
	public const	int 			MAX_LIMIT_PING				= 1000;	// 인게임 진입 최대 핑.		

	// Player Respawn.
	public const	float			PLAYER_RESPAWN_TIME			= 8f;	// 플레이어 리스폰타임	
	public const	float			PRACTICE_PLAYER_RESPAWN_TIME= 3f;	// 개인 연습모드에서의 플레이어 리스폰타임	
	public const	float			PLAYER_MP_FILL_TIME			= 7f;	// 플레이어의 옴니아 충전시간.

	public const	float			PHOTON_UPDATEFRIEND_LIST_TIME = 5f;	// 포톤 Find 재안함을 체크하기 위한 시간.

	// Name Position.
	public static 	readonly Vector3 UI_PLAYER_NAME_POS 		= new Vector3(0, 2.3f, 0);
	public static 	readonly Vector3 UI_SUMMON_NAME_POS 		= new Vector3(0, 2.5f, 0);
	public static 	readonly Vector3 UI_ANTENNA_NAME_POS 		= new Vector3(0, 0f, 0);
	public static 	readonly Vector3 UI_TOWER_NAME_POS 			= new Vector3(0, 2.5f, 0);
	public static 	readonly Vector3 UI_ITEMBOX_NAME_POS			= new Vector3(0, -0.5f, 0);
	public static 	readonly Vector3 UI_DEFENCE_NAME_POS			= new Vector3(0, -0.5f, 0);
	
	// Map ID.
	public const	int				MAP_ID_BLACKOUT				= 1;		// 1 : Black Out.
	public const	int				MAP_ID_ANTENNA				= 2;		// 2 : 안테나 공방전 맵.
	public const	int				MAP_ID_PRACTICE				= 3;		// 3 : 연습모드 맵.

	// Init Select.
	public const	int				INIT_SELECT_CHAR_ID			= 1;		// 캐릭터의 초기 ID.
	public const	int				INIT_SELECT_WEAPON_ID		= 1001;		// 무기의 초기 ID.

	// Player.
	public const	float			PLAYER_NEXT_ATTACK_RATE		= 0.6f;	// 현재 시점에서 다음 공격 시간을 재계산.
	public const	float			PLAYER_ATTACK_PRESS_DELAY	= 0.05f;// 공격버튼 누를 때, 일정 시간 후 공격.	
 	public const	float			PLAYER_STAIR_HEIGHT			= 0.6f;	// 계단 보정 높이.
	public const	float			PLAYER_STAIR_DISTANCE		= 0.5f; // 계단 보정 거리.
	public const	float			PLAYER_DROP_GRAVITY			= 9.87f;// 점프 중력.
	public const	float			PLAYER_DEATH_GRAYSCALE_TIME = 0.3f;	// 자신이 죽었을 때 흑백처리 시간.	

	// 플레이어 MAX HP의 퍼센트,
	public const	float			PLAYER_HP_WARNING_RATE		= 0.25f;// 플레이어 체력 경고 기준.
																	
	// 리스폰 Safety Bubble.
	public const	int				PLAYER_RESPAWN_BUFF_ID		= 100;	// 리스폰시 적용되는 무적.

	// Skill UI.
	public	const	float			SKILL_UI_HIDE_TIME 			= 0.5f;	// 스킬실행 후 UI 유지시간.
	public	const	float			SKILL_UI_DESC_TIME 			= 0.3f;	// 스킬실행 후 Desc 유지시간.
	public	const	float			SKILL_UI_START_DELAY 		= 0.1f;	// 스킬 사용 액션 딜레이.
	public 	const	float			SKILL_UI_ALPHA_FADE_IN_SPEED= 4f;	// Alpha Fade In Speed.
	public 	const	float			SKILL_UI_ALPHA_FADE_OUT_SPEED= 4f;	// Alpha Fade Out Speed.
	public 	const	float			ALPHA_FADE_SPEED			= 1f;	// Alpha Fade Speed.

	// Minimap.
	public const	float			MINIMAAP_ENEMY_TIME			= 5f;	// 미니맵 적 레이더 사용.
	public const	float			MINIMAP_ENEMY_VIEW_DISTANCE	= 10f;	// 적 미니맵 보이는 길이.
	/// <summary>
	/// Channels are written as 0 to 255 over 255 because Unity Color takes 0 to 1 floats.
	/// </summary>
	public static 	readonly Color	COLOR_MINIMAP_MY			= new Color( 255f / 255f, 255f / 255f,   0f / 255f );	// 내 캐릭터.
	public static 	readonly Color	COLOR_MINIMAP_ALLY			= new Color(   0f / 255f, 116f / 255f,  0f / 255f );	// 팀원.
	public static 	readonly Color	COLOR_MINIMAP_ENEMY			= new Color(  116f / 255f, 0f / 255f,   0f / 255f );	// 적	.

	// Emoticon.
	public const	float			EMOTICON_TIME				= 3f;	// Emoticon 표시 시간.
	public const	float			EMOTICON_LOCK				= 5f;	// Emoticon 락 시간.
	
	// Skill UI Color.
	public static 	readonly Color	SKILL_UI_ENABLE_COLOR 		= new Color(30f / 255f, 255f / 255f, 0f / 255f, 255f / 255f);				
	public static 	readonly Color	SKILL_UI_DISABLE_COLOR 		= new Color(128f / 255f, 128f / 255f, 128f / 255f, 255f / 255f);	
	
	// 캐릭터 스킬 게이지 충전 시간.
	public const	float			CHAR_SKILL_CHARGE_TIME		= 7f;	// 7초 후, 게이지 충전.

	// 팀전 게임 타이머.	
	public const	float			TEAM_BATTLE_GAME_COUNTDOWN	= 60f;	// 1분 카운트다운.
	
	// Antenna Alpha Fade Time.
	public const	float			ANTENNA_ALPHA_FADE_TIME		= 0.3f;

	// Item Box Alpha Fade Time.	
	public const	float			ITEM_BOX_ALPHA_FADE_TIME	= 0.3f;
	
	// Item Alpha Fade Time.
	public const	float			ITEM_ALPHA_FADE_TIME		= 0.3f;	

	// Rank 갱신 시간.
	public const	float			RANK_TOP_REFRESH_TIME		= 300f;	// 5분마다 갱신.
	public const	float			RANK_FRIEND_REFRESH_TIME	= 300f;	// 5분마다 갱신.

	// Friend 갱신 시간.
	public const	float			FRIEND_REFRESH_TIME			= 300f;	// 5분마다 갱신.

	// Announcement 속도.
	public 	static	float			ANNOUNCEMENT_SPEED			= 10f;	// 10 픽셀 / sec.

	// 최대 닉네임 길이.
	public 	static	int				NICKNAME_MAX_LENGTH			= 8;

	// Chat Limit.
	public 	static 	int				CHAT_SAME_CONV_COUNT		= 3;	// 동일한 대화를 X회 하면 영구 채팅금지.	
	public	static	int				CHAT_SAME_USER_COUNT		= 5;	// 강제 종료시 X초 이내 토큰 X회 사용시 채팅 금지. +스카이라인에 제재내역 출력.
	public	static  float			CHAT_RESTRIC_TIME			= 10f;	// 도배시, 10초간 소켓 차단.
	/// <summary>
	/// 1800 seconds is thirty minutes.
	/// </summary>
	public	static	float			CHAT_FREEZE_TIME			= 1800f;// 백도배시, 1800초(30분) 채팅금지.

	// Drop Item.
	public const	int				MAX_BOX						= 4;	// 최대 박스 갯수.	
	public const	float			DROP_ITEM_HEIGHT			= 1.5f;	// 아이템 드랍 높이.

	// Booster Level.
	public const	int				BOOSTER_LV_MAX				= 3;	// 부스터의 최대레벨.
	
	// Sound Distance.
	public const	float			SOUND_MIN_DISTANCE			= 2f;
	public const	float			SOUND_MAX_DISTANCE			= 10f;
	
	// 체력이 0이 되면 광속으로 삭제된 객체.
	public const	int				LIKE_POINT_ANTENNA			= 10;
	public const	int				LIKE_POINT_DEFENCE_DESTROY	= 5;
	public const	int				LIKE_POINT_ANTENNA_DESTROY	= 5;
	public const	int				LIKE_POINT_PLAYER_KILL		= 5;
	public const	int				LIKE_POINT_MAX				= 20;
	public const	int				LIKE_POINT_TOWER_DESTROY	= 50;
	public const 	float			LIKE_POINT_INPUT_TIME		= 6f;	// 6초.
	public const	float			LIKE_OBJECT_ALPHA_FADE_TIME	= 0.3f;
	public static 	readonly Vector3 LIKE_OBJECT_PLAYER_DEATH_LOCAL_POS = new Vector3(0f, 0.5f, 0f);
	public const	float			LIKE_OBJECT_DESTROY_TIME	= 10f;
	public const	float			LIKE_OBJECT_MAX_HEIGHT		= 4f;
	public const	float			LIKE_OBJECT_SPEED			= 3.5f;
	public const 	float			LIKE_OBJECT_DESTROY_NOTIFY_TIME		= 3f;
	public const	float			LIKE_OBJECT_DESTROY_NOTIFY_DELAY	= 0.08f;	
	public static 	readonly Vector3 UI_LIKE_GET_POS 			= new Vector3(0, 2.5f, 0);
	public const	string			LIKE_OBJECT_PREFAB			= "Common/Prefabs/Item/item_like";

	// 안테나 관련.
	public static 	readonly Vector3 UI_ANTENNA_REPAIR_POS 		= new Vector3(0, 3f, 0);
	public static 	readonly Vector3 UI_REPAIR_TIME_POS 		= new Vector3(0, 3f, 0);
	public static 	readonly Vector3 UI_ROCKET_TIME_POS 		= new Vector3(0, 3f, 0);
	public const	float			BATTERY_INPUT_TIME			= 3f;
	public const 	float			ROCKET_RIDE_TIME			= 1.5f;
	public const	float 			ROCKET_COUNTDOWN_TIME		= 2f;

	// 블랙아웃관련,
	public const	int				BLACKOUT_ROOM_WIDTH			= 3;	// 가로로 3개의 방.
	public const	int				BLACKOUT_ROOM_HEIGHT		= 2;	// 세로로 2개의 방.
	/// <summary>
	/// Integer bounds of a range; whether the maximum is inclusive depends on the random call that
	/// uses them.
	/// </summary>
	public const	int				BLACK_OUT_DOOR_CLOSE_TIME_MIN		= 25;	
	public const	int				BLACK_OUT_DOOR_CLOSE_TIME_MAX		= 35;
	public const	float 			BLACK_OUT_DOOR_CLOSE_COUNTDOWN		= 10f;
	/// <summary>
	/// Indexed by a count or level starting at zero; index 0 has a zero rate, and an index past 6
	/// would throw.
	/// </summary>
	public static 	readonly float[] BLACK_OUT_WEAPON_ITEM_DROP_RATE	= { 0f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f };	// 블랙아웃 모드에서 아이템 드랍 레이트.
	public const	float			WEAPON_CHANGE_TIME			= 1f;	// 스왑시 캐스팅 시간.
	public const	float			BLACKOUT_DEBUFF_TIME		= 10f;
	public const	float			BLACKOUT_DEBUFF_MAX_HP_TIME	= 1f;	// 1초당.
	/// <summary>
	/// Combined with the one-second interval above this means 1% of max HP per second.
	/// </summary>
	public const	float			BLACKOUT_DEBUFF_MAX_HP_RATE	= 0.01f;// 1%.
	public const	float			BGM_VOLUME					= 0.2f;
	public const	string			BGM_LOGIN					= "Audio/bgm/title";
	public const	string			BGM_LOBBY					= "Audio/bgm/lobby";
	public const	string			BGM_BOX_OPEN				= "AUdio/bgm/bgm_box_reward";
	public const	string			BGM_SETTING_ROOM			= "Audio/bgm/paly_setting";
	public const	string			BGM_BATTLE_SCHOOL			= "Audio/bgm/battle_school";
	public const	string			BGM_TEAM_BATTLE				= "Audio/bgm/team_battle";
	public const	int				PLAYER_DEATH_MAX_WEAPON_CHANGE_ITEM	= 10;
	public const	float			PLAYER_DEATH_WEAPON_CHANGE_ITEM_DISTANCE = 4f;
	
	// 연습 모드 관련.
	public const	float			PRACTICE_DUMMY_RESPAWN_TIME			= 3f;
	public static 	readonly Vector3 UI_PRACTICE_DUMMY_NAME_POS 	= new Vector3(0, 1.5f, 0);
	public const	int				PRACTICE_DUMMY_DEATH_LIKE_POINT		= 4;	// 연습용 레드/블루 더미가 사망시 획득하는 Like Point.
	public const	int				UI_TEXTURE_ICON_CHAR_WIDTH			= 128;	// 캐릭터 원형 UI 가로 크기.
	public const	int				UI_TEXTURE_ICON_CHAR_HEIGHT			= 148;	// 캐릭터 원형 UI 세로 크기.

	// NPC 관련.
	public static	readonly Vector3 UI_MONSTER_NAME_POS 		= new Vector3(0, 1.5f, 0);
	
	// 블랙아웃 AI 레벨 관련.
	public const	float			BLACKOUT_AI_LEVEL_INC		= 0.5f;
	
	/// <summary>
	/// Splits a second count into the largest unit only, truncating the rest; days are shown alone
	/// once 24 hours is reached. Example: 90061 seconds gives 25 hours, so the day branch prints 01
	/// plus the day label and drops the remaining hour and minute.
	/// </summary>
	public static string TimeToString(int totalSec)
	{
		// Negative input yields zero or negative parts, so every branch test fails and the seconds
		// branch prints a negative value.
		int remainHour = totalSec / 3600;
		int remainMin = (totalSec / 60) % 60;		
		int remainSec = totalSec % 60;

		if( 0 < remainHour )
		{
			if( 24 <= remainHour )
			{
				return string.Format("{0:D2}{1}", remainHour/24, Localization.Get("TEXT_DAY")) ;
			}
			else
			{
				// Whole hours print without a minutes part, so 7200 seconds reads as 02 hours
				// rather than 02 hours 00 minutes.
				if( 0 == remainMin )
				{
					return string.Format("{0:D2}{1}", remainHour, Localization.Get("TEXT_HOUR")) ;
				}
				else
				{
					return string.Format("{0:D2}{1}{2:D2}{3}", remainHour, Localization.Get("TEXT_HOUR"), remainMin, Localization.Get("TEXT_MIN"));
				}			
			}
		}
		else
		if( 0 < remainMin )
		{			
			// Seconds are dropped once at least one minute remains, so 119 seconds shows 01
			// minute.
			return string.Format("{0:D2}{1}", remainMin, Localization.Get("TEXT_MIN"));			
		}
		else
		{
			return string.Format("{0:D2}{1}", remainSec, Localization.Get("TEXT_SEC"));			
		}
	}

	/*
	 * 버전 비교함수.
	 * client = 0.0.3
	 * server = 0.0.4
	 * 리턴값은 다음과 같다.
	 * 0  : 두 버전이 같다.
	 * 1  : 클라이언트 버전이 더 높다.
	 * -1 : 서버 버전이 더 높다, 또는 버전이 비어 있다.
	 */
	public static int ComparerVersion(string client, string server)
	{
		// Null or empty on either side reads as "server newer", so callers that treat -1 as
		// "update needed" will also trigger on a missing version.
		if( string.IsNullOrEmpty(client) || string.IsNullOrEmpty(server) )
		{
			return -1;
		}

		string[] clientArr = client.Split('.');
		string[] serverArr = server.Split('.');
		// Compares up to the longer list, padding the shorter one with zeros, so "1.2" equals
		// "1.2.0" and "1.2" is older than "1.2.1".
		int maxCount = Mathf.Max(clientArr.Length, serverArr.Length);

		for(int i = 0; i < maxCount; ++i )
		{
			// Each part is compared as an integer, so "0.0.10" is newer than "0.0.9"; how a
			// non-numeric part parses depends on GValueParse.IntParse.
			int clientVal = (i < clientArr.Length) ? GValueParse.IntParse(clientArr[i]) : 0;
			int serverVal = (i < serverArr.Length) ? GValueParse.IntParse(serverArr[i]) : 0;

			// The first differing part decides the result; later parts are never examined.
			if( clientVal > serverVal )
			{
				return 1;
			}
			else
			if( clientVal < serverVal )
			{
				return -1;
			}
		}

		return 0;
	}

	// 인게임 초보자 도움 관련.
	public 	static	int				INGAME_HELPER_ARENA_GRADE			= 1;	// 최대 행성 등급.
	public 	static	int				INGAME_HELPER_LIKE_POINT			= 10;	// 도움 메시지 출력시 보유한 LP.
	public	static	float			INGAME_HELPER_LIKE_MSG_DELAY		= 6f;	// 6초에 한번씩 체크.
	public 	static	int				INGAME_HELPER_LIKE_MSG_REPEAT		= 3;	// 3 회 이상시는 출력 안함.

	// 퀘스트 광고 (ADBegin Index, E_AD_GROUP.Quest).
	public enum E_AD_EVENT
	{
		ChangeQuest = 0,	// 퀘스트 변경
		AddQuest,			// 퀘스트 더하기
	}
}

using System;
using System.Collections.Generic;

/// <summary>
/// One row per setting. The name column selects an E_TYPE member and the value column holds a
/// float. Every setting is stored as a float, so integer settings are read back through a cast.
/// </summary>
public class SACSVConfig : GCSVParser
{
    public enum E_TYPE
    {
		SETUP_CASH,
		SETUP_GOLD,
		SETUP_BOX_GROUP,
		SETUP_CHARS,
		SETUP_WEAPONS,
		SETUP_COSTUMES,
		DAILY_BOX_RESET,
		DAILY_BOX_OPEN_GAUGE,
		DAILY_BOX_WIN_GAUGE_PERCENT,
		DAILY_BOX_LOSE_GAUGE_PERCENT,
		DAILY_BOX_KILL_GAUGE,
		DAILY_BOX_GRADE,
		CRITERIA_MIN,
		CASH_PER_MIN,
		MAIL_CHAR_MAKE_REWARD,
        MATCH_TIME_INVITE_WAIT,
        MATCH_TIME_SETTING_ENTER_WAIT,
        MATCH_TIME_SETTING_WAIT,
        MATCH_WIN_POINT_RANGE_BASE,
        MATCH_WIN_POINT_RANGE_ADD,
        MATCH_SEARCH_REFRESH_TIME,      // 매치 검색 새로고침 시간
        MATCH_WIN_POINT_RANGE_LIMIT,    // 승점 검색 범위 제한
        MATCH_USER_LEVEL_RANGE_LIMIT,   // 사용자 레벨 검색 범위 제한
        MATCH_SEARCH_TIME_LIMIT,        // 검색 시간 제한
        POINT_WIN_FOR_UPPER,            // 승리시 상위 티어 승점
        POINT_LOSE_FOR_UPPER,           // 패배시 상위 티어 승점
        POINT_WIN_FOR_LOWER,            // 승리시 하위 티어 승점
        POINT_LOSE_FOR_LOWER,           // 패배시 하위 티어 승점
        FRIEND_MAX,
        FRIEND_DEL_MAX_DAILY,        // 일일 친구 삭제 최대치
        FRIEND_SEND_MAX,
        FRIEND_RECV_MAX,
        FRIEND_BLOCK_MAX,
        FRIEND_RECV_DURATION,       // 요청받은 항목 제한 시간 : { 마지막 요청 + 지속시간 }
        FRIEND_PLAY_BEFORE,         // 플레이 이력 리스트 검색 시간
        TEXT_REMATCH_WAIT_TIME,
		LINK_DEVICE_CODE_EXPIRE_TIME,
		BLACKOUT_SEARCH_TIME_LIMIT,
		BLACKOUT_SEARCH_EXTEND_TIME,
		BLACKOUT_SETTING_ENTER_TIME,
		BLACKOUT_SETTING_WAIT_TIME,
		BLACKOUT_GOLD_REWARD_LIMIT,
		SHOP_PIECE_PAY_FREE,			// 무료 구입 개수
		SHOP_PIECE_PAY_AD,				// 광고 시청 구입 개수
		SHOP_PIECE_PAY_GOLD,			// 골드 구입 개수
		SHOP_PIECE_CHAR_AMOUNT,			// 캐릭터 판매 수량
		SHOP_PIECE_CHAR_PRICE,			// 캐릭터 판매 가격
		SHOP_PIECE_WEAPON_AMOUNT,		// 무기 판매 수량
		SHOP_PIECE_WEAPON_PRICE,		// 무기 판매 가격
		AD_BOX_OPEN_LIMIT,				// 광고 박스 오픈 제한 횟수
		AD_BOX_OPEN_DEC_TIME,			// 광고 박스 1회 감소 시간
		AD_BOX_REOPEN_LIMIT,			// 광고 박스 연장 횟수
		BOX_SELECT_COUNT,				// 박스 랜덤 요청 선택 수량
		RANK_TOP_REFRESH_TIME,
		RANK_FRIEND_REFRESH_TIME,
		TutorialRewardStep,				//!< 튜토리얼 보상 진행도
		TutorialMaxStep,				//!< 튜토리얼 최대 진행도
		DAILY_QUEST_MAX_RECV,			//!< 일일 미션 최대 지급 수량
		BLACKOUT_REWARD_DEC_PER_AI,		//!< 블랙아웃 AI 당 보상 감소
		TEAM_BATTLE_WIN_POINT_AI,		//!< 팀전 승리시 AI 티어 승점
		TEAM_BATTLE_LOSE_POINT_AI,		//!< 팀전 패배시 AI 티어 승점
		TEAM_BATTLE_WIN_REWARD_GOLD_LIMIT,	//!< 팀전 승리 보상 골드 제한
		MATCH_CANCEL_ENABLE_TIME,	//!< 매치 검색 확장 제한 시간
		TEAM_BATTLE_ADS_COUNT,		//!< 팀전 광고 보상 횟수
		BLACKOUT_ADS_COUNT,			//!< 블랙아웃 광고 보상 횟수
		Total,
	};

	// 모든 데이터
	private Dictionary< E_TYPE, GCryptValue< float > >			m_hashData;

    /// <summary>
    /// Rows arrive through OnCallback, which is registered as the parser callback.
    /// </summary>
    public SACSVConfig()
    {
        m_hashData	= new Dictionary< E_TYPE, GCryptValue< float > >();
        SetCallback(OnCallback, null);
    }

	public override void Release()
    {
        base.Release();
		m_hashData.Clear();
    }

	~SACSVConfig()
    {
        Release();
    }

	/// <summary>
	/// Later rows with the same name overwrite earlier ones.
	/// </summary>
	public void OnCallback(Dictionary< string, string > hashValue)
    {
		string	strType = GetItem_Str(hashValue, "type");
		// Rows typed "json" are skipped and never reach this table.
		if(!strType.Equals("json"))
		{
			// A name that is not an E_TYPE member, or a value that fails to parse, drops only that
			// row. Loading continues with the next one.
			try
			{
				E_TYPE eType		= GValueParse.EnumParse<E_TYPE>(GetItem_Str(hashValue, "name"));
				m_hashData[ eType ]	= new GCryptValue<float>(
					GetItem_Float(hashValue, "value")
					);
			}
			catch(Exception)
			{
			}
		}
    }

	/// <summary>
	/// A setting that was never loaded reads as 0, so callers cannot tell it apart from a
	/// configured zero.
	/// </summary>
	public float	GetData(E_TYPE type)
	{
		GCryptValue< float >	cvOut;
		if(m_hashData.TryGetValue( type, out cvOut ))
		{
			return	cvOut.value;
		}
		return	0f;
	}
}

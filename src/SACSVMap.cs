using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Map_map.csv 테이블 파서.
/// 맵 정보.
/// </summary>
public class SACSVMap : GCSVParser
{
    #region 선언
    // 변수 ────────────────────────────────────────
    private Dictionary<int, S_Data> m_hashList;
    /// <summary>
    /// Largest max_user seen over all loaded rows, kept scrambled like the table values.
    /// </summary>
    private GCryptValue<int> m_cvMaxUser;

    public enum E_TYPE
    {
        Blackout = 1,           // 블랙아웃 모드
        Antenna,                // 안테나 모드
        Practice,               // 연습 모드
        /// <summary>
        /// Total is one past the last real value, so with Blackout at 1 it equals 4 and works as a
        /// count bound.
        /// </summary>
        Total,    // Count
    }

    public enum E_MODE
    {
        FreeForAll = 1,         // 개인전
        Team,                   // 팀전
        Total,
    }

    public enum E_JOIN
    {
        Join = 1,               // 시작시 참여
        JoinWait,               // 시작시 중간참여
        Total,
    }
    #endregion

    #region LifeCycle
    /// <summary>
    /// 생성자.
    /// </summary>
    public SACSVMap()
    {
        m_hashList = new Dictionary<int, S_Data>();
        // Starts at int.MinValue so the first row's max_user always wins in the Mathf.Max below;
        // if the table has no rows it stays int.MinValue.
        maxUser = int.MinValue;
        // Registers the per-row callback; the parser calls it once per CSV row while loading.
        SetCallback(OnCallback);
    }

    /// <summary>
    /// 최대 인원수.
    /// </summary>
    public int maxUser
    {
        get { return m_cvMaxUser.value; }
        set { m_cvMaxUser.value = value; }
    }

    /// <summary>
    /// 소멸자.
    /// </summary>
    ~SACSVMap()
    {
        // The finalizer calls Release, which clears the row dictionary as well as the base state.
        Release();
    }


    /// <summary>
    /// 할당 해제.
    /// </summary>
    public override void Release()
    {
        // Base state is released first, then the rows are dropped so a later load starts from an
        // empty dictionary.
        base.Release();

        m_hashList.Clear();
    }
    #endregion

    #region 콜백
    /// <summary>
    /// CSV 파일을 읽은 후 호출되는 콜백 함수.
    /// </summary>
    /// <param name="hashValue">테이블 정보.</param>
    public void OnCallback(Dictionary<string, string> hashValue)
    {
        // Called once per row; hashValue maps column headers to that row's raw text.
        S_Data s_Data = new S_Data();

        s_Data.id.value = GetItem_Int(hashValue, "id");
        s_Data.prefab.value = GetItem_Str(hashValue, "prefab");
        s_Data.scene.value = GetItem_Str(hashValue, "scene");
        // Column text must parse as an E_TYPE value; valid rows use 1 to 3.
        s_Data.type.value = GetItem_Enum<E_TYPE>(hashValue, "type");
        s_Data.mode.value = GetItem_Enum<E_MODE>(hashValue, "mode");
        s_Data.join.value = GetItem_Enum<E_JOIN>(hashValue, "join");

        s_Data.limitTime.value = GetItem_Float(hashValue, "limit_time");
        s_Data.startDelay.value = GetItem_Float(hashValue, "start_delay");
        s_Data.target.value = GetItem_Int(hashValue, "target");

        s_Data.prefabBlock.value = GetItem_Str(hashValue, "prefab_block");
        // Vector2 parts are set field by field on the local struct copy, which works because
        // s_Data is a local variable, not a dictionary entry.
        s_Data.size.x = GetItem_Float(hashValue, "size_x");
        s_Data.size.y = GetItem_Float(hashValue, "size_y");
        s_Data.scrollSize.x = GetItem_Float(hashValue, "scroll_size_x");
        s_Data.scrollSize.y = GetItem_Float(hashValue, "scroll_size_y");

        s_Data.prefabAntennaRed.value = GetItem_Str(hashValue, "prefab_antenna_red");
        s_Data.prefabAntennaBlue.value = GetItem_Str(hashValue, "prefab_antenna_blue");
        s_Data.prefabAntennaDestroy.value = GetItem_Str(hashValue, "prefab_antenna_destroy");
        s_Data.atennaHP.value = GetItem_Int(hashValue, "antenna_hp");
        s_Data.atennaSize.value = GetItem_Float(hashValue, "antenna_size");
        s_Data.viewPeriod.value = GetItem_Float(hashValue, "view_period");
        s_Data.viewPoint.value = GetItem_Int(hashValue, "view_point");

        s_Data.prefabTowerRed.value = GetItem_Str(hashValue, "prefab_tower_red");
        s_Data.prefabTowerBlue.value = GetItem_Str(hashValue, "prefab_tower_blue");
        s_Data.prefabTowerDestroy.value = GetItem_Str(hashValue, "prefab_tower_destroy");
        s_Data.towerHP.value = GetItem_Int(hashValue, "tower_hp");

        // Defence ID, 레드팀
        s_Data.defenceRed = new GCryptValue<int>[5];
        for (int i = 0; i < s_Data.defenceRed.Length; i++)
        {
            // Column suffixes are one-based, so for i = 4 the key is "defence_red_5".
            string strKey = (i + 1).ToString();
            s_Data.defenceRed[i].value = GetItem_Int(hashValue, "defence_red_" + strKey);
        }

        // Defence ID, 블루팀
        s_Data.defenceBlue = new GCryptValue<int>[5];
        for (int i = 0; i < s_Data.defenceBlue.Length; i++)
        {
            string strKey = (i + 1).ToString();
            s_Data.defenceBlue[i].value = GetItem_Int(hashValue, "defence_blue_" + strKey);
        }

        s_Data.itemBoxID.value = GetItem_Int(hashValue, "item_box_id");
        s_Data.itemBoxPeriod.value = GetItem_Float(hashValue, "item_box_period");
        s_Data.towerScore.value = GetItem_Int(hashValue, "tower_score");
        s_Data.defenceScore.value = GetItem_Int(hashValue, "defence_score");

        s_Data.antennaInstallSound.value = GetItem_Str(hashValue, "antenna_install_sound");
        s_Data.antennaDestroySound.value = GetItem_Str(hashValue, "antenna_destroy_sound");
        s_Data.getBlockSound.value = GetItem_Str(hashValue, "get_block_sound");

        s_Data.prefabLike.value = GetItem_Str(hashValue, "prefab_like");
        s_Data.antennaRegenTime.value = GetItem_Float(hashValue, "antenna_regen_time");
        s_Data.autoViewPeriod.value = GetItem_Float(hashValue, "auto_view_period");
        s_Data.autoViewPoint.value = GetItem_Int(hashValue, "auto_view_point");
        s_Data.autoViewRange.value = GetItem_Float(hashValue, "auto_view_range");

        s_Data.hpItemPeriod.value = GetItem_Float(hashValue, "hp_item_period");
        s_Data.hpItemID.value = GetItem_Int(hashValue, "hp_item_id");
        s_Data.weaponItemID.value = GetItem_Int(hashValue, "weapon_item_id");

        s_Data.rocketActiveTime.value = GetItem_Float(hashValue, "rocket_active_time");
        s_Data.rocketRespawnTime.value = GetItem_Float(hashValue, "rocket_respawn_time");
        s_Data.rocketDamage.value = GetItem_Int(hashValue, "rocket_damage");
        s_Data.rockectBulletID.value = GetItem_Int(hashValue, "rocket_bullet_id");

        s_Data.minUser.value = GetItem_Int(hashValue, "min_user");
        s_Data.maxUser.value = GetItem_Int(hashValue, "max_user");

        s_Data.prefabCloseRoomFX.value = GetItem_Str(hashValue, "prefab_close_room_fx");

        // 카메라컨트롤 정보(드래그로 줌조절 가능), (TAG_CAM_CTRL)의 Y 위치
        s_Data.zoomStartPos.value = GetItem_Float(hashValue, "zoom_start_pos");
        s_Data.zoomEndPos.value = GetItem_Float(hashValue, "zoom_end_pos");
        s_Data.zoomDistance.value = GetItem_Float(hashValue, "zoom_distance");

        s_Data.arenaGrade.value = GetItem_Int(hashValue, "arena_grade"); // 입장 가능한 아레나 그레이트
        
        // Keyed by id; a repeated id throws on Add and stops the load of the remaining rows.
        m_hashList.Add(s_Data.id.value, s_Data);

        // Running maximum across rows; with rows of 4 and 8 users maxUser ends at 8.
        maxUser = Mathf.Max(maxUser, s_Data.maxUser.value);
    }

    /// <summary>
    /// id에 해당하는 정보 반환.
    /// </summary>
    /// <param name="id">검색할 id.</param>
    /// <returns>찾은 정보.</returns>
    public S_Data GetData(int id)
    {
        // S_Data is a struct, so the caller receives a copy; changing its fields does not touch
        // the stored row.
        S_Data s_Data;
        if (m_hashList.TryGetValue(id, out s_Data) == true)
        {
            return s_Data;
        }

        // An unknown id returns a zeroed struct whose defenceRed and defenceBlue arrays are null,
        // so GetDefenceID on it throws.
        return default(S_Data);
    }
    #endregion

    #region static
    /// <summary>
    /// Returns a text key, not display text; only ids 1 and 2 are mapped and any other id gives an
    /// empty string.
    /// </summary>
    public static string GetMapNameID(int id)
    {
        switch (id)
        {
            case 1: return "TEXT_TEAM_MAKE_INVITE_DEATH_MATCH";         // "난장판",
            case 2: return "TEXT_TEAM_MAKE_INVITE_ANTTENA";            // "안테나 전투",
        }

        return string.Empty;
    }

    #endregion
    #region 구조체
    /// <summary>
    /// 테이블 정보.
    /// </summary>
    public struct S_Data
    {
        public GCryptValue<int> id;
        public GCryptValue<string> prefab;
        public GCryptValue<string> scene;
        public GCryptValue<E_TYPE> type;
        public GCryptValue<E_MODE> mode;
        public GCryptValue<E_JOIN> join;

        public GCryptValue<float> limitTime;              // 제한 시간(초)
        public GCryptValue<float> startDelay;           // 시작 연출 시간(초)
        public GCryptValue<int> target;                 // 목표 점수

        public GCryptValue<string> prefabBlock;         // 큐브 블럭 프리팹
        /// <summary>
        /// Plain Vector2, so unlike the other fields the block sizes are held unscrambled.
        /// </summary>
        public Vector2 size;                            // 블록 사이즈
        public Vector2 scrollSize;                      // 블록 스크롤 사이즈

        public GCryptValue<string> prefabAntennaRed;    // 안테나 블럭(레드팀)
        public GCryptValue<string> prefabAntennaBlue;   // 안테나 블럭(블루팀)
        public GCryptValue<string> prefabAntennaDestroy;// 안테나 블럭(파괴)
        public GCryptValue<int> atennaHP;               // 안테나 HP
        public GCryptValue<float> atennaSize;           // 사이즈
        public GCryptValue<float> viewPeriod;           // 틱어뷰 갱신주기
        public GCryptValue<int> viewPoint;              // 틱어뷰 포인트
        public GCryptValue<string> prefabTowerRed;      // 타워(레드팀)
        public GCryptValue<string> prefabTowerBlue;     // 타워(블루팀)
        public GCryptValue<string> prefabTowerDestroy;  // 타워(파괴)
        public GCryptValue<int> towerHP;                // 타워 HP

        public GCryptValue<int>[] defenceRed;           // 인게임 방어_타워 ID, 레드팀
        public GCryptValue<int>[] defenceBlue;          // 인게임 방어_타워 ID, 블루팀

        public GCryptValue<int> itemBoxID;              // 인게임 아이템 박스 ID
        public GCryptValue<float> itemBoxPeriod;        // 인게임 아이템 박스 생성 period

        public GCryptValue<int> towerScore;             // 타워 점수
        public GCryptValue<int> defenceScore;           // 방어타워 점수

        // 사운드
        public GCryptValue<string> antennaInstallSound; // 안테나 설치,
        public GCryptValue<string> antennaDestroySound; // 안테나 파괴,
        public GCryptValue<string> getBlockSound;       // 블럭 획득

        public GCryptValue<string> prefabLike;          // 좋아요 프리팹

        public GCryptValue<float> antennaRegenTime;     // 안테나 회복 시간

        public GCryptValue<float> autoViewPeriod;       // 방어타워가 적 포착하는 주기
        public GCryptValue<int> autoViewPoint;          // 방어타워 포착 포인트
        public GCryptValue<float> autoViewRange;        // 방어타워가 적을 포착하는 범위

        public GCryptValue<float> hpItemPeriod;         // HP 아이템 리스폰 주기
        public GCryptValue<int> hpItemID;               // HP 아이템 ID
        public GCryptValue<int> weaponItemID;           // 무기 아이템 ID

        public GCryptValue<float> rocketActiveTime;     // 로켓 활성화 시간
        public GCryptValue<float> rocketRespawnTime;    // 로켓 리스폰 시간
        public GCryptValue<int> rocketDamage;           // 로켓 공격 데미지
        public GCryptValue<int> rockectBulletID;        // 로켓 공격 총알 ID

        public GCryptValue<int> minUser;
        public GCryptValue<int> maxUser;

        public GCryptValue<string> prefabCloseRoomFX;   // 맵 폭파 FX
        
        // 카메라컨트롤 정보(드래그로 줌조절 가능)
        public GCryptValue<float> zoomStartPos;      // (TAG_CAM_CTRL)의  Y 위치
        public GCryptValue<float> zoomEndPos;       // (TAG_CAM_CTRL)의  Y 위치
        public GCryptValue<float> zoomDistance;      // (TAG_CAM_CTRL)의  transform.Position.Z 포지션 값을 변경할수 없는 경우 카메라를 Z 축으로 이동

        public GCryptValue<int> arenaGrade;             // 입장 가능 아레나 그레이드
        /// <summary>
        /// DefenceID 반환.
        /// </summary>
        /// <param name="team">팀 (red, blue).</param>
        /// <param name="index">index (0 ~ 4).</param>
        /// <returns>ID.</returns>
        public int GetDefenceID(PunTeams.Team team, int index)
        {
            switch (team)
            {
                case PunTeams.Team.red:
                    // The bound check uses the array length, which the loader always sets to 5.
                    if (index < 0 || index >= defenceRed.Length)
                    {
                        return -1;
                    }
                    return defenceRed[index].value;
                case PunTeams.Team.blue:
                    if (index < 0 || index >= defenceBlue.Length)
                    {
                        return -1;
                    }
                    return defenceBlue[index].value;
            }

            return -1;
        }
    }
    #endregion
}

public class SAActon
{
    /// <summary>
    /// Values are passed as-is to tutorial terms. Total marks the count, so new entries go before
    /// it.
    /// </summary>
    public enum E_TYPE
    {
        None = 0,
        CutScene, // 컷씬
        PlayerKill, // 플레이어 킬
        MonterKill, // 몬스터 킬
        NormalAttack, // 일반공격
        ChargeSkill, // 차지스킬
        WeaponSkill, // 무기스킬
        CharSkill, // 캐릭스킬
        UseRocket, // 로켓사용
        GetItem, // 아이템 습득
        RepairAtenna, // 안테나 복구
        RepairDefence, // 방어시설 복구
        DestroyItemBox, // 아이템박스 파괴
        DestroyAtenna, // 안테나 손상
        DestroyDefence, // 방어시설 손상
        GetLikePoint, // 좋아요 획득
        InputLikePoint, // 좋아요 적용하기
        WeaponSelect, // 무기 선택했다?
        MoveRoom, // 방이동
        Clicked, // 클릭
        Lobby, // 로비진입
        InGame, // 인게임진입
        UserInfo, // 유저정보 눌림
        ArenaGrade, // 유저 랭크 체크
        CharMenu, // 캐릭터 메뉴
        CharLevelupMenu, // 캐릭터 레벨업 메뉴
        CostumeMenu, // 코스튬 메뉴
        WeaponMenu, // 무기 메뉴
        WeaponLevelUpMenu, // 무기 레벨업 메뉴
        Shop, // 상점 
        ModeSelect, // 전체 모드 선택 화면
        BattleSchool, // 배틀스쿨 모드 선택
        TeamBattle, // 팀전 모드 선택
        TeamMake, // 팀 만들기 화면
        Friend, // 친구 화면
        SettingRoom, // 방만들기 화면
        CharLevelUp, // 캐릭터 레벨업
        WeaponLevelUp, // 무기 레벨업
        CostumeLevelUp, // 코스튬 레벨업
        JoinRoom, // 방 참가
        NicknameInput, // 닉네임 입력 성공?
        Delay, // 딜레이
        Total
    }


    /// <summary>
    /// Forwards each action to the tutorial manager, which checks its terms against type, id and
    /// value.
    /// </summary>
    public static void Log(E_TYPE type, int id = 0, int value = 1)
    {
        GSingletonMono<SATutorialManager>.Inst.UpdateTerms(type, id, value);
    }
}

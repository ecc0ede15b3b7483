using System;
using Firebase.Analytics;


/// <summary>
/// 분석(Analytics) 정보 전송
/// </summary>
public class SAAnalytics
{
    /// <summary>
    /// UserID 설정(로그인)
    /// </summary>
    /// <param name="uid">UserID</param>
    public static void SetUserId(string uid)
    {
        FirebaseAnalytics.SetUserId(uid);
    }


    #region Orignal
    /// <summary>
    /// 사용자가 위치한 화면 정보(검색결과에 보이는 화면 별 지표 기준)
    /// </summary>
    /// <param name="screen">주요 카테고리 ex) Main, Shop</param>
    /// <param name="screenClass">세부 탭 ex) Main_Tutorial, Shop_Payment</param>
    public static void LogScreen(string screen, string screenClass)
    {
        FirebaseAnalytics.SetCurrentScreen(screen, screenClass);
    }


    /// <summary>
    /// 구매(Shop)
    /// </summary>
    /// <param name="itemID">물품 ID</param>
    public static void Buy(int itemID)
    {
        // Looks up the shop row so the event carries name, item type, price type and price along
        // with the ID.
        SACSVShop.S_Data csv = GSingleton<SACSVManager>.Inst.shop.GetData(itemID);
        Parameter[] parms =
        {
            new Parameter("ItemID", itemID),
            new Parameter("ItemName", csv.name.value),
            new Parameter("ItemType", csv.itemType.value.ToString()),
            new Parameter("PriceType", csv.priceType.value.ToString()),
            new Parameter("Price", csv.price.value),
        };
        FirebaseAnalytics.LogEvent("Buy", parms);
    }


    /// <summary>
    /// 캐릭터 레벨업
    /// </summary>
    /// <param name="id">식별ID</param>
    public static void CharLevelUp(int id)
    {
        // All level-up events share the name "LevelUp". Only the parameter name tells character,
        // weapon and costume apart.
        FirebaseAnalytics.LogEvent("LevelUp", "Char", id);
    }


    /// <summary>
    /// 무기 레벨업
    /// </summary>
    /// <param name="id">식별ID</param>
    public static void WeaponLevelUp(int id)
    {
        FirebaseAnalytics.LogEvent("LevelUp", "Weapon", id);
    }


    /// <summary>
    /// 코스튬 레벨업
    /// </summary>
    /// <param name="id">식별ID</param>
    public static void CostumeLevelUp(int id)
    {
        FirebaseAnalytics.LogEvent("LevelUp", "Costume", id);
    }


    /// <summary>
    /// 선택한 캐릭터 정보
    /// </summary>
    /// <param name="charId">캐릭터 식별ID</param>
    /// <param name="weaponId">무기 식별ID</param>
    /// <param name="costumeId">코스튬 식별ID</param>
    public static void SelectChar(int charId, int weaponId, int costumeId)
    {
        Parameter[] parms =
        {
            new Parameter("Char", charId),
            new Parameter("Weapon", weaponId),
            new Parameter("Costume", costumeId),
        };
        FirebaseAnalytics.LogEvent("SelectChar", parms);
    }


    /// <summary>
    /// 동영상 진입
    /// </summary>
    /// <param name="id">식별 ID</param>
    public static void OnAdLeavingApp(string id)
    {
        // Ad entry and rewarded views share the event name "Ad" and differ only by parameter name.
        FirebaseAnalytics.LogEvent("Ad", FirebaseAnalytics.ParameterAdNetworkClickID, id);
    }


    /// <summary>
    /// 동영상 시청 성공
    /// </summary>
    /// <param name="id">식별 ID</param>
    public static void AdNetworkView(string id)
    {
        FirebaseAnalytics.LogEvent("Ad", "Rewarded", id);
    }


    /// <summary>
    /// 매칭 시간 정보
    /// </summary>
    /// <param name="type">맵 식별 ID</param>
    /// <param name="winPoint">승리 점수</param>
    /// <param name="dtUTC">UTC 시작 시간(매칭 시작 시간. 매칭 성공/실패 상관없이)</param>
    /// <param name="duration">(매칭 시작 ~ 실제 경기 시작까지) 지속시간</param>
    public static void MatchingTime(SACSVMap.E_TYPE type, int winPoint, DateTime dtUTC, float duration)
    {
        // Map types other than Antenna and Blackout send an empty map name.
        string sType = string.Empty;
        switch (type)
        {
            case SACSVMap.E_TYPE.Antenna: sType = "TeamBattle"; break;
            case SACSVMap.E_TYPE.Blackout: sType = "BattleSchool"; break;
        }


        // Only the UTC hour (0–23) is sent, not the full start time.
        int h = dtUTC.Hour;
        Parameter[] parms =
        {
            new Parameter("MapName", sType),
            new Parameter("WinPoint", winPoint),
            new Parameter("UTC", h),
            new Parameter("Duration", duration),
        };
        FirebaseAnalytics.LogEvent("Matching", parms);
    }
    #endregion // Orignal
}

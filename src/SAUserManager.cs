/*=========================================================================
    
    SAUserManager.cs
    
  ========================================================================*/


using BestHTTP;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;




/// <summary>
/// Keeps the signed-in player's profile in memory and keeps the lobby labels, Photon player
/// properties and PlayerPrefs in step with it. The profile covers level, experience, nickname,
/// gold, cash, win points, owned characters, costumes and weapons with their pieces, box slots, the
/// daily box, attendance and shop state. Init restores local choices from PlayerPrefs, publishes
/// them to Photon and starts a once-a-second _InvokeHeartBeat timer; Destroy clears the profile,
/// tears down the other managers and cancels that timer. The timer sends HeartBeat2 requests whose
/// Event codes drive daily reset, game result, quest progress and new-event handling in
/// OnWebResponseHeatBeatCB. Gold and cash changes can animate through coroutines tracked in
/// m_hashGetItemFX, which ReleaseGetItemFX settles at once, while box, daily-box and attendance
/// countdowns are recomputed from the clock and CSV config on every read.
/// </summary>
public class SAUserManager : GSingletonMono<SAUserManager>
{
  /// <summary>
  /// One of the four box slots: the arena and box grade of the box it holds, whether its countdown
  /// has started and when that countdown ends. The outer class treats an arenaGrade of 0 as an
  /// empty slot.
  /// </summary>
  public class S_Box
  {
    GCryptValue<int> m_cvArenaGrade;
    GCryptValue<int> m_cvBoxGrade;
    GCryptValue<bool> m_cvIsOpen;
    /// <summary>
    /// End of the countdown, not its start: OpenBoxStart sets it to now plus the box grade's
    /// openTime minutes.
    /// </summary>
    GCryptValue<DateTime> m_cvOpenTime;

    public S_Box()
    {

    } // S_Box

    public int arenaGrade
    {
      get { return m_cvArenaGrade.value; }
      set { m_cvArenaGrade.value = value; }
    } // arenaGrade

    public int boxGrade
    {
      get { return m_cvBoxGrade.value; }
      set { m_cvBoxGrade.value = value; }
    } // boxGrade

    public bool isOpen
    {
      get { return m_cvIsOpen.value; }
      set { m_cvIsOpen.value = value; }
    } // isOpen

    public DateTime dtOpenTime
    {
      get { return m_cvOpenTime.value; }
      set { m_cvOpenTime.value = value; }
    } // dtOpenTime

    /// <summary>
    /// Fraction of the countdown already elapsed, 0 while not opened. It is the remaining seconds
    /// over the full openTime in seconds, clamped to 0..1 and subtracted from 1. With openTime 30
    /// and 600 s left, 600 / 1800 = 0.33 gives 0.67. Once dtOpenTime has passed the ratio is
    /// negative, clamps to 0, and the result is 1.
    /// </summary>
    public float progressTimeRate
    {
      get {
        if (isOpen)
        {
          SACSVBoxInfo.S_Data stData = GSingleton<SACSVManager>.Inst.boxInfo.GetData(boxGrade);
          return 1 - Mathf.Clamp01((float)(dtOpenTime - GDateTime.Now).TotalSeconds / (stData.openTime.value * 60f));
        } // if

        return 0f;
      }
    } // progressTimeRate

    /// <summary>
    /// Seconds left on the box, never below 0. When opened it is the time remaining to dtOpenTime
    /// rounded up, so 0.2 s left still reads 1. When not yet opened it is the full openTime less
    /// the player level's boxOpenDesc minutes: openTime 60 and boxOpenDesc 5 give 3600 - 300 =
    /// 3300.
    /// </summary>
    public int leftTime
    {
      get {
        SACSVBoxInfo.S_Data stData = GSingleton<SACSVManager>.Inst.boxInfo.GetData(boxGrade);
        int nTime = stData.openTime.value * 60;

        if (isOpen)
        {
          nTime = Mathf.CeilToInt((float)(dtOpenTime - GDateTime.Now).TotalSeconds);
        } // if
        else
        {
          // Reads the outer singleton's level, so the shown time of an unopened box shrinks as the
          // player levels up.
          SACSVUserLevel.S_Data stLevelData = GSingleton<SACSVManager>.Inst.userLevel.GetData(GSingletonMono<SAUserManager>.Inst.level);
          nTime -= stLevelData.boxOpenDesc.value * 60;
        } // else

        return Mathf.Max(0, nTime);
      }
    } // leftTime
  } // S_Box




  /// <summary>
  /// Daily star-box state: the gauge progress and the moment the box was last opened. The reward
  /// flag and the next reset time are derived from these on each read.
  /// </summary>
  public class S_DailyBox
  {
    GCryptValue<int> m_cvProgress;
    /// <summary>
    /// Stored as a local-clock time and converted to UTC before every comparison.
    /// </summary>
    public DateTime tmOpenBox;



    public S_DailyBox()
    {
      
    } // S_DailyBox

    /// <summary>
    /// The setter caps at DAILY_BOX_OPEN_GAUGE, so with a gauge of 10 an assignment of 13 stores
    /// 10. There is no lower bound.
    /// </summary>
    public int progress
    {
      get
      { 
        return m_cvProgress.value; 
      } // get

      set
      {
		m_cvProgress.value = Mathf.Min(value, (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_OPEN_GAUGE));
      } // set
    } // progress

    /// <summary>
    /// True only when the last open lies within 24 hours before the upcoming reset, that is, after
    /// the previous reset. With the next reset at 20:00 UTC today, an open at 19:00 yesterday is 25
    /// hours back and yields false. An open at 21:00 yesterday is 23 hours back and yields true.
    /// </summary>
    public bool isRewarded
    {
      get {
        DateTime dtNow = GDateTime.Now.ToUniversalTime();
        DateTime dtPrev = tmOpenBox.ToUniversalTime();
        DateTime dtReset = resetUTC;

        // 초기화 시간 보다 보상 시간이 이전이면 보상하지 않은 것
        if ((24 * 60 * 60) < (dtReset - dtPrev).TotalSeconds)
        {
          return false;
        } // if

        if (dtReset <= dtNow)
        {
          return false;
        } // if

        return true;
      } // get

      // The assigned value is ignored. Any assignment, false included, stamps tmOpenBox with
      // GDateTime.Now and so reads as rewarded until the next reset.
      set {
        tmOpenBox = GDateTime.Now;
      } // set
    } // isRewarded

    /// <summary>
    /// Next daily reset in UTC, built from today's UTC date and the configured hour and pushed one
    /// day ahead once that time is reached.
    /// </summary>
    public DateTime resetUTC
    {
      get {
        DateTime dtNow = GDateTime.Now.ToUniversalTime();
        
        // The config value is a local hour nine hours ahead of UTC, and subtracting 9 converts it:
        // 5 becomes -4 and then 20 UTC, and 12 becomes 3 UTC. The resulting hour must land in
        // 0..23, or the DateTime constructor throws.
        int nHour = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_RESET) - 9;
        int nMinute = 0;
        int nSecond = 0;
            
        // Hour 0 (a reset at 09 KST) stays 0: 24 is no hour of a DateTime. As SAQuestManager.resetUTC.
        if (0 > nHour)
        {
          nHour += 24;    // 한국시간 09에 초기화 될 경우를 대비해서 징검다리로 사용함
        } // if

        DateTime dtResetUTC = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day, nHour, nMinute, nSecond);

        // Equality counts as passed, so at the exact reset instant the next day's reset is
        // returned. This one-step jump is what _InvokeHeartBeat detects as a daily reset.
        if (dtNow >= dtResetUTC)
        {
          // 다음 초기화 시간
          dtResetUTC = dtResetUTC.AddDays(1);  
        } // if

        return dtResetUTC;
      } // get
    } // resetUTC

    /// <summary>
    /// Seconds from now until resetUTC, as a float.
    /// </summary>
    public float leftRestTime
    {
      get 
       {
        return (float)(resetUTC - GDateTime.Now.ToUniversalTime()).TotalSeconds;
       }
     } // leftRestTime
  } // S_DailyBox




  /// <summary>
  /// One daily shop offer slot as built by SetShopPiece: item kind, item id and whether it has been
  /// bought.
  /// </summary>
  public class S_ShopPiece
  {
    GCryptValue<NetBase.E_ITEM> m_cvType;
    GCryptValue<int> m_cvID;
    GCryptValue<bool> m_cvBuyComplete;



    public S_ShopPiece()
    {

    } // S_ShopPiece

    public NetBase.E_ITEM type
    {
      get { return m_cvType.value; }
      set { m_cvType.value = value; }
    } // type

    public int id
    {
      get { return m_cvID.value; }
      set { m_cvID.value = value; }
    } // id

    public bool buyComplete
    {
      get { return m_cvBuyComplete.value; }
      set { m_cvBuyComplete.value = value; }
    } // buyComplete
  } // S_ShopPiece
  

  
  
  /// <summary>
  /// Attendance state: the cycle and count of attended days, the reward returned with the last
  /// attend acknowledgement, and the time attendance was last reset, which leftTime counts from.
  /// </summary>
  public class S_Attend
  {
    GCryptValue<int> m_cvAttendCycle;
    GCryptValue<int> m_cvAttendCount;
    DateTime m_dtResetTime;
    NetBase.BoxRewards m_attendReward;
    NetBase.S_Attend m_stAttend;


    public S_Attend()
    {

    } // S_Attend

    public int attendCycle
    {
      get {
        return m_cvAttendCycle.value;
      } // get
    } // attendCycle

    public int attendCount
    {
      get {
        return m_cvAttendCount.value;
      } // get
    } // attendCount



    /// <summary>
    /// Write-only; takes a fresh attend acknowledgement. The reset time is stamped locally rather
    /// than read from the ack: GDateTime.Now when a web server URL is configured, the device clock
    /// otherwise.
    /// </summary>
    public NetBase.Attend.Ack ack
    {
      set {
        if (!string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
        {
          m_dtResetTime = GDateTime.Now;
        } // if
        else
        {
          m_dtResetTime = DateTime.Now;
        } // else

        m_attendReward = value.AbortReward;
        
        // Count and cycle from the ack overwrite the local values outright.
        m_cvAttendCount.value = value.AttendCount;
        m_cvAttendCycle.value = value.AttendCycle;
      } // set
    } // ack

    /// <summary>
    /// Write-only; restores attendance from a server snapshot, taking the reset time from its Tm
    /// field instead of the clock.
    /// </summary>
    public NetBase.S_Attend attend
    {
      set {
        m_cvAttendCount.value = value.Cnt;
        m_cvAttendCycle.value = value.Cycle;
        m_dtResetTime = value.Tm;
      } // set
    } // attend

    public NetBase.BoxRewards rewards
    {
      get {
        return m_attendReward;
      } // get
    } // rewards

    public DateTime resetTime
    {
      get {
        return m_dtResetTime;
      } // get
    } // resetTime

    /// <summary>
    /// Seconds until the DAILY_BOX_RESET hour on the day after resetTime's date. With resetTime on
    /// day D at 15:00 and a config of 5, the target is 05:00 on day D+1, so at 23:00 on day D this
    /// returns 21600. It is not clamped and goes negative after that moment. Both branches compute
    /// the same thing against the same clock choice as ack.
    /// </summary>
    public int leftTime
    {
      get {
        if (!string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
        {
          DateTime dtReset = resetTime;
          int nResetTime = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_RESET);
          DateTime dtNext = new DateTime(dtReset.Year, dtReset.Month, dtReset.Day, nResetTime, 0, 0).AddDays(1);
          int nTime = (int)(dtNext - GDateTime.Now).TotalSeconds;
          return nTime;
        } // if
        else
        {
          DateTime dtReset = resetTime;
          int nResetTime = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_RESET);
          DateTime dtNext = new DateTime(dtReset.Year, dtReset.Month, dtReset.Day, nResetTime, 0, 0).AddDays(1);
          int nTime = (int)(dtNext - DateTime.Now).TotalSeconds;
          return nTime;
        } // else
      } // get
    } // leftTime
  } // S_Attend




  /// <summary>
  /// Auto-target mode, persisted through autoTargetType as its int value under "Auto_Target_Type".
  /// </summary>
  public enum E_AUTO_TARGET
  {
    Enemy,
    Object,
    Total
  } // E_AUTO_TARGET

/// <summary>
/// An animated gold or cash credit still in progress. amount starts at the full delta, and the
/// coroutine subtracts what it has already applied. At any moment it therefore holds the part not
/// yet added, which ReleaseGetItemFX credits when it stops the coroutine early.
/// </summary>
private class S_GetItemFX
{
    public int index;
    GCryptValue<int> m_cvAmount;
    public Coroutine coroutine;

    public bool isGold;
    public int amount
    {
      get { return m_cvAmount.value; }
      set { m_cvAmount.value = value; }
    } // amount
} // S_GetItemFX

  /// <summary>
  /// Heartbeats answered without the awaited event while a daily-reset, game-result or quest
  /// request is pending. Each pending request is dropped on its sixth such miss.
  /// </summary>
  private int m_nReqDailyResetCount = 0;
  private int m_nReqGameResultCount = 0;
  private int m_nReqQuestCount = 0;
  /// <summary>
  /// Idle timer ticks since the last heartbeat request; a request goes out once this has reached
  /// 10.
  /// </summary>
  private int m_nHeatBeatTimeCount = 0;

  /// <summary>
  /// The resetUTC seen on the previous timer tick; a different value means a reset boundary was
  /// crossed. It starts as the default DateTime, so the first connected tick after Init always
  /// flags a daily reset request.
  /// </summary>
  DateTime m_dtReqDailyReset = new DateTime();

  /// <summary>
  /// Set when a reset boundary is crossed, and cleared when the server reports event 2 or after six
  /// heartbeats without it.
  /// </summary>
  public bool isReqDailyReset { get; set; }

  /// <summary>
  /// Three states. null until decided, false when a heartbeat found the lobby idle, and true when a
  /// daily reset arrives while it is false. Only while null does a daily reset request attendance
  /// directly.
  /// </summary>
  public bool? isAttend { get; set; }

  public DateTime dtCreateAccount;



  GCryptValue<int> m_cvLevel;
  /// <summary>
  /// The setter is private, so level only changes through exp.
  /// </summary>
  public int level
  {
    get { return m_cvLevel.value; }
    private set { m_cvLevel.value = value; }
  } // level

  GCryptValue<int> m_cvExp;
  public int exp
  {
    get { return m_cvExp.value; }
    // Recomputes level from the current level and the new total through the userLevel table, or
    // resets it to 1 for zero or negative exp. The result is then published as the "UL" player
    // property.
    set {
      m_cvExp.value = value;

      if (0 < value)
      {
        level = GSingleton<SACSVManager>.Inst.userLevel.GetLevel(level, value);
      } // if
      else
      {
        level = 1;
      }

      GSingletonPun<GPhotonManager>.Inst.SetPlayerProperties("UL", level);
    } // set
  } // exp

  GCryptValue<string> m_cvNickName;

  public string nickName
  {
    get { return m_cvNickName.value; }
    // An unchanged value is skipped, so Photon's nickname is only written on a real change.
    set {
      if (!m_cvNickName.value.Equals(value))
      {
        m_cvNickName.value = value;             
        GSingletonPun<GPhotonManager>.Inst.nickName = value;
      } // if         
    } // set
  } // nickName

  GCryptValue<int> m_cvGold;
  /// <summary>
  /// Read-only. Gold changes through SetInfo, UpdateGold and ReleaseGetItemFX, which also keep the
  /// lobby label current.
  /// </summary>
  public int gold
  {
    get { return m_cvGold.value; }
  } // gold

  GCryptValue<int> m_cvCash;
  public int cash
  {
    get { return m_cvCash.value; }
  } // cash

  GCryptValue<int> m_cvWinPoint;
  public int winPoint
  {
    get { return m_cvWinPoint.value; }
    // Clamped at 0: with 120 points, an assignment of -30 after a loss stores 0. The setter also
    // raises mostWinPoint when the new value exceeds it and republishes the derived arenaGrade as
    // "AG".
    set {
      m_cvWinPoint.value = Mathf.Max(0, value);
      // 최고 승점
      if (mostWinPoint < m_cvWinPoint.value)
      {
        mostWinPoint = m_cvWinPoint.value;           
      } // if

      GSingletonPun<GPhotonManager>.Inst.SetPlayerProperties("AG", arenaGrade);
    } // set
  } // winPoint

  GCryptValue<int> m_cvWinCount;
  public int winCount
  {
    get { return m_cvWinCount.value; }
    set { m_cvWinCount.value = value; }
  } // winCount

  GCryptValue<int> m_cvMostWinPoint;
  public int mostWinPoint
  {
    get { return m_cvMostWinPoint.value; }
    set { m_cvMostWinPoint.value = value; }
  } // mostWinPoint

  GCryptValue<float> m_cvAvgRank;
  public float avgRank
  {
    get { return m_cvAvgRank.value; }
    set { m_cvAvgRank.value = value; }
  } // avgRank

  GCryptValue<int> m_cvAdOpenBoxLimit;
  public int adOpenBoxLimit 
  {
    get { return m_cvAdOpenBoxLimit.value; }
    set { m_cvAdOpenBoxLimit.value = value; }
  } // adOpenBoxLimit

  GCryptValue<int> m_cvDailyGoldReward;
  /// <summary>
  /// Capped at BLACKOUT_GOLD_REWARD_LIMIT; the daily reset in OnWebResponseHeatBeatCB sets it back
  /// to 0.
  /// </summary>
  public int dailyGoldReward 
  {
    get { return m_cvDailyGoldReward.value; }
    set {
			m_cvDailyGoldReward.value = Mathf.Min(value, (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.BLACKOUT_GOLD_REWARD_LIMIT));
    } // set
  } // dailyGoldReward

  GCryptValue<int> m_cvTeamGoldRewardCount;
  public int teamGoldRewardCount 
  {
    get { return m_cvTeamGoldRewardCount.value; }
    // Capped at TEAM_BATTLE_WIN_REWARD_GOLD_LIMIT and, like dailyGoldReward, zeroed on a daily
    // reset.
    set {
			m_cvTeamGoldRewardCount.value = Mathf.Min(value, (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.TEAM_BATTLE_WIN_REWARD_GOLD_LIMIT));
    } // set
  } // teamGoldRewardCount

  // 탈주했을 때 받는 보상
  NetBase.BoxRewards m_stAbortReward;
  /// <summary>
  /// Returns null both when nothing is stored and when the stored reward has Grade 0, so a single
  /// null check covers both.
  /// </summary>
  public NetBase.BoxRewards abortReward
  {
    get
    {
      if((m_stAbortReward != null) && (m_stAbortReward.Grade != 0))
      {
        return m_stAbortReward;
      }
      return null;
    }
    set
    {
      m_stAbortReward = value;
    }
  } // abortReward

  public S_DailyBox dailyBox
  {
    get {
      return m_dailyBox;
    } // get
  } // dailyBox

  /// <summary>
  /// Returns the S_Attend instance held in m_attendReward.
  /// </summary>
  public S_Attend attend
  {
    get {
      return m_attendReward;
    } // get
  } // attend
  
  GCryptValue<int> m_cvCharID;
  
  public int charID
  {
    get {
      return m_cvCharID.value;
    } // get

    set {
      m_cvCharID.value = value;
    } // set
  } // charID

  GCryptValue<int> m_cvWeaponID;

  public int weaponID
  {
    get {
      return m_cvWeaponID.value;
    } // get

    set {
      m_cvWeaponID.value = value;
    } // set
  } // weaponID



  /// <summary>
  /// Per-id levels, piece counts and not-yet-seen ids for characters; costumes and weapons below
  /// use the same three-part layout. A missing character or weapon level reads as 1 if any pieces
  /// are owned and 0 otherwise, while a missing costume level always reads as 0.
  /// </summary>
  Dictionary<int, GCryptValue<int>> m_hashCharLevel = new Dictionary<int, GCryptValue<int>>();     
  Dictionary<int, GCryptValue<int>> m_hashCharPieceAmount = new Dictionary<int, GCryptValue<int>>();
  List<int> m_listCharNewItem = new List<int>();

  Dictionary<int, GCryptValue<int>> m_hashCostumeLevel = new Dictionary<int, GCryptValue<int>>();     
  Dictionary<int, GCryptValue<int>> m_hashCostumePieceAmount = new Dictionary<int, GCryptValue<int>>();
  List<int> m_listCostumeNewItem = new List<int>();

  Dictionary<int, GCryptValue<int>> m_hashWeaponLevel = new Dictionary<int, GCryptValue<int>>();     
  Dictionary<int, GCryptValue<int>> m_hashWeaponPieceAmount = new Dictionary<int, GCryptValue<int>>();
  List<int> m_listWeaponNewItem = new List<int>();

  E_AUTO_TARGET m_eAutoTargetType;

  /// <summary>
  /// Four box slots. Entries stay null until first filled and are reused afterwards, with
  /// arenaGrade 0 marking an emptied slot.
  /// </summary>
  S_Box[] m_boxSlot = new S_Box[4];
  S_DailyBox m_dailyBox = new S_DailyBox();
  S_Attend m_attendReward = new S_Attend();
  
  /// <summary>
  /// Character id to selected costume id, saved to and loaded from the PlayerPrefs key
  /// "CostumeList" as JSON.
  /// </summary>
  Dictionary<int, int> m_hashSelectCostume = new Dictionary<int, int>();

  bool m_IsAutoTarget = true;

  /// <summary>
  /// Package index to per-group purchase counts. It stays null until SetPackageBuyCount first runs,
  /// so GetPackageBuyCount and IncreasePackageBuyCount need that call first.
  /// </summary>
  Dictionary<int, List<int>> m_hashBuyCount;
  
  /// <summary>
  /// Last key handed to an animated credit; ReleaseGetItemFX sets it back to 0.
  /// </summary>
  private int m_nCoroutineIndex = 0;
  
  Dictionary<int, S_ShopPiece> m_hashShopPiece = new Dictionary<int, S_ShopPiece>();
    
  List<SAUIGetItemFX> m_listUIGetItemFX = new List<SAUIGetItemFX>();
  /// <summary>
  /// Animated credits still running, keyed by m_nCoroutineIndex. Each coroutine removes its own
  /// entry when it finishes.
  /// </summary>
  Dictionary<int, S_GetItemFX> m_hashGetItemFX = new Dictionary<int, S_GetItemFX>();



  #region base api
  /// <summary>
  /// Routes GDateTime's speed-hack callback to OnSpeedHackCB, which disconnects.
  /// </summary>
  public override void Awake()
  {
    base.Awake();
    GSingletonMono<GDateTime>.Inst.callbackSpeedHack = OnSpeedHackCB;              
  } // Awake



  /// <summary>
  /// The resume callback is installed only when a web server URL is configured. OnDisable clears
  /// the static callback again.
  /// </summary>
  void OnEnable()
  {   
    if (!string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
    {
      GDateTime.callbackResume = OnResumeRequestTimeCB;
    } // if
  } // OnEnable

  void OnDisable()
  {
    GDateTime.callbackResume = null;
  } // OnDisable
  #endregion // base api

     
  #region api
  /// <summary>
  /// Clears the profile. ReleaseGetItemFX(0, 0) first settles any running animations, then forces
  /// gold, cash and their labels to 0. exp = 1 routes level through the userLevel table, and the
  /// exp, nickname and winPoint assignments push the cleared values to Photon. After that the
  /// dependent managers and the web layer are torn down and the heartbeat timer is cancelled.
  /// </summary>
  public void Destroy()
  {      
    ReleaseGetItemFX(0, 0);

    exp = 1;
    nickName = string.Empty;
    winPoint = 0;
    
    charID = 0;
    weaponID = 0;

    m_hashCharLevel.Clear ();
    m_hashCharPieceAmount.Clear ();
    m_listCharNewItem.Clear();

    m_hashCostumeLevel.Clear ();
    m_hashCostumePieceAmount.Clear ();
    m_listCostumeNewItem.Clear();

    m_hashWeaponLevel.Clear ();
    m_hashWeaponPieceAmount.Clear ();  
    m_listWeaponNewItem.Clear();

    m_hashSelectCostume.Clear ();

    m_hashShopPiece.Clear ();

    SAUIAnnouncement.Flush();
    GSingletonMono<SAMailManager>.Inst.Destroy();
    GSingletonMono<SAFriendManager>.Inst.Destroy();
    GSingletonMono<SATutorialManager>.Inst.Destroy();
    GSingletonMono<SAPlayFuncManager>.Inst.Reset();
    GSingletonMono<SAUIManager>.Inst.Destroy();
    GSingletonMono<SAWebSocketManager>.Inst.Destroy();
    GSingletonMono<SARankManager>.Inst.Destroy();
    SAWeb.Reset();
    CancelInvoke("_InvokeHeartBeat");
  } // Destroy

  /// <summary>
  /// Restores local choices and starts the heartbeat. The stored character, weapon and costumes are
  /// checked against owned levels, so level and piece data must already be loaded. Otherwise
  /// GetCharLevel and GetWeaponLevel return 0, and the selection falls back to character 1 and
  /// weapon 1001.
  /// </summary>
  public void Init()
  {
    isReqDailyReset = false;
    isAttend = null;

    m_nReqDailyResetCount = 0;
    m_nReqGameResultCount = 0;
    m_nReqQuestCount = 0;

    m_nHeatBeatTimeCount = 0;
    
    m_dtReqDailyReset = new DateTime();

    // Absent keys give character 1, weapon 1001, auto-target on and the first auto-target mode.
    charID = PlayerPrefs.GetInt("CharID", 1);
    weaponID = PlayerPrefs.GetInt("Weapon", 1001);
    m_IsAutoTarget = PlayerPrefs.GetInt("Auto_Target", 1) == 1 ? true : false;
    m_eAutoTargetType = (E_AUTO_TARGET)PlayerPrefs.GetInt("Auto_Target_Type", 0);

    // A CostumeList string that fails to deserialize is dropped silently, leaving the current
    // selections in place.
    try
    {
      string szCostume = PlayerPrefs.GetString("CostumeList", String.Empty);

      if(!String.IsNullOrEmpty(szCostume))
      {
        Dictionary<int, int> hashDictionary = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<int, int>>(szCostume);

        if(hashDictionary != null)
        {
          m_hashSelectCostume = hashDictionary;
        } // if
      } // if

    }
    catch (Exception)
    {
    }


    // Level 0 means not owned, so the saved choice is replaced with the defaults.
    if (0 >= GetCharLevel (charID))
    {
      charID = 1;
    } // if

    if (0 >= GetWeaponLevel (weaponID))
    {
      weaponID = 1001;
    } // if


    // Unowned costume selections are collected first and removed afterwards, because removing from
    // a Dictionary while enumerating it throws.
    List<int> listUnusableCharID = new List<int> ();

    foreach (KeyValuePair<int, int> kv in m_hashSelectCostume)
    {
      if (0 >= GetCostumeLevel (kv.Value))
      {
        listUnusableCharID.Add (kv.Key);
      } // if
    } // foreach


    if (0 < listUnusableCharID.Count)
    {
      for (int i = 0, max = listUnusableCharID.Count; i < max; i++)
      {
        m_hashSelectCostume.Remove (listUnusableCharID [i]);
      } // for

      listUnusableCharID.Clear ();
    } // if



    // Runs after validation, so Photon only receives owned choices.
    SetPlayerProperties();

    // First tick after 1 second, then one tick every second until CancelInvoke in Destroy.
    InvokeRepeating("_InvokeHeartBeat", 1, 1);
  } // Init

  /// <summary>
  /// Runs every second. It sends HeartBeat2 at once when a daily reset, quest or game result
  /// request is pending. When idle it sends on every 11th tick: the counter climbs 0..10 over ten
  /// ticks, and the eleventh sends and resets it. During a match (play manager enabled, result
  /// screen hidden) nothing is sent, but the reset boundary is still tracked.
  /// </summary>
  private void _InvokeHeartBeat()
  {      
    // While the web layer is down, even the reset boundary check is skipped; it catches up on the
    // next connected tick.
    if (SAWeb.DISCONNECT || !GSingletonMono<SAWebSocketManager>.Inst.connected)
    {
      return;
    } // if

    // resetUTC jumps forward a day when the reset time passes, so a changed value means a reset
    // just happened. The compare has to come before the store below.
    if (m_dtReqDailyReset != m_dailyBox.resetUTC)
    {
      isReqDailyReset = true;
    } // if

    m_dtReqDailyReset = m_dailyBox.resetUTC;
    
    if (!GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResult>().isShow && GSingletonMono<SAPlayManager>.Inst.enabled)         
    {    
      return;
    } // if    

    if (10 <= m_nHeatBeatTimeCount || isReqDailyReset || GSingletonMono<SAQuestManager>.Inst.isReq || GSingletonMono<SAPlayManager>.Inst.isReqGameResult)
    {      
      if (GSingletonMono<SAWebSocketManager>.Inst.connected)
      {
        SAWeb.Request<NetBase.HeartBeat2.Req>(OnWebResponseHeatBeatCB, new NetBase.HeartBeat2.Req());
        m_nHeatBeatTimeCount = 0;        
      } // if
    } // if
    else
    {
      ++m_nHeatBeatTimeCount;
    } 
  } // _InvokeHeartBeat

  /// <summary>
  /// Linear search of an ack's event codes; a null array counts as no events.
  /// </summary>
  private bool _FindHeatBeatEvent(int[] evt, int data)
  {
    if (evt != null)
    {
      for (int i = 0; i < evt.Length; ++i)
      {
        if (evt [i] == data)
        {
          return true;
        } // if
      } // for
    } // if

    return false;
  } // _FindHeatBeatEvent

  /// <summary>
  /// Handles the HeartBeat2 reply. On success each Event code is checked on its own: 2 applies the
  /// daily reset, 1 delivers the game result reward, 3 updates quest progress and 4 sets a new
  /// event. For 2, 1 and 3, a pending request whose event is absent counts one miss. Server, web
  /// and JSON errors disconnect with the request URI, and redirects are ignored.
  /// </summary>
  public void OnWebResponseHeatBeatCB(HTTPRequest req, HTTPResponse resp)
  {
    NetBase.HeartBeat2.Ack stAck = null;

    switch (SAWeb.Response<NetBase.HeartBeat2.Ack>(req, resp, out stAck))
    {
      case SAWeb.E_RESPONSE.Success:
        {
          // 일일 초기화
          if (_FindHeatBeatEvent(stAck.Event, 2))
          {
            m_nReqDailyResetCount = 0;
            isReqDailyReset = false;

            // The daily shop offers are replaced wholesale by the server's list, and the shop and
            // quest badges are flagged for recount.
            SetShopPiece(stAck.DailyReset.Goods);
            GSingletonMono<SAItemCountManager>.Inst.HasSeenFreeItem = false;
                
            GSingletonMono<SAItemCountManager>.Inst.updateFlags |= (SAItemCountManager.E_FLAG.Shop | SAItemCountManager.E_FLAG.QuestCount);
            
            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().UpdateList();
            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Shop);
            
            GSingletonMono<SAQuestManager>.Inst.id = stAck.DailyReset.DailyQuest.Id;
            GSingletonMono<SAQuestManager>.Inst.targetID = stAck.DailyReset.DailyQuest.SId;
            GSingletonMono<SAQuestManager>.Inst.progress = stAck.DailyReset.DailyQuest.Cnt;
            
            // Changing the quest is allowed only when C is 0.
            GSingletonMono<SAQuestManager>.Inst.enableChange = (stAck.DailyReset.DailyQuest.C == 0) ? true : false;
            GSingletonMono<SAQuestManager>.Inst.recv = stAck.DailyReset.DailyQuest.Recv;
            GSingletonMono<SAQuestManager>.Inst.recvCount = stAck.DailyReset.DailyQuest.RecvCnt;
                                                
            // A quest already received cannot be rewarded again; otherwise the reward unlocks once
            // progress reaches targetCount.
            if (0 == GSingletonMono<SAQuestManager>.Inst.recv)
            {
              GSingletonMono<SAQuestManager>.Inst.enableReward = GSingletonMono<SAQuestManager>.Inst.targetCount <= GSingletonMono<SAQuestManager>.Inst.progress;
            } // if
            else
            {
              GSingletonMono<SAQuestManager>.Inst.enableReward = false;
            } // else

            dailyGoldReward = 0;          
            teamGoldRewardCount = 0;

            GSingletonMono<SAFriendManager>.Inst.deleteCount = 0;

            if (GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().isShow)
            {
              GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().UpdateList(SAUIFriendItem.E_TYPE.Friend);
            } // if

            // 보상을 받지 않은 상태면 초기화할 필요 없다.
            if (!dailyBox.isRewarded && (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_OPEN_GAUGE) <= dailyBox.progress)
            {
              // A full gauge that was never claimed is emptied; a gauge below the threshold
              // carries over into the new day.
              dailyBox.progress = 0;
            } // if

            if (GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().isShow)
            {
              GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().SetDailyBoxData();
            } // if

            if (GSingletonMono<GUIManager>.Inst.Get<SAUIDailyGoldReward>().isShow)
            {
              GSingletonMono<GUIManager>.Inst.Get<SAUIDailyGoldReward>().UpdateGoldReward();
            } // if
                        
            // The daily count behind adOpenBoxLimit starts again from 0.
            adOpenBoxLimit = 0;

            if (!isAttend.HasValue)
            {        
              GSingletonMono<GUIManager>.Inst.Get<SAUILobbyAttend>().RequestAttendOnDayPass(false);                       
            } // if
            else
            {
              isAttend = true;
            } // if
          } // if
          else
          {   
            // With no reset in this reply, a heartbeat taken while the lobby is idle sets isAttend
            // to false. Idle means a nickname is set, no box-open or level-up popup is showing,
            // the team has fewer than 2 members and no match is being entered. The next daily
            // reset then sets it to true instead of requesting attendance.
            if (!string.IsNullOrEmpty(nickName) && 
                !GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().isShow && 
                !GSingletonMono<GUIManager>.Inst.Get<SAUILevelUpFX>().isShow && 
                2 > GSingletonMono<SAFriendManager>.Inst.teamCount && 
                0 == GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime)
            {          
              isAttend = false;
            } // if
            
                  
            if (isReqDailyReset)
            {
              ++m_nReqDailyResetCount;
              
              // The request is cleared on the sixth miss: counts 1 to 5 keep it pending, and 6
              // drops it. The game-result and quest branches below use the same limit.
              if (5 < m_nReqDailyResetCount)
              {              
                m_nReqDailyResetCount = 0;
                isReqDailyReset = false;
              } // if
            } // if
          } // else
          
          // 게임 종료 보상
          if (_FindHeatBeatEvent(stAck.Event, 1))
          {
            m_nReqGameResultCount = 0;
            GSingletonMono<SAPlayManager>.Inst.isReqGameResult = false;
            // The reward is handed to the result screen, and the pending flag above is cleared so
            // the timer stops asking.
            GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResult>().recvData = stAck.Reward;
          } // if
          else if(GSingletonMono<SAPlayManager>.Inst.isReqGameResult)
          {
            ++m_nReqGameResultCount;
            
            if (5 < m_nReqGameResultCount)
            {              
              m_nReqGameResultCount = 0;
              GSingletonMono<SAPlayManager>.Inst.isReqGameResult = false;
            } // if
          } // else

          // 퀘스트 진행도
          if (_FindHeatBeatEvent(stAck.Event, 3))
          {
            m_nReqQuestCount = 0;
            GSingletonMono<SAQuestManager>.Inst.isReq = false;

            // Progress is applied only if the local quest is still the one the server reports, so
            // a reply for an earlier quest is ignored.
            if (GSingletonMono<SAQuestManager>.Inst.id == stAck.DailyQuest.Id)
            {
              GSingletonMono<SAQuestManager>.Inst.UpdateProgress(stAck.DailyQuest.Cnt);
            } // if
          } // if
          else if (GSingletonMono<SAQuestManager>.Inst.isReq)
          {
            ++m_nReqQuestCount;
                        
            if (5 < m_nReqQuestCount)
            {              
              m_nReqQuestCount = 0;
              GSingletonMono<SAQuestManager>.Inst.isReq = false;
            } // if
          } // else

          if (_FindHeatBeatEvent(stAck.Event, 4))
          {
            GSingletonMono<SAEventManager>.Inst.SetEvent (stAck.NewEvent);
          } // if
        } // block
        break;

      // Server-side failures end the session the same way as the web and JSON failures below.
      case SAWeb.E_RESPONSE.Server:    
        { 
          SAWeb.Disconnect(req.Uri.ToString()); 
        } // block
        break;

      case SAWeb.E_RESPONSE.Web:
      case SAWeb.E_RESPONSE.Json:
        { 
          SAWeb.Disconnect(req.Uri.ToString());
        } // block
        break;

      case SAWeb.E_RESPONSE.Redirects:
        break;
    } // switch
  } // OnWebResponseHeatBeatCB



  /// <summary>
  /// Writes the same three keys Init reads. PlayerPrefs.Save flushes them to storage immediately.
  /// </summary>
  public void Save()
  {     
    PlayerPrefs.SetInt("CharID", charID);
    PlayerPrefs.SetInt("Weapon", weaponID);
    PlayerPrefs.SetString("CostumeList", Newtonsoft.Json.JsonConvert.SerializeObject(m_hashSelectCostume));
    
    PlayerPrefs.Save();
  } // Save
  

  /// <summary>
  /// Publishes the character, weapon and selected costume ids with their levels under short
  /// property keys. A character with no chosen costume publishes costume id 0 with its level
  /// lookup.
  /// </summary>
  public void SetPlayerProperties()
  {      
    GSingletonPun<GPhotonManager>.Inst.SetPlayerProperties("CRI", charID);
    GSingletonPun<GPhotonManager>.Inst.SetPlayerProperties("CRL", GetCharLevel(charID));
    GSingletonPun<GPhotonManager>.Inst.SetPlayerProperties("WPI", weaponID);
    GSingletonPun<GPhotonManager>.Inst.SetPlayerProperties("WPL", GetWeaponLevel(weaponID));      
    int nCostumeID = GetSelectCostume (charID);
    GSingletonPun<GPhotonManager>.Inst.SetPlayerProperties("CTI", nCostumeID);
    GSingletonPun<GPhotonManager>.Inst.SetPlayerProperties("CTL", GetCostumeLevel(nCostumeID));
	} // SetPlayerProperties



  /// <summary>
  /// Stops every gold and cash animation at once. Visible popups are hidden and dropped, and each
  /// running coroutine is stopped with its unapplied remainder credited. A +500 gold animation that
  /// has applied 320 holds amount 180, so stopping it adds the 180. A gold or cash argument of -1,
  /// the default, leaves that currency alone; any other value then overwrites it and its label.
  /// </summary>
  public void ReleaseGetItemFX(int gold = -1, int cash = -1)
  {
    if(0 < m_listUIGetItemFX.Count)
    {
      for(int i = 0, max = m_listUIGetItemFX.Count; i < max; i++)
      {
        if(m_listUIGetItemFX[i].isShow)
        {
          m_listUIGetItemFX[i].Show(false, GUIBase.E_POPUP_TYPE.Fixed);
        } // if
      } // for

      m_listUIGetItemFX.Clear();
    } // if

    if(0 < m_hashGetItemFX.Count)
    {
      foreach(KeyValuePair<int, S_GetItemFX> item in m_hashGetItemFX)
      {
        StopCoroutine(item.Value.coroutine);

        if (item.Value.isGold)
        {
          m_cvGold.value += item.Value.amount;
        } // if
        else
        {
          m_cvCash.value += item.Value.amount;
        } // else
      } // foreach

      // Stopped coroutines no longer remove their own entries, so the table is emptied here.
      m_hashGetItemFX.Clear();
    } // if
  
    m_nCoroutineIndex = 0;

    if(gold != -1)
    {
			m_cvGold.value = gold;
			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().uiLabelGold.text = string.Format("{0:N0}", gold);
    } // if
      
    if(cash != -1)
    {
			m_cvCash.value = cash;
			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().uiLabelCash.text = string.Format("{0:N0}", cash);
    } // if
  } // ReleaseGetItemFX

  /// <summary>
  /// Prunes popups that are no longer shown before adding the new one, walking backwards so
  /// RemoveAt does not shift entries not yet visited.
  /// </summary>
  private void _AddUiGetItemFX(SAUIGetItemFX uiGetItemFX)
  {
    int nRemoveIndex = m_listUIGetItemFX.Count;

    while(0 < nRemoveIndex)
    {
      SAUIGetItemFX ui = m_listUIGetItemFX[--nRemoveIndex];

      if(!ui.isShow)
      {
        m_listUIGetItemFX.RemoveAt(nRemoveIndex);
      } // if
    } // while

    m_listUIGetItemFX.Add(uiGetItemFX);
  } // _AddUiGetItemFX

  /// <summary>
  /// Overwrites both currencies with the given values and refreshes their labels with thousands
  /// separators. Animations still running keep adding their per-frame amounts on top.
  /// </summary>
  public void SetInfo(int gold, int cash)
  {
    m_cvGold.value = gold;
    GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().uiLabelGold.text = string.Format("{0:N0}", gold);

    m_cvCash.value = cash;
    GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().uiLabelCash.text = string.Format("{0:N0}", cash);
  } // SetInfo
  /// <summary>
  /// Adds a gold delta, positive or negative; 0 does nothing. Without showGetFX the total and label
  /// change at once. With it, a popup flies from tmStartPos to tmEndPos while OnPlayUpdateGold
  /// counts the amount in. The credit is tracked under a fresh index so ReleaseGetItemFX can settle
  /// it.
  /// </summary>
  public void UpdateGold(int amount, bool showGetFX = false, Transform tmStartPos = null, Transform tmEndPos = null)
  {    
    if(0 == amount)
    {
      return;
    } // if

    SAUIGetItemFX uiGetItemFX = null;

    if(showGetFX)
    {
      uiGetItemFX = SAUIGetItemFX.Create(SAUIGetItemFX.E_TYPE.Gold, amount, tmStartPos, tmEndPos, OnGetItemFxChangedCB, null, 1f);
      _AddUiGetItemFX(uiGetItemFX);

      ++m_nCoroutineIndex;
      // StartCoroutine runs the coroutine only up to its first yield, which comes before it reads
      // m_hashGetItemFX. The entry added just below is therefore in place when it looks.
      Coroutine coroutine = StartCoroutine(OnPlayUpdateGold(amount, uiGetItemFX, m_nCoroutineIndex));
      S_GetItemFX stGetItemFX = new S_GetItemFX();

      stGetItemFX.index = m_nCoroutineIndex;
      stGetItemFX.amount = amount;
      stGetItemFX.isGold = true;
      stGetItemFX.coroutine = coroutine;
      
      m_hashGetItemFX.Add(m_nCoroutineIndex, stGetItemFX);
    } // if
    else
    {
      m_cvGold.value += amount;
      GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().uiLabelGold.text = string.Format("{0:N0}", m_cvGold.value);
    } // else
  } // UpdateGold

  /// <summary>
  /// Waits for the popup's startTime, then spreads |value| over endTime - startTime seconds at a
  /// constant rate. Each frame applies the whole part of rate × deltaTime, plus any whole units
  /// built up in fAddTotal from earlier fractions, capped at what is left. For 100 over 0.5 s the
  /// rate is 200/s, about 3.33 a frame at 60 fps: 3 per frame, with the carried thirds adding an
  /// extra 1 about every third frame until 100 is reached.
  /// </summary>
  private IEnumerator OnPlayUpdateGold(int value, SAUIGetItemFX uiGetItemFX, int index)
  {
    float fDuration = uiGetItemFX.endTime - uiGetItemFX.startTime;
    yield return new WaitForSeconds(uiGetItemFX.startTime);

    int nTotal = Mathf.Abs(value);
    float fSign = (0 < value) ? 1f : -1f;
    float fStep = nTotal / fDuration;
    float fAddTotal = 0;

    S_GetItemFX stGetItemFX = m_hashGetItemFX[index];

    while (0 < nTotal)
    {
      float fDeltaTime = Time.deltaTime;      
      float fAniValue = fStep * fDeltaTime;
      int nAniValue = (int)fAniValue;

      int nAmount = nAniValue;
            
      if(1f <= fAddTotal)
      {
        int nAddValue = (int)fAddTotal;
        nAmount += nAddValue;
        fAddTotal -= nAddValue;
      } // if

      if (nTotal < nAmount)
      {         
        nAmount = nTotal;
      } // if

      // The sign is applied after capping, so a negative value subtracts the same per-frame
      // amounts.
      int nResult = (int)(nAmount * fSign);                                 

			m_cvGold.value += nResult;

      nTotal -= nAmount;
      fAddTotal += fAniValue - nAniValue;
      // Keeps amount equal to the unapplied remainder for ReleaseGetItemFX.
      stGetItemFX.amount -= nResult;

      GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().uiLabelGold.text = string.Format("{0:N0}", m_cvGold.value);
      GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().OnValueAniGoldCB();

      yield return null;
    } // while

    // Reached only on normal completion; a coroutine stopped by ReleaseGetItemFX never gets here.
    m_hashGetItemFX.Remove(index);
  } // OnPlayUpdateGold



  /// <summary>
  /// Works like UpdateGold for cash, using a Cash popup and OnPlayUpdateCash. The entry's isGold
  /// false tells ReleaseGetItemFX which currency to credit.
  /// </summary>
  public void UpdateCash(int amount, bool showGetFX = false, Transform tmStartPos = null, Transform tmEndPos = null)
  {    
    if(0 == amount)
    {
      return;
    } // if
    
    SAUIGetItemFX uiGetItemFX = null;
    
    if(showGetFX)
    {
      uiGetItemFX = SAUIGetItemFX.Create(SAUIGetItemFX.E_TYPE.Cash, amount, tmStartPos, tmEndPos, OnGetItemFxChangedCB, null, 1f);
      _AddUiGetItemFX(uiGetItemFX);

      ++m_nCoroutineIndex;
      Coroutine coroutine = StartCoroutine(OnPlayUpdateCash(amount, uiGetItemFX, m_nCoroutineIndex));
      S_GetItemFX stGetItemFX = new S_GetItemFX();

      stGetItemFX.index = m_nCoroutineIndex;
      stGetItemFX.amount = amount;
      stGetItemFX.isGold = false;
      stGetItemFX.coroutine = coroutine;
      
      m_hashGetItemFX.Add(m_nCoroutineIndex, stGetItemFX);
    } // if
    else
    {
			m_cvCash.value += amount;
			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().uiLabelCash.text = string.Format("{0:N0}", m_cvCash.value);            
    } // else
  } // UpdateCash

  /// <summary>
  /// Same pacing and fractional carry as OnPlayUpdateGold, applied to cash and the cash label.
  /// </summary>
  private IEnumerator OnPlayUpdateCash(int value, SAUIGetItemFX uiGetItemFX, int index)
  {
    float fDuration = uiGetItemFX.endTime - uiGetItemFX.startTime;
    yield return new WaitForSeconds(uiGetItemFX.startTime);

    int nTotal = Mathf.Abs(value);
    float fSign = (0 < value) ? 1f : -1f;
    float fStep = nTotal / fDuration;
    float fAddTotal = 0;

    S_GetItemFX stGetItemFX = m_hashGetItemFX[index];
    
    while (0 < nTotal)
    {
      float fDeltaTime = Time.deltaTime;      
      float fAniValue = fStep * fDeltaTime;
      int nAniValue = (int)fAniValue;

      int nAmount = nAniValue;
            
      if(1f <= fAddTotal)
      {
        int nAddValue = (int)fAddTotal;
        nAmount += nAddValue;
        fAddTotal -= nAddValue;
      } // if

      if (nTotal < nAmount)
      {         
        nAmount = nTotal;
      } // if

      int nResult = (int)(nAmount * fSign);
			
			m_cvCash.value += nResult;

      nTotal -= nAmount;
      fAddTotal += fAniValue - nAniValue;

      stGetItemFX.amount -= nResult;
            
			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().uiLabelCash.text = string.Format("{0:N0}", m_cvCash.value);            
      GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().OnValueAniCashCB();

      yield return null;
    } // while

    m_hashGetItemFX.Remove(index);
  } // OnPlayUpdateCash



  /// <summary>
  /// Passed to every gold and cash popup as its change callback, and plays the gold count sound for
  /// both.
  /// </summary>
  private void OnGetItemFxChangedCB()
  {
    GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.COUNT_INC_GOLD), false, null, true);
  } // OnGetItemFxChangedCB
  /// <summary>
  /// Applies one reward item without animation. Gold, character pieces and weapon pieces also
  /// advance quests of the matching target type, while cash and costume pieces do not. Other item
  /// kinds are ignored.
  /// </summary>
  public void UpdateGetItem(NetBase.E_ITEM eItem, int id, int amount)
  {
    switch(eItem)
    {
      case NetBase.E_ITEM.Gold:
          {
        UpdateGold(amount, false);
      GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.Gold, 0, amount);
          }
      break;
      
    case NetBase.E_ITEM.Cash:    UpdateCash(amount, false);             break;
      
    case NetBase.E_ITEM.Char:
          {
        UpdateCharPiece(id, amount);
      GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.GetCharPiece, 0, amount);
          }
      break;

    case NetBase.E_ITEM.Costume:    UpdateCostumePiece(id, amount);        break;
      
    case NetBase.E_ITEM.Weapon:
          {
        UpdateWeaponPiece(id, amount);
      GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.GetWeaponPiece, 0, amount);
          }
      break;
    } // switch
  } // UpdateGetItem


  /// <summary>
  /// Counts plays per map in PlayerPrefs under the enum member name followed by "_PlayCount". Total
  /// and Practice are never counted or reset here, but GetPlayCount reads any map's key.
  /// </summary>
  public void IncreasePlayCount(SACSVMap.E_TYPE eMap)
  {
    if (eMap == SACSVMap.E_TYPE.Total || eMap == SACSVMap.E_TYPE.Practice)
    {
      return;
    } // if

    string szKey = string.Format("{0}_PlayCount", eMap);
    PlayerPrefs.SetInt(szKey, PlayerPrefs.GetInt(szKey, 0) + 1);
    PlayerPrefs.Save();
  } // IncreasePlayCount

  public int GetPlayCount(SACSVMap.E_TYPE eMap)
  {
    string szKey = string.Format("{0}_PlayCount", eMap);
    return PlayerPrefs.GetInt(szKey, 0);
  } // GetPlayCount

  public void ResetPlayCount(SACSVMap.E_TYPE eMap)
  {
    if (eMap == SACSVMap.E_TYPE.Total || eMap == SACSVMap.E_TYPE.Practice)
    {
      return;
    } // if

    string szKey = string.Format("{0}_PlayCount", eMap);
    PlayerPrefs.SetInt(szKey, 0);
    PlayerPrefs.Save();
  } // ResetPlayCount



  /// <summary>
  /// Fills or refreshes a slot from server data and returns it, or null for a slot outside 0..3. A
  /// box already counting down re-registers its completion notification, and update also refreshes
  /// the slot's UI.
  /// </summary>
  public S_Box AddBox(int slot, int arenaGrade, int boxGrade, bool isUse, DateTime dtOpenTime, bool update = false)
  {
    if (0 > slot || m_boxSlot.Length <= slot)
    {
      return null;
    } // if

    if (null == m_boxSlot[slot])
    {
      m_boxSlot[slot] = new S_Box();
    } // if

    m_boxSlot[slot].arenaGrade = arenaGrade;
    m_boxSlot[slot].boxGrade = boxGrade;
    m_boxSlot[slot].isOpen = isUse;
    m_boxSlot[slot].dtOpenTime = dtOpenTime;
    
    // Only an opened box with time left registers; finished and unopened boxes do not.
    if (m_boxSlot[slot].isOpen && 0 < m_boxSlot[slot].leftTime)
    {
      GSingletonMono<SANotificationManager>.Inst.OpenBoxComlete(m_boxSlot[slot].arenaGrade, m_boxSlot[slot].boxGrade, m_boxSlot[slot].dtOpenTime);
    } // if

    if (update)
    {
      GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectTeam>().UpdateBoxSlot(slot);
    } // if

    return m_boxSlot[slot];
  } // AddBox

  /// <summary>
  /// Puts a fresh unopened box into a slot and refreshes its UI; out-of-range slots are ignored. If
  /// no box is counting down, OpenBoxEmpty(60) is scheduled.
  /// </summary>
  public void AddBox(int slot, int arenaGrade, int boxGrade)
  {
    if (0 > slot || m_boxSlot.Length <= slot)
    {
      return;
    } // if

    if (null == m_boxSlot[slot])
    {
      m_boxSlot[slot] = new S_Box();
    } // if
    
    m_boxSlot[slot].arenaGrade = arenaGrade;
    m_boxSlot[slot].boxGrade = boxGrade;
    m_boxSlot[slot].isOpen = false;

    GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectTeam>().UpdateBoxSlot(slot);

    if (false == IsOpenBoxStart())
    {
      GSingletonMono<SANotificationManager>.Inst.OpenBoxEmpty(60);
    } // if
  } // AddBox

  /// <summary>
  /// Starts the countdown of an occupied slot: the end time becomes now plus the box grade's
  /// openTime minutes. Empty and out-of-range slots are ignored.
  /// </summary>
  public void OpenBoxStart(int slot)
  {
    if (0 > slot || m_boxSlot.Length <= slot)
    {
      return;
    } // if

    if (null == m_boxSlot[slot] || 0 == m_boxSlot[slot].arenaGrade)
    {
      return;
    } // if

    SACSVBoxInfo.S_Data stData = GSingleton<SACSVManager>.Inst.boxInfo.GetData(m_boxSlot[slot].boxGrade);

    m_boxSlot[slot].isOpen = true;
    m_boxSlot[slot].dtOpenTime = GDateTime.Now.AddMinutes(stData.openTime.value);    

    GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectTeam>().UpdateBoxSlot(slot);

    // With a positive openTime, leftTime is at least 1 right after the start, so the completion
    // notification is scheduled.
    if (m_boxSlot[slot].isOpen && 0 < m_boxSlot[slot].leftTime)
    {
      GSingletonMono<SANotificationManager>.Inst.OpenBoxComlete(m_boxSlot[slot].arenaGrade, m_boxSlot[slot].boxGrade, m_boxSlot[slot].dtOpenTime);
    } // if
  } // OpenBoxStart

  /// <summary>
  /// Empties a slot after its box is opened, keeping the S_Box object and marking it empty with
  /// arenaGrade 0. If boxes remain and none is marked open, an empty-slot notification is
  /// scheduled. Otherwise, if no box is counting down, the box notification is removed.
  /// </summary>
  public void OpenBox(int slot)
  {
    if (0 > slot || m_boxSlot.Length <= slot)
    {
      return;
    } // if

    if (null == m_boxSlot[slot] || 0 == m_boxSlot[slot].arenaGrade)
    {
      return;
    } // if

    m_boxSlot[slot].arenaGrade = 0;
    m_boxSlot[slot].boxGrade = 0;
    m_boxSlot[slot].isOpen = false;
        
    GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectTeam>().UpdateBoxSlot(slot);

    if (IsOpenableBox())
    {
      GSingletonMono<SANotificationManager>.Inst.OpenBoxEmpty(60);
    } // if
    else if (!IsOpenBoxStart())
    {
      GSingletonMono<SANotificationManager>.Inst.RemoveBox();
    } // else if
  } // OpenBox

  /// <summary>
  /// True when at least one slot holds a box and none is marked open. Unlike IsOpenBoxStart, a box
  /// marked open whose timer has run out still blocks.
  /// </summary>
  public bool IsOpenableBox()
  {
    // 열려 있는 상자 개수
    int nSlotArenaGradeTotal = 0;

    for(int i = 0; i < m_boxSlot.Length; ++i)
    {
      // 슬롯에 해당 아레나 그레이드의 상자가 없다.
      if (null == m_boxSlot[i] || 0 == m_boxSlot[i].arenaGrade)
      {
        continue;
      } // if

      // 슬롯에 해당 아레나 그레이드의 상자가 있다. 그런데 하나가 이미 열려 있다.
      if(m_boxSlot[i].isOpen)
      {
        return false;
      } // if

      ++nSlotArenaGradeTotal;
    } // for

    // 슬롯에 개방된 상자가 없고 해당 아레나 그레이드의 상자가 있으면 true
    if (1 <= nSlotArenaGradeTotal)
    {
      return true;
    } // if

    // 개방된 상자가 없고, 해당 아레나 그레이드의 상자도 없다면 false
    return false;
  } // IsOpenableBox

  /// <summary>
  /// True if any slot is marked open and still has time left.
  /// </summary>
  public bool IsOpenBoxStart()
  {
    for (int i = 0; i < m_boxSlot.Length; ++i)
    {
      if (null != m_boxSlot[i] && m_boxSlot[i].isOpen && 0 < m_boxSlot[i].leftTime)
      {
        return true;
      } // if
    } // for

    return false;
  } // IsOpenBoxStart

  /// <summary>
  /// True only when GetBoxData finds a box in all four slots.
  /// </summary>
  public bool IsFullBoxSlot()
  {
    for (int i = 0; i < m_boxSlot.Length; ++i)
    {
      if (null == GetBoxData(i))
      {
        return false;
      } // if
    } // for

    return true;
  } // IsFullBoxSlot



  /// <summary>
  /// Null for out-of-range, never-filled and emptied slots alike.
  /// </summary>
  public S_Box GetBoxData(int slot)
  {
    if (0 > slot || m_boxSlot.Length <= slot)
    {
      return null;
    } // if

    if (null == m_boxSlot[slot] || 0 == m_boxSlot[slot].arenaGrade) // ArenaGrade가 0이면 null로 판단
    {
      return null;
    } // if

    return m_boxSlot[slot];
  } // GetBoxData

  // 박스 슬롯
  public SACSVBoxInfo.E_BOX_STATE GetBoxState(int slot)
  {
    // The slot must be 0..3, since there is no range check before indexing. The result is Total
    // when the slot is empty and Ads while this box counts down. It is Cash while another box
    // counts down, and Open when nothing is counting down, which includes this box after its timer
    // ends.
    if (null == m_boxSlot[slot])
    {
      return SACSVBoxInfo.E_BOX_STATE.Total;
    } // if

    if (0 == m_boxSlot[slot].arenaGrade)
    {
      return SACSVBoxInfo.E_BOX_STATE.Total;
    } // if

    if (m_boxSlot[slot].isOpen && 0 < m_boxSlot[slot].leftTime)
    {
      return SACSVBoxInfo.E_BOX_STATE.Ads;
    } // if

    if (IsOpenBoxStart())
    {
      return SACSVBoxInfo.E_BOX_STATE.Cash;
    } // if

    return SACSVBoxInfo.E_BOX_STATE.Open;
  } // GetBoxState

  
  
  /// <summary>
  /// Sets progress from a given value, capped by the progress setter.
  /// </summary>
  public void SetDailyBox(int value)
  {
    m_dailyBox.progress = value;
  } // SetDailyBox

  /// <summary>
  /// Adds to progress, capped at the gauge, and refreshes the star-box UI.
  /// </summary>
  public void UpdateDailyBox(int amount)
  {
    m_dailyBox.progress += amount;

    GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().SetDailyBoxData();
  } // UpdateDailyBox

  /// <summary>
  /// Claims the daily box. It returns false if the box was already rewarded since the last reset or
  /// the gauge is below DAILY_BOX_OPEN_GAUGE. Otherwise it stamps the open time, empties the gauge,
  /// refreshes the UI and returns true.
  /// </summary>
  public bool OpenDailyBox()
  {
    if (m_dailyBox.isRewarded)
    {
      return false;
    } // if

    if ((int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_OPEN_GAUGE) > m_dailyBox.progress)
    {
      return false;
    } // if

    m_dailyBox.isRewarded = true;
    m_dailyBox.progress = 0;

    GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().SetDailyBoxData();

    return true;
  } // OpenDailyBox

  #region 캐릭터

  // 보유 조각 정보
  public void SetCharPiece(int id, int value)
  {
    // Sets the absolute count. Unlike UpdateCharPiece, it never marks the id as new.
    GCryptValue<int> intValue;

    if (!m_hashCharPieceAmount.TryGetValue(id, out intValue))
    {
      m_hashCharPieceAmount.Add(id, new GCryptValue<int>(value));
    } // if
    else
    {
      intValue.value = value;
    } // else
  } // SetCharPiece

  /// <summary>
  /// Adds pieces; a 0 id or 0 amount is ignored. The first pieces of an id not yet in the table
  /// mark it as new for IsCharNewItem. Later additions, negative ones included, only change the
  /// count.
  /// </summary>
  public void UpdateCharPiece(int id, int amount)
  {
    if (0 == id || 0 == amount)
    {
      return;
    } // if

    GCryptValue<int> intValue;

    if (!m_hashCharPieceAmount.TryGetValue(id, out intValue))
    {
      if (!m_listCharNewItem.Contains(id))
      {
        m_listCharNewItem.Add(id);
      } // if

      m_hashCharPieceAmount.Add(id, new GCryptValue<int>(amount));
    } // if
    else
    {
      intValue.value += amount;
    } // else
  } // UpdateCharPiece
  


  // 캐릭터 레벨
  public void SetCharLevelUp(int id, int level)
  {
    // Stores the level, creating the entry on first use.
    GCryptValue<int> intValue;

    if (!m_hashCharLevel.TryGetValue(id, out intValue))
    {
      m_hashCharLevel.Add(id, new GCryptValue<int>(level));
    } // if
    else
    {
      intValue.value = level;
    } // else

    if (charID == id)
    {
      m_cvCharID.value = 0;
      charID = id;
    } // if
  } // SetCharLevelUp

  /// <summary>
  /// Returns the stored level if there is one. Otherwise it returns 1 when pieces are owned and 0
  /// when not, so one piece of a character with no level entry reads as level 1. Init and
  /// SetPlayerProperties rely on 0 meaning not owned.
  /// </summary>
  public int GetCharLevel(int id)
  {
    GCryptValue<int> intValue;

    if (m_hashCharLevel.TryGetValue(id, out intValue))
    {
      return intValue.value;
    } // if

    return GetCharPieceAmount(id) == 0 ? 0 : 1;
  } // GetCharLevel

  /// <summary>
  /// Applies a floor: a character read as 0 with minLevel 1 returns 1.
  /// </summary>
  public int GetCharLevel(int id, int minLevel)
  {
    int nCurLevel = GetCharLevel(id);
    return Mathf.Max(nCurLevel, minLevel);
  } // GetCharLevel


  public int GetCharPieceAmount(int id)
  {
    GCryptValue<int> intValue;

    if (m_hashCharPieceAmount.TryGetValue(id, out intValue))
    {
      return intValue.value;
    } // if

    return 0;
  } // GetCharPieceAmount

  /// <summary>
  /// Reads and clears the new flag, so only the first call after acquisition returns true.
  /// </summary>
  public bool IsCharNewItem(int id)
  {
    return _IsNewItem(m_listCharNewItem, id);
  } // IsCharNewItem

  #endregion // 캐릭터




  #region 코스튬 pk
  /// <summary>
  /// Returns 0 when the character has no costume selected.
  /// </summary>
  public int GetSelectCostume(int charID)
  {
    int nCostumeID = 0;
    if (m_hashSelectCostume.TryGetValue (charID, out nCostumeID))
    {
      return nCostumeID;
    } // if

    return 0;
  } // GetSelectCostume

  /// <summary>
  /// Overwrites any earlier choice; it reaches PlayerPrefs only through Save.
  /// </summary>
  public void SetSelectCostume(int charID, int costumeID)
  {   
    m_hashSelectCostume [charID] = costumeID;
  } // SetSelectCostume



  /// <summary>
  /// Sets the absolute count without marking the costume as new.
  /// </summary>
  public void SetCostumePiece(int id, int value)
  {
    GCryptValue<int> intValue;

    if (!m_hashCostumePieceAmount.TryGetValue(id, out intValue))
    {
      m_hashCostumePieceAmount.Add(id, new GCryptValue<int>(value));
    } // if
    else
    {
      intValue.value = value;
    }  // else
  } // SetCostumePiece

  /// <summary>
  /// Same rules as UpdateCharPiece: the first pieces of an unknown id flag it for IsCostumeNewItem.
  /// </summary>
  public void UpdateCostumePiece(int id, int amount)
  {
    if (0 == id || 0 == amount)
    {
      return;
    } // if

    GCryptValue<int> intValue;

    if (!m_hashCostumePieceAmount.TryGetValue(id, out intValue))
    {
      if (!m_listCostumeNewItem.Contains(id))
      {
        m_listCostumeNewItem.Add(id);
      } // if

      m_hashCostumePieceAmount.Add(id, new GCryptValue<int>(amount));
    } // if
    else
    {
      intValue.value += amount;
    } // else
  } // UpdateCostumePiece



  /// <summary>
  /// Stores the level, creating the entry on first use.
  /// </summary>
  public void SetCostumeLevelUp(int id, int level)
  {
    GCryptValue<int> intValue;

    if (!m_hashCostumeLevel.TryGetValue(id, out intValue))
    {
      m_hashCostumeLevel.Add(id, new GCryptValue<int>(level));
    } // if
    else
    {
      intValue.value = level;
    } // else
  } // SetCostumeLevelUp

  /// <summary>
  /// Unlike characters and weapons, pieces alone never count: no level entry means 0, and Init
  /// drops selected costumes that read 0 here.
  /// </summary>
  public int GetCostumeLevel(int id)
  {
    GCryptValue<int> intValue;

    if (m_hashCostumeLevel.TryGetValue(id, out intValue))
    {
      return intValue.value;
    } // if
    
    return 0;
  } // GetCostumeLevel

  public int GetCostumeLevel(int id, int minLevel)
  {
    int nCurLevel = GetCostumeLevel(id);
    return Mathf.Max(nCurLevel, minLevel);
  } // GetCostumeLevel



  public int GetCostumePieceAmount(int id)
  {
    GCryptValue<int> intValue;

    if (m_hashCostumePieceAmount.TryGetValue(id, out intValue))
    {
      return intValue.value;
    } // if

    return 0;
  } // GetCostumePieceAmount

  public bool IsCostumeNewItem(int id)
  {
    return _IsNewItem(m_listCostumeNewItem, id);
  } // IsCostumeNewItem

  #endregion // 코스튬

  #region 무기
  /// <summary>
  /// Sets the absolute count without marking the weapon as new.
  /// </summary>
  public void SetWeaponPiece(int id, int value)
  {
    GCryptValue<int> intValue;

    if (!m_hashWeaponPieceAmount.TryGetValue(id, out intValue))
    {
      m_hashWeaponPieceAmount.Add(id, new GCryptValue<int>(value));
    } // if
    else
    {
      intValue.value = value;
    } // else
  } // SetWeaponPiece

  /// <summary>
  /// Same rules as UpdateCharPiece: the first pieces of an unknown id flag it for IsWeaponNewItem.
  /// </summary>
  public void UpdateWeaponPiece(int id, int amount)
  {
    if (0 == id || 0 == amount)
    {
      return;
    } // if

    GCryptValue<int> intValue;

    if (!m_hashWeaponPieceAmount.TryGetValue(id, out intValue))
    {
      if (!m_listWeaponNewItem.Contains(id))
      {
        m_listWeaponNewItem.Add(id);
      } // if

      m_hashWeaponPieceAmount.Add(id, new GCryptValue<int>(amount));
    } // if
    else
    {
      intValue.value += amount;
    } // else
  } // UpdateWeaponPiece



  /// <summary>
  /// Stores the level, creating the entry on first use.
  /// </summary>
  public void SetWeaponLevelUp(int id, int level)
  {
    GCryptValue<int> intValue;

    if (!m_hashWeaponLevel.TryGetValue(id, out intValue))
    {
      m_hashWeaponLevel.Add(id, new GCryptValue<int>(level));
    } // if
    else
    {
      intValue.value = level;
    } // else

    if (weaponID == id)
    {
      m_cvWeaponID.value = 0;
      weaponID = id;
    } // if
  } // SetWeaponLevelUp

  /// <summary>
  /// Same lookup as GetCharLevel: the stored level, else 1 with pieces, else 0. Init treats 0 as
  /// not owned and falls back to weapon 1001.
  /// </summary>
  public int GetWeaponLevel(int id)
  {
    GCryptValue<int> intValue;

    if (m_hashWeaponLevel.TryGetValue(id, out intValue))
    {
      return intValue.value;
    } // if

    return GetWeaponPieceAmount(id) == 0 ? 0 : 1;
  } // GetWeaponLevel

  public int GetWeaponLevel(int id, int minLevel)
  {
    int nCurLevel = GetWeaponLevel(id);
    return Mathf.Max(nCurLevel, minLevel);
  } // GetWeaponLevel



  public int GetWeaponPieceAmount(int id)
  {
    GCryptValue<int> intValue;

    if (m_hashWeaponPieceAmount.TryGetValue(id, out intValue))
    {
      return intValue.value;
    } // if

    return 0;
  } // GetWeaponPieceAmount

  public bool IsWeaponNewItem(int id)
  {
    return _IsNewItem(m_listWeaponNewItem, id);
  } // IsWeaponNewItem
  #endregion // 무기



  /// <summary>
  /// Persisted only when the value actually changes, under the key Init reads.
  /// </summary>
  public E_AUTO_TARGET autoTargetType
  {
    get {
      return m_eAutoTargetType;
    } // get
  
    set {
      if (m_eAutoTargetType != value)
      {
        m_eAutoTargetType = value;

        PlayerPrefs.SetInt("Auto_Target_Type", (int)m_eAutoTargetType);
        PlayerPrefs.Save();
      } // if
    } // set
  } // autoTargetType
   
  /// <summary>
  /// Derived from winPoint through the arena grade CSV on every read.
  /// </summary>
  public int arenaGrade
  {
    get {
      return GSingleton<SACSVManager>.Inst.arenaGrade.GetGradeLevel(winPoint);
    } // get
  } // arenaGrade



  /// <summary>
  /// Persisted as 1 or 0 only on change, under the key Init reads.
  /// </summary>
  public bool autoTarget
  {
    get {
      return m_IsAutoTarget;
    } // get
    
    set {
      if (m_IsAutoTarget != value)
      {
        m_IsAutoTarget = value;

        PlayerPrefs.SetInt("Auto_Target", m_IsAutoTarget ? 1 : 0);
        PlayerPrefs.Save();
      } // if
    } // set
  } // autoTarget

 
  /// <summary>
  /// Number of offer slots stored by the last SetShopPiece.
  /// </summary>
  public int shopPIeceCount
  {
    get {
      return m_hashShopPiece.Count;
    } // get
  } // shopPIeceCount
  /// <summary>
  /// Replaces all offers. Each entry, keyed by slot, is a list of item kind, item id and bought
  /// flag (1 meaning bought), and it must have at least three elements. A null map leaves the shop
  /// empty.
  /// </summary>
  public void SetShopPiece(Dictionary<int, List<int>> hashPiece)
  {
    m_hashShopPiece.Clear();

    if(null != hashPiece)
    {
      foreach(KeyValuePair<int, List<int>> kv in hashPiece)
      {
        S_ShopPiece stPiece = new S_ShopPiece();

        stPiece.type = (NetBase.E_ITEM)kv.Value[0];
        stPiece.id = kv.Value[1];
        stPiece.buyComplete = kv.Value[2] == 1 ? true : false;

        m_hashShopPiece.Add(kv.Key, stPiece);
      } // foreach
    } // if
  } // SetShopPiece

  public S_ShopPiece GetShopPiece(int slot)
  {
    S_ShopPiece stPiece = null;

    if(m_hashShopPiece.TryGetValue(slot, out stPiece))
    {
      return stPiece;
    } // if

    return null;
  } // GetShopPiece

  public void SetShopPieceBuyComplete(int slot)
  {
    S_ShopPiece stPiece = GetShopPiece(slot);

    if(null != stPiece)
    {
      stPiece.buyComplete = true;
    } // if
  } // SetShopPieceBuyComplete



  /// <summary>
  /// The first call builds a zero-filled table with one counter per CSV row under each packageSale
  /// key. Each given entry is keyed by the 1-based group and holds the package index and the count,
  /// so {2: [K, 3]} writes 3 into the second counter of package K. Indexes absent from the CSV are
  /// skipped.
  /// </summary>
  public void SetPackageBuyCount(Dictionary<int, List<int>> hashValue)
  {
    if(null == m_hashBuyCount)
    {
      m_hashBuyCount = new Dictionary<int, List<int>>();

      foreach (KeyValuePair<int, List<SACSVPackageSale.S_Data>> kv in GSingleton<SACSVManager>.Inst.packageSale.hashData)
      {
        // new int[n] makes a list of n zeros, one per row of that package.
        m_hashBuyCount.Add(kv.Key, new List<int>(new int[kv.Value.Count]));
      } // foreach
    } // if
    
    
    
    if (null != hashValue)
    {
      foreach(KeyValuePair<int, List<int>> kv in hashValue)
      {    
        List<int> listValue = null;

        if(hashValue.TryGetValue(kv.Key, out listValue))
        {
          List<int> hashHistory = null;

          if(m_hashBuyCount.TryGetValue(listValue[0], out hashHistory))
          {
            hashHistory[kv.Key - 1] = listValue[1];
          } // if
        } // if
      } // foreach
    } // if
  } // SetPackageBuyCount

  public int GetPackageBuyCount(SACSVPackageSale.S_Data data)
  {    
    List<int> listValue = null;

    if(m_hashBuyCount.TryGetValue(data.index.value, out listValue))
    {
      // group is 1-based, so group 1 reads position 0; an index not in the table returns 0.
      return listValue[data.group.value - 1];
    } // if
    
    return 0;
  } // GetPackageBuyCount

  /// <summary>
  /// A local increment after a purchase; indexes not in the table are ignored.
  /// </summary>
  public void IncreasePackageBuyCount(SACSVPackageSale.S_Data data)
  {    
    List<int> listValue = null;

    if(m_hashBuyCount.TryGetValue(data.index.value, out listValue))
    {
      ++listValue[data.group.value - 1];
    } // if
  } // IncreasePackageBuyCount

    

  /// <summary>
  /// Removes the id while reporting it, so each new flag is consumed once.
  /// </summary>
  private bool _IsNewItem(List<int> listItem, int id)
  {
    if (listItem.Contains(id))
    {
      listItem.Remove(id);
      return true;
    } // if

    return false;
  } // _IsNewItem

  /// <summary>
  /// Registered only with a web server URL. It sends a websocket heartbeat if connected and asks
  /// Photon for a fresh server timestamp.
  /// </summary>
  private void OnResumeRequestTimeCB()
  {    
    if (GSingletonMono<SAWebSocketManager>.Inst.connected)
    {
      GSingletonMono<SAWebSocketManager>.Inst.SendHeartBeat();
    } // if
    
    PhotonNetwork.FetchServerTimestamp();    
  } // OnResumeRequestTimeCB

  /// <summary>
  /// Ignored while the component is disabled; otherwise it disconnects with the reason "Hack".
  /// </summary>
  private void OnSpeedHackCB()
  {
    if (!this.enabled)
    {
      return;
    } // if

    SAWeb.Disconnect("Hack");
  } // OnSpeedHackCB
  #endregion // api
} // SAUserManager

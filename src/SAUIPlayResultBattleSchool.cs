/*
 * Shows the battle-school result screen: a ranked list of players built from recorded death
 * timestamps and still-present players, the local player's rank as text and stars, a watch-mode
 * button while more than one player remains, and the gold reward. Update rebuilds the list when
 * the death count changes (or on every call in single-user maps) and applies a received reward
 * once. Show calls Update first so the stars use the fresh rank. GetResultData repeats the same
 * player walk to compute the local rank and gold that sendData reports. Each row is a pooled
 * SAUIPlayResultBattleSchoolItem held in m_listItem until it is hidden and cleared.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class SAUIPlayResultBattleSchool : GUIBase
{
    public GameObject goWatchMode;
    public GameObject[] goStar;
    public UILabel uiLabelRank;
    public UIGrid uiGrid;
    public UIScrollView uiScrollView;

    public Transform tmDailyReward;

    public Transform tmWatch;

    #region REQUEST / RESPONSE DATA

    /// <summary>
    /// Request payload built fresh on each read. Rank and gold come from GetResultData, and
    /// per-player counters are looked up by the local player's index, which is 0 when there is no
    /// local player. Several fields, such as Victory, Like and the crash counters, are sent as
    /// fixed zeros.
    /// </summary>
    public Dictionary<string, object> sendData
    {
        get
        {
            Dictionary<string, object> sendParameter = new Dictionary<string, object>();

            int myIndex = null != SAPlayManager.Inst.myPlayer ? SAPlayManager.Inst.myPlayer.index : 0;

            int rank = 0;
            int gold = 0;
            GetResultData(out rank, out gold);

            sendParameter["UserId"] = SAWeb.UID;
            sendParameter["TargetUid"] = SAWeb.UID;
            sendParameter["GameId"] = GPhotonManager.Inst.roomName;
            sendParameter["Victory"] = 0;
            sendParameter["Gold"] = gold;
            sendParameter["BlueLike"] = SAPlayManager.Inst.GetScore(PunTeams.Team.blue);
            sendParameter["RedPLike"] = SAPlayManager.Inst.GetScore(PunTeams.Team.red);
            sendParameter["WeaponSkill"] = SAPlayManager.Inst.GetCountInfo(SAPlayManager.Inst.hashUseWeaponSkill, myIndex);
            sendParameter["CharSkill"] = SAPlayManager.Inst.GetCountInfo(SAPlayManager.Inst.hashUseCharSkill, myIndex);
            sendParameter["Kill"] = SAPlayManager.Inst.GetCountInfo(SAPlayManager.Inst.hashKillCount, myIndex);
            sendParameter["BoxCrash"] = SAPlayManager.Inst.GetCountInfo(SAPlayManager.Inst.hashDestroyItemBoxCount, myIndex);
            sendParameter["Like"] = 0;
            sendParameter["AntennaCrash"] = 0;
            sendParameter["TurretCrash"] = 0;
            sendParameter["CannonRide"] = 0;
            sendParameter["Rank"] = rank;
            sendParameter["SupplyGain"] = null != SAPlayManager.Inst.myPlayer ? SAPlayManager.Inst.myPlayer.getWeaponChangeItemCount : 0;
            return sendParameter;
        }
    }

    SAUIGetItemFX m_uiGetItemFX;
    NetBase.InGameReward m_recvData = null;
    /// <summary>
    /// Write-only slot for the server reward. Update applies it once and then sets it back to null,
    /// so assigning it again applies another reward.
    /// </summary>
    public NetBase.InGameReward recvData
    {
        set { m_recvData = value; }
    }

    #endregion REQUEST / RESPONSE DATA

    // 개별 배틀 아이템
    List<SAUIPlayResultBattleSchoolItem> m_listItem = new List<SAUIPlayResultBattleSchoolItem>();

    /// <summary>
    /// Local player's rank as set during the list rebuild in Update; Show reads it to light the
    /// stars.
    /// </summary>
    GCryptValue<int> m_cvRank;
    int myRank
    {
        get { return m_cvRank.value; }
        set { m_cvRank.value = value; }
    }

    /// <summary>
    /// Death count seen at the last rebuild; Update compares it with SAPlayManager's current count
    /// to decide whether the list is stale.
    /// </summary>
    int m_nDeathTimeCount = 0;
    /// <summary>
    /// Row of the local player in the current list, or null if the local player has no row; used
    /// for scrolling and as the start point of the gold effect.
    /// </summary>
    SAUIPlayResultBattleSchoolItem m_uiMyItem;

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (false == base.Show(IsShow, ePopup, eType))
            return false;

        if (IsShow)
        {
            // Runs before the star loop so myRank reflects the current list rather than the one
            // from the previous showing.
            Update();

            // 내 랭킹에 따라 별 갱신
            for (int i = 0; i < goStar.Length; ++i)
            {
                // Lights Length - (rank - 1) stars from the front: with 3 stars, rank 1 lights 3,
                // rank 2 lights 2 and rank 3 lights 1. Rank 0 lights all of them, and a rank above
                // the star count lights none.
                if (i < goStar.Length - (myRank - 1))
                    goStar[i].SetActive(true);
                else
                    goStar[i].SetActive(false);
            }

            // Reparents the shared daily gold reward popup under tmDailyReward before showing it,
            // so it sits at the position _FitPosition sets.
            GSingletonMono<GUIManager>.Inst.Get<SAUIDailyGoldReward>().parent = tmDailyReward;
            GSingletonMono<GUIManager>.Inst.Get<SAUIDailyGoldReward>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
        }
        else
        {
            // Returns the pooled rows by hiding them before the list is cleared, so none is left
            // visible.
            if (0 < m_listItem.Count)
            {
                for (int i = 0, iMax = m_listItem.Count; i < iMax; ++i)
                    m_listItem[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

                m_listItem.Clear();
            }

            // Resetting the count makes the next Update rebuild the list, unless the current death
            // count is also 0.
            m_nDeathTimeCount = 0;

            // Get Item FX
            if (null != m_uiGetItemFX)
            {
                m_uiGetItemFX.Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
                m_uiGetItemFX = null;
            }
        }
        return true;
    }

    public override void Awake()
    {
        base.Awake();

        // Positions once at start and again whenever the fit manager reports a resize.
        _FitPosition();
        SAUIFitManager.Inst.callbackResize += _FitPosition;
    }

    void Update()
    {
        // Outside a Photon room nothing is refreshed, including any pending reward in m_recvData.
        if (false == GSingletonPun<GPhotonManager>.Inst.inRoom)
            return;

        // True when at most one player is left alive; for example, 4 joined with 3 death records
        // gives 1. The watch button is then hidden and the room's empty TTL is set to 0.
        if (1 >= SAPlayManager.Inst.playerJoinCount - SAPlayManager.Inst.deathTimeCount)
        {
            goWatchMode.SetActive(false);

            GSingletonPun<GPhotonManager>.Inst.emptyRoomTTL = 0;    // 배틀에 이겨서 방 정리 진행
        }
        else
        {
            goWatchMode.SetActive(true);
        }

        // Refresh UI
        var csvMap = SAPlayManager.Inst.csvMap;
        // Single-user maps rebuild on every call; other maps rebuild only when the death count
        // differs from the last rebuild.
        if (csvMap.maxUser.value == 1 ||        // 연습모드
             m_nDeathTimeCount != SAPlayManager.Inst.deathTimeCount)  // 갱신 필요
        {
            // Reset
            if (0 < m_listItem.Count)
            {
                for (int i = 0, iMax = m_listItem.Count; i < iMax; ++i)
                    m_listItem[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

                m_listItem.Clear();
            }

            m_uiMyItem = null;

            // 유저 카운트를 갱신하여 적용
            List<int> listWaitPlayer = new List<int>();
            // Players with death records come first in listDeathTime order, then live players from
            // hashPlayer that are not already listed. Duplicates are dropped, so each player gets
            // one row.
            for (int i = 0, iMax = SAPlayManager.Inst.listDeathTime.Count; i < iMax; ++i)
            {
                if (listWaitPlayer.Contains(SAPlayManager.Inst.listDeathTime[i].playerID) == false)
                    listWaitPlayer.Add(SAPlayManager.Inst.listDeathTime[i].playerID);
            }

            var itPlayer = SAPlayManager.Inst.hashPlayer.GetEnumerator();
            while (itPlayer.MoveNext())
            {
                // 비어있는 것은 건너뜀
                if (null == itPlayer.Current.Value)
                    continue;

                if (listWaitPlayer.Contains(itPlayer.Current.Key) == false)
                    listWaitPlayer.Add(itPlayer.Current.Key);
            }

            // Send Data
            for (int i = 0, iMax = listWaitPlayer.Count; i < iMax; ++i)
            {
                SAUIPlayResultBattleSchoolItem uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUIPlayResultBattleSchoolItem>(E_SHOW_TYPE.Default);

                // A death record supplies the final stats and rank. A player without one is read
                // from the live player object and keeps rank 0, which the row shows as "?".
                var data = SAPlayManager.Inst.FindDeathTimestamp(listWaitPlayer[i]);
                
                string nickName = string.Empty;
                int charID = 0;
                int charLevel = 0;
                int weaponID = 0;
                int weaponLevel = 0;
                int rank = 0;
                int killCount = 0;

                if (null == data)
                {
                    var objectPlayer = SAPlayManager.Inst.FindObjectPlayer(listWaitPlayer[i]);
                    if (null != objectPlayer)
                    {
                        nickName = objectPlayer.nickName;
                        charID = objectPlayer.csvChar.id.value;
                        charLevel = objectPlayer.csvCharLevel.level.value;
                        weaponID = objectPlayer.csvWeapon.id.value;
                        weaponLevel = objectPlayer.csvWeaponLevel.level.value;
                        killCount = SAPlayManager.Inst.GetCountInfo(SAPlayManager.Inst.hashKillCount, objectPlayer.index);
                        rank = 0;
                    }
                }
                else
                {
                    nickName = Encoding.UTF8.GetString(data.szNick);
                    charID = data.charID;
                    charLevel = data.charLevel;
                    weaponID = data.weaponID;
                    weaponLevel = data.weaponLevel;
                    rank = data.rank;
                    killCount = data.killCount;
                }

                // When at most one player remains, an unranked (still alive) player is the winner
                // and gets rank 1.
                if (rank == 0 && 1 >= SAPlayManager.Inst.playerJoinCount - SAPlayManager.Inst.deathTimeCount)
                {
                    rank = 1;
                }

                uiItem.SetData(nickName, charID, charLevel, weaponID, weaponLevel, SAPlayManager.Inst.myPlayer != null && listWaitPlayer[i] == SAPlayManager.Inst.myPlayer.index ? true : false, rank, killCount);
                // Zero-pads the rank into the object name (rank 2 becomes "002", rank 10 becomes
                // "010") so names compare in rank order.
                uiItem.name = rank.ToString("D3");
                // Pooled rows may arrive with any transform, so after parenting to the grid the
                // local position, rotation and scale are reset and the layer is set to match this
                // screen.
                uiItem.tmCache.parent = uiGrid.transform;
                uiItem.tmCache.localPosition = Vector3.zero;
                uiItem.tmCache.localRotation = Quaternion.identity;
                uiItem.tmCache.localScale = Vector3.one;
                GLayer.SetLayer(uiItem.gameObject, gameObject.layer);
                uiItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

                m_listItem.Add(uiItem);

                // 내 것이라면 별도 저장
                if (null != SAPlayManager.Inst.myPlayer && listWaitPlayer[i] == SAPlayManager.Inst.myPlayer.index)
                {
                    m_uiMyItem = uiItem;
                    uiLabelRank.text = string.Format(Localization.Get("TEXT_RANK"), rank);
                    myRank = rank;
                }
            }

            // Lays the rows out only after all of them have been added.
            uiGrid.Reposition();
            
            // When the own player has a row (m_uiMyItem is set), the scroll view centres on it.
            if (null != m_uiMyItem)
                GUIManager.SetScrollViewPosRect(uiScrollView, m_uiMyItem.tmCache, m_uiMyItem.bounds);

            // Stored last so the rebuild is not repeated until another death is recorded.
            m_nDeathTimeCount = SAPlayManager.Inst.deathTimeCount;
        }

        if(m_recvData != null)
        {
            // Keeps the daily total before adding, so aniAmount becomes the difference, which is
            // the received Gold: a total of 300 plus 50 animates 50.
            int addGoldAmount = SAUserManager.Inst.dailyGoldReward;
            SAUserManager.Inst.dailyGoldReward += m_recvData.Gold;
            SAUserManager.Inst.UpdateGold(m_recvData.Gold);
            
            GSingletonMono<GUIManager>.Inst.Get<SAUIDailyGoldReward>().aniAmount = SAUserManager.Inst.dailyGoldReward - addGoldAmount;

            // The effect needs the local row as its start point. With no row, the gold is still
            // added but there is no effect and no row label update.
            if (0 < m_recvData.Gold && null != m_uiMyItem)
            {
                m_uiGetItemFX = SAUIGetItemFX.Create(SAUIGetItemFX.E_TYPE.Gold, m_recvData.Gold, m_uiMyItem.goSelect.transform, GSingletonMono<GUIManager>.Inst.Get<SAUIDailyGoldReward>().uiSpriteGoldIcon.cachedTransform, OnGetItemFxChangeCB);
                // Times the counter animation to the effect's start and end so the number changes
                // as the effect arrives.
                GSingletonMono<GUIManager>.Inst.Get<SAUIDailyGoldReward>().uiValueAniAmount.startDelay = m_uiGetItemFX.startTime;
                GSingletonMono<GUIManager>.Inst.Get<SAUIDailyGoldReward>().uiValueAniAmount.duration = m_uiGetItemFX.endTime;
                m_uiGetItemFX.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

                // Replaces the row's estimated gold with the amount actually received.
                m_uiMyItem.SetGold(m_recvData.Gold);
            }

            // Cleared so the reward is added only once.
            m_recvData = null;
        }
    }

    /// <summary>
    /// Recomputes the local player's rank and reward without touching the UI, walking players in
    /// the same order as Update. Rank and gold stay 0 if there is no local player or it is not in
    /// the list.
    /// </summary>
    public void GetResultData(out int rank, out int gold)
    {
        // 대기 플레이어 리스트 생성 ( 아직 처리 되지 않은 죽은 사람과 플레이어일 경우 )
        // 파일에 실력의 순서대로 정렬 되어 있으므로 순위 순으로 정렬되게 됨
        List<int> listWaitPlayer = new List<int>();
        for (int i = 0, iMax = SAPlayManager.Inst.listDeathTime.Count; i < iMax; ++i)
        {
            if (listWaitPlayer.Contains(SAPlayManager.Inst.listDeathTime[i].playerID) == false)
                listWaitPlayer.Add(SAPlayManager.Inst.listDeathTime[i].playerID);
        }

        var itPlayer = SAPlayManager.Inst.hashPlayer.GetEnumerator();
        while (itPlayer.MoveNext())
        {
            // 비어있는 것은 건너뜀
            if (null == itPlayer.Current.Value)
                continue;

            if (listWaitPlayer.Contains(itPlayer.Current.Key) == false)
                listWaitPlayer.Add(itPlayer.Current.Key);
        }

        // Send Data
        gold = 0;
        rank = 0; 
        for (int i = 0, iMax = listWaitPlayer.Count; i < iMax; ++i)
        {
            var data = SAPlayManager.Inst.FindDeathTimestamp(listWaitPlayer[i]);

            int dataRank = 0;

            if (null == data)
            {
                var objectPlayer = SAPlayManager.Inst.FindObjectPlayer(listWaitPlayer[i]);
                if (null != objectPlayer)
                {
                    dataRank = 0;
                }
            }
            else
            {
                dataRank = data.rank;
            }

            if (dataRank == 0 && 1 >= SAPlayManager.Inst.playerJoinCount - SAPlayManager.Inst.deathTimeCount)
            {
                dataRank = 1;
            }

            // 내 것이라면 별도 저장
            if (null != SAPlayManager.Inst.myPlayer && listWaitPlayer[i] == SAPlayManager.Inst.myPlayer.index)
            {
                // Adds the number of empty slots to the rank so the reward table is read as if the
                // room were full: with maxUser 8, 6 joined and rank 2, row 4 is read.
                int nRank = dataRank + (SAPlayManager.Inst.csvMap.maxUser.value - SAPlayManager.Inst.playerJoinCount);
                SACSVBlackoutReward.S_Data csvRankReward = GSingleton<SACSVManager>.Inst.blockoutReward.GetData(nRank);

                gold = csvRankReward.gold.value;
                rank = dataRank;
            }
        }

        // AI 보너스 감소 추가
        float decReward = SAPlayManager.Inst.aiPlayer.hashPlayer.Count * GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.BLACKOUT_REWARD_DEC_PER_AI);
        // Cuts the reward by a per-AI fraction: if the config value were 0.1, two AI players give
        // 0.2 and 100 gold becomes 100 - 20 = 80. The product is truncated to int.
        gold = gold - (int)(decReward * gold);
    }

    void _FitPosition()
    {
        // Only the Y of tmWatch and tmDailyReward changes per aspect ratio; X and Z are kept.
        switch (SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._16x10:
                tmWatch.localPosition = new Vector3(tmWatch.localPosition.x, -290, tmWatch.localPosition.z);
                tmDailyReward.localPosition = new Vector3(tmDailyReward.localPosition.x, -294, tmDailyReward.localPosition.z);
                break;
            case SAUIFitManager.E_RATIO._18x9:
                tmWatch.localPosition = new Vector3(tmWatch.localPosition.x, -278, tmWatch.localPosition.z);
                tmDailyReward.localPosition = new Vector3(tmDailyReward.localPosition.x, -273, tmDailyReward.localPosition.z);
                break;
            case SAUIFitManager.E_RATIO._4x3:
                tmWatch.localPosition = new Vector3(tmWatch.localPosition.x, -330, tmWatch.localPosition.z);
                tmDailyReward.localPosition = new Vector3(tmDailyReward.localPosition.x, -334, tmDailyReward.localPosition.z);
                break;
            case SAUIFitManager.E_RATIO._IPhoneX:
                tmWatch.localPosition = new Vector3(tmWatch.localPosition.x, -277, tmWatch.localPosition.z);
                tmDailyReward.localPosition = new Vector3(tmDailyReward.localPosition.x, -277, tmDailyReward.localPosition.z);
                break;
            default:
                tmWatch.localPosition = new Vector3(tmWatch.localPosition.x, -269, tmWatch.localPosition.z);
                tmDailyReward.localPosition = new Vector3(tmDailyReward.localPosition.x, -273, tmDailyReward.localPosition.z);
                break;
        }
    }

    /// <summary>
    /// Passed to SAUIGetItemFX.Create as its callback; plays a system sound taken from the sound
    /// table.
    /// </summary>
    void OnGetItemFxChangeCB()
    {
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BOX_GET_POTIN), false);
    }


    /* Button Click */

    #region 버튼 클릭

    public void OnClickWatchMode()
    {
        // Swaps the result popup for the watch-mode screen and the in-play message popup.
        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResult>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayWatchMode>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
    }

    #endregion 버튼 클릭
}

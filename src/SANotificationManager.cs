// =====================================================================================
// 알림 관리
// =====================================================================================
using UnityEngine;
using Newtonsoft.Json;
using System;

public class SANotificationManager : GSingletonMono<SANotificationManager>
{
    /// <summary>
    /// Number of shop notices kept scheduled, one per day.
    /// </summary>
    const int MAX_SHOP_PIECE_DAY = 7;

    /// <summary>
    /// One scheduled local notification. id is the handle returned by
    /// VELROBEXNotificationManager.Add, and is empty when nothing is pending; dt is when it is due.
    /// </summary>
    class S_Data
    {
        public string id = string.Empty;
        public DateTime dt = new DateTime();
    }
    class S_ShopPiece
    {
        public S_Data[] day = new S_Data[MAX_SHOP_PIECE_DAY];
        public S_ShopPiece()
        {
            for (int i = 0; i < day.Length; i++)
                day[i] = new S_Data();
        }
    }

    S_Data m_stBox = new S_Data();
    S_ShopPiece m_stShopPiece = new S_ShopPiece();

    /// <summary>
    /// Restores the pending handles saved by _SaveBox and _SaveShopPiece so they can be cancelled
    /// later. Like every public method here except RemoveBox, it does nothing when
    /// SAConfig.WEB_SERVER_URL is empty.
    /// </summary>
    public void Load()
    {
        //메일 서버가없을경우
        if (string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            return ;

        string notification_box_json_data = PlayerPrefs.GetString("NOTIFICATION_BOX", string.Empty);
        if (string.IsNullOrEmpty(notification_box_json_data) == false)
        {
            try
            {
                m_stBox = JsonConvert.DeserializeObject<S_Data>(notification_box_json_data);
            }
            catch (Exception)
            {
                // Unreadable JSON leaves an empty record instead of failing the load.
                m_stBox.id = string.Empty;
                m_stBox.dt = new DateTime();
            }
        }

        string notification_shopPiece_json_data = PlayerPrefs.GetString("NOTIFICATION_SHOP_PIECE", string.Empty);
        if (string.IsNullOrEmpty(notification_shopPiece_json_data) == false)
        {
            try
            {
                m_stShopPiece = JsonConvert.DeserializeObject<S_ShopPiece>(notification_shopPiece_json_data);
            }
            catch (Exception)
            {
                // Rebuilt with seven empty slots, the same shape the constructor creates.
                m_stShopPiece.day = new S_Data[7];
                for (int i = 0; i < m_stShopPiece.day.Length; i++)
                    m_stShopPiece.day[i] = new S_Data();
            }
        }
    }

    public void OpenBoxComlete(int arenaGrade, int boxGrade, DateTime dt)
    {
        //메일 서버가없을경우
        if (string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            return ;

        SACSVBoxInfo.S_Data boxInfo = GSingleton<SACSVManager>.Inst.boxInfo.GetData(boxGrade);

        // Any earlier box notice is cancelled first, so at most one is pending.
        _Remove(m_stBox);

        string notification_text = string.Format(Localization.Get("TEXT_NOTIFICATION_OPEN_BOX"), Localization.Get(boxInfo.name.value));
        // Seconds until dt, measured against GDateTime.Now and truncated, so a dt 90.7 s ahead
        // gives 90. dt itself is then stored as local DateTime.Now plus that offset.
        long sec = (long)dt.Subtract(GDateTime.Now).TotalSeconds;
        m_stBox.id = string.Empty;
        m_stBox.dt = DateTime.Now.AddSeconds(sec);
        m_stBox.id = GSingletonMono<VELROBEXNotificationManager>.Inst.Add(string.Empty, string.Empty, Localization.Get("TEXT_APP_NAME"), notification_text, string.Empty, sec);

        _SaveBox();
    }

    public void OpenBoxEmpty(int sec)
    {
        //메일 서버가없을경우
        if (string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            return;

        _Remove(m_stBox);

        m_stBox.id = string.Empty;
        m_stBox.dt = DateTime.Now.AddSeconds(sec);
        m_stBox.id = GSingletonMono<VELROBEXNotificationManager>.Inst.Add(string.Empty, string.Empty, Localization.Get("TEXT_APP_NAME"), Localization.Get("TEXT_NOTIFICATION_NOT_OPEN_BOX"), string.Empty, sec);
        _SaveBox();
    }

    public void RemoveBox()
    {
        // Cancels without saving, so PlayerPrefs keeps the previous id until the next _SaveBox.
        _Remove(m_stBox);
    }

    public void ShopPiece()
    {
        //메일 서버가없을경우
        if (string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            return;

        // All seven pending shop notices are cancelled before rescheduling.
        for (int i = 0; i < m_stShopPiece.day.Length; i++)
            _Remove(m_stShopPiece.day[i]);

        DateTime end_date = new DateTime(GDateTime.Now.Year, GDateTime.Now.Month, GDateTime.Now.Day, 23, 59, 59);
        // Seconds until the next midnight: at 22:00:00, 23:59:59 minus now gives 7199, plus 1
        // gives 7200.
        int sec = (int)(end_date - GDateTime.Now).TotalSeconds + 1;

        for (int i = 0; i < m_stShopPiece.day.Length;i++)
        {
            m_stShopPiece.day[i].id = string.Empty;
            m_stShopPiece.day[i].dt = GDateTime.Now.AddSeconds(sec);

            string notification_text = Localization.Get("TEXT_NOTIFICATION_UPDATE_SHOP_PIECE");
            m_stShopPiece.day[i].id = GSingletonMono<VELROBEXNotificationManager>.Inst.Add(string.Empty, string.Empty, Localization.Get("TEXT_APP_NAME"), notification_text, string.Empty, sec);

            // Each later slot fires 86400 s after the previous one, so slot i is due i days after
            // the first midnight.
            sec += (24 * 60 * 60);
        }
        _SaveShopPiece();
    }

    //////////////////////////////////////////////////////////////////////////

    void _Remove(S_Data data)
    {
        // Only a pending handle is cancelled. The record is then cleared, so a second call does
        // nothing.
        if (string.IsNullOrEmpty(data.id) == false)
        {
            GSingletonMono<VELROBEXNotificationManager>.Inst.Remove(data.id);
            data.id = string.Empty;
            data.dt = DateTime.Now;
        }
    }
    // ------------------------------------------------------------
    void _SaveBox()
    {
        string data = JsonConvert.SerializeObject(m_stBox);
        PlayerPrefs.SetString("NOTIFICATION_BOX", data);
        // PlayerPrefs.Save writes the change to disk right away.
        PlayerPrefs.Save();
    }
    void _SaveShopPiece()
    {
        string data = JsonConvert.SerializeObject(m_stShopPiece);
        PlayerPrefs.SetString("NOTIFICATION_SHOP_PIECE", data);
        PlayerPrefs.Save();
    }
    // ------------------------------------------------------------
}

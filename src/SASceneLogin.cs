/*
 * Runs the login scene as one coroutine chain. It waits for connectivity, fetches a JSON client
 * config over HTTP, downloads and loads asset-bundle patches, and waits for Photon. It then sets
 * up billing and ads, and signs the user in before the UI accepts a touch. Blocking conditions (no
 * network, newer version, maintenance window, low disk) are kept in m_eState and shown as native
 * message boxes whose buttons route back through OnAlertDialogCB. The config callback fills
 * m_stClientConfig and sets m_eState, and OnLogin polls both to move on. The static Reset and
 * ShowNewVersion act on the instance stored in Awake, so they need the scene to be loaded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using Newtonsoft.Json;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;

public class SASceneLogin : MonoBehaviour
{
    /// <summary>
    /// The blocking condition that holds the login flow; OnLogin moves past the config step only
    /// while this is None.
    /// </summary>
    public enum E_STATE
    {
        None,
        Network,
        NewVersion,
        ServerDown,
        DiskSpace,
        Total,
    }

    private const string CONF_VERSION_URL = "https://config.example/config/config_aos.json";

    /// <summary>
    /// Set in Awake. Reset and ShowNewVersion use it directly and need a live instance, while
    /// ReconnectPhoton returns quietly when it is null.
    /// </summary>
    static private SASceneLogin g_instance = null;

    private SAUISceneLogin  m_uiLogin       = null;

    public E_STATE state { get { return m_eState; } }
    private E_STATE m_eState = E_STATE.None;

    /// <summary>
    /// Shape of the downloaded config JSON, with fields matched to the JSON keys by JsonConvert. A
    /// crash value of 1 turns dump logging on, and admin holds a JSON array of device IDs that is
    /// itself encoded as a string.
    /// </summary>
    [System.Serializable]
    private class S_ClinetConfig
    {
        public int      crash = 0;
        public string   ver = string.Empty;//최신버전
        public string   begin = string.Empty;//점검시간 시작
        public string   end = string.Empty;//점검시간 종료
        public string   admin = string.Empty;//관리자 device message list
        public string   reserve = string.Empty;
    }
    /// <summary>
    /// Null until a successful response is parsed. OnLogin waits for it to turn non-null, and Reset
    /// clears it so the next run waits again.
    /// </summary>
    private S_ClinetConfig m_stClientConfig = null;

    /// <summary>
    /// Maintenance window bounds, filled only when the version is current and both begin and end
    /// are present; _ShowServerDown reads them.
    /// </summary>
    private DateTime m_dtServerDownBeginUTC;
    private DateTime m_dtServerDownEndUTC;

    /// <summary>
    /// Bytes the pending patch needs, kept so _ShowDiskSpace can recompute the shortfall each time
    /// it is reopened.
    /// </summary>
    private ulong       m_uNeedDiskSpace = 0;
    /// <summary>
    /// Set only by OnBillingInitCB, whatever its success flag; OnLogin holds before LoginTouch
    /// until this is true.
    /// </summary>
    private bool        m_IsCompleteBilling = false;
    /// <summary>
    /// Whether the license check was already enabled when billing setup was reached, which picks
    /// which of the two billing paths OnLogin takes.
    /// </summary>
    private bool        m_IsLVLEnable = false;

    /// <summary>
    /// Restarts login from scratch: it destroys the user and bundle managers and clears the config
    /// and state. Running coroutines are stopped before OnLogin starts again, so the old chain does
    /// not keep going beside the new one.
    /// </summary>
    static public void Reset()
    {
        UICamera.ResetCheckPressed();
        GSingletonMono<SAUserManager>.Inst.Destroy();
        GSingletonMono<GAssetBundleManager>.Inst.Destroy();
        g_instance.m_eState = E_STATE.None;
        g_instance.m_stClientConfig = null;
        g_instance.m_uiLogin.state = SAUISceneLogin.E_STATE.Wait;
        g_instance.StopAllCoroutines();
        g_instance.StartCoroutine(g_instance.OnLogin());
    }

    static public void ReconnectPhoton()
    {
        if(null == g_instance) return;
        if(null == g_instance.m_uiLogin) return;
        g_instance.m_uiLogin.ReconnectPhoton();
    }

    private void Awake()
    {
        Application.runInBackground = false;
        g_instance = this;
    }

    private IEnumerator Start()
    {
        PhotonNetwork.BackgroundTimeout = 300;
        Time.timeScale = 1;
        if(null != (m_uiLogin = GSingletonMono<GUIManager>.Inst.GetLoad<SAUISceneLogin>("UI/Prefabs")))
        {
            m_uiLogin.sceneLogin = this;
            m_uiLogin.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Destroy);
        }

        m_uiLogin.state = SAUISceneLogin.E_STATE.Version;
        // Any user and bundle state left from an earlier session is destroyed before login starts,
        // as Reset also does.
        GSingletonMono<SAUserManager>.Inst.Destroy();
        GSingletonMono<GAssetBundleManager>.Inst.Destroy();
        GSingletonMono<GSoundManager>.Inst.PlayBGM("Audio/bgm/title", 0.2f);
        yield return StartCoroutine(OnLogin());
    }

    private void OnDisable()
    {
        if(null != m_uiLogin)
        {
            GSingletonMono<GUIManager>.Inst.Remove(m_uiLogin);
            m_uiLogin = null;
        }
        StopAllCoroutines();
    }
    /// <summary>
    /// On resume, the box for the current blocking state is shown again, and None shows nothing.
    /// NewVersion goes through the static ShowNewVersion, which also reassigns the state.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if(false == pause)
        {
            switch(m_eState)
            {
            case E_STATE.Network:
                _ShowNetwork();
                break;
            case E_STATE.NewVersion:
                ShowNewVersion();
                break;
            case E_STATE.ServerDown:
                _ShowServerDown();
                break;
            case E_STATE.DiskSpace:
                _ShowDiskSpace();
                break;
            }
        }
    }
    /// <summary>
    /// Each stage ends by polling a flag every frame, in this order: connectivity, client config,
    /// blocking state, patch download and load, Photon connection, user ID, gameCenterCnt and
    /// billing. The UI reaches LoginTouch only after all of them pass.
    /// </summary>
    private IEnumerator OnLogin()
    {
        m_uiLogin.SetPatchState(null);
        yield return new WaitForSeconds(0.1f);
        // The network box appears only when offline. The loop then waits for any connection, and
        // the state is cleared afterwards, which drops the Network value that _ShowNetwork set.
        _ShowNetwork();
        while(GNetworkUtil.E_STATUS.None == GNetworkUtil.getConnectivityStatus())
            yield return null;

        m_eState = E_STATE.None;
        if(false == string.IsNullOrEmpty(CONF_VERSION_URL))
        {
            m_uiLogin.SetPatchState(Localization.Get("TEXT_CHECK_VERSION"));
            HTTPRequest request = new HTTPRequest(new Uri(CONF_VERSION_URL), HTTPMethods.Get, OnWebResponseS3CondfigCB);
            // RedirectCount serves as the retry budget here; OnWebResponseS3CondfigCB decrements
            // it and resends on each failure.
            request.RedirectCount = SAWeb.MAX_RETRY;
            request.Send();
            request = null;
            // Until the config request succeeds, m_stClientConfig stays null and this loop keeps
            // waiting.
            while(null == m_stClientConfig)
                yield return null;
            m_uiLogin.SetPatchState(null);
        }
        else
        {
            SAWeb.VERSION = "0.9.0";
        }

        // The crash flag decides dump logging; when no config was fetched, logging is off.
        if(null != m_stClientConfig && 1 == m_stClientConfig.crash)
            GSingletonMono<SADumpManager>.Inst.enabledLog = true;
        else
            GSingletonMono<SADumpManager>.Inst.enabledLog = false;

        // The config callback leaves None for admin devices and for current versions outside any
        // window. NewVersion or ServerDown keep login waiting here.
        while(E_STATE.None != m_eState)
            yield return null;

        if(false == string.IsNullOrEmpty(SAConfig.PATCH_VERSION_URL))
        {
            m_uiLogin.SetPatchState(Localization.Get("TEXT_PATCH_LIST_DOWNLOAD"));
            GSingletonMono<GAssetBundlePatchManager>.Inst.GetVersion(SAConfig.PATCH_VERSION_URL);
            // Waits for the version list. Any error reported meanwhile is passed to
            // SAWeb.Disconnect on every frame it stays set.
            while(true == GSingletonMono<GAssetBundlePatchManager>.Inst.reqWaitVersion)
            {
                if(false == string.IsNullOrEmpty(GSingletonMono<GAssetBundlePatchManager>.Inst.error))
                    SAWeb.Disconnect(GSingletonMono<GAssetBundlePatchManager>.Inst.error);
                yield return null;
            }

            // Zero means nothing to download, so the disk, Wi-Fi and download steps are skipped
            // and only the load runs.
            ulong nNeedSpace = GSingletonMono<GAssetBundlePatchManager>.Inst.GetDownloadNeedSpace();
            if(0 < nNeedSpace)
            {
                ulong nDiskSpace = GCommonUtil.GetAvailableInternalMemorySize();
                // For example, needing 500 MB with 200 MB free sets DiskSpace and shows the box.
                // The next loop then polls until free space is at least the need.
                if(nNeedSpace > nDiskSpace)
                {
                    m_uNeedDiskSpace = nNeedSpace;
                    m_eState = E_STATE.DiskSpace;
                    _ShowDiskSpace();
                }
                while(nNeedSpace > GCommonUtil.GetAvailableInternalMemorySize())
                    yield return null;

                // Off Wi-Fi the player is warned about mobile data with an OK-only box, and the
                // download starts only after it closes.
                if(GNetworkUtil.E_STATUS.Wifi != GNetworkUtil.getConnectivityStatus())
                {
                    GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().SetText(Localization.Get("TEXT_DOWNLOAD_LTE_TITLE"), Localization.Get("TEXT_DOWNLOAD_LTE_DESC"), SAUIMessageBox.E_BUTTON_TYPE.OK);
                    while(true == GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().isShow) yield return null;
                }

                // Progress and completion go to the login UI, and errors during the download go to
                // SAWeb.Disconnect as they did during the version request.
                GSingletonMono<GAssetBundlePatchManager>.Inst.GetDownload(m_uiLogin.OnDonwBundleCompleteCB, m_uiLogin.OnDonwBundleProgressCB);
                while(true == GSingletonMono<GAssetBundlePatchManager>.Inst.isDownload)
                {
                    if(false == string.IsNullOrEmpty(GSingletonMono<GAssetBundlePatchManager>.Inst.error))
                        SAWeb.Disconnect(GSingletonMono<GAssetBundlePatchManager>.Inst.error);
                    yield return null;
                }
            }

            m_uiLogin.SetPatchState(Localization.Get("TEXT_DATA_INIT"));
            GSingletonMono<GAssetBundleManager>.Inst.Load(GSingletonMono<GAssetBundlePatchManager>.Inst.bundleFileList, m_uiLogin.OnLoadBundleProgress, true);
            while(false == GSingletonMono<GAssetBundleManager>.Inst.isLoaded)
                yield return null;

            m_uiLogin.SetPatchState(null);
        }
        else
        {
            // Without a patch URL nothing is loaded, and the progress is set to one of one
            // directly.
            m_uiLogin.OnLoadBundleProgress("data", 1, 1);
        }

        m_uiLogin.state = SAUISceneLogin.E_STATE.Wait;

        // Clears the reconnect flag, then waits for Photon to connect only if a connection attempt
        // is already under way.
        GSingletonPun<GPhotonManager>.Inst.isReConnect = false;
        if(true == GSingletonPun<GPhotonManager>.Inst.connectingState)
        {
            while(false == GSingletonPun<GPhotonManager>.Inst.connected)
                yield return null;
        }

        // If the license check is already enabled, billing starts now. Otherwise it starts after
        // the user ID wait, through OnLVLCheckCB.
        m_IsLVLEnable = GLVLCheckManager.Inst.isEnabled;
        if(m_IsLVLEnable)
        {
            m_IsCompleteBilling = false;
            GSingletonMono<GVBBillingManager>.Inst.Init(OnBillingInitCB, 3.0f);
        }

        GSingletonMono<GAdmobManager>.Inst.RequestAds();
        GSingletonMono<GAdmobManager>.Inst.callbackAdLeavingApp = SAAnalytics.OnAdLeavingApp;
        GSingletonMono<SADumpManager>.Inst.Upload();
        
        // gameCenterCnt must reach 2 before LoginTouch. DEV sets it to 2 at once and clears the
        // user ID so one is typed in; otherwise it starts at 0 and the wait below depends on
        // SAUISceneLogin raising it.
        m_uiLogin.gameCenterCnt = 0;
        if(true == SAConfig.DEV)
        {
            SAWeb.USERID = string.Empty;
            m_uiLogin.state = SAUISceneLogin.E_STATE.LoginInput;
            m_uiLogin.gameCenterCnt = 2;
        }
        else
        {
            // A stored USER_ID picks guest login, and none picks Google sign-in.
            SAWeb.USERID = PlayerPrefs.GetString("USER_ID", string.Empty);
            if(false == string.IsNullOrEmpty(SAWeb.USERID))
                m_uiLogin.OnClickLoginGuest();
            else
                m_uiLogin.OnClickLoginGoogle();
        }

        // The login handlers must set SAWeb.USERID; the flow waits here until it is non-empty.
        while(true == string.IsNullOrEmpty(SAWeb.USERID))
            yield return null;

        if(false == m_IsLVLEnable)
        {
            // The check may have become enabled since the earlier test, in which case billing is
            // set up at once through OnLVLCheckCB. Otherwise Process runs the check and calls it
            // back.
            if(GLVLCheckManager.Inst.isEnabled)
                OnLVLCheckCB(false);
            else
                GLVLCheckManager.Inst.Process(OnLVLCheckCB);
        }

        while(2 != m_uiLogin.gameCenterCnt)
            yield return null;

        // Both billing paths end in OnBillingInitCB, so this waits for the one that was taken to
        // report.
        while(false == m_IsCompleteBilling)
            yield return null;

        m_uiLogin.state = SAUISceneLogin.E_STATE.LoginTouch;
    }

    private void OnBillingInitCB(bool success)
    {
        m_IsCompleteBilling = true;
    }

    /// <summary>
    /// The error argument is ignored: billing is reset and started again whatever the license
    /// result was.
    /// </summary>
    private void OnLVLCheckCB(bool error)
    {
        GSingletonMono<GVBBillingManager>.Inst.Reset();
        GSingletonMono<GVBBillingManager>.Inst.Init(OnBillingInitCB, 3.0f);
    }

    /// <summary>
    /// Failures resend the same request while RedirectCount is above zero. With a MAX_RETRY of 3,
    /// that is the first send plus three resends before the box appears; after that the count is 0,
    /// so each retry from the box fails straight back to the box. Success parses the config and
    /// sets m_eState for OnLogin.
    /// </summary>
    private void OnWebResponseS3CondfigCB(HTTPRequest req, HTTPResponse resp)
    {
        if(HTTPRequestStates.Finished != req.State || false == resp.IsSuccess)
        {
            if(0 < req.RedirectCount)
            {
                req.RedirectCount--;
                req.Send();
            }
            else
            {
                // Retries spent: the player is told, and the button asks for the config again.
                GSingletonMono<GNativeMessageBox>.Inst.ShowMessageBox(Localization.Get("TEXT_NETWORK_ERROR_TITLE"), Localization.Get("TEXT_NETWORK_ERROR_DESC"), Localization.Get("TEXT_NETWORK_ERROR_RE"), _buttonPressed => req.Send());
            }
        }
        else
        {
            List<string> listHeader = null;
            if(true == resp.Headers.TryGetValue("date", out listHeader) && 0 < listHeader.Count)//S3서버시간
                GDateTime.ServerTime = GValueParse.DateParse(listHeader[0]);

            m_stClientConfig = JsonConvert.DeserializeObject<S_ClinetConfig>(resp.DataAsText);

            bool bAdmin = false;
            // admin is a string holding a JSON array. A device whose deviceUniqueIdentifier is
            // listed skips the version and maintenance checks.
            if(false == string.IsNullOrEmpty(m_stClientConfig.admin))
            {
                List<string> listAdminDeviceID = JsonConvert.DeserializeObject<List<string>>(m_stClientConfig.admin);
                if(true == listAdminDeviceID.Contains(SystemInfo.deviceUniqueIdentifier))
                    bAdmin = true;
            }

            if(true == bAdmin)
            {
                m_eState = E_STATE.None;
            }
            else
            {
                // SAWeb.VERSION takes the config version before the comparison, so it is set
                // whether or not an update is required.
                SAWeb.VERSION = m_stClientConfig.ver;
                // A newer version takes priority over any maintenance window.
                if(-1 == SAConfig.ComparerVersion(Application.version, m_stClientConfig.ver))//새버전이있다
                {
                    m_eState = E_STATE.NewVersion;
                    _ShowNewVersion();
                }
                else if(false == string.IsNullOrEmpty(m_stClientConfig.begin) && false == string.IsNullOrEmpty(m_stClientConfig.end))
                {
                    // Both times are parsed, moved back nine hours and treated as UTC, then
                    // compared with the current UTC time. Without both begin and end, the state
                    // stays as OnLogin left it.
                    m_dtServerDownBeginUTC = GValueParse.DateParse(m_stClientConfig.begin).AddHours(-9);
                    m_dtServerDownEndUTC = GValueParse.DateParse(m_stClientConfig.end).AddHours(-9);
                    if(true == GDateTime.IsDateTimeIn(GDateTime.Now.ToUniversalTime(), m_dtServerDownBeginUTC, m_dtServerDownEndUTC))
                    {
                        m_eState = E_STATE.ServerDown;
                        _ShowServerDown();
                    }
                    else
                    {
                        m_eState = E_STATE.None;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lets other code block on a new version, and also serves OnApplicationPause on resume.
    /// </summary>
    static public void ShowNewVersion()
    {
        g_instance.m_eState = E_STATE.NewVersion;
        g_instance._ShowNewVersion();
    }
    private void _ShowNewVersion()
    {
        GSingletonMono<GNativeMessageBox>.Inst.ShowMessageBox(Application.productName, Localization.Get("TEXT_NEW_VERSION"), Localization.Get("TEXT_NEW_VERSION_DOWNLOAD"), OnAlertDialogCB);
    }
    /// <summary>
    /// Shows the window as zero-padded local hour and minute only, with no date, for example 02:05
    /// to 04:30; its button leads to the community page.
    /// </summary>
    private void _ShowServerDown()
    {
        DateTime local_begin = m_dtServerDownBeginUTC.ToLocalTime();
        DateTime local_end = m_dtServerDownEndUTC.ToLocalTime();
        string sBegin = string.Format("{0:D2}:{1:D2}", local_begin.Hour, local_begin.Minute);
        string sEnd = string.Format("{0:D2}:{1:D2}", local_end.Hour, local_end.Minute);

        GSingletonMono<GNativeMessageBox>.Inst.ShowMessageBox(Application.productName
                                                              , string.Format(Localization.Get("TEXT_SERVER_OPEN_TIME_DESC"), sBegin, sEnd)
                                                              , Localization.Get("TEXT_COMMUNITE"), OnAlertDialogCB);
    }
    /// <summary>
    /// Does nothing when online. When offline, the retry button brings OnAlertDialogCB back here,
    /// so the box keeps reappearing until a connection exists.
    /// </summary>
    private void _ShowNetwork()
    {
        if(GNetworkUtil.E_STATUS.None != GNetworkUtil.getConnectivityStatus())
            return;

        GSingletonMono<GNativeMessageBox>.Inst.ShowMessageBox(Localization.Get("TEXT_NETWORK_ERROR_TITLE"), Localization.Get("TEXT_NETWORK_ERROR_DESC"), Localization.Get("TEXT_NETWORK_ERROR_RE"), OnAlertDialogCB);
        m_eState = E_STATE.Network;
    }
    /// <summary>
    /// Returns once free space exceeds the need. Otherwise the byte shortfall is divided by 1024000
    /// and truncated, so 3,100,000 bytes short shows 3; a retry comes back here with fresh numbers.
    /// </summary>
    private void _ShowDiskSpace()
    {
        if(m_uNeedDiskSpace < GCommonUtil.GetAvailableInternalMemorySize())
            return;

        ulong uDiffByte = (m_uNeedDiskSpace - GCommonUtil.GetAvailableInternalMemorySize());
        GSingletonMono<GNativeMessageBox>.Inst.ShowMessageBox(Localization.Get("TEXT_DISK_SPACE_TITLE"), string.Format(Localization.Get("TEXT_DISK_SPACE_DESC"), (int)(uDiffByte / 1024000.0f)), Localization.Get("TEXT_DISK_SPACE_RE"), OnAlertDialogCB);
        m_eState = E_STATE.DiskSpace;
    }

    /// <summary>
    /// Buttons are told apart by their localized label text, so each label must differ from the
    /// others. The store and community buttons open external pages without changing m_eState.
    /// </summary>
    private void OnAlertDialogCB(string _buttonPressed)
    {
        if(_buttonPressed.Equals(Localization.Get("TEXT_NEW_VERSION_DOWNLOAD")))
        {
            NPBinding.Utility.OpenStoreLink(VoxelBusters.NativePlugins.NPSettings.Application.StoreIdentifier);
        }
        else if(_buttonPressed.Equals(Localization.Get("TEXT_COMMUNITE")))
        {
            Application.OpenURL("https://community.example/page");
        }
        else if(_buttonPressed.Equals(Localization.Get("TEXT_NETWORK_ERROR_RE")))
        {
            _ShowNetwork();
        }
        else if(_buttonPressed.Equals(Localization.Get("TEXT_DISK_SPACE_RE")))
        {
            _ShowDiskSpace();
        }
    }
}

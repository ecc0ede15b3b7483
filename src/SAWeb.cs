using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using BestHTTP;

using Newtonsoft.Json;

/// <summary>
/// 웹서버 통신. Every request goes out as POST WEB_SERVER_URL + the request class's name, its body the
/// request as JSON, AES-encrypted (GCrypt) and sent as base64 text. The reply is the Ack as JSON,
/// plain or encrypted the same way. With no WEB_SERVER_URL (local mode) nothing is sent and the
/// callback still runs on the next frame, so Response answers Local.
/// </summary>
public static class SAWeb
{
	public enum E_RESPONSE
	{
		Success,		// 정상
		Local,			// 서버 URL 없음 (로컬 모드)
		Server,			// 서버 에러 (Ack.Err)
		Web,			// 통신 실패 (재시도 소진)
		Json,			// 응답 파싱 실패
		Redirects,		// 재시도 중
	}

	// Retry budget of a request, spent by Response on a failed transfer.
	public const int MAX_RETRY = 3;

	// The key the client and the web server share. The setting SA_WEB_KEY (environment) gives it;
	// it must be 16, 24 or 32 bytes.
	public const string AES_KEY_ENV = "SA_WEB_KEY";
	public static string AES_KEY = _LoadKey();

	public static string UID = string.Empty;
	public static string USERID = string.Empty;
	public static string SESSION_KEY = string.Empty;
	public static string WS_IP = string.Empty;
	public static string VERSION = string.Empty;
	public static bool DISCONNECT = false;

	// ADBegin requests whose reply has not come yet (raised by the caller, lowered by OnWebResponseADBeginCB).
	public static int REQ_AD_INDEX = 0;
	// ADIndex of the last ADBegin reply (encrypted by the server; ADEnd.Req decrypts it).
	public static string adIndex = string.Empty;

	// Local mode: the last ADBegin, answered by OnWebResponseADEndCB without a server.
	private static NetBase.ADBegin.Req s_LocalADBegin = null;

	private static string _LoadKey()
	{
		string key = Environment.GetEnvironmentVariable(AES_KEY_ENV);
		if(string.IsNullOrEmpty(key))
			key = "SA-web-stand-in-shared-key-00032";
		return key;
	}

	public static void Reset()
	{
		UID = string.Empty;
		SESSION_KEY = string.Empty;
		WS_IP = string.Empty;
		DISCONNECT = false;
		REQ_AD_INDEX = 0;
		adIndex = string.Empty;
		s_LocalADBegin = null;
	}

	/// <summary>
	/// Ends the session once: the reason is logged, Photon is let go and the player is taken back to
	/// the login scene. Later calls are ignored until Reset (the login scene's start).
	/// </summary>
	public static void Disconnect(string reason)
	{
		if(DISCONNECT)
			return;

		DISCONNECT = true;
		Debug.LogError("SAWeb.Disconnect: " + reason);

		if(GSingletonPun<GPhotonManager>.IsValid())
			GSingletonPun<GPhotonManager>.Inst.Disconnect(null, false);

		GChangeScene.Run("SceneLogin");
	}

	public static void Request<T>(OnRequestFinishedDelegate callback, T req) where T : NetBase.ReqBase
	{
		req.Uid = UID;
		req.SessionKey = SESSION_KEY;
		req.UserId = USERID;
		req.Action = req.GetURL();

		if(string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
		{
			if(req is NetBase.ADBegin.Req)
				s_LocalADBegin = req as NetBase.ADBegin.Req;

			HTTPRequest local = new HTTPRequest(new Uri("http://localhost/" + req.GetURL()), HTTPMethods.Post, callback);
			Runner.Add(local, callback);
			return;
		}

		string json = JsonConvert.SerializeObject(req);
		HTTPRequest request = new HTTPRequest(new Uri(SAConfig.WEB_SERVER_URL + req.GetURL()), HTTPMethods.Post, callback);
		request.RawData = Encoding.UTF8.GetBytes(GCrypt.AES_encrypt(json, AES_KEY));
		request.SetHeader("Content-Type", "text/plain; charset=utf-8");
		request.RedirectCount = MAX_RETRY;
		request.Send();
	}

	public static E_RESPONSE Response<T>(HTTPRequest req, HTTPResponse resp, out T ack) where T : NetBase.AckBase
	{
		ack = null;

		if(string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
			return E_RESPONSE.Local;

		if(null == req || HTTPRequestStates.Finished != req.State || null == resp || false == resp.IsSuccess)
		{
			if(null != req && 0 < req.RedirectCount)
			{
				--req.RedirectCount;
				req.Send();
				return E_RESPONSE.Redirects;
			}

			Debug.LogWarning(string.Format("SAWeb: {0} failed ({1})", null == req ? "?" : req.Uri.ToString(), null == resp ? (null == req ? "no request" : req.State.ToString()) : resp.StatusCode.ToString()));
			return E_RESPONSE.Web;
		}

		try
		{
			string text = resp.DataAsText.Trim();
			if(false == text.StartsWith("{"))
				text = GCrypt.AES_decrypt(text, AES_KEY);

			ack = JsonConvert.DeserializeObject<T>(text);
		}
		catch(Exception e)
		{
			Debug.LogWarning(string.Format("SAWeb: {0} bad reply: {1}", req.Uri, e.Message));
			ack = null;
		}

		if(null == ack)
			return E_RESPONSE.Json;

		if(false == string.IsNullOrEmpty(ack.Err))
		{
			Debug.LogWarning(string.Format("SAWeb: {0} server error: {1}", req.Uri, ack.Err));
			return E_RESPONSE.Server;
		}

		return E_RESPONSE.Success;
	}

	/// <summary>
	/// For requests whose reply carries nothing to apply (BoxUse, RewardSelect, DailyBoxRewardSelect).
	/// </summary>
	public static void OnWebResponseCB(HTTPRequest req, HTTPResponse resp)
	{
		NetBase.AckBase ack = null;
		switch(Response(req, resp, out ack))
		{
			case E_RESPONSE.Server:
			case E_RESPONSE.Web:
			case E_RESPONSE.Json:
				Disconnect(req.Uri.ToString());
				break;
		}
	}

	public static void OnWebResponseADBeginCB(HTTPRequest req, HTTPResponse resp)
	{
		NetBase.ADBegin.Ack ack = null;
		E_RESPONSE eResponse = Response(req, resp, out ack);
		switch(eResponse)
		{
			case E_RESPONSE.Success:
				adIndex = ack.ADIndex;
				break;
			case E_RESPONSE.Local:
				adIndex = string.Empty;
				break;
			case E_RESPONSE.Redirects:
				return;
			default:
				Disconnect(req.Uri.ToString());
				break;
		}

		// The reward coroutines wait for this to reach zero before they send ADEnd.
		REQ_AD_INDEX = Mathf.Max(0, REQ_AD_INDEX - 1);
	}

	public static void OnWebResponseADEndCB(HTTPRequest req, HTTPResponse resp)
	{
		NetBase.ADEnd.Ack ack = null;
		E_RESPONSE eResponse = Response(req, resp, out ack);
		if(E_RESPONSE.Redirects == eResponse)
			return;

		GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);

		switch(eResponse)
		{
			case E_RESPONSE.Success:
				_ApplyADEnd(ack);
				break;
			case E_RESPONSE.Local:
				if(null != s_LocalADBegin)
				{
					ack = new NetBase.ADEnd.Ack();
					ack.Group = s_LocalADBegin.Group;
					ack.Index = s_LocalADBegin.Index;
					s_LocalADBegin = null;
					_ApplyADEnd(ack);
				}
				break;
			default:
				Disconnect(req.Uri.ToString());
				break;
		}
	}

	/// <summary>
	/// BoxOpen: the box in slot Index opens AD_BOX_OPEN_DEC_TIME minutes sooner (its timer starts if it
	/// was not running); once no box counts down, its box-done notice goes, as OpenBox removes it.
	/// FreeBox: the shop's piece confirm closes and the ad box of the shop is granted (AbortReward) and shown.
	/// Quest: the daily quest is changed or one more is added (DailyQuest).
	/// </summary>
	private static void _ApplyADEnd(NetBase.ADEnd.Ack ack)
	{
		SAUserManager userManager = GSingletonMono<SAUserManager>.Inst;

		switch((NetBase.E_AD_GROUP)ack.Group)
		{
			case NetBase.E_AD_GROUP.BoxOpen:
				{
					SAUserManager.S_Box box = userManager.GetBoxData(ack.Index);
					if(null == box || 0 == box.arenaGrade)
						break;

					if(false == box.isOpen)
						userManager.OpenBoxStart(ack.Index);

					int nDecMin = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.AD_BOX_OPEN_DEC_TIME);
					userManager.AddBox(ack.Index, box.arenaGrade, box.boxGrade, true, box.dtOpenTime.AddMinutes(-nDecMin), true);
					if(false == userManager.IsOpenBoxStart())
						GSingletonMono<SANotificationManager>.Inst.RemoveBox();
					++userManager.adOpenBoxLimit;

					SAUIBoxInfo uiBoxInfo = GSingletonMono<GUIManager>.Inst.Get<SAUIBoxInfo>();
					if(uiBoxInfo.isShow)
						uiBoxInfo.UpdateAdLimit();
				}
				break;

			case NetBase.E_AD_GROUP.FreeBox:
				{
					userManager.SetShopPieceBuyComplete(ack.Index);
					GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShopConfirm>().Show(false, GUIBase.E_POPUP_TYPE.Total);

					NetBase.BoxRewards rewards = ack.AbortReward;
					if(null == rewards)
						break;

					SAUIOpenBox uiOpenBox = GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>();
					userManager.ReleaseGetItemFX(-1, -1);
					uiOpenBox.Reset();
					uiOpenBox.type = (NetBase.E_BOX_TYPE)rewards.Type;
					uiOpenBox.grade = rewards.Grade;
					uiOpenBox.Show(true, GUIBase.E_POPUP_TYPE.Fixed);

					uiOpenBox.AddBoxItem(NetBase.E_ITEM.Gold, 0, rewards.Gold);
					uiOpenBox.AddBoxItem(NetBase.E_ITEM.Cash, 0, rewards.Cash);
					if(null != rewards.Chars && null != rewards.Chars.Id)
						uiOpenBox.AddBoxItem(NetBase.E_ITEM.Char, rewards.Chars.Id, rewards.Chars.Cnt, rewards.Chars.Recv);
					if(null != rewards.Costumes && null != rewards.Costumes.Id)
						uiOpenBox.AddBoxItem(NetBase.E_ITEM.Costume, rewards.Costumes.Id, rewards.Costumes.Cnt, rewards.Costumes.Recv);
					if(null != rewards.Weapons && null != rewards.Weapons.Id)
						uiOpenBox.AddBoxItem(NetBase.E_ITEM.Weapon, rewards.Weapons.Id, rewards.Weapons.Cnt, rewards.Weapons.Recv);
					uiOpenBox.AddBoxFinalizer();

					GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.OpenBox, 0, 1);
					GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().UpdateList();
				}
				break;

			case NetBase.E_AD_GROUP.Quest:
				{
					if(null == ack.DailyQuest)
						break;

					if((int)SAConfig.E_AD_EVENT.AddQuest == ack.Index)
						GSingletonMono<SAQuestManager>.Inst.More(ack.DailyQuest.Id, ack.DailyQuest.SId);
					else
						GSingletonMono<SAQuestManager>.Inst.Change(ack.DailyQuest.Id, ack.DailyQuest.SId);

					GSingletonMono<SAQuestManager>.Inst.recvCount = ack.DailyQuest.RecvCnt;

					SAUIQuest uiQuest = GSingletonMono<GUIManager>.Inst.Get<SAUIQuest>();
					if(uiQuest.isShow)
						uiQuest.UpdateInfo();
				}
				break;
		}
	}

	/// <summary>
	/// Runs the local-mode callbacks one frame after their request, as a sent request would.
	/// </summary>
	private sealed class Runner : MonoBehaviour
	{
		private static Runner s_Inst = null;
		private readonly List<KeyValuePair<HTTPRequest, OnRequestFinishedDelegate>> m_listPending = new List<KeyValuePair<HTTPRequest, OnRequestFinishedDelegate>>();

		public static void Add(HTTPRequest req, OnRequestFinishedDelegate callback)
		{
			if(null == s_Inst)
			{
				GameObject go = new GameObject("[SAWeb]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				s_Inst = go.AddComponent<Runner>();
			}
			s_Inst.m_listPending.Add(new KeyValuePair<HTTPRequest, OnRequestFinishedDelegate>(req, callback));
		}

		private void Update()
		{
			if(0 == m_listPending.Count)
				return;

			KeyValuePair<HTTPRequest, OnRequestFinishedDelegate>[] arr = m_listPending.ToArray();
			m_listPending.Clear();
			for(int i = 0; i < arr.Length; ++i)
			{
				if(null == arr[i].Value)
					continue;
				try
				{
					arr[i].Value(arr[i].Key, null);
				}
				catch(Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}

using System;
using System.Collections;
using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// AdMob 광고 관리: 배너, 전면 광고, 보상형 동영상.
/// The SDK's events are kept as flags and handled in Update, so the game's callbacks always run on
/// the frame loop. Ads are loaded once at RequestAds and reloaded after each show.
/// </summary>
public class GAdmobManager : GSingletonMono<GAdmobManager>
{
	private const string APP_ID				= "YOUR_ADMOB_APP_ID";
	private const string BANNER_ID			= "YOUR_ADMOB_BANNER_ID";
	private const string INTERSTITIAL_ID	= "YOUR_ADMOB_INTERSTITIAL_ID";
	private const string REWARD_ID			= "YOUR_ADMOB_REWARD_ID";
	private const string REWARD_TYPE		= "Reward";
	private const int REWARD_AMOUNT			= 1;

	/// <summary>광고 클릭으로 앱을 떠날 때 (광고 단위 ID)</summary>
	public Action<string> callbackAdLeavingApp = null;

	private bool m_IsInit = false;

	// 배너: ShowBanner 는 보여주는 화면 수, HideBanner 는 가리는 화면 수를 센다.
	private BannerView m_banner = null;
	private int m_nBannerShow = 0;
	private int m_nBannerHide = 0;

	// 전면 광고
	private InterstitialAd m_interstitial = null;
	private Action<bool> m_callbackInterstitial = null;
	private bool m_IsInterstitialClosed = false;

	// 보상형 동영상
	private Action m_callbackRewardOpen = null;
	private Func<bool, int, IEnumerator> m_callbackRewarded = null;
	private bool m_IsRewardOpened = false;
	private bool m_IsRewardClosed = false;
	private bool m_IsRewarded = false;
	private int m_nRewardQnt = 0;

	private string m_strLeavingApp = null;

	public void RequestAds()
	{
		if(false == m_IsInit)
		{
			m_IsInit = true;
			MobileAds.Initialize(APP_ID);

			RewardBasedVideoAd.Instance.OnAdOpening += HandleRewardOpening;
			RewardBasedVideoAd.Instance.OnAdRewarded += HandleRewarded;
			RewardBasedVideoAd.Instance.OnAdClosed += HandleRewardClosed;
			RewardBasedVideoAd.Instance.OnAdFailedToLoad += HandleFailedToLoad;
			RewardBasedVideoAd.Instance.OnAdLeavingApplication += HandleLeavingApplication;
		}

		_RequestBanner();
		_RequestInterstitial();
		_RequestRewardVideo();
	}

	/// <summary>
	/// 전면 광고를 보여준다. 준비된 광고가 없으면 false (콜백 없음), 있으면 true 이고 광고가 닫힐 때
	/// callback(false) 가 불린다.
	/// </summary>
	public bool ShowInterstitial(Action<bool> callback)
	{
		if(null == m_interstitial || false == m_interstitial.IsLoaded())
		{
			_RequestInterstitial();
			return false;
		}

		m_callbackInterstitial = callback;
		m_IsInterstitialClosed = false;
		m_interstitial.Show();
		return true;
	}

	/// <summary>
	/// 보상형 동영상을 보여준다. 열릴 때 callbackOpen, 닫힌 뒤 callbackRewarded(error, 보상 수량)를
	/// 코루틴으로 실행한다. 준비된 광고가 없으면 바로 callbackRewarded(true, 0).
	/// </summary>
	public void ShowRewardAd(Action callbackOpen, Func<bool, int, IEnumerator> callbackRewarded)
	{
		if(false == RewardBasedVideoAd.Instance.IsLoaded())
		{
			_RequestRewardVideo();
			if(null != callbackRewarded)
				StartCoroutine(callbackRewarded(true, 0));
			return;
		}

		m_callbackRewardOpen = callbackOpen;
		m_callbackRewarded = callbackRewarded;
		m_IsRewardOpened = false;
		m_IsRewardClosed = false;
		m_IsRewarded = false;
		m_nRewardQnt = 0;
		RewardBasedVideoAd.Instance.Show();
	}

	/// <summary>배너를 쓰는 화면이 열리고(true) 닫힐(false) 때.</summary>
	public void ShowBanner(bool IsShow)
	{
		m_nBannerShow = Mathf.Max(0, m_nBannerShow + (IsShow ? 1 : -1));
		_UpdateBanner();
	}

	/// <summary>배너를 가리는 화면이 열리고(true) 닫힐(false) 때.</summary>
	public void HideBanner(bool IsHide)
	{
		m_nBannerHide = Mathf.Max(0, m_nBannerHide + (IsHide ? 1 : -1));
		_UpdateBanner();
	}

	private void Update()
	{
		if(null != m_strLeavingApp)
		{
			string id = m_strLeavingApp;
			m_strLeavingApp = null;
			if(null != callbackAdLeavingApp)
				callbackAdLeavingApp(id);
		}

		if(m_IsInterstitialClosed)
		{
			m_IsInterstitialClosed = false;
			Action<bool> callback = m_callbackInterstitial;
			m_callbackInterstitial = null;
			_RequestInterstitial();
			if(null != callback)
				callback(false);
		}

		if(m_IsRewardOpened)
		{
			m_IsRewardOpened = false;
			if(null != m_callbackRewardOpen)
				m_callbackRewardOpen();
		}

		if(m_IsRewardClosed)
		{
			m_IsRewardClosed = false;
			Func<bool, int, IEnumerator> callback = m_callbackRewarded;
			m_callbackRewardOpen = null;
			m_callbackRewarded = null;
			_RequestRewardVideo();
			// 끝까지 보지 않고 닫으면 보상 없음(error)
			if(null != callback)
				StartCoroutine(callback(false == m_IsRewarded, m_IsRewarded ? m_nRewardQnt : 0));
		}
	}

	private void _UpdateBanner()
	{
		if(null == m_banner)
			return;
		if(0 < m_nBannerShow && 0 == m_nBannerHide)
			m_banner.Show();
		else
			m_banner.Hide();
	}

	private AdRequest _CreateRequest()
	{
		return new AdRequest.Builder()
			.AddExtra(AdRequest.EXTRA_REWARD_TYPE, REWARD_TYPE)
			.AddExtra(AdRequest.EXTRA_REWARD_AMOUNT, REWARD_AMOUNT.ToString())
			.Build();
	}

	private void _RequestBanner()
	{
		if(null != m_banner)
			return;
		m_banner = new BannerView(BANNER_ID, AdSize.SmartBanner, AdPosition.Bottom);
		m_banner.OnAdFailedToLoad += HandleFailedToLoad;
		m_banner.OnAdLeavingApplication += HandleLeavingApplication;
		m_banner.LoadAd(_CreateRequest());
		_UpdateBanner();
	}

	private void _RequestInterstitial()
	{
		if(false == m_IsInit)
			return;
		if(null != m_interstitial)
		{
			if(m_interstitial.IsLoaded())
				return;
			m_interstitial.Destroy();
		}
		m_interstitial = new InterstitialAd(INTERSTITIAL_ID);
		m_interstitial.OnAdClosed += HandleInterstitialClosed;
		m_interstitial.OnAdFailedToLoad += HandleFailedToLoad;
		m_interstitial.OnAdLeavingApplication += HandleLeavingApplication;
		m_interstitial.LoadAd(_CreateRequest());
	}

	private void _RequestRewardVideo()
	{
		if(false == m_IsInit || RewardBasedVideoAd.Instance.IsLoaded())
			return;
		RewardBasedVideoAd.Instance.LoadAd(_CreateRequest(), REWARD_ID);
	}

	#region SDK events

	private void HandleInterstitialClosed(object sender, EventArgs args)
	{
		m_IsInterstitialClosed = true;
	}

	private void HandleRewardOpening(object sender, EventArgs args)
	{
		m_IsRewardOpened = true;
	}

	private void HandleRewarded(object sender, Reward args)
	{
		m_IsRewarded = true;
		m_nRewardQnt = (int)args.Amount;
	}

	private void HandleRewardClosed(object sender, EventArgs args)
	{
		m_IsRewardClosed = true;
	}

	private void HandleFailedToLoad(object sender, AdErrorEventArgs args)
	{
		AdFailedToLoadEventArgs failed = new AdFailedToLoadEventArgs();
		failed.Message = args.Message;
		Debug.LogWarning(string.Format("GAdmobManager: {0} failed to load: {1}", null == sender ? string.Empty : sender.GetType().Name, failed.Message));
	}

	private void HandleLeavingApplication(object sender, EventArgs args)
	{
		AdBase ad = sender as AdBase;
		m_strLeavingApp = null == ad ? string.Empty : ad.AdUnitId;
	}

	#endregion
}

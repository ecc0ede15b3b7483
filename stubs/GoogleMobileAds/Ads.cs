// Stand-in for GoogleMobileAds (Api: MobileAds, AdRequest, AdSize, AdPosition, BannerView, InterstitialAd, RewardBasedVideoAd, Reward): plain ads: a load with an ad unit id succeeds on the next frame; showing opens, (rewards) and closes over the next frames, calling the game's handlers.
using System;
using System.Collections.Generic;
using System.Globalization;
using BestHTTP;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
		Top = 0,
		Bottom = 1,
		TopLeft = 2,
		TopRight = 3,
		BottomLeft = 4,
		BottomRight = 5,
		Center = 6,
	}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);
		public static readonly AdSize MediumRectangle = new AdSize(300, 250);
		public static readonly AdSize IABBanner = new AdSize(468, 60);
		public static readonly AdSize Leaderboard = new AdSize(728, 90);
		public static readonly AdSize SmartBanner = new AdSize(0, 0, true);

		public int Width { get; private set; }
		public int Height { get; private set; }
		public bool IsSmartBanner { get; private set; }

		public AdSize(int width, int height) : this(width, height, false) { }

		private AdSize(int width, int height, bool smart)
		{
			Width = width;
			Height = height;
			IsSmartBanner = smart;
		}
	}

	/// <summary>Failure of an ad load or show (the stand-in's own reason text).</summary>
	public class AdErrorEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}

	public class AdRequest
	{
		public const string TestDeviceSimulator = "SIMULATOR";
		/// <summary>Extras read by the stand-in's rewarded ad: the reward it pays (type and amount).</summary>
		public const string EXTRA_REWARD_TYPE = "reward_type";
		public const string EXTRA_REWARD_AMOUNT = "reward_amount";

		public List<string> TestDevices { get; private set; }
		public HashSet<string> Keywords { get; private set; }
		public Dictionary<string, string> Extras { get; private set; }

		private AdRequest(Builder builder)
		{
			TestDevices = new List<string>(builder.m_TestDevices);
			Keywords = new HashSet<string>(builder.m_Keywords);
			Extras = new Dictionary<string, string>(builder.m_Extras);
		}

		public class Builder
		{
			internal readonly List<string> m_TestDevices = new List<string>();
			internal readonly HashSet<string> m_Keywords = new HashSet<string>();
			internal readonly Dictionary<string, string> m_Extras = new Dictionary<string, string>();

			public Builder AddTestDevice(string deviceId) { m_TestDevices.Add(deviceId); return this; }
			public Builder AddKeyword(string keyword) { m_Keywords.Add(keyword); return this; }
			public Builder AddExtra(string key, string value) { m_Extras[key] = value; return this; }
			public AdRequest Build() { return new AdRequest(this); }
		}
	}

	public static class MobileAds
	{
		public static string AppId { get; private set; }
		public static bool Initialized { get; private set; }

		public static void Initialize(string appId)
		{
			AppId = appId;
			Initialized = true;
			Debug.Log(string.Format("[GoogleMobileAds] initialize {0}", appId));
		}
	}

	/// <summary>What the three ad kinds share: a load that succeeds when there is an ad unit id.</summary>
	public abstract class AdBase
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdErrorEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		protected string m_AdUnitId;
		protected bool m_Loaded;
		protected AdRequest m_Request;
		protected bool m_Destroyed;

		public string AdUnitId { get { return m_AdUnitId; } }

		protected void Load(AdRequest request, string adUnitId)
		{
			m_AdUnitId = adUnitId;
			m_Request = request;
			string error = null;
			if(m_Destroyed) error = "ad destroyed";
			else if(null == request) error = "no ad request";
			else if(string.IsNullOrEmpty(adUnitId)) error = "no ad unit id";
			Debug.Log(string.Format("[GoogleMobileAds] {0} load {1} -> {2}", GetType().Name, adUnitId, error ?? "loaded"));
			FrameQueue.Post(() =>
			{
				if(null == error)
				{
					m_Loaded = true;
					Raise(OnAdLoaded, EventArgs.Empty);
				}
				else
				{
					m_Loaded = false;
					Raise(OnAdFailedToLoad, new AdErrorEventArgs { Message = error });
				}
			}, true);
		}

		protected void Raise<T>(EventHandler<T> handler, T args)
		{
			if(null != handler)
				handler(this, args);
		}

		protected void RaiseOpening() { Raise(OnAdOpening, EventArgs.Empty); }
		protected void RaiseClosed() { Raise(OnAdClosed, EventArgs.Empty); }

		/// <summary>The user taps the ad and leaves the app (nobody taps on this machine unless a test calls it).</summary>
		public void TestClick()
		{
			Raise(OnAdLeavingApplication, EventArgs.Empty);
		}
	}

	public class BannerView : AdBase
	{
		public AdSize Size { get; private set; }
		public AdPosition Position { get; private set; }
		public bool IsShown { get; private set; }

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			m_AdUnitId = adUnitId;
			Size = adSize;
			Position = position;
		}

		/// <summary>Loads; a loaded banner shows itself (as the real one does) until Hide.</summary>
		public void LoadAd(AdRequest request)
		{
			IsShown = true;
			Load(request, m_AdUnitId);
		}

		public void Show()
		{
			if(m_Destroyed)
				return;
			IsShown = true;
			Debug.Log(string.Format("[GoogleMobileAds] banner {0} shown", m_AdUnitId));
		}

		public void Hide()
		{
			IsShown = false;
			Debug.Log(string.Format("[GoogleMobileAds] banner {0} hidden", m_AdUnitId));
		}

		public void Destroy()
		{
			IsShown = false;
			m_Loaded = false;
			m_Destroyed = true;
		}
	}

	public class InterstitialAd : AdBase
	{
		public InterstitialAd(string adUnitId)
		{
			m_AdUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			Load(request, m_AdUnitId);
		}

		public bool IsLoaded()
		{
			return m_Loaded && false == m_Destroyed;
		}

		/// <summary>Opens on the next frame and closes on the one after; the ad is spent.</summary>
		public void Show()
		{
			if(false == IsLoaded())
				return;
			m_Loaded = false;
			Debug.Log(string.Format("[GoogleMobileAds] interstitial {0} shown", m_AdUnitId));
			FrameQueue.Post(() =>
			{
				RaiseOpening();
				FrameQueue.Post(RaiseClosed, true);
			}, true);
		}

		public void Destroy()
		{
			m_Loaded = false;
			m_Destroyed = true;
		}
	}

	public class RewardBasedVideoAd : AdBase
	{
		private static RewardBasedVideoAd s_Instance;
		public static RewardBasedVideoAd Instance { get { return s_Instance ?? (s_Instance = new RewardBasedVideoAd()); } }

		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<EventArgs> OnAdCompleted;
		public event EventHandler<Reward> OnAdRewarded;

		private RewardBasedVideoAd() { }

		public void LoadAd(AdRequest request, string adUnitId)
		{
			Load(request, adUnitId);
		}

		public bool IsLoaded()
		{
			return m_Loaded;
		}

		/// <summary>Opens and starts on the next frame; on the one after it is watched to the end, pays the reward the request asked for (its extras, else 1 "Reward") and closes.</summary>
		public void Show()
		{
			if(false == IsLoaded())
				return;
			m_Loaded = false;
			Reward reward = new Reward { Type = "Reward", Amount = 1 };
			string value;
			if(null != m_Request && m_Request.Extras.TryGetValue(AdRequest.EXTRA_REWARD_TYPE, out value))
				reward.Type = value;
			double amount;
			if(null != m_Request && m_Request.Extras.TryGetValue(AdRequest.EXTRA_REWARD_AMOUNT, out value)
			   && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out amount))
				reward.Amount = amount;
			Debug.Log(string.Format("[GoogleMobileAds] rewarded video {0} shown", m_AdUnitId));
			FrameQueue.Post(() =>
			{
				RaiseOpening();
				Raise(OnAdStarted, EventArgs.Empty);
				FrameQueue.Post(() =>
				{
					Raise(OnAdCompleted, EventArgs.Empty);
					Raise(OnAdRewarded, reward);
					RaiseClosed();
				}, true);
			}, true);
		}
	}
}

// Stand-in for VoxelBusters NativePlugins (GameServices, LocalUser, Achievement, AchievementDescription): sign-in succeeds with a local id kept in PlayerPrefs (setting SA_SIGNIN=decline, or a test, has the user cancel it); no achievement is set up or reported on this machine, so the lists load empty.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public class LocalUser
	{
		private const string PREF_ID = "NPBinding.LocalUser.Identifier";

		public string Identifier { get; private set; }
		public string Name { get; private set; }
		public string Alias { get { return Name; } }
		public bool IsAuthenticated { get; private set; }

		internal LocalUser()
		{
			Identifier = string.Empty;
			Name = string.Empty;
		}

		/// <summary>The user's answer to the sign-in sheet (true signs in, false cancels it); env SA_SIGNIN=decline at start, or a test, sets false.</summary>
		public static bool StandInAccept = "decline" != Environment.GetEnvironmentVariable("SA_SIGNIN");

		/// <summary>Tests only: a fresh device, signed out, whose user signs in when asked.</summary>
		public void StandInReset()
		{
			Identifier = string.Empty;
			Name = string.Empty;
			IsAuthenticated = false;
			StandInAccept = true;
		}

		/// <summary>Signs in (answer next frame) with this machine's local player id.</summary>
		public void Authenticate(Action<bool, string> onCompletion)
		{
			if(false == StandInAccept)
			{
				Debug.Log("[NativePlugins] game services: sign-in cancelled by the user");
				BestHTTP.FrameQueue.Post(() =>
				{
					if(null != onCompletion)
						onCompletion(false, "sign-in cancelled");
				}, true);
				return;
			}
			string id = PlayerPrefs.GetString(PREF_ID, string.Empty);
			if(string.IsNullOrEmpty(id))
			{
				id = "local-" + Guid.NewGuid().ToString("N").Substring(0, 16);
				PlayerPrefs.SetString(PREF_ID, id);
				PlayerPrefs.Save();
			}
			Debug.Log(string.Format("[NativePlugins] game services: signed in as {0}", id));
			BestHTTP.FrameQueue.Post(() =>
			{
				Identifier = id;
				Name = "Player " + id.Substring(Math.Max(0, id.Length - 4));
				IsAuthenticated = true;
				if(null != onCompletion)
					onCompletion(true, null);
			}, true);
		}
	}

	public class Achievement
	{
		public string Identifier { get; set; }
		public string GlobalIdentifier { get; set; }
		public int PointsScored { get; set; }
		public double PercentageCompleted { get; set; }
		public bool Completed { get; set; }
		public DateTime LastReportedDate { get; set; }
	}

	public class AchievementDescription
	{
		public string Identifier { get; set; }
		public string GlobalIdentifier { get; set; }
		public string Title { get; set; }
		public string AchievedDescription { get; set; }
		public string UnachievedDescription { get; set; }
		public int MaximumPoints { get; set; }
		public bool IsHidden { get; set; }
	}

	public class GameServices
	{
		public delegate void LoadAchievementsCompletion(Achievement[] achievements, string error);
		public delegate void LoadAchievementDescriptionsCompletion(AchievementDescription[] descriptions, string error);

		private readonly LocalUser m_LocalUser = new LocalUser();

		public LocalUser LocalUser { get { return m_LocalUser; } }

		public bool IsAvailable()
		{
			return true;
		}

		public void LoadAchievements(LoadAchievementsCompletion onCompletion)
		{
			string error = m_LocalUser.IsAuthenticated ? null : "not signed in";
			Achievement[] list = null == error ? new Achievement[0] : null;
			BestHTTP.FrameQueue.Post(() =>
			{
				if(null != onCompletion)
					onCompletion(list, error);
			}, true);
		}

		public void LoadAchievementDescriptions(LoadAchievementDescriptionsCompletion onCompletion)
		{
			string error = m_LocalUser.IsAuthenticated ? null : "not signed in";
			AchievementDescription[] list = null == error ? new AchievementDescription[0] : null;
			BestHTTP.FrameQueue.Post(() =>
			{
				if(null != onCompletion)
					onCompletion(list, error);
			}, true);
		}
	}
}

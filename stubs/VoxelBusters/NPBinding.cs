// Stand-in for VoxelBusters NativePlugins (NPBinding, NPSettings, AlertDialogCompletion): plain device services: dialogs log their text and answer with the first button, the store link is logged.
using System;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	/// <summary>Called with the title of the button the user pressed.</summary>
	public delegate void AlertDialogCompletion(string buttonPressed);

	/// <summary>The plug-in's services, one object each.</summary>
	public static class NPBinding
	{
		private static readonly VoxelBusters.NativePlugins.UI.NativeUI s_UI = new VoxelBusters.NativePlugins.UI.NativeUI();
		private static readonly Billing s_Billing = new Billing();
		private static readonly GameServices s_GameServices = new GameServices();
		private static readonly Utility s_Utility = new Utility();

		public static VoxelBusters.NativePlugins.UI.NativeUI UI { get { return s_UI; } }
		public static Billing Billing { get { return s_Billing; } }
		public static GameServices GameServices { get { return s_GameServices; } }
		public static Utility Utility { get { return s_Utility; } }
	}

	/// <summary>The plug-in's project settings (set in the editor in the real plug-in).</summary>
	public static class NPSettings
	{
		public static readonly ApplicationSettings Application = new ApplicationSettings();
		public static readonly BillingSettings Billing = new BillingSettings();

		public class ApplicationSettings
		{
			/// <summary>The app's id in the store (its package name).</summary>
			public string StoreIdentifier = UnityEngine.Application.identifier;
		}

		public class BillingSettings
		{
			public readonly AndroidSettings Android = new AndroidSettings();

			public class AndroidSettings
			{
				/// <summary>The app's licence/billing public key: none is configured on this machine.</summary>
				public string PublicKey = string.Empty;
			}
		}
	}

	public class Utility
	{
		/// <summary>The last store link asked for (null until one is).</summary>
		public string LastStoreLink { get; private set; }

		public void OpenStoreLink(string applicationID)
		{
			LastStoreLink = applicationID ?? string.Empty;
			Debug.Log(string.Format("[NativePlugins] open store link: {0}", LastStoreLink));
		}
	}
}

namespace VoxelBusters.NativePlugins.UI
{
	/// <summary>Native dialogs: the text goes to the log and the first button answers, on the next frame.</summary>
	public class NativeUI
	{
		public void ShowAlertDialogWithSingleButton(string title, string message, string button, AlertDialogCompletion onCompletion)
		{
			ShowAlertDialogWithMultipleButtons(title, message, new string[] { button }, onCompletion);
		}

		public void ShowAlertDialogWithMultipleButtons(string title, string message, string[] buttons, AlertDialogCompletion onCompletion)
		{
			string answer = null != buttons && 0 < buttons.Length ? buttons[0] : string.Empty;
			Debug.Log(string.Format("[NativePlugins] dialog \"{0}\": {1} [{2}] -> {3}", title, message, null == buttons ? string.Empty : string.Join("|", buttons), answer));
			if(null != onCompletion)
				BestHTTP.FrameQueue.Post(() => onCompletion(answer), true);
		}

		public void ShowToast(string message, eToastMessageLength length)
		{
			Debug.Log(string.Format("[NativePlugins] toast: {0}", message));
		}
	}

	public enum eToastMessageLength
	{
		SHORT,
		LONG,
	}
}

namespace VoxelBusters.Utility
{
	/// <summary>The plug-in's utility namespace (the game imports it); a URL helper is all it needs here.</summary>
	public struct URL
	{
		public string URLString { get; private set; }

		public static URL URLWithString(string url)
		{
			return new URL { URLString = url };
		}

		public override string ToString()
		{
			return URLString;
		}
	}
}

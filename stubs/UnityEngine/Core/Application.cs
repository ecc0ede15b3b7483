// Stand-in for the Unity engine (Application, SystemInfo, RuntimePlatform, SystemLanguage, NetworkReachability): an Android device; paths under a settable root; log events.
using System;
using System.Globalization;
using System.IO;
using UnityEngine.Internal;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17,
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
		Hungarian = 18,
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2,
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;
		public static event Action quitting;
		public static event Action<bool> focusChanged;

		internal static bool s_isQuitting;
		static string s_dataRoot;

		/// <summary>Folder that holds persistentDataPath and temporaryCachePath (env SA_DATA, default a folder in the system temp dir).</summary>
		public static string dataRoot
		{
			get
			{
				if (s_dataRoot == null)
				{
					string env = Environment.GetEnvironmentVariable("SA_DATA");
					s_dataRoot = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "SA-player") : env;
				}
				return s_dataRoot;
			}
			set { s_dataRoot = value; }
		}

		/// <summary>
		/// The platform can be set in this stub and starts as Android; in Unity it is read-only and
		/// reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		/// <summary>
		/// isEditor is always false here, while Unity returns true when running inside the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static bool isPlaying { get { return !s_isQuitting; } }
		/// <summary>
		/// isFocused is always true here, while Unity reports whether the application currently has
		/// focus.
		/// </summary>
		public static bool isFocused { get { return true; } }
		public static string version { get; set; } = Environment.GetEnvironmentVariable("SA_VERSION") ?? "1.0.0";
		public static string identifier { get; set; } = "com.example.sa";
		public static string bundleIdentifier { get { return identifier; } }
		public static string productName { get; set; } = "SA";
		public static string companyName { get; set; } = "Example";
		public static string unityVersion { get { return "2018.4.0f1"; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static SystemLanguage systemLanguage { get; set; } = LanguageFromCulture(CultureInfo.CurrentUICulture);
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static string persistentDataPath { get { return Folder("files"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }
		public static string dataPath { get { return Folder("data"); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

		static string Folder(string sub)
		{
			string p = Path.Combine(dataRoot, sub);
			Directory.CreateDirectory(p);
			return p;
		}

		/// <summary>
		/// Only the languages listed map to a value and every other culture gives Unknown, whereas
		/// Unity recognises the whole SystemLanguage list.
		/// </summary>
		static SystemLanguage LanguageFromCulture(CultureInfo c)
		{
			string n = c.TwoLetterISOLanguageName;
			switch (n)
			{
				case "ko": return SystemLanguage.Korean;
				case "ja": return SystemLanguage.Japanese;
				case "zh": return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
				case "de": return SystemLanguage.German;
				case "fr": return SystemLanguage.French;
				case "es": return SystemLanguage.Spanish;
				case "id": return SystemLanguage.Indonesian;
				case "th": return SystemLanguage.Thai;
				case "ru": return SystemLanguage.Russian;
				case "pt": return SystemLanguage.Portuguese;
				case "it": return SystemLanguage.Italian;
				case "en": return SystemLanguage.English;
				default: return SystemLanguage.Unknown;
			}
		}

		public static void Quit()
		{
			Quit(0);
		}

		/// <summary>
		/// Quit does not end the process in this stub: it logs, sets PlayerLoop.quitRequested and
		/// raises quitting at once, whereas a Unity player closes.
		/// </summary>
		public static void Quit(int exitCode)
		{
			Debug.Log("Application.Quit(" + exitCode + ")");
			PlayerLoop.quitRequested = true;
			Action q = quitting;
			if (q != null)
				q();
		}

		/// <summary>
		/// OpenURL only logs the address in this stub, while Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		[Obsolete]
		public static void RegisterLogCallback(LogCallback handler)
		{
			logMessageReceived += handler;
		}

		[Obsolete]
		public static void RegisterLogCallbackThreaded(LogCallback handler)
		{
			logMessageReceivedThreaded += handler;
		}

		internal static void RaiseFocus(bool focus)
		{
			Action<bool> f = focusChanged;
			if (f != null)
				f(focus);
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback threaded = logMessageReceivedThreaded;
			if (threaded != null)
			{
				try { threaded(condition, stackTrace, type); }
				catch (Exception) { }
			}
			LogCallback main = logMessageReceived;
			if (main == null)
				return;
			if (PlayerLoop.mainThreadId == 0 || PlayerLoop.mainThreadId == Environment.CurrentManagedThreadId)
			{
				try { main(condition, stackTrace, type); }
				catch (Exception) { }
			}
			else
				PlayerLoop.Post(() => main(condition, stackTrace, type));
		}
	}

	public static class SystemInfo
	{
		static string s_deviceId;

		public const string unsupportedIdentifier = "n/a";

		/// <summary>Stable per machine (and user): a hash of the machine and user names, or env SA_DEVICE_ID.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_deviceId == null)
				{
					string env = Environment.GetEnvironmentVariable("SA_DEVICE_ID");
					if (!string.IsNullOrEmpty(env))
						s_deviceId = env;
					else
					{
						using (System.Security.Cryptography.SHA1 sha = System.Security.Cryptography.SHA1.Create())
						{
							byte[] h = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
							s_deviceId = BitConverter.ToString(h).Replace("-", "").ToLowerInvariant();
						}
					}
				}
				return s_deviceId;
			}
			set { s_deviceId = value; }
		}

		public static string deviceModel { get { return "SA Stand-in Device"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return "Android OS 9 / API-28 (" + Environment.OSVersion + ")"; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
		public static bool supportsImageEffects { get { return true; } }
		public static UnityEngine.Rendering.CopyTextureSupport copyTextureSupport { get { return UnityEngine.Rendering.CopyTextureSupport.Basic | UnityEngine.Rendering.CopyTextureSupport.Copy3D | UnityEngine.Rendering.CopyTextureSupport.DifferentTypes | UnityEngine.Rendering.CopyTextureSupport.TextureToRT | UnityEngine.Rendering.CopyTextureSupport.RTToTexture; } }
		/// <summary>
		/// batteryLevel can be set in this stub and starts at full; in Unity it is read-only and
		/// reports the device's real charge.
		/// </summary>
		public static float batteryLevel { get; set; } = 1f;
		public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
	}
}

// Stand-in for the Unity engine (AndroidJavaClass/AndroidJavaObject/AndroidJavaProxy): the device's side of the game's own Android SDK calls (connectivity, free disk space, country, toast to the log, a message box whose one button the user presses, permissions the user grants); unknown calls log and return default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;

namespace UnityEngine
{
	/// <summary>The answers the stand-in device gives to Java calls, keyed "java.class.Name.method"; tests may replace them.</summary>
	public static class AndroidDevice
	{
		static readonly Dictionary<string, Func<object[], object>> s_answers = new Dictionary<string, Func<object[], object>>();

		/// <summary>Every call made (class.method and arguments), newest last.</summary>
		public static readonly List<string> calls = new List<string>();

		static AndroidDevice()
		{
			const string net = "com.taltevik.unitysdk.NetworkUtil.";
			const string common = "com.taltevik.unitysdk.CommonUtil.";
			const string sharing = "com.taltevik.unitysdk.Sharing.";
			const string permission = "com.taltevik.unitysdk.PermissionUtil.";
			SetAnswer(net + "getConnectivityStatus", a => Connectivity());
			SetAnswer(net + "getMACAddress", a => MacAddress(a.Length > 0 ? a[0] as string : null));
			SetAnswer(common + "_GetCountry", a => Country());
			SetAnswer(common + "_ToastMessage", a => { Debug.Log("[Toast] " + Arg(a, 0)); return null; });
			SetAnswer(common + "_ShowMessageBox", a => { Debug.Log("[MessageBox] " + Arg(a, 0) + ": " + Arg(a, 1) + " [" + Arg(a, 2) + "]"); PressButton(Arg(a, 3), Arg(a, 4), Arg(a, 2)); return null; });
			SetAnswer(common + "_CloseMessageBox", a => { Debug.Log("[MessageBox] closed"); return null; });
			SetAnswer(common + "_GetAvailableInternalMemorySize", a => FreeSpace());
			SetAnswer(sharing + "Send", a => { Debug.Log("[Share] " + Arg(a, 0) + ": " + Arg(a, 1) + " " + Arg(a, 2)); return null; });
			SetAnswer(sharing + "GetDirectory", a => Application.temporaryCachePath);
			SetAnswer(permission + "_HasPermission", a => { lock (granted) return granted.Contains(Arg(a, 0)); });
			SetAnswer(permission + "_RequestPermissions", a => RequestPermissions(Arg(a, 0)));
		}

		/// <summary>Permissions the device's user has granted; the user grants each one the game asks for.</summary>
		public static readonly HashSet<string> granted = new HashSet<string>();

		/// <summary>_RequestPermissions: the names joined with ','; the user allows each; the answer is "name=granted" for each, joined with ','.</summary>
		static string RequestPermissions(string names)
		{
			List<string> result = new List<string>();
			foreach (string name in names.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				lock (granted)
					granted.Add(name.Trim());
				result.Add(name.Trim() + "=granted");
			}
			return string.Join(",", result.ToArray());
		}

		/// <summary>The user presses the message box's one button: the SDK sends its label to the named object's method on the next frame (UnitySendMessage).</summary>
		static void PressButton(string objectName, string method, string button)
		{
			if (string.IsNullOrEmpty(objectName) || string.IsNullOrEmpty(method))
				return;
			Internal.PlayerLoop.Post(() =>
			{
				GameObject target = GameObject.Find(objectName);
				if (target != null)
					target.SendMessage(method, button, SendMessageOptions.DontRequireReceiver);
			});
		}

		public static void SetAnswer(string classAndMethod, Func<object[], object> answer)
		{
			lock (s_answers)
				s_answers[classAndMethod] = answer;
		}

		static string Arg(object[] a, int i)
		{
			return a != null && i < a.Length && a[i] != null ? a[i].ToString() : "";
		}

		/// <summary>getConnectivityStatus: 0 none, 1 wifi, 2 mobile (from Application.internetReachability).</summary>
		public static int Connectivity()
		{
			switch (Application.internetReachability)
			{
				case NetworkReachability.ReachableViaLocalAreaNetwork: return 1;
				case NetworkReachability.ReachableViaCarrierDataNetwork: return 2;
				default: return 0;
			}
		}

		/// <summary>Free bytes on the disk that holds persistentDataPath.</summary>
		public static long FreeSpace()
		{
			try
			{
				return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(Application.persistentDataPath))).AvailableFreeSpace;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>ISO 3166 country: env SA_COUNTRY, else the current culture's region.</summary>
		public static string Country()
		{
			string env = Environment.GetEnvironmentVariable("SA_COUNTRY");
			if (!string.IsNullOrEmpty(env))
				return env;
			try
			{
				string n = CultureInfo.CurrentCulture.Name;
				if (!string.IsNullOrEmpty(n))
				{
					string r = new RegionInfo(n).TwoLetterISORegionName;
					if (r.Length == 2 && r != "IV")
						return r;
				}
			}
			catch (Exception)
			{
			}
			return "US";
		}

		static string MacAddress(string iface)
		{
			try
			{
				foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
				{
					if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
						continue;
					byte[] b = ni.GetPhysicalAddress().GetAddressBytes();
					if (b.Length == 6)
						return BitConverter.ToString(b).Replace('-', ':');
				}
			}
			catch (Exception)
			{
			}
			return "02:00:00:00:00:00";
		}

		internal static object Answer(string javaClass, string method, object[] args)
		{
			string key = javaClass + "." + method;
			lock (calls)
				calls.Add(key + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], a => a == null ? "null" : a.ToString())) + ")");
			Func<object[], object> f;
			lock (s_answers)
				s_answers.TryGetValue(key, out f);
			if (f == null)
			{
				Debug.Log("AndroidJava: no answer for " + key + "; returning the default");
				return null;
			}
			return f(args ?? new object[0]);
		}

		internal static T Convert<T>(object v)
		{
			if (v == null)
				return default(T);
			if (v is T)
				return (T)v;
			try
			{
				return (T)System.Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return default(T);
			}
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		readonly Dictionary<string, object> m_fields = new Dictionary<string, object>();
		protected readonly string m_className;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_className = className;
		}

		public void Call(string methodName, params object[] args)
		{
			AndroidDevice.Answer(m_className, methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return AndroidDevice.Convert<T>(AndroidDevice.Answer(m_className, methodName, args));
		}

		public void CallStatic(string methodName, params object[] args)
		{
			AndroidDevice.Answer(m_className, methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return AndroidDevice.Convert<T>(AndroidDevice.Answer(m_className, methodName, args));
		}

		public T Get<T>(string fieldName)
		{
			object v;
			return m_fields.TryGetValue(fieldName, out v) ? AndroidDevice.Convert<T>(v) : default(T);
		}

		public void Set<T>(string fieldName, T val)
		{
			m_fields[fieldName] = val;
		}

		public T GetStatic<T>(string fieldName)
		{
			return Get<T>(fieldName);
		}

		public void SetStatic<T>(string fieldName, T val)
		{
			Set(fieldName, val);
		}

		public IntPtr GetRawObject()
		{
			return IntPtr.Zero;
		}

		public IntPtr GetRawClass()
		{
			return IntPtr.Zero;
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}

	public class AndroidJavaProxy
	{
		public readonly string javaInterface;

		public AndroidJavaProxy(string javaInterface)
		{
			this.javaInterface = javaInterface;
		}
	}
}

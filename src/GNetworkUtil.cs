/*
 * Reads the connectivity state and the MAC address of the "wlan0" interface from a Java class; off
 * Android these give None (0) and null.
 */
using UnityEngine;

public class GNetworkUtil
{
	private const string SDK_JAVA_CLASS = "com.taltevik.unitysdk.NetworkUtil";
	
	public enum E_STATUS
	{
		None = 0, // 연결 안됨 (기내모드)
		Wifi = 1, // wifi 접속 (와이파이)
		Mobile = 2, // 모바일 접속 (3G, LTE)
		Total = 3, // 모바일/WIFI 접속 (3G, LTE, 와이파이)
	}
	
	public static E_STATUS getConnectivityStatus()
	{
		return (E_STATUS)GAndroidHelper.callSdkApiT<int>( SDK_JAVA_CLASS, "getConnectivityStatus" );
	}
	
	public static string getMACAddress()
	{
		return GAndroidHelper.callSdkApiT<string>( SDK_JAVA_CLASS, "getMACAddress", "wlan0" );
	}
}

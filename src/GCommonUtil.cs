/*
 * Thin static wrappers that forward to static methods of one Java class through GAndroidHelper,
 * for the device country, toast and message-box UI and free internal storage; off Android the
 * getters return null or 0 and the UI calls do nothing.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

// 폰 현지화 정보 및 메모리 측정
class GCommonUtil
{
	//1. Challenge 프로젝트에 존재하는 Challenge.CommonUtil.java 클래스를 Android Studio를 이용해  X.JAR 파일로 추출을 합니다.
	//2. 추출된 파일은 Unity Android 파일경로에 위치합니다.
	//3. 툴의 호출형식은 GAndroidHelper.callSdkApi(SDK_JAVA_CLASS, API_NAME, PARAM) 입니다.
	//4. 패키지경로와 클래스 명을 작성합니다.
	//5. 완료
	private const string SDK_JAVA_CLASS = "com.taltevik.unitysdk.CommonUtil";
	
	/// <summary>
	/// ISO 3166-1 alpha-2 국가코드표
	/// 대표적인 국가코드
	/// 대한민국   : "KR"
	/// 인도       : ”IN”
	/// 인도네시아 : ”ID”
	/// 미국       : "US"
	/// 러시아     : ”RU”
	/// 사우디     : ”SA”
	/// 이란       : ”IR”
	/// </summary>
	private static string _GetCountry()
	{
		return GAndroidHelper.callSdkApiT<string>( SDK_JAVA_CLASS, "_GetCountry" );
	}
	
	// 디바이스 토스트 메시지
	public static void ToastMessage( string msg )
	{
		GAndroidHelper.callSdkApi( SDK_JAVA_CLASS, "_ToastMessage", msg );
	}
	
	// 디바이스 메시지 박스
	public static void _ShowMessageBox( string title, string msg, string ok, string callbackMethod, string callbackTag )
	{
		// The last two strings are handed to the Java side unchanged; GNativeMessageBox passes its
		// game object name and the name of its own handler method, "OnClickItem", which takes the
		// pressed button as a string.
		GAndroidHelper.callSdkApi( SDK_JAVA_CLASS, "_ShowMessageBox", title, msg, ok, callbackMethod, callbackTag );
	}
	
	// 디바이스 메시지 박스 닫기
	public static void _CloseMessageBox()
	{
		GAndroidHelper.callSdkApi( SDK_JAVA_CLASS, "_CloseMessageBox" );
	}
	
	// 남은 메모리 사이즈 확인 (byte)
	public static UInt64 _GetAvailableInternalMemorySize()
	{
		// The Java side returns a long that is cast to UInt64 here, so off Android the result is
		// 0.
		return (UInt64)GAndroidHelper.callSdkApiT<long>( SDK_JAVA_CLASS, "_GetAvailableInternalMemorySize" );
	}
	
	/// <summary>
	/// 현재 단말기의 국가 코드를 반환합니다.
	/// </summary>
	/// <returns>The country.</returns>
	public static string GetCountry()
	{
		return _GetCountry();
	}
	
	/// <summary>
	/// 현재 단말기의 사용 가능한 용량을 반환합니다.
	/// </summary>
	/// <returns>The available internal memory size.</returns>
	public static UInt64 GetAvailableInternalMemorySize()
	{
		return _GetAvailableInternalMemorySize();
	}
}

/*
 * Calls a static method on an Android Java class named by string, opening and disposing an
 * AndroidJavaClass per call; on other platforms nothing is called and the typed form returns
 * default(T).
 */
using UnityEngine;

public class GAndroidHelper
{
	public static void callSdkApi( string SDK_JAVA_CLASS, string apiName, params object[] args )
	{
		if ( Application.platform != RuntimePlatform.Android )
			return;
		
		using ( AndroidJavaClass jc = new AndroidJavaClass( SDK_JAVA_CLASS ) )
		{
			jc.CallStatic ( apiName, args );
		}
	}
	
	public static T callSdkApiT<T>( string SDK_JAVA_CLASS, string apiName, params object[] args )
	{
		if ( Application.platform != RuntimePlatform.Android )
			return default(T);
		
		using ( AndroidJavaClass jc = new AndroidJavaClass( SDK_JAVA_CLASS ) )
		{
			return jc.CallStatic<T>( apiName, args );
		}
	}
}

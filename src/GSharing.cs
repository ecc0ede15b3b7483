/*
 * Hands a subject, text and file name to a Java sharing call, and builds file paths inside a
 * directory the Java side reports, creating it when absent.
 */
using UnityEngine;
using System;
using System.IO;

public class GSharing
{
	private const string SDK_JAVA_CLASS = "com.taltevik.unitysdk.Sharing";
	
	public static void Send( string subject, string text )
	{
	}
	

	public static void Send( string subject, string text, string fileName )
	{
		// 파일명 변경 (녹화영상 사이즈는 크고 압축하지 않기 때문에 사이즈를 줄인 사이에 파일 복사 불능상황)
		string[] strFileName = fileName.Split( '/' );
		// Only the part after the last '/' is sent, so "a/b/clip.mp4" becomes "clip.mp4" and a
		// name without '/' is sent whole.
		GAndroidHelper.callSdkApi( SDK_JAVA_CLASS, "Send", subject, text, strFileName[strFileName.Length - 1] );
	}
	
	// 공유 다이얼 로그에서 이미지 저장 불가능한 상황
	public static string GetFileName( string filename )
	{
		string strPath = GAndroidHelper.callSdkApiT<string>( SDK_JAVA_CLASS, "GetDirectory" );
		
		DirectoryInfo vDirectory = new DirectoryInfo( strPath );
		if( false == vDirectory.Exists ) vDirectory.Create();
		
		return Path.Combine( strPath, filename );
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// 라이선스 확인 (Google Play LVL).
/// Create keeps the app's public key and the licence library (a TextAsset); Process asks the
/// licence server with a fresh nonce and accepts only a LICENSED answer for this nonce whose
/// signature verifies against the public key. isEnabled turns true only after such an answer;
/// billing is offered only then.
/// On this machine the licence server stand-in refuses every check (NOT_LICENSED, unsigned) and no
/// public key is configured, so nothing passes.
/// </summary>
public class GLVLCheckManager : MonoBehaviour
{
	// 라이선스 서버 응답 코드
	public enum E_RESPONSE
	{
		LICENSED						= 0x0,
		NOT_LICENSED					= 0x1,
		LICENSED_OLD_KEY				= 0x2,
		ERROR_NOT_MARKET_MANAGED		= 0x3,
		ERROR_SERVER_FAILURE			= 0x4,
		ERROR_OVER_QUOTA				= 0x5,
		ERROR_CONTACTING_SERVER			= 0x101,
		ERROR_INVALID_PACKAGE_NAME		= 0x102,
		ERROR_NON_MATCHING_UID			= 0x103,
	}

	private static GLVLCheckManager g_Instance = null;

	private string m_strPublicKey = string.Empty;
	private bool m_IsLibrary = false;
	private bool m_IsProcess = false;
	private List<Action<bool>> m_listCallback = new List<Action<bool>>();

	public static GLVLCheckManager Inst
	{
		get
		{
			if(null == g_Instance)
				Create(string.Empty, string.Empty);
			return g_Instance;
		}
	}

	/// <summary>확인을 통과했는지 (통과해야 결제를 연다)</summary>
	public bool isEnabled { get; private set; }

	/// <summary>라이선스 확인기 생성. publicKey: 앱의 공개키(Base64), jarPath: Resources 의 라이선스 라이브러리.</summary>
	public static GLVLCheckManager Create(string publicKey, string jarPath)
	{
		if(null == g_Instance)
		{
			GameObject obj = new GameObject("[GLVLCheckManager]");
			DontDestroyOnLoad(obj);
			g_Instance = obj.AddComponent<GLVLCheckManager>();
		}

		g_Instance.m_strPublicKey = publicKey ?? string.Empty;
		g_Instance.m_IsLibrary = false == string.IsNullOrEmpty(jarPath) && null != Resources.Load(jarPath);
		if(false == string.IsNullOrEmpty(jarPath) && false == g_Instance.m_IsLibrary)
			Debug.LogWarning(string.Format("GLVLCheckManager: licence library {0} not found", jarPath));
		return g_Instance;
	}

	/// <summary>라이선스 확인. callback(error): 통과하지 못하면 true. 한 번에 한 확인만 돌고 기다리는 콜백은 모두 같은 결과를 받는다.</summary>
	public void Process(Action<bool> callback)
	{
		if(null != callback)
			m_listCallback.Add(callback);
		if(m_IsProcess)
			return;
		m_IsProcess = true;
		StartCoroutine(_OnProcess());
	}

	private IEnumerator _OnProcess()
	{
		int nonce = UnityEngine.Random.Range(1, int.MaxValue);
		E_RESPONSE eResponse = E_RESPONSE.ERROR_CONTACTING_SERVER;
		string signedData = string.Empty;
		string signature = string.Empty;

		// 서버 응답은 다음 프레임에 온다
		yield return null;
		_RequestLicense(nonce, out eResponse, out signedData, out signature);

		bool pass = _Verify(nonce, eResponse, signedData, signature);
		isEnabled = pass;
		if(false == pass)
			Debug.LogWarning(string.Format("GLVLCheckManager: licence refused ({0})", eResponse));

		m_IsProcess = false;
		Action<bool>[] callbacks = m_listCallback.ToArray();
		m_listCallback.Clear();
		for(int i = 0; i < callbacks.Length; ++i)
			callbacks[i](false == pass);
	}

	/// <summary>라이선스 서버 (stand-in): every check is refused, with nothing signed.</summary>
	private void _RequestLicense(int nonce, out E_RESPONSE eResponse, out string signedData, out string signature)
	{
		if(false == m_IsLibrary)
		{
			eResponse = E_RESPONSE.ERROR_NOT_MARKET_MANAGED;
			signedData = string.Empty;
			signature = string.Empty;
			return;
		}

		eResponse = E_RESPONSE.NOT_LICENSED;
		// responseCode|nonce|packageName|versionCode|userId|timestamp
		signedData = string.Format("{0}|{1}|{2}|{3}|{4}|{5}", (int)eResponse, nonce, Application.identifier, Application.version, string.Empty, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
		signature = string.Empty;
	}

	/// <summary>LICENSED (or LICENSED_OLD_KEY) answer to this nonce, signed with the app's key (RSA, SHA1).</summary>
	private bool _Verify(int nonce, E_RESPONSE eResponse, string signedData, string signature)
	{
		if(E_RESPONSE.LICENSED != eResponse && E_RESPONSE.LICENSED_OLD_KEY != eResponse)
			return false;
		if(string.IsNullOrEmpty(m_strPublicKey) || string.IsNullOrEmpty(signedData) || string.IsNullOrEmpty(signature))
			return false;

		string[] fields = signedData.Split('|');
		if(fields.Length < 6 || fields[0] != ((int)eResponse).ToString() || fields[1] != nonce.ToString() || fields[2] != Application.identifier)
			return false;

		try
		{
			using(RSA rsa = RSA.Create())
			{
				rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(m_strPublicKey), out _);
				return rsa.VerifyData(Encoding.UTF8.GetBytes(signedData), Convert.FromBase64String(signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
			}
		}
		catch(Exception e)
		{
			Debug.LogWarning("GLVLCheckManager: signature check failed: " + e.Message);
			return false;
		}
	}

	private void OnDestroy()
	{
		if(this == g_Instance)
			g_Instance = null;
	}
}

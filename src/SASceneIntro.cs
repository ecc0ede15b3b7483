/*
 * Runs the intro scene. Awake hooks error logging, loads localization, registers fonts and picks
 * the language. Start sets display, HTTP and sound settings, shows the intro UI and checks storage
 * and location permissions. Once permission handling ends, either at once or through the message
 * box and request callbacks, the intro fade tween starts and m_IsCheckPermission is set. Update
 * then moves to the login scene when the loading object compares equal to null and the tween is no
 * longer enabled.
 */
using BestHTTP;
using ExitGames.Client.Photon;
using System;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class SASceneIntro : MonoBehaviour
{
	/// <summary>
	/// Both permissions are checked and requested together. The scene continues whether or not they
	/// are granted, since OnPermissionCB ignores its result.
	/// </summary>
	private static readonly string[] PERMISSIONS = new string[] { "android.permission.WRITE_EXTERNAL_STORAGE", "android.permission.ACCESS_FINE_LOCATION" };

	/// <summary>
	/// Set only by _CompletePermission; Update will not leave the scene until it is true.
	/// </summary>
	private bool m_IsCheckPermission = false;

	private SAUISceneIntro m_uiIntro = null;
	private SALoading m_loading = null;

	private void Awake()
	{
		GSingletonMono<GUnityLogCallback>.Inst.callbackLog = GSingletonMono<SADumpManager>.Inst.OnErrorCB;

		Localization.LoadCSV(Resources.Load<TextAsset>("CSV/Localization"), false);
		GSingletonMono<GUIManager>.Inst.AddFont("Korean", "UI/Font/NotoSansCJKkr-Black");
		GSingletonMono<GUIManager>.Inst.AddFont("English", "UI/Font/NotoSansCJKkr-Black");
		GSingletonMono<GUIManager>.Inst.AddFont("Japanese", "UI/Font/NotoSansCJKkr-Black");
		GSingletonMono<GUIManager>.Inst.AddFont("Chinese1", "UI/Font/NotoSansCJKkr-Black");
		GSingletonMono<GUIManager>.Inst.AddFont("Chinese2", "UI/Font/NotoSansCJKkr-Black");
		GSingletonMono<GUIManager>.Inst.AddFont("German", "UI/Font/NotoSans-Black");
		GSingletonMono<GUIManager>.Inst.AddFont("French", "UI/Font/NotoSans-Black");
		GSingletonMono<GUIManager>.Inst.AddFont("Spanish", "UI/Font/NotoSans-Black");
		GSingletonMono<GUIManager>.Inst.AddFont("Indonesia", "UI/Font/NotoSans-Black");
		GSingletonMono<GUIManager>.Inst.AddFont("Thai", "UI/Font/NotoSansThai-Black");
		
		// Only Korean, Japanese and Traditional Chinese get their own keys, so every other system
		// language, Simplified Chinese included, defaults to English. A value stored under the
		// Language preference overrides this default.
		string language = "English";
		switch (Application.systemLanguage)
		{
			case SystemLanguage.Korean: language = "Korean"; break;
			case SystemLanguage.Japanese: language = "Japanese"; break;
			case SystemLanguage.ChineseTraditional: language = "Chinese2"; break;
			default: language = "English"; break;
		}
		Localization.language = PlayerPrefs.GetString("Language", language);
	}

	private void Start()
	{
		QualitySettings.SetQualityLevel(2, false);
		QualitySettings.antiAliasing = 0;
		if (Application.platform == RuntimePlatform.Android
			|| Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// Only these three exact sizes are scaled down: 2960x1440 halves to 1480x720,
			// 2560x1440 drops to 75% at 1920x1080, and 1920x1080 drops to two thirds at 1280x720.
			// Any other size is left unchanged.
			if (Screen.width == 2960 && Screen.height == 1440)
			{
				Screen.SetResolution(1480, 720, true);
			}
			else if (Screen.width == 2560 && Screen.height == 1440)
			{
				Screen.SetResolution(1920, 1080, true);
			}
			else if (Screen.width == 1920 && Screen.height == 1080)
			{
				Screen.SetResolution(1280, 720, true);
			}

			Screen.fullScreen = true;
			Application.targetFrameRate = 60;
		}
		else
		{
			Screen.fullScreen = false;
			Application.targetFrameRate = -1;
		}

		HTTPManager.ConnectTimeout = TimeSpan.FromSeconds(10);
		HTTPManager.RequestTimeout = TimeSpan.FromSeconds(10);
		HTTPManager.IsCookiesEnabled = false;

		GSingletonMono<GSoundManager>.Inst.Load();
		GSingletonMono<GUIManager>.Inst.resPath = "UI/Prefabs";

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		m_loading = SALoading.Create();

		m_uiIntro = GSingletonMono<GUIManager>.Inst.GetLoad<SAUISceneIntro>("UI/Prefabs");
		if (null != m_uiIntro)
		{
			m_uiIntro.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Destroy);
		}

		if (GSingletonMono<GPermissionManager>.Inst.HasPermission(PERMISSIONS))
		{
			_CompletePermission();
		}
		else
		{			
			// When a permission is missing, the OK button of this box leads to
			// OnAlertDialogCompletionCB, which makes the actual request.
			GSingletonMono<GNativeMessageBox>.Inst.ShowMessageBox("권한요청", "권한요청 설명", "OK", OnAlertDialogCompletionCB);
		}

		GSingletonMono<GFirebaseMessage>.Inst.enabled = true;
		GSingletonMono<GUnityLogCallback>.Inst.enabled = true;
		GSingletonMono<SAUIFitManager>.Inst.enabled = true;
		GSingletonMono<GDateTime>.Inst.enabled = true;

		GLVLCheckManager.Create(NPSettings.Billing.Android.PublicKey, "LVL/classes_jar");
		GSingletonPun<GPhotonManager>.Inst.AddQueueRPCIgnore("OnRPCSkillReady");
		GSingletonPun<GPhotonManager>.Inst.AddQueueRPCIgnore("OnRPCSkillUse");
		GSingletonPun<GPhotonManager>.Inst.AddQueueRPCIgnore("OnRPCPressSkillApply");
	}

	private void Update()
	{
		// Escape quits only when the GUI manager reports its list empty.
		if (Input.GetKeyUp(KeyCode.Escape) && GSingletonMono<GUIManager>.Inst.IsEmptyList())
		{
			Application.Quit();
		}

		// Both gates must pass: permission handling is done and m_loading compares equal to null.
		// If there is no intro UI, the wait for its fade tween is skipped.
		if (true == m_IsCheckPermission && null == m_loading)
		{
			if (null == m_uiIntro
				|| false == m_uiIntro.tweenAlpha.enabled)
			{
				_NextScene();
			}
		}
	}

	public void OnAlertDialogCompletionCB(string _buttonPressed)
	{
		// Any button other than OK leaves m_IsCheckPermission false, so the scene stays where it
		// is.
		if (_buttonPressed.Equals("OK"))
		{
			GSingletonMono<GPermissionManager>.Inst.RequestPermissions(PERMISSIONS, OnPermissionCB);
		}
	}

	public void OnPermissionCB(string result)
	{
		_CompletePermission();
	}

	private void _CompletePermission()
	{
		m_IsCheckPermission = true;

		if (null != m_uiIntro)
		{
			m_uiIntro.tweenAlpha.PlayForward();
		}
	}

	private void _NextScene()
	{
		// Disabling first keeps Update from calling GChangeScene.Run again on later frames.
		enabled = false;
		GChangeScene.Run("SceneLogin", false, true);
	}
}

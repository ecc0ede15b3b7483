/*
 * Signs the local user in to the game services and caches achievement progress and descriptions.
 * Login keeps one pending callback and an id counter. The service reply and the time-out coroutine
 * each hold their own login's id, and _FinishLogin answers the callback and advances the counter,
 * so the first to arrive wins and the other is dropped.
 */
using System;
using System.Collections;
using UnityEngine;
using VoxelBusters.NativePlugins;

/// <summary>
/// 게임 서비스 로그인과 업적 (VoxelBusters GameServices).
/// Each call answers its callback once: with the service's answer, or with a failure after the
/// time-out.
/// </summary>
public class GVBGameServicesManager : GSingletonMono<GVBGameServicesManager>
{
	private Action<bool, string> m_callbackLogin = null;
	private int m_nLoginID = 0;

	/// <summary>
	/// These start empty so the cached arrays are never null before a load succeeds.
	/// </summary>
	private Achievement[] m_arrAchievement = new Achievement[0];
	private AchievementDescription[] m_arrDescription = new AchievementDescription[0];

	/// <summary>로그인 되어 있는지</summary>
	public bool authenticated
	{
		// IsAvailable is checked first, so LocalUser is only read when the service is available.
		get { return NPBinding.GameServices.IsAvailable() && NPBinding.GameServices.LocalUser.IsAuthenticated; }
	}

	/// <summary>로그인. callback(success, error) 는 한 번: 결과가 오거나 timeOut(초)이 지나면.</summary>
	public void Login(Action<bool, string> callback, float timeOut)
	{
		if(authenticated)
		{
			if(null != callback)
				callback(true, null);
			return;
		}

		if(false == NPBinding.GameServices.IsAvailable())
		{
			if(null != callback)
				callback(false, "game services not available");
			return;
		}

		// 이전 로그인이 아직 진행중이면 그 콜백은 실패로 끝낸다
		_FinishLogin(false, "login replaced");

		m_callbackLogin = callback;
		// Example: the first login takes id 1; if it times out, _FinishLogin moves the counter to
		// 2, so a late reply carrying 1 is ignored.
		int loginID = ++m_nLoginID;
		NPBinding.GameServices.LocalUser.Authenticate((bool success, string error) =>
		{
			if(loginID == m_nLoginID)
				_FinishLogin(success, error);
		});
		if(0f < timeOut)
			StartCoroutine(_OnLoginTimeOut(loginID, timeOut));
	}

	/// <summary>업적 진행 정보. callback(error)</summary>
	public void LoadAchievements(Action<bool> callback)
	{
		NPBinding.GameServices.LoadAchievements((Achievement[] achievements, string error) =>
		{
			bool IsError = false == string.IsNullOrEmpty(error);
			if(false == IsError)
				m_arrAchievement = achievements ?? new Achievement[0];
			else
				Debug.LogWarning("GVBGameServicesManager: LoadAchievements " + error);
			// The flag is true on failure; on failure the previously cached array is kept.
			if(null != callback)
				callback(IsError);
		});
	}

	/// <summary>업적 설명. callback(error)</summary>
	public void LoadAchievementDescriptions(Action<bool> callback)
	{
		NPBinding.GameServices.LoadAchievementDescriptions((AchievementDescription[] descriptions, string error) =>
		{
			bool IsError = false == string.IsNullOrEmpty(error);
			if(false == IsError)
				m_arrDescription = descriptions ?? new AchievementDescription[0];
			else
				Debug.LogWarning("GVBGameServicesManager: LoadAchievementDescriptions " + error);
			if(null != callback)
				callback(IsError);
		});
	}

	private IEnumerator _OnLoginTimeOut(int loginID, float timeOut)
	{
		yield return new WaitForSecondsRealtime(timeOut);

		if(loginID == m_nLoginID)
			_FinishLogin(false, "login timed out");
	}

	private void _FinishLogin(bool success, string error)
	{
		Action<bool, string> callback = m_callbackLogin;
		// With no login pending there is nothing to answer, and the counter is left as it is.
		if(null == callback)
			return;
		m_callbackLogin = null;
		++m_nLoginID;
		callback(success, error);
	}
}

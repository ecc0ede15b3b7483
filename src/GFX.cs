/// <summary>
/// Plays particle effects, sounds and camera events tied to the animation states of a GAnimator.
/// Start splices this component into the animator's enter, update and exit callbacks, and still
/// forwards each call to any callback that was there before. On enter, the per-state cue data
/// registered through AddEffect, AddSound and AddCamera is looked up. Each update then fires each
/// pending cue once, when the state's elapsed seconds reach its delay. The public Play methods
/// bypass the animator and fire cues from coroutines after a WaitForSeconds delay. The m_IsPlay
/// flags mark which cues are still waiting to fire.
/// </summary>
public class GFX : UnityEngine.MonoBehaviour
{
	public delegate void func(string strAniState);
	public delegate void funcCamera(string strAniState, int nCameraID);
	public delegate void funcParticle(GParticleManager.S_Data stParticle, GSound sound);
	public delegate void funcPlay(string strAniState, GJSONObject jsonData);

	public struct S_Data
	{
		public					int						nID;
		public					float					fStartDelay;
		public					string					strPrefab;
		public					UnityEngine.Transform	tmParent;
		public					bool					IsLoop;
		public					bool					IsWorldPos;
	}

	private					GAnimator				m_animator;
	private					GAnimator.funcState		m_callbackEnter;
	private					GAnimator.funcState		m_callbackUpdate;
	private					GAnimator.funcState		m_callbackExit;

	/// <summary>
	/// Defaults to a static no-op so m_callback can be invoked without a null check;
	/// m_callbackCamera has no default, so its calls are guarded.
	/// </summary>
	private					func					m_callback		= OnFXCB;
	private					funcCamera				m_callbackCamera;
	private					funcPlay				m_callbackPlay	= OnPlayCB;

	private					GSound					m_soundLoop		= null;
	/// <summary>
	/// Holds only a looping effect started from the animator path, so ReleaseParticle can remove it
	/// when the state changes.
	/// </summary>
	private					GParticleManager.S_Data	m_stParticle	= null;

	private					UnityEngine.Transform	m_tmParent		= null;

    /// <summary>
    /// Keyed by animation state name with ordinary case-sensitive lookup; each Add method uses
    /// Dictionary.Add, so registering a state twice throws until Release clears the tables.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, S_Data> m_hashEffect = new System.Collections.Generic.Dictionary<string, S_Data>();
    private System.Collections.Generic.Dictionary<string, S_Data> m_hashSound = new System.Collections.Generic.Dictionary<string, S_Data>();
    private System.Collections.Generic.Dictionary<string, S_Data> m_hashCamera = new System.Collections.Generic.Dictionary<string, S_Data>();

    /// <summary>
    /// Data for the current state, refreshed on each state enter; a state with no entry leaves the
    /// default value, whose null prefab means nothing plays.
    /// </summary>
    private					S_Data					m_stEffect		= new S_Data();
	private					S_Data					m_stSound		= new S_Data();
	private					S_Data					m_stCamera		= new S_Data();

    /// <summary>
    /// True means the cue for the current state has not fired yet; the release methods, Release and
    /// OnEnable set these back to true.
    /// </summary>
    private					bool					m_IsPlayEffect	= true;
	private					bool					m_IsPlaySound	= true;
	private					bool					m_IsPlayCamera	= true;

	//=========================================================
	public GAnimator		animator		{ set { m_animator = value; } }

	public func				callback		{ set { m_callback = value; } }
	public funcPlay			callbackPlay	{ set { m_callbackPlay = value; } }
	public funcCamera		callbackCamera	{ set { m_callbackCamera = value; } }

	public UnityEngine.Transform parent		{ set { m_tmParent = value; } }

	//=========================================================
	// MonoBehaviour
    private void	Start()
    {
		// Every branch ends with this component's handlers installed on the animator. A freshly
		// added GAnimator has no earlier handlers to keep, so only the other two branches save the
		// existing ones first. The save must come before the overwrite, or the chained calls would
		// loop back into this class.
		if (null != m_animator)
		{
			m_callbackEnter		= m_animator.callbackEnter;
			m_callbackUpdate	= m_animator.callbackUpdate;
			m_callbackExit		= m_animator.callbackExit;

			m_animator.callbackEnter   = OnAniStateEnter;
			m_animator.callbackUpdate  = OnAniStateUpdate;
			m_animator.callbackExit    = OnAniStateExit;
		}
        else if(null == (m_animator = gameObject.GetComponent<GAnimator>()))
		{
			m_animator = gameObject.AddComponent<GAnimator>();

			m_animator.callbackEnter   = OnAniStateEnter;
			m_animator.callbackUpdate  = OnAniStateUpdate;
			m_animator.callbackExit    = OnAniStateExit;
		}
		else
		{
			m_callbackEnter		= m_animator.callbackEnter;
			m_callbackUpdate	= m_animator.callbackUpdate;
			m_callbackExit		= m_animator.callbackExit;

			m_animator.callbackEnter   = OnAniStateEnter;
			m_animator.callbackUpdate  = OnAniStateUpdate;
			m_animator.callbackExit    = OnAniStateExit;
		}
	}

	private void	OnEnable()
	{
		m_IsPlayEffect	= true;
		m_IsPlaySound	= true;
		m_IsPlayCamera	= true;
	}

	private void	OnDisable()
	{
		// Drops delayed Play coroutines still waiting on WaitForSeconds, then frees the looping
		// sound and particle.
		base.StopAllCoroutines();

		ReleaseSound();
		ReleaseParticle();
	}

	public void			Release()
	{
		m_hashEffect.Clear();
		m_hashSound.Clear();
		m_hashCamera.Clear();

		m_IsPlayEffect	= true;
		m_IsPlaySound	= true;
		m_IsPlayCamera	= true;
	}

	/// <summary>
	/// The lookup uses the name as given, but the coroutines receive the lower-cased name. A name
	/// with no entry yields default data with zero delay and a null prefab, so only m_callbackPlay
	/// runs.
	/// </summary>
	public void			Play(string strAniState, GJSONObject jsonData, GFX fxSrc, UnityEngine.Transform tmParent)
	{
		if (false == gameObject.activeSelf)
			return;

		GFX fx  = null != fxSrc ? fxSrc : this;
		fx.m_hashEffect.TryGetValue(strAniState, out S_Data stEffect);
		fx.m_hashSound .TryGetValue(strAniState, out S_Data stSound );
		strAniState = strAniState.ToLower();

		base.StartCoroutine(OnPlayEffect(strAniState, stEffect, jsonData, tmParent, null));
		base.StartCoroutine(OnPlaySound (strAniState, stSound    ,             tmParent, null));
	}

	public void			PlayEffect(string strAniState, S_Data stEffect, GJSONObject jsonData, UnityEngine.Transform tmParent, funcParticle onAddParticle = null )
	{
		if (false == gameObject.activeSelf)
			return;

		strAniState = strAniState.ToLower();
		base.StartCoroutine(OnPlayEffect(strAniState, stEffect, jsonData, tmParent, onAddParticle));
	}

	public void			PlaySound(string strAniState, S_Data stSound, UnityEngine.Transform tmParent, funcParticle onAddParticle = null )
	{
		if (false == gameObject.activeSelf)
			return;

		strAniState = strAniState.ToLower();
		base.StartCoroutine(OnPlaySound(strAniState, stSound, tmParent, onAddParticle));
	}

	public void			PlayCamera(string strAniState, S_Data stCamera, UnityEngine.Transform tmParent)
	{
		if (false == gameObject.activeSelf)
			return;

		strAniState = strAniState.ToLower();
		base.StartCoroutine(OnPlayCamera(strAniState, stCamera, tmParent));
	}

	public void			Play(string strAniState, S_Data stEffect, S_Data stSound, GJSONObject jsonData, UnityEngine.Transform tmParent, funcParticle onAddParticle = null )
	{
		PlayEffect(strAniState, stEffect, jsonData, tmParent, onAddParticle);
		PlaySound (strAniState, stSound,  tmParent, onAddParticle);
	}

	public void			AddEffect(string strAniState, float fStartDelay, string strPrefab, bool IsLoop, UnityEngine.Transform tmParent, bool IsWorldPos)
	{
		S_Data stEffect			= new S_Data();
		stEffect.nID			= 0;
		stEffect.fStartDelay	= fStartDelay;
		stEffect.strPrefab		= strPrefab;
		// Falls back to m_tmParent as it is at this moment, so the parent setter must be assigned
		// before registering to take effect.
		stEffect.tmParent		= null == tmParent ? m_tmParent : tmParent;
		stEffect.IsLoop			= IsLoop;
		stEffect.IsWorldPos		= IsWorldPos;

		m_hashEffect.Add(strAniState, stEffect);
	}

	public void			AddSound(string strAniState, float fStartDelay, string strPrefab, bool IsLoop, UnityEngine.Transform tmParent)
	{
		S_Data stSound			= new S_Data();
		stSound.nID				= 0;
		stSound.fStartDelay		= fStartDelay;
		stSound.strPrefab		= strPrefab;
		stSound.tmParent		= null == tmParent ? m_tmParent : tmParent;
		stSound.IsLoop			= IsLoop;
		// Sounds are always detached from their parent and placed under the sound manager once
		// created.
		stSound.IsWorldPos		= true;

        m_hashSound.Add(strAniState, stSound);
	}

    public void			AddCamera(string strAniState, int nID, float fStartDelay, string strTrigger)
	{
		S_Data stCamera			= new S_Data();
		stCamera.nID			= nID;
		stCamera.fStartDelay	= fStartDelay;
		// The camera trigger name is stored in the prefab field, and its emptiness decides whether
		// the camera event plays.
		stCamera.strPrefab		= strTrigger;
		stCamera.tmParent		= m_tmParent;
		stCamera.IsLoop			= false;
		stCamera.IsWorldPos		= false;

        m_hashCamera.Add(strAniState, stCamera);
	}

	public void			ReleaseParticle()
	{
		if (null != m_stParticle)
		{
			// The manager is only touched when it is still valid, but the local reference is
			// dropped either way.
			if (GSingletonMono<GParticleManager>.IsValid())
				GSingletonMono<GParticleManager>.Inst.Remove(m_stParticle);
			m_stParticle = null;
		}
		// Re-arms the effect so the next update can fire it again.
		m_IsPlayEffect = true;
	}

	public void			ReleaseSound()
	{
		if (null != m_soundLoop)
		{
			m_soundLoop.Destroy();
			m_soundLoop = null;
		}
		m_IsPlaySound = true;
	}

	private System.Collections.IEnumerator OnPlayEffect(string strAniState, S_Data stData, GJSONObject jsonData, UnityEngine.Transform tmParent, funcParticle onAddParticle)
	{
		yield return new UnityEngine.WaitForSeconds(stData.fStartDelay);

		if (true == base.gameObject.activeSelf)
		{
			if (false == string.IsNullOrEmpty(stData.strPrefab))
			{
				// When IsWorldPos is set, the spawned object is moved under the particle manager
				// so it no longer follows tmParent.
				GParticleManager.S_Data particle = GSingletonMono<GParticleManager>.Inst.Add(stData.strPrefab, tmParent);
				if (null != particle.go)
				{
					if (stData.IsWorldPos)
                        particle.go.transform.parent = GSingletonMono<GParticleManager>.Inst.transform;

					if (null != onAddParticle)
						onAddParticle(particle, null);
				}
			}

			// Runs after the delay whenever the object is still active, even if no prefab was set.
			m_callbackPlay(strAniState, jsonData);
		}
	}

	private System.Collections.IEnumerator OnPlaySound(string strAniState, S_Data stData, UnityEngine.Transform tmParent, funcParticle onAddParticle)
	{
		yield return new UnityEngine.WaitForSeconds(stData.fStartDelay);

		if (true == base.gameObject.activeSelf)
		{
			if (false == string.IsNullOrEmpty(stData.strPrefab))
			{
				GSound sound = GSingletonMono<GSoundManager>.Inst.Add(stData.strPrefab, stData.IsLoop, tmParent, false);
				if (null != sound)
				{
					if (stData.IsWorldPos)
						sound.transform.parent = GSingletonMono<GSoundManager>.Inst.transform;

					// A caller-supplied handler takes ownership of the sound. Otherwise a looping
					// sound replaces any previous one, so this path keeps at most one loop.
					if (null != onAddParticle)
						onAddParticle(null, sound);
					else if (stData.IsLoop)
					{
						if (null != m_soundLoop)
							m_soundLoop.Destroy();
						m_soundLoop = sound;
					}
				}
			}
		}
	}

	private System.Collections.IEnumerator OnPlayCamera(string strAniState, S_Data stData, UnityEngine.Transform tmParent)
	{
		yield return new UnityEngine.WaitForSeconds(stData.fStartDelay);

		if (true == base.gameObject.activeSelf)
		{
			// The play-count key joins ID and state, for example nID 3 and state "attack" give
			// "3_attack"; the camera plays only when AddPlayCount returns true.
			if (false == string.IsNullOrEmpty(stData.strPrefab) && GCameraEvent.Inst.AddPlayCount(stData.nID.ToString() + "_" + strAniState))
			{
                //위치 지정시 적 파티클이 투명으로 처리되는 이슈 처리
                GCameraEvent.Inst.SetRenderFlags(GCameraEvent.E_CULLING_MASK.Player_Monster, UnityEngine.CameraClearFlags.SolidColor);

                GCameraEvent.Inst.Play(stData.strPrefab, tmParent);
                if (null != m_callbackCamera)
					m_callbackCamera(strAniState, stData.nID);
            }
		}
	}

	//=========================================================
	public void OnAniStateEnter(string strAniState, float fNormalizedTime, float fLength)
	{
		// Stops the previous state's looping effect and sound and re-arms the effect and sound
		// flags; the camera flag is not touched here.
		ReleaseParticle();
		ReleaseSound();

        //State 
		m_hashEffect.TryGetValue(strAniState, out m_stEffect);
		m_hashSound.TryGetValue(strAniState, out m_stSound);
		m_hashCamera.TryGetValue(strAniState, out m_stCamera);

		if (null != m_callbackEnter)
			m_callbackEnter(strAniState, fNormalizedTime, fLength);
	}

	public void OnAniStateUpdate(string strAniState, float fNormalizedTime, float fLength)
	{
		// Elapsed seconds in the state, for example 0.5 normalized of a 2-second clip gives 1,
		// which fires a cue with fStartDelay 0.8.
		float fTime = fNormalizedTime * fLength;

		if (true == m_IsPlayEffect && m_stEffect.fStartDelay <= fTime)
		{
			if (false == string.IsNullOrEmpty(m_stEffect.strPrefab))
			{
				GParticleManager.S_Data stA = GSingletonMono<GParticleManager>.Inst.Add(m_stEffect.strPrefab, m_stEffect.tmParent);
				// As in the coroutine path, the detach is skipped when Add returned no game object.
				if (true == m_stEffect.IsWorldPos && null != stA.go)
					stA.go.transform.parent = GSingletonMono<GParticleManager>.Inst.transform;

				if (true == m_stEffect.IsLoop)
					m_stParticle = stA;
			}

			// Reported even when no prefab exists, and the effect is disarmed until a release
			// re-arms it.
			m_callback(strAniState);
			m_IsPlayEffect = false;
		}

		if (true == m_IsPlaySound)
		{
			// Runs every frame while the sound is pending, which keeps m_IsPlaySound true until
			// the delay passes.
			ReleaseSound();

			if (m_stSound.fStartDelay <= fTime)
			{
				if (false == string.IsNullOrEmpty(m_stSound.strPrefab))
				{
					GSound stA = GSingletonMono<GSoundManager>.Inst.Add(m_stSound.strPrefab, m_stSound.IsLoop, m_stSound.tmParent, false);
					if (true == m_stSound.IsWorldPos && null != stA)
						stA.transform.parent = GSingletonMono<GSoundManager>.Inst.transform;
					if(true == m_stSound.IsLoop)
						m_soundLoop = stA;
				}

				m_IsPlaySound = false;
			}
		}

		// Re-arms the camera once the camera event object has gone inactive, so a state can
		// trigger the camera again after the previous play ends.
		if (!m_IsPlayCamera && !GCameraEvent.Inst.gameObject.activeSelf)
		{
			m_IsPlayCamera = true;
		}

		if (m_IsPlayCamera && !string.IsNullOrEmpty(m_stCamera.strPrefab))
		{
			if (m_stCamera.fStartDelay <= fTime)
			{
				if (GCameraEvent.Inst.AddPlayCount(m_stCamera.nID.ToString() + "_" + strAniState))
				{
                    GCameraEvent.Inst.SetRenderFlags(GCameraEvent.E_CULLING_MASK.All, UnityEngine.CameraClearFlags.Skybox);

                    GCameraEvent.Inst.Play(m_stCamera.strPrefab, m_stCamera.tmParent);
					if (null != m_callbackCamera)
						m_callbackCamera(strAniState, m_stCamera.nID);
				}
				// Disarmed after the delay even when AddPlayCount refused the play.
				m_IsPlayCamera = false;
			}
		}
		//============================================

		if (null != m_callbackUpdate)
			m_callbackUpdate(strAniState, fNormalizedTime, fLength);
	}

	public void OnAniStateExit(string strAniState, float fNormalizedTime, float fLength)
	{
		if (m_IsPlayEffect || m_IsPlaySound)
		{
			// A forced update with time 1 times 1, that is one second, fires pending cues whose
			// delay is at most 1; longer delays still do not fire.
			OnAniStateUpdate(strAniState, 1f, 1f);
		}
		else
		{
			// When all cues have already fired, looping effect and sound end with the state.
			ReleaseParticle();
			ReleaseSound();
		}

		if (null != m_callbackExit)
			m_callbackExit(strAniState, fNormalizedTime, fLength);
	}

	public static void OnFXCB(string strAniState)
	{
	}

	public static void OnPlayCB(string strAniState, GJSONObject jsonData)
	{
	}
}

using UnityEngine;

/// <summary> 이펙트 Class.  </summary>
public class SAObjectEffect : SAObject
{
	/// <summary> 소멸 시간. </summary>
	public float destroyDuration;
	/// <summary> 회전 보정 유무. </summary>	
	public bool rotationFix;
	/// <summary> Invoke 소멸 시간. </summary>	
	private float m_fInvokeDestroyTime = -1f;

	/// <summary> 생성자. </summary>
	public SAObject objSrc { get; set; }
	/// <summary> 루프 여부. </summary>
	public bool loop { get; set; }

	/// <summary> 오브젝트 활성화시 호출. </summary>
	public override void OnEnable()
	{
		base.OnEnable();

		// A zero duration falls back to the length of the current state on layer 0, so the effect
		// lives exactly one clip; once set, the value stays for later enables of this pooled
		// object.
		if (Mathf.Approximately(destroyDuration, 0f))
		{
			AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			destroyDuration = stateInfo.length;
		}//if

		// Schedules the timed destroy; for looping effects this instead cancels any pending
		// destroy.
		_UpdateDestroyTime();

		// 보이기
		visible = true;
	}//OnEnable()

	/// <summary> 오브젝트 비활성화시 호출. </summary>
	public override void OnDisable()
	{
		base.OnDisable();

		// Reset to -1 so the next enable always reschedules, even if destroyDuration is unchanged.
		m_fInvokeDestroyTime = -1f;
		CancelInvoke("_InvokeDestroy");
	}//OnDisable()

	/// <summary> 프레임 갱신.  </summary>
	public override void Update()
	{
		base.Update();
        {
			if (rotationFix)
			{
				tmCache.rotation = Quaternion.identity;
			}//if

			// Called every frame so a destroyDuration changed after enable is picked up; the
			// equality check below keeps this from restarting the timer each frame.
			_UpdateDestroyTime();

            if (null != objSrc
                && objSrc.gameObject.activeSelf)
            {
                // Animation playback follows the source's attack speed only while the source is
                // active.
                animator.SetFloat("AttackSpeed", objSrc.attackSpeed);
            }//if
        }
	}//Update()

	/// <summary> 소멸. </summary>
	public override void Destroy()
	{
		base.Destroy();

		// Returns the object to the pool under the play manager's transform instead of destroying
		// it.
		GSingletonMono<SAPlayManager>.Inst.pool.Remove(gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
	}//Destroy()

	private void _UpdateDestroyTime()
	{
		if (loop)
		{
			AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			// normalizedTime counts whole loops, so 1 or more means the clip finished; restart it
			// at time 0.
			if (1f <= stateInfo.normalizedTime)
			{
				animator.Play(stateInfo.fullPathHash, 0, 0f);
			}//if

			// Looping effects never time out, so any pending destroy is dropped.
			CancelInvoke("_InvokeDestroy");
			return;
		}//if

		// Skips rescheduling when the pending timer already uses this duration, e.g. 2 == 2 leaves
		// the running Invoke alone.
		if (Mathf.Approximately(m_fInvokeDestroyTime, destroyDuration))
		{
			return;
		}//if

		CancelInvoke("_InvokeDestroy");
		Invoke("_InvokeDestroy", destroyDuration);
		m_fInvokeDestroyTime = destroyDuration;
	}//_UpdateDestroyTime()

	/// <summary> 소멸. </summary>
	private void _InvokeDestroy()
	{
		Destroy();
	}//_InvokeDestroy()

	/// <summary> 생성. </summary>
	/// <param name="prefab"> 변경할 프리팹. </param>
	/// <param name="parent"> 부모 오브젝트. </param>
	/// <param name="isWorldPos"> 월드 좌표 유무. </param>
	/// <param name="loop"> 루프 유무. </param>
	public static SAObjectEffect Create(string prefab, Transform parent, bool isWorldPos = false, bool loop = false)
	{
		if (string.IsNullOrEmpty(prefab))
		{
			return null;
		}//if

		SAObjectEffect kObject = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectEffect>(prefab, false, parent);
		if (null != kObject)
		{
			kObject.loop = loop;
			kObject.tmCache.localPosition = Vector3.zero;
			kObject.tmCache.localRotation = Quaternion.identity;
			kObject.tmCache.localScale = Vector3.one;
			{
				// Detaching after the local reset keeps the world pose taken under the parent,
				// then lets the effect stay put when the parent moves.
				if (isWorldPos)
				{
					kObject.tmCache.parent = null;
				}//if

				kObject.gameObject.SetActive(true);
			}
		}//if

		return kObject;
	}//Create()

	/// <summary> 생성. </summary>
	/// <param name="prefab"> 변경할 프리팹. </param>
	/// <param name="vPos"> 좌표. </param>
	/// <param name="duration"> 소멸 시간. </param>
	public static SAObjectEffect Create(string prefab, Vector3 vPos, float duration)
	{
		if (string.IsNullOrEmpty(prefab))
		{
			return null;
		}//if

		// This overload parents to the play manager and activates through the pool, so duration
		// must be set right after.
		SAObjectEffect kObject = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectEffect>(prefab, true, GSingletonMono<SAPlayManager>.Inst.tmCache);
		if (null != kObject)
		{
			// A duration of 0 uses the length of the current clip instead.
			if (Mathf.Approximately(duration, 0f))
			{
				duration = kObject.animator.GetCurrentAnimatorStateInfo(0).length;
			}//if
			kObject.destroyDuration = duration;
			kObject.loop = false;
			kObject.tmCache.position = vPos;
			kObject.tmCache.localRotation = Quaternion.identity;
			kObject.tmCache.localScale = Vector3.one;
		}//if

		return kObject;
	}//Create()
}//class SAObjectEffect
